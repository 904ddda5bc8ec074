using System.Diagnostics;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Selletec.ErpLink.VismaGlobal.Tests;

/// <summary>
/// A temporary working folder with the Visma Global stand-in's data and the back end's folder,
/// and the program run in it as its users run it.
/// </summary>
public sealed class TestFolder : IDisposable
{
	public const string ConnectionString = "server=localhost;database=erplink;user id=erplink;pwd=erplink;";

	/// <summary>
	/// Each instance gets its own temporary folder, which Dispose deletes with everything in it.
	/// </summary>
	public string Path { get; } = Directory.CreateTempSubdirectory( "erplink" ).FullName;

	public VismaConnectionSettings Connection => new() { DataConnection = File( "visma-data.xml" ) };

	public TestFolder()
	{
		// ServiceAgent.Current is replaced for each test, so the back end writes under this
		// folder's "backend".
		ServiceAgent.Current = new ServiceAgent( File( "backend" ) );
	}

	public string File( string name ) => System.IO.Path.Combine( Path, name );

	public void Write( string name, string content ) => System.IO.File.WriteAllText( File( name ), content );

	/// <summary>
	/// Copies a file of the README's example into the folder
	/// </summary>
	public void CopyExample( string name )
	{
		var folder = new DirectoryInfo( AppContext.BaseDirectory );
		// Walks up from the build output to the first folder holding "example".
		while ( !Directory.Exists( System.IO.Path.Combine( folder.FullName, "example" ) ) )
			folder = folder.Parent;

		// Creates any subfolders in the name, for example backend/Orders for
		// "backend/Orders/7.xml".
		Directory.CreateDirectory( System.IO.Path.GetDirectoryName( File( name ) ) );
		System.IO.File.Copy( System.IO.Path.Combine( folder.FullName, "example", name ), File( name ), overwrite: true );
	}

	public (int ExitCode, string Output, string Error) Run( params string[] args )
	{
		var start = new ProcessStartInfo( "dotnet" ) { WorkingDirectory = Path, RedirectStandardOutput = true, RedirectStandardError = true };
		start.ArgumentList.Add( System.IO.Path.Combine( AppContext.BaseDirectory, "Selletec.ErpLink.VismaGlobal.dll" ) );
		args.ToList().ForEach( start.ArgumentList.Add );

		using var process = Process.Start( start );
		// Standard error is read asynchronously while standard output is read to the end.
		// Otherwise a child that fills one pipe would block while the other is being waited on.
		var error = process.StandardError.ReadToEndAsync();
		var output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		// Output is trimmed, so tests compare an order number such as "1" without the trailing
		// newline.
		return (process.ExitCode, output.Trim(), error.Result);
	}

	/// <summary>
	/// Imports a components document as the program does, and gives the sales order number
	/// </summary>
	public string Import( string components )
	{
		var importer = new Importer( Connection, enablePurchaseProcessing: false );
		importer.Open();
		var document = new XmlDocument();
		document.LoadXml( components );
		return importer.Import( document );
	}

	public ComponentFactory OpenFactory()
	{
		var factory = new ComponentFactory( Connection );
		factory.Open();
		return factory;
	}

	/// <summary>
	/// The values of one field of each line of an order
	/// </summary>
	public List<string> OrderLines( string component, string orderNo, string lineField )
	{
		var order = OpenFactory().GetComponent( component );
		Assert.Equal( 0, order.bcFetchExistingOrder( orderNo ) );

		var field = ComponentHelper.ParseFieldEnum( lineField.Split( '.' )[ 0 ], lineField.Split( '.' )[ 1 ] );
		return Enumerable.Range( 0, order.bcGetNoOfLines() )
			.Select( i => order.bcChangeLine( i ) == 0 ? order.bcGetStr( Convert.ToInt32( field ) ) : null )
			.ToList();
	}

	public void Dispose()
	{
		Directory.Delete( Path, recursive: true );
	}
}
