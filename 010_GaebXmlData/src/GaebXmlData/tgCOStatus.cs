/*
 * Eight statuses, Recog (0) to Approved (7), serialized by member name as a named XML type.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgCOStatus {

        Recog,

        Filed,

        Offered,

        Withdrawn,

        Rejected,

        ObjToRecj,

        FormAckn,

        Approved,
    }
}
