/*
 * Keeps command names in insertion order, and Add refuses duplicates so each name appears at most
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telranix.SolneVo.Documents.Commands;

/// <summary>
/// A collection of Commands (strings).
/// </summary>
/// <seealso cref="Telranix.SolneVo.Documents.Commands.ICommandCollection" />
internal class CommandCollection : ICommandCollection
{
	private readonly List<object> _commands;

	public CommandCollection()
	{
		_commands = new List<object>();
	}

	#region ICommandCollection Members

	/// <summary>
	/// Duplicate names are ignored, so adding "Save" twice leaves Count at 1.
	/// </summary>
	public void Add(string item)
	{
		if (_commands.Contains(item) == false)
		{
			_commands.Add(item);
		}
	}

	public bool Contains(string item)
	{
		return _commands.Contains(item);
	}

	public void CopyTo(Array array, int arrayIndex)
	{
		// The untyped overload casts its array to string[], so it expects a string array.
		_commands.CopyTo((string[])array, arrayIndex);
	}

	public void CopyTo(string[] array, int arrayIndex)
	{
		_commands.CopyTo(array, arrayIndex);
	}

	public IEnumerator GetEnumerator()
	{
		return _commands.GetEnumerator();
	}

	public void Remove(string item)
	{
		// Repeats until no copy of the name is left, so removing a missing name does nothing.
		while (_commands.Contains(item))
		{
			_commands.Remove(item);
		}
	}

	public int Count => _commands.Count;

	public bool IsSynchronized => false;

	public string this[int index] => (string)_commands[index];

	public object? SyncRoot => null;

	#endregion
}
