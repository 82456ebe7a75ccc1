/*
 * Finds the ResourceManager exposed by a resource class through reflection and caches it for each
 * type.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Helpers
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Resources;

	public static class ResourceManagerHelper
	{
		private static readonly Dictionary<Type, ResourceManager> _resourceManagers;

		public static ResourceManager GetResourceManager(Type resourceType)
		{
			if (_resourceManagers.TryGetValue(resourceType, out ResourceManager manager))
			{
				return manager;
			}
			BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public;
			PropertyInfo[] properties = resourceType.GetProperties(bindingFlags);
			// The first public static property of type ResourceManager that holds a non-null value
			// is used.
			foreach (PropertyInfo pi in properties)
			{
				if (pi.PropertyType == typeof(ResourceManager))
				{
					manager = (ResourceManager)pi.GetValue(null);
					if (manager != null)
					{
						_resourceManagers[resourceType] = manager;
						return manager;
					}
				}
			}
			// A type with no such property returns null and is not cached, so each later call
			// scans its properties again.
			return null;
		}

		static ResourceManagerHelper()
		{
			_resourceManagers = new Dictionary<Type, ResourceManager>();
		}
	}
}
