/*
 * Holds one exported field's text and whether it drops its row.
 */
namespace Selletec.ErpLink.VismaGlobal
{
    public class FieldValue
    {
        public string Value { get; set; }
        public bool SkipRow { get; set; }
    }
}
