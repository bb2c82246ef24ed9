/*
 * Registers an empty package list with the type manager and resolves Java type names to .NET types
 * through a name mapping table.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[0], new Converter<string, Type>[0]);
		}

		[UnconditionalSuppressMessage ("Trimming", "IL2057")]
		static Type? Lookup (string[] mappings, string javaType)
		{
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			// With no mapping entry for the Java name, the lookup ends here and returns null.
			if (type is null)
				return null;
			return Type.GetType (type);
		}

	}
}
