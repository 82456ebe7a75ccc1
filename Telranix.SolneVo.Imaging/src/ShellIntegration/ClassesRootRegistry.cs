using System;
using Microsoft.Win32;

namespace ShellIntegration
{
	internal class ClassesRootRegistry
	{
		/// <summary>
		/// Walks the backslash-separated path one key at a time from the class-registration root.
		/// Returns null as soon as any segment is missing, so a missing key and a missing value
		/// look the same.
		/// </summary>
		public object GetValue(string keyPath, string valueName)
		{
			RegistryKey registryKey = Registry.ClassesRoot;
			string[] array = keyPath.Split(new char[]
			{
				'\\'
			});
			bool flag = array == null || array.Length == 0;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				for (int i = 0; i < array.Length; i++)
				{
					registryKey = registryKey.OpenSubKey(array[i]);
					bool flag2 = registryKey == null;
					if (flag2)
					{
						result = null;
						return result;
					}
					bool flag3 = i == array.Length - 1;
					if (flag3)
					{
						// Environment names are left unexpanded, so a stored "%SystemRoot%" comes
						// back literally.
						result = registryKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
						return result;
					}
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Creates any missing keys along the path. Strings are written as-is, Guids in braced
		/// form, and uint or enum values in the format of the existing value.
		/// </summary>
		public void SetValue(string keyPath, string valueName, object value)
		{
			RegistryKey registryKey = Registry.ClassesRoot;
			RegistryKey registryKey2 = registryKey;
			string[] array = keyPath.Split(new char[]
			{
				'\\'
			});
			bool flag = array == null || array.Length == 0;
			if (!flag)
			{
				for (int i = 0; i < array.Length; i++)
				{
					registryKey = registryKey.OpenSubKey(array[i], true);
					bool flag2 = registryKey == null;
					if (flag2)
					{
						// The key could not be opened for writing, so it is created under the
						// previous segment's key.
						registryKey = registryKey2.CreateSubKey(array[i]);
					}
					bool flag3 = i == array.Length - 1;
					if (flag3)
					{
						bool flag4 = value is string;
						if (flag4)
						{
							registryKey.SetValue(valueName, value.ToString());
						}
						else
						{
							bool flag5 = value is uint || value.GetType().IsEnum;
							if (flag5)
							{
								bool flag6 = registryKey.GetValue(valueName, null) == null;
								if (flag6)
								{
									// A new value defaults to a DWORD.
									registryKey.SetValue(valueName, value, RegistryValueKind.DWord);
								}
								else
								{
									RegistryValueKind valueKind = registryKey.GetValueKind(valueName);
									bool flag7 = valueKind == RegistryValueKind.DWord;
									if (flag7)
									{
										registryKey.SetValue(valueName, value, RegistryValueKind.DWord);
									}
									else
									{
										bool flag8 = valueKind == RegistryValueKind.Binary;
										if (flag8)
										{
											// Little-endian byte order: 0x12345678 is stored as 78
											// 56 34 12.
											uint num = unchecked((uint)Convert.ToInt64(value));
											byte[] bytes = new byte[4];
											bytes[0] = (byte)(num & 255U);
											bytes[1] = (byte)((num & 65280U) >> 8);
											bytes[2] = (byte)((num & 16711680U) >> 16);
											bytes[3] = (byte)((num & 4278190080U) >> 24);
											registryKey.SetValue(valueName, bytes, RegistryValueKind.Binary);
										}
										else
										{
											bool flag9 = valueKind == RegistryValueKind.String;
											if (flag9)
											{
												// A string value gets "x" plus eight uppercase hex
												// digits, e.g. 255 becomes "x000000FF".
												registryKey.SetValue(valueName, "x" + unchecked((uint)Convert.ToInt64(value)).ToString("X8"));
											}
										}
									}
								}
							}
							else
							{
								bool flag10 = value is Guid;
								if (flag10)
								{
									registryKey.SetValue(valueName, ((Guid)value).ToString("B"));
								}
							}
						}
					}
					// The current key becomes the parent for the next segment's create fallback.
					registryKey2 = registryKey;
				}
				bool flag11 = registryKey != null;
				if (flag11)
				{
					registryKey.Close();
				}
			}
		}

		public void DeleteValue(string keyPath, string valueName)
		{
			RegistryKey registryKey = Registry.ClassesRoot;
			string[] array = keyPath.Split(new char[]
			{
				'\\'
			});
			bool flag = array == null || array.Length == 0;
			if (!flag)
			{
				for (int i = 0; i < array.Length; i++)
				{
					registryKey = registryKey.OpenSubKey(array[i], true);
					bool flag2 = registryKey == null;
					if (flag2)
					{
						break;
					}
					bool flag3 = i == array.Length - 1;
					if (flag3)
					{
						// Passing false means an absent value is ignored rather than throwing.
						registryKey.DeleteValue(valueName, false);
					}
				}
			}
		}
	}
}
