using System;

namespace Licensing;

/// <summary>
/// Resolves a type definition token of this assembly's metadata to its runtime type handle.
/// </summary>
internal static class MetadataResolver
{
	public static RuntimeTypeHandle GetTypeHandle(int token)
	{
		return typeof(MetadataResolver).Module.ResolveType(token).TypeHandle;
	}
}
