/*
 * Exports query results as files. Each query is sent by its type: SQL queries are read through
 * SqlReader into XML, and API queries walk every record of a named Visma component through
 * ComponentWrapper. For API queries, each configured field becomes one string, taken either
 * directly from the record or looked up in another component. Rows where any field matches its
 * skip pattern are dropped, and the rest are rendered as tab-separated CSV or as XML. The file is
 * then saved under the query name through the settings' upload handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using log4net;
using Selletec.ErpLink.Contracts;

namespace Selletec.ErpLink.VismaGlobal
{
    public class Exporter : IExporter, ISession
    {
        #region constants
        private const string XML_EXTENSION = ".xml";
        private const string CSV_EXTENSION = ".csv";
        #endregion

        #region fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(Exporter));
        private readonly ExportSettings _settings;
        private readonly ComponentFactory _apiFactory;
        private readonly string _connectionString;

        #endregion

        #region constructors

        public Exporter(ExportSettings settings, VismaConnectionSettings connection)
        {
            _settings = settings;
            _connectionString = connection.GetConnectionString();

            // The component factory is built only when at least one query uses the API, so
            // settings with only SQL queries leave it null and Open does nothing.
            if (settings.Queries.OfType<VismaGlobalApiQuery>().Any())
            {
                _apiFactory = new ComponentFactory(connection);
            }
        }

        #endregion

        #region methods

        public void Open()
        {
            if (_apiFactory == null)
                return;
            _apiFactory.Open();
        }

        public void Close()
        {
        }

        /// <summary>
        /// The API type is checked before the SQL type, and any other query type throws
        /// NotSupportedException.
        /// </summary>
        public void Export(ExportQuery query)
        {
            var apiQuery = query as VismaGlobalApiQuery;
            var sqlQuery = query as VismaGlobalSqlQuery;

            if (apiQuery != null)
            {
                Export(apiQuery);
                return;
            }

            if (sqlQuery != null)
            {
                Export(sqlQuery);
                return;
            }

            throw new NotSupportedException(string.Format("Export query is not supported. [Type: {0}]", query.GetType()));
        }

        private void Export(VismaGlobalSqlQuery query)
        {
            // The query's own connection string is used ahead of the shared one, but ?? falls back
            // only on null. An empty string on the query is therefore kept and leads to the
            // exception below.
            var connectionString = query.ConnectionString ?? _connectionString;

            if (string.IsNullOrEmpty(connectionString))
            {
                throw new InvalidOperationException("Connection to SQL server is not configured.");
            }

            var exporter = new SqlReader(connectionString);
            var xml = exporter.Read(query.Query, 0);
            query.SaveFile(xml, query.Name + XML_EXTENSION, _settings.UploadHandlerName);
        }

        private void Export(VismaGlobalApiQuery query)
        {
            var rows = FetchRows(query);

            // ExportCsv picks both the format and the extension, so a query named "Items" with
            // ExportCsv set is saved as "Items.csv".
            var content = query.ExportCsv ? GenerateCsvFile(query, rows) : GenerateXmlFile(query, rows);
            var extension = query.ExportCsv ? CSV_EXTENSION : XML_EXTENSION;

            query.SaveFile(content, query.Name + extension, _settings.UploadHandlerName);
        }

        private IEnumerable<IList<string>> FetchRows(VismaGlobalApiQuery query)
        {
            if (query.Name == null)
                throw new ArgumentException("Name must be defined", "query");

            //fetches data from Visma
            var items = new List<IList<string>>();

            var component = GetComponent(query.Name, query.DetailedLog);

            // The loop advances the same wrapper record by record until a fetch returns false,
            // building one row per record.
            var hasItem = component.FetchFirst(false);

            while (hasItem)
            {
                // Values are built in query.Fields order, so column i always belongs to field i,
                // which CreateRowXml relies on when it indexes row[i]. A row is kept only if no
                // field flagged it for skipping.
                var row = query.Fields.Select(field => GetFieldValue(component, query, field)).ToList();
                if (row.All(x => !x.SkipRow))
                {
                    items.Add(row.Select(x => x.Value).ToList());
                }
                hasItem = component.FetchNext(false);
            }

            _log.InfoFormat("{0} items for export: {1}", query.Name, items.Count);
            return items;
        }

        private ComponentWrapper GetComponent(string name, bool detailedLog)
        {
            return new ComponentWrapper(_apiFactory, name, detailedLog);
        }

        private FieldValue GetFieldValue(ComponentWrapper component, VismaGlobalApiQuery query, VismaGlobalExportField field)
        {
            var lookupField = field as VismaGlobalLookupField;
            var value = lookupField != null ? LookUpForValue(query, lookupField, component) : component.GetValue(field.Name, field.Enum);

            var valueStr = ConvertToString(value);
            return new FieldValue
            {
                Value = valueStr,
                SkipRow = GetSkipRowValue(field, valueStr)
            };
        }

        /// <summary>
        /// A blank pattern or a blank value never skips a row. Otherwise the match is
        /// case-insensitive and partial, so the pattern "^x" skips the value "X-100".
        /// </summary>
        private bool GetSkipRowValue(VismaGlobalExportField field, string value)
        {
            if (string.IsNullOrWhiteSpace(field.SkipRowValue))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            return System.Text.RegularExpressions.Regex.IsMatch(value, field.SkipRowValue, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A new lookup component is created for every lookup field of every row. When no record
        /// matches the filter, the result is null, which ends up as an empty cell in CSV.
        /// </summary>
        private object LookUpForValue(VismaGlobalApiQuery query, VismaGlobalLookupField lookupField, ComponentWrapper component)
        {
            var lookupComponent = GetComponent(lookupField.Component, query.DetailedLog);

            //creates filter
            var filter = CreateFilter(lookupField.SearchFields, component, lookupComponent);

            //fetches value
            if (!lookupComponent.FindByFilter(filter, false))
            {
                return null;
            }
            return lookupComponent.GetValue(lookupField.Name, lookupField.Enum);
        }

        private Filter CreateFilter(IEnumerable<VismaGlobalSearchField> searchFields, ComponentWrapper component, ComponentWrapper lookupComponent)
        {
            return new Filter(searchFields.Select(field => CreateFilterItem(field, component, lookupComponent)));
        }

        private FilterItem CreateFilterItem(VismaGlobalSearchField field, ComponentWrapper component, ComponentWrapper lookupComponent)
        {
            return new FilterItem(lookupComponent.ParseFieldEnum(field.Name, field.Enum), GetValueForFilterField(field, component));
        }

        /// <summary>
        /// A fixed Value in the search field takes priority over reading ValueField from the
        /// current record.
        /// </summary>
        private string GetValueForFilterField(VismaGlobalSearchField field, ComponentWrapper component)
        {
            return field.Value ?? ConvertToString(component.GetValue(field.ValueField, field.ValueEnum));
        }

        private string GenerateCsvFile(VismaGlobalApiQuery query, IEnumerable<IEnumerable<string>> rows)
        {
            var strBuilder = new StringBuilder();

            // The header uses each field's Label, or its Name when there is no label. Tabs inside
            // values are replaced by '_' so that columns stay aligned, and null values become
            // empty.
            strBuilder.AppendLine(string.Join("\t", query.Fields.Select(f => f.Label ?? f.Name).ToArray()));

            foreach (var row in rows)
            {
                strBuilder.AppendLine(string.Join("\t", row.Select(PrepareValue).ToArray()));
            }

            return strBuilder.ToString();
        }

        private string PrepareValue(string value)
        {
            if (value == null) return string.Empty;
            return value.Replace('\t', '_');
        }

        private string GenerateXmlFile(VismaGlobalApiQuery query, IEnumerable<IList<string>> rows)
        {
            // Builds a Root element with one child per row, named after the query, and one element
            // per field. DisableFormatting writes it all without indentation.
            var rowsXml = rows.Select(row => CreateRowXml(query, row));
            var xDocument = new XDocument(new XElement("Root", rowsXml));
            return xDocument.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement CreateRowXml(VismaGlobalApiQuery query, IList<string> row)
        {
            return new XElement(query.Name, query.Fields.Select((f, i) => CreateFieldXml(f, row[i])));
        }

        private static XElement CreateFieldXml(VismaGlobalExportField field, string value)
        {
            return new XElement(field.Label ?? field.Name, value);
        }

        /// <summary>
        /// Strings are returned unchanged and null stays null. IConvertible values such as numbers
        /// and dates use the invariant culture, so 1234.5 is always written as "1234.5" whatever
        /// the machine's locale.
        /// </summary>
        public string ConvertToString(object value)
        {
            var str = value as string;
            if (str != null) return str;

            var convertible = value as IConvertible;
            if (convertible != null) return convertible.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return value == null ? null : value.ToString();
        }

        #endregion
    }
}
