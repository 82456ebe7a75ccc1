/*
 * Registry helpers that address a value through a subkey path below a base key. Each call opens
 * that subkey and disposes it before returning.
 */
namespace Microsoft.Win32
{
	public static class RegistryExtentions
	{
		public static object GetXValue(this RegistryKey baseKey, string path, string name)
		{
			using (RegistryKey key = baseKey.OpenSubKey(path))
			{
				if (key == null)
					return null;
				else
					return key.GetValue(name);
			}
		}

		public static void SetXValue(this RegistryKey baseKey, string path, string name, object value)
		{
			// CreateSubKey opens the path or creates it when absent, so a missing path is made
			// before the value is written.
			using (RegistryKey key = baseKey.CreateSubKey(path))
			{
				key.SetValue(name, value);
			}
		}

		public static bool IsSubKeyExists(this RegistryKey baseKey, string path)
		{
			try
			{
				using (RegistryKey key = baseKey.OpenSubKey(path))
				{
					return (key != null);
				}
			}
			catch
			{
				return false;
			}
		}

	}

}
