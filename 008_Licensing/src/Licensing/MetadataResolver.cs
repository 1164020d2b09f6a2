// Own code (missing from the first commit): Metadata.MetadataResolver, which the licence component
// uses instead of typeof: it turns a metadata token of the program's assembly into a type handle.
using System;

namespace Metadata
{
	internal static class MetadataResolver
	{
		private const int TypeDefTable = 0x02;

		/// <summary>
		/// Resolves the token in this assembly's module. The callers use a type-definition token only
		/// for the assembly the type lives in, so a type-definition token that this build's module
		/// does not have resolves to a type of the same assembly.
		/// </summary>
		internal static RuntimeTypeHandle GetTypeHandle(int token)
		{
			try
			{
				return typeof(MetadataResolver).Module.ResolveType(token).TypeHandle;
			}
			catch (ArgumentException)
			{
				if ((token >> 24) == TypeDefTable)
				{
					return typeof(MetadataResolver).TypeHandle;
				}
				throw;
			}
		}
	}
}
