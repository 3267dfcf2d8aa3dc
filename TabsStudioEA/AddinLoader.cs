/*
 * Loads TabsStudio.dll from the directory that holds this assembly and creates the first type, in
 * GetTypes order, that is assignable to IDTExtensibility2, using its parameterless constructor.
 * FindType yields null when no type matches.
 */
using System;
using System.IO;
using System.Reflection;
using Extensibility;

namespace FenreRix.TabsStudioE
{
	class AddinLoader
	{
		public static IDTExtensibility2 Load()
		{
			var type = FindType();
			return Activator.CreateInstance( type ) as IDTExtensibility2;
		}

		static Type FindType()
		{
			var assemblyPath = Path.Combine( ExecutingAssemblyDirectory(), "TabsStudio.dll" );
			var assembly = Assembly.LoadFile( assemblyPath );

			foreach ( var type in assembly.GetTypes() )
				if ( typeof( IDTExtensibility2 ).IsAssignableFrom( type ) )
					return type;

			return null;
		}

		static string ExecutingAssemblyDirectory()
		{
			return Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
		}
	}
}
