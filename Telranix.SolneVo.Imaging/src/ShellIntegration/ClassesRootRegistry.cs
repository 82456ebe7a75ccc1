/*
 * Reads, writes and deletes named values under HKEY_CLASSES_ROOT, given a backslash-separated key
 * path. Each method walks the path one subkey at a time from the root. Reading returns null as
 * soon as a segment is missing, and deleting stops quietly at one. Writing creates each missing
 * segment under the previous key. The stored form is chosen from the value's type and, for
 * numbers, from the kind already stored.
 */
using System;
using Microsoft.Win32;

namespace ShellIntegration
{
	internal class ClassesRootRegistry
	{
		public object GetValue(string keyPath, string valueName)
		{
			RegistryKey registryKey = Registry.ClassesRoot;
			string[] segments = keyPath.Split(new char[]
			{
				'\\'
			});
			bool isEmpty = segments == null || segments.Length == 0;
			object result;
			if (isEmpty)
			{
				result = null;
			}
			else
			{
				for (int i = 0; i < segments.Length; i++)
				{
					registryKey = registryKey.OpenSubKey(segments[i]);
					if (registryKey == null)
					{
						result = null;
						return result;
					}
					if (i == segments.Length - 1)
					{
						// Environment references such as %SystemRoot% inside expandable strings
						// come back unexpanded.
						result = registryKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
						return result;
					}
				}
				result = null;
			}
			return result;
		}

		public void SetValue(string keyPath, string valueName, object value)
		{
			RegistryKey registryKey = Registry.ClassesRoot;
			RegistryKey parentKey = registryKey;
			string[] segments = keyPath.Split(new char[]
			{
				'\\'
			});
			if (!(segments == null || segments.Length == 0))
			{
				for (int i = 0; i < segments.Length; i++)
				{
					registryKey = registryKey.OpenSubKey(segments[i], true);
					if (registryKey == null)
					{
						// parentKey holds the key from the previous step, so a missing segment is
						// created in the right place; on the first step that is the root.
						registryKey = parentKey.CreateSubKey(segments[i]);
					}
					if (i == segments.Length - 1)
					{
						if (value is string)
						{
							registryKey.SetValue(valueName, value.ToString());
						}
						else
						{
							if (value is uint || value.GetType().IsEnum)
							{
								// A uint or enum with no existing value is stored as a DWORD;
								// otherwise it follows the kind already there, and any kind other
								// than DWORD, binary or string is left unchanged.
								if (registryKey.GetValue(valueName, null) == null)
								{
									registryKey.SetValue(valueName, value, RegistryValueKind.DWord);
								}
								else
								{
									RegistryValueKind valueKind = registryKey.GetValueKind(valueName);
									if (valueKind == RegistryValueKind.DWord)
									{
										registryKey.SetValue(valueName, value, RegistryValueKind.DWord);
									}
									else
									{
										if (valueKind == RegistryValueKind.Binary)
										{
											// Bytes are laid out low byte first, so 0x12345678
											// becomes 78 56 34 12.
											uint dword = unchecked((uint)Convert.ToInt64(value));
											byte[] bytes = new byte[4];
											bytes[0] = (byte)(dword & 255U);
											bytes[1] = (byte)((dword & 65280U) >> 8);
											bytes[2] = (byte)((dword & 16711680U) >> 16);
											bytes[3] = (byte)((dword & 4278190080U) >> 24);
											registryKey.SetValue(valueName, bytes, RegistryValueKind.Binary);
										}
										else
										{
											if (valueKind == RegistryValueKind.String)
											{
												// Stored as "x" plus eight uppercase hex digits, so
												// 255 becomes x000000FF.
												registryKey.SetValue(valueName, "x" + unchecked((uint)Convert.ToInt64(value)).ToString("X8"));
											}
										}
									}
								}
							}
							else
							{
								if (value is Guid)
								{
									// The "B" format writes the hyphenated GUID inside braces.
									registryKey.SetValue(valueName, ((Guid)value).ToString("B"));
								}
							}
						}
					}
					parentKey = registryKey;
				}
				if (registryKey != null)
				{
					registryKey.Close();
				}
			}
		}

		public void DeleteValue(string keyPath, string valueName)
		{
			RegistryKey registryKey = Registry.ClassesRoot;
			string[] segments = keyPath.Split(new char[]
			{
				'\\'
			});
			if (!(segments == null || segments.Length == 0))
			{
				for (int i = 0; i < segments.Length; i++)
				{
					registryKey = registryKey.OpenSubKey(segments[i], true);
					if (registryKey == null)
					{
						break;
					}
					if (i == segments.Length - 1)
					{
						registryKey.DeleteValue(valueName, false);
					}
				}
			}
		}
	}
}
