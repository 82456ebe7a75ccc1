namespace Telranix.SolneVo.Core
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	public class UriHelper
	{
		/// <summary>
		/// Caches each assembly's simple name, taken from its display name before the first comma.
		/// </summary>
		private static readonly Dictionary<Assembly, string> LastDictionnaryUsed = new Dictionary<Assembly, string>();

		/// <summary>
		/// Get URI for a file in the executing assembly root.
		/// </summary>
		/// <param name="relativeFile">The local file path from installation folder, use forward / for separators.</param>
		/// <returns>The uri of the relative file from the executing assembly.</returns>
		public static Uri MakePackUri(string relativeFile)
		{
			// Resolves to this Core assembly, not the caller's, since GetExecutingAssembly returns
			// the assembly holding the running code.
			return MakePackUri(relativeFile, Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Get URI for a file in a specific assembly root.
		/// </summary>
		/// <param name="relativeFile">The local file path from installation folder, use forward / for separators.</param>
		/// <param name="assembly">The assembly to use.</param>
		/// <returns>The uri of the relative file from the given assembly.</returns>
		public static Uri MakePackUri(string relativeFile, Assembly assembly)
		{
			if (!LastDictionnaryUsed.TryGetValue(assembly, out var assemblyName))
			{
				assemblyName = assembly.ToString().Split(',')[0];
				LastDictionnaryUsed.Add(assembly, assemblyName);
			}

			return new Uri("pack://application:,,,/" + assemblyName + ";component/" + relativeFile);
		}
	}
}
