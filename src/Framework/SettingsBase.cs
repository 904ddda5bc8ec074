using System;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink
{
	public class SettingsBase
	{
		/// <summary>
		/// XSLT that turns an imported document into a components document (optional)
		/// </summary>
		public string Xslt { get; set; }

		public ExportSettings Export { get; set; }

		/// <summary>
		/// Folder of the back end's stand-in (see stubs/BackEnd)
		/// </summary>
		public string BackEndFolder { get; set; }

		public static string Get32BitProgramFilesDir()
		{
			return Environment.GetFolderPath( Environment.SpecialFolder.ProgramFilesX86 );
		}
	}
}
