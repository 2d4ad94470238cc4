/*
 * Kinds of tree node, numbered from zero so Default is the value of an unset field; serialized by
 * member name.
 */
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;

using WinGAEB.Tools;


namespace WinGAEB
{
    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum NodeType
    {
        Default,
        Position,
        Text,
        Node,
        OtherEditable
    }
    
}
