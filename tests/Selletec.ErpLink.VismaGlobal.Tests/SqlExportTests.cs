/*
 * The program's export is run against a PostgreSQL database on localhost, with settings that name
 * one VismaGlobalSqlQuery. The tests check the DataSet XML the back end receives in
 * backend/Stock/Stock.xml. They also check that a failing query ends the run with a non-zero exit
 * code and writes no file. Test parallelization is disabled for the assembly, so the tests can
 * share one table.
 */
using Npgsql;
using Xunit;

namespace Selletec.ErpLink.VismaGlobal.Tests;

public sealed class SqlExportTests : IDisposable
{
	private readonly TestFolder _folder = new();

	public SqlExportTests()
	{
		// The table is dropped and recreated for every test, so each test starts with exactly the
		// rows EKSTRA 8 and FITTING 0.
		Execute( "DROP TABLE IF EXISTS sql_export_test; CREATE TABLE sql_export_test (article_no text, stock int);" +
			"INSERT INTO sql_export_test VALUES ('EKSTRA', 8), ('FITTING', 0);" );
	}

	private static void Execute( string sql )
	{
		using var connection = new NpgsqlConnection( TestFolder.ConnectionString );
		connection.Open();
		new NpgsqlCommand( sql, connection ).ExecuteNonQuery();
	}

	private void WriteSettings( string query )
	{
		// UploadHandlerName Stock gives the folder backend/Stock and the query's Name Stock gives
		// the file Stock.xml. The query is pasted into the XML as it stands, so it must not
		// contain < or &.
		_folder.Write( "VismaGlobal.xml", $"""
			<Settings>
			  <VismaConnection><Login>erplink</Login><Password>erplink</Password><SqlServer>localhost</SqlServer><SqlDatabase>erplink</SqlDatabase></VismaConnection>
			  <BackEndFolder>backend</BackEndFolder>
			  <Export UploadHandlerName="Stock">
			    <Queries><VismaGlobalSqlQuery Name="Stock"><Query>{query}</Query></VismaGlobalSqlQuery></Queries>
			  </Export>
			</Settings>
			""" );
	}

	[Fact]
	public void Export_StoresTheRowsOfTheSqlQueryInTheBackEnd()
	{
		WriteSettings( "SELECT article_no, stock FROM sql_export_test ORDER BY article_no" );

		var run = _folder.Run( "export" );

		Assert.Equal( 0, run.ExitCode );
		var xml = File.ReadAllText( _folder.File( "backend/Stock/Stock.xml" ) );
		// ORDER BY puts EKSTRA before FITTING, and [\s\S]* lets the pattern span from the first
		// row's elements to the second's.
		Assert.Matches( "<article_no>EKSTRA</article_no>\\s*<stock>8</stock>[\\s\\S]*<article_no>FITTING</article_no>\\s*<stock>0</stock>", xml );
	}

	[Fact]
	public void Export_EndsWithAnErrorWhenTheQueryFails()
	{
		WriteSettings( "SELECT * FROM no_such_table" );

		var run = _folder.Run( "export" );

		Assert.NotEqual( 0, run.ExitCode );
		// The failure reaches standard error, where the message names the missing table, and no
		// partial file is uploaded.
		Assert.Contains( "no_such_table", run.Error );
		Assert.False( File.Exists( _folder.File( "backend/Stock/Stock.xml" ) ) );
	}

	public void Dispose() => _folder.Dispose();
}
