/*
 * Loads an assembly beside the program at run time and creates instances of its types by full
 * name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Selletec.ErpLink.Common
{
	/// <summary>
	/// An API assembly loaded at run time from the program's folder
	/// </summary>
	public class Library
	{
		private readonly Assembly _assembly;

		private Library( Assembly assembly )
		{
			_assembly = assembly;
		}

		public static Library Load( string fileName, string nameSpace, string apiPath, bool register )
		{
			string path = Path.Combine( AppContext.BaseDirectory, fileName );
			// The path is relative to AppContext.BaseDirectory, not the working directory, so the
			// file must sit next to the program.
			return new Library( AssemblyLoadContext.Default.LoadFromAssemblyPath( path ) );
		}

		public object CreateComponent( string typeName )
		{
			return Activator.CreateInstance( GetType( typeName ) );
		}

		public Type GetType( string typeName )
		{
			// With throwOnError a name that isn't found throws instead of returning null, so
			// CreateComponent never hands null to Activator.
			return _assembly.GetType( typeName, throwOnError: true );
		}
	}
}
