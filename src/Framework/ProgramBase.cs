/*
 * Runs one command-line job: sets up console logging, parses the arguments, reads the settings
 * from XML, points the shared ServiceAgent at the back-end folder, then imports files or runs the
 * export queries. The derived class supplies the importer and exporter; when they also implement
 * ISession they are opened before the work and closed after it. Any exception is logged and ends
 * the process with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using Selletec.ErpLink.Xml;

namespace Selletec.ErpLink.Contracts
{
	/// <summary>
	/// The start: reads the command line and the settings, then runs the import or the export
	/// </summary>
	public abstract class ProgramBase<TSettings> where TSettings : SettingsBase
	{
		private static readonly ILog _log = LogManager.GetLogger( typeof( ProgramBase<TSettings> ) );

		protected TSettings Settings { get; private set; }

		protected Arguments Arguments { get; } = new Arguments();

		protected abstract IImporter CreateImporter();

		protected abstract IExporter CreateExporter( ExportSettings settings );

		public void Start( ImportProgram program, string[] args, bool serviceMode )
		{
			var appender = new ConsoleAppender { Target = ConsoleAppender.ConsoleError, Threshold = Level.Info, Layout = new PatternLayout( "%level %logger - %message%newline" ) };
			BasicConfigurator.Configure( LogManager.GetRepository( Assembly.GetEntryAssembly() ), appender );

			try
			{
				string command = args.Length > 0 ? args[ 0 ] : null;
				// The default settings file is named after the enum value, for example
				// VismaGlobal.xml, relative to the working directory.
				string settingsFile = program + ".xml";
				var files = new List<string>();

				// Options start after the command. Example: export -settings a.xml x.xml sets
				// settingsFile to a.xml and adds x.xml to files; a trailing -settings with no
				// value is added to files.
				for ( int i = 1; i < args.Length; i++ )
				{
					if ( args[ i ] == "-settings" && i + 1 < args.Length )
						settingsFile = args[ ++i ];
					else if ( args[ i ] == "-enablePurchaseProcessing" )
						Arguments.EnablePurchaseProcessing = true;
					else
						files.Add( args[ i ] );
				}

				using ( var reader = File.OpenRead( settingsFile ) )
					Settings = (TSettings)new XmlSerializer( typeof( TSettings ) ).Deserialize( reader );

				// This must be set before Import or Export, since ExportQuery.SaveFile uploads
				// through ServiceAgent.Current.
				ServiceAgent.Current = new ServiceAgent( Settings.BackEndFolder );

				if ( command == "import" )
					Import( files );
				else if ( command == "export" )
					Export();
				else
					throw new ArgumentException( "Usage: import FILE... | export [-settings FILE] [-enablePurchaseProcessing]" );
			}
			catch ( Exception ex )
			{
				_log.Error( ex.Message, ex );
				Environment.Exit( 1 );
			}
		}

		private void Import( List<string> files )
		{
			var importer = CreateImporter();
			var session = importer as ISession;
			session?.Open();

			// The XSLT is compiled once and reused for every file.
			XslCompiledTransform transform = null;
			if ( !string.IsNullOrEmpty( Settings.Xslt ) )
			{
				transform = new XslCompiledTransform();
				transform.Load( Settings.Xslt );
			}

			foreach ( var file in files )
			{
				var document = new XmlDocument();
				document.Load( file );

				if ( transform != null )
					document = Transform( document, transform, importer as IExtensionProvider );

				// Each file's result goes to standard output, while log messages go to standard
				// error.
				Console.WriteLine( importer.Import( document ) );
			}

			session?.Close();
		}

		private static XmlDocument Transform( XmlDocument document, XslCompiledTransform transform, IExtensionProvider extensionProvider )
		{
			var arguments = new XsltArgumentList();
			extensionProvider?.AddXsltExtensions( arguments );

			var result = new XmlDocument();
			// Writing into the navigator of an empty document builds the output as a new
			// XmlDocument; disposing the writer completes it before it is returned.
			using ( var writer = result.CreateNavigator().AppendChild() )
				transform.Transform( document, arguments, writer );

			return result;
		}

		private void Export()
		{
			var exporter = CreateExporter( Settings.Export );
			var session = exporter as ISession;
			session?.Open();

			// Queries run one after another in the order the settings list them.
			foreach ( var query in Settings.Export.Queries )
				exporter.Export( query );

			session?.Close();
		}
	}
}
