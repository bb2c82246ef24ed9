// Stand-in for the Android platform (Xamarin.Android runtime): not the real Android; see README.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	/// <summary>The Java-to-.NET type map: packages registered by bindings, looked up by Java type name.</summary>
	public static class TypeManager
	{
		static readonly List<string> packages = new List<string> ();
		static readonly List<Converter<string, Type>> lookups = new List<Converter<string, Type>> ();

		public static void RegisterPackages (string[] packages, Converter<string, Type>[] lookups)
		{
			TypeManager.packages.AddRange (packages);
			TypeManager.lookups.AddRange (lookups);
		}

		/// <summary>Each mapping is "javaType:assemblyQualifiedName"; returns the .NET name or null.</summary>
		public static string LookupTypeMapping (string[] mappings, string javaType)
		{
			foreach (var mapping in mappings) {
				int colon = mapping.IndexOf (':');
				if (colon > 0 && mapping.Substring (0, colon) == javaType)
					return mapping.Substring (colon + 1);
			}
			return null;
		}
	}

	/// <summary>Marks a .NET attribute as the binding of a Java annotation.</summary>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AnnotationAttribute : Attribute
	{
		public AnnotationAttribute (string javaName) { JavaName = javaName; }
		public string JavaName { get; }
	}
}
