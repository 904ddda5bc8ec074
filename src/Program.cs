/*
 * Console entry point that runs the generic import program for Visma Global, creating the Importer
 * or Exporter from the Visma connection in the loaded settings.
 */
using Selletec.ErpLink.Contracts;
using Selletec.ErpLink.Xml;

namespace Selletec.ErpLink.VismaGlobal
{
	public class Program : ProgramBase<Settings>
	{
		private static void Main( string[] args )
		{
			// Runs with serviceMode false.
			new Program().Start( ImportProgram.VismaGlobal, args, serviceMode: false );
		}

		protected override IImporter CreateImporter()
		{
			// Purchase processing is taken from the command-line arguments, not from the settings.
			return new Importer( Settings.VismaConnection, Arguments.EnablePurchaseProcessing );
		}

		protected override IExporter CreateExporter( ExportSettings settings )
		{
			return new Exporter( settings, Settings.VismaConnection );
		}
	}
}
