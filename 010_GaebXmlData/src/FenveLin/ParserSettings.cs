/*
 * Holds parser options: two boolean switches and a CTR address record.
 */
namespace FenveLin
{
    public class ParserSettings
    {
        public bool GAEB90InsistComplTSBField { get; set; }
        public bool CopyCtlgAssign { get; set; }
        public CTRAddressData CTR { get; set; }
    }
}
