/*
 * Six categories, DisplPers (0) to Other (5), serialized by member name and kept out of editor
 * completion lists by EditorBrowsable Never.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgCTRPrefBidType {

        DisplPers,

        Refugee,

        Persecutee,

        WrkShopForDis,

        WrkShopForBli,

        Other,
    }
}
