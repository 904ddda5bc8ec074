/*
 * Connection settings for Visma Global. ApiPath defaults to the server executable under the 32-bit
 * Program Files folder, and GetConnectionString builds an SQL Server connection string on request.
 */
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Selletec.ErpLink.VismaGlobal
{
	public class VismaConnectionSettings
	{
		private const string DEFAULT_API_PATH  = @"Visma\Global\rg_srv.exe";
      private const string DATABASE_SUFFIX = "GlobalData";

		public string DataConnection { get; set; }

		public string Login { get; set; }

		public string Password { get; set; }

		public string BAPI { get; set; }

		public string ApiPath { get; set; }

		public string SqlServer { get; set; }

      public string SqlDatabase { get; set; }

		public VismaConnectionSettings()
		{
			ApiPath = Path.Combine( SettingsBase.Get32BitProgramFilesDir(), DEFAULT_API_PATH );
		}

		public string GetConnectionString()
		{
			// Without SqlServer no connection string is built, and null is returned.
			if ( SqlServer == null )
				return null;

			var result = new StringBuilder();

			result.AppendFormat( "server={0};", SqlServer );
			// SqlDatabase wins when set; otherwise DataConnection gets "GlobalData" appended, so
			// "Demo" gives "DemoGlobalData".
			result.AppendFormat( "database={0};", SqlDatabase ?? DataConnection + DATABASE_SUFFIX );

			// A login selects SQL authentication with user and password; without one, Windows
			// integrated security is used.
			if ( !string.IsNullOrEmpty( Login ) )
			{
				result.AppendFormat( "user id={0};pwd={1};", Login, Password );
			}
			else
				result.AppendFormat( "Trusted_Connection=Yes;" );

			return result.ToString();
		}
	}
}
