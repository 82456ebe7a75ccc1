/*
 * Records one property change on a node as an old/new value pair that can be replayed and merged
 * with a neighbouring change. Undo and Redo both call ToggleValues, which writes the current
 * _newValue and then swaps the pair. Successive calls therefore alternate between the two values.
 */
using System;
using System.Globalization;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.PhotoStudio.Core.Undo
{
	/// <summary>
	/// Undo unit dedicated to property modifications.
	/// </summary>
	public sealed class PropertyChangeUndoUnit : UndoUnit
	{
		private object _oldValue;

		private object _newValue;

		private string _propertyKey;

		private object _node;

		private bool _ignoreNextToggle;

		public bool IgnoreNextToggle
		{
			get
			{
				return _ignoreNextToggle;
			}
			set
			{
				_ignoreNextToggle = value;
			}
		}

		public bool CouldNotMerge { get; set; }

		public PropertyChangeUndoUnit(object node, string propertyKey, object oldValue, object newValue)
		{
			_node = node;
			_propertyKey = propertyKey;
			_oldValue = oldValue;
			_newValue = newValue;
		}

		public override UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
		{
			mergedUnit = null;
			// Once CouldNotMerge is set, this unit never merges.
			if (CouldNotMerge)
			{
				return UndoUnitMergeResult.Unmergeable;
			}
			PropertyChangeUndoUnit propertyChangeUndoUnit = otherUnit as PropertyChangeUndoUnit;
			if (propertyChangeUndoUnit == null || propertyChangeUndoUnit._node != _node || propertyChangeUndoUnit._propertyKey != _propertyKey)
			{
				return UndoUnitMergeResult.Unmergeable;
			}
			// This unit acts as the later change. If the other unit recorded 1→2 and this one 2→3,
			// the merge is 1→3. If this one recorded 2→1, the changes cancel and Void is returned.
			if (object.Equals(propertyChangeUndoUnit._oldValue, _newValue))
			{
				return UndoUnitMergeResult.Void;
			}
			mergedUnit = new PropertyChangeUndoUnit(_node, _propertyKey, propertyChangeUndoUnit._oldValue, _newValue);
			return UndoUnitMergeResult.Mergeable;
		}

		public override void Redo()
		{
			base.Redo();
			ToggleValues();
		}

		private void ToggleValues()
		{
			// IgnoreNextToggle skips exactly one write and then clears itself, while the pair is
			// still swapped.
			if (IgnoreNextToggle)
			{
				IgnoreNextToggle = false;
			}
			else
			{
				_node.SetPropertyValue(_propertyKey, _newValue);
			}
			object oldValue = _oldValue;
			_oldValue = _newValue;
			_newValue = oldValue;
		}

		public override string ToString()
		{
			if (_oldValue == null)
			{
				return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]: add {2}", _node, _propertyKey, _newValue);
			}
			if (_newValue == null)
			{
				return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]: remove {2}", _node, _propertyKey, _oldValue);
			}
			return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]: replace {2} with {3}", _node, _propertyKey, _oldValue, _newValue);
		}

		public override void Undo()
		{
			base.Undo();
			ToggleValues();
		}

		public override bool AllowsDeepMerge
		{
			get
			{
				return true;
			}
		}

		public override int MergeKey
		{
			get
			{
				// The same node and key always give the same value. Collisions between other pairs
				// are rejected by the reference and key checks in Merge.
				return _node.GetHashCode() ^ _propertyKey.GetHashCode();
			}
		}
	}
}
