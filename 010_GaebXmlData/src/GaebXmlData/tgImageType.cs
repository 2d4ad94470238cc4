/*
 * Image formats are written as MIME type strings through XmlEnum, for example imagepng as
 * "image/png", because a slash cannot appear in an identifier; values run 0 to 3.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgImageType {

        [System.Xml.Serialization.XmlEnumAttribute("image/jpeg")]
        imagejpeg,

        [System.Xml.Serialization.XmlEnumAttribute("image/gif")]
        imagegif,

        [System.Xml.Serialization.XmlEnumAttribute("image/png")]
        imagepng,

        [System.Xml.Serialization.XmlEnumAttribute("image/bmp")]
        imagebmp,
    }
}
