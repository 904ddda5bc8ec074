/*
 * Program settings extended with a block for the Visma Global connection.
 */
namespace Selletec.ErpLink.VismaGlobal
{
	public class Settings : SettingsBase
	{
		public VismaConnectionSettings VismaConnection { get; set; }
	}
}
