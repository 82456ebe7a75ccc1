/*
 * Runs WMI queries through the native export WMIExecuteQuery, found in the module held by
 * _libraryHandle, and returns property values as strings. The static constructor creates one
 * shared instance, which Instance hands out. Each query requires uuvrdVpE6V to return true and a
 * non-zero handle, then binds the export to the zsNmTfEdMjtAqRo10Af delegate. Dispose and the
 * finalizer both release the handle through bUXrnL32c2.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Core.Helpers;

public partial class SystemInfoHelper
{
    [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
	private static extern IntPtr LoadLibrary(string fileName);

	[DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
	private static extern bool FreeLibrary(IntPtr module);

	[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
	private static extern IntPtr GetProcAddress(IntPtr module, string procName);

	/// <summary>
	/// Static, so all callers share it; while it is zero, every query returns its empty result.
	/// </summary>
	private static IntPtr _libraryHandle;

	private static readonly SystemInfoHelper _instance;

	public static SystemInfoHelper Instance()
	{
		return _instance;
	}

	public string GetValue(string query, string name)
	{
		if (!uuvrdVpE6V())
		{
			return "";
		}
		if (_libraryHandle == IntPtr.Zero)
		{
			return "";
		}
		IntPtr intPtr = GetProcAddress(_libraryHandle, "WMIExecuteQuery");
		if (intPtr == IntPtr.Zero)
		{
			return "";
		}
		zsNmTfEdMjtAqRo10Af executeQuery = Marshal.GetDelegateForFunctionPointer<zsNmTfEdMjtAqRo10Af>(intPtr);
		IntPtr result = default(IntPtr);
		// The native call writes a pointer to the value into result; if result stays zero,
		// PtrToStringAuto returns null rather than an empty string.
		executeQuery.Invoke(query, name, ref result);
		return Marshal.PtrToStringAuto(result);
	}

	public Dictionary<string, string> GetValues(string query, params string[] names)
	{
		if (!uuvrdVpE6V())
		{
			return null;
		}
		if (_libraryHandle == IntPtr.Zero)
		{
			return null;
		}
		IntPtr intPtr = GetProcAddress(_libraryHandle, "WMIExecuteQuery");
		if (intPtr == IntPtr.Zero)
		{
			return null;
		}
		zsNmTfEdMjtAqRo10Af executeQuery = Marshal.GetDelegateForFunctionPointer<zsNmTfEdMjtAqRo10Af>(intPtr);
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		for (int i = 0; i < names.Length; i++)
		{
			IntPtr result = default(IntPtr);
			executeQuery.Invoke(query, names[i], ref result);
			string value = Marshal.PtrToStringAuto(result);
			// A duplicate entry in names makes Add throw ArgumentException.
			dictionary.Add(names[i], value);
		}
		return dictionary;
	}

	private static void ReleaseLibrary()
	{
		bUXrnL32c2(ref _libraryHandle);
	}

	private SystemInfoHelper()
	{
	}

	~SystemInfoHelper()
	{
		ReleaseLibrary();
	}

	public void Dispose()
	{
		ReleaseLibrary();
		// Keeps the finalizer from releasing the handle a second time.
		GC.SuppressFinalize(this);
	}

	static SystemInfoHelper()
	{
		_instance = new SystemInfoHelper();
	}
}
