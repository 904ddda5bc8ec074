using System.Data;
using Npgsql;

namespace Selletec.ErpLink
{
	/// <summary>
	/// Reads the rows of an SQL query as the XML of a DataSet
	/// </summary>
	public class SqlReader
	{
		private readonly string _connectionString;

		public SqlReader( string connectionString )
		{
			_connectionString = connectionString;
		}

		public string Read( string query, int timeout )
		{
			using ( var connection = new NpgsqlConnection( _connectionString ) )
			using ( var command = new NpgsqlCommand( query, connection ) { CommandTimeout = timeout } )
			{
				var data = new DataSet();
				new NpgsqlDataAdapter( command ).Fill( data );
				return data.GetXml();
			}
		}
	}
}
