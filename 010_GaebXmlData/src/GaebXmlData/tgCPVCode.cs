/*
 * Holds a number string and a text string that XML serialization maps to two elements; its
 * tree-update hook does nothing.
 */
using System.ComponentModel;
using FenveLin;

namespace GaebXmlData
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlType]
    public class tgCPVCode : IXml2Tree
    {
        private string cPVNoField;

        private string cPVTextField;

        #region Xml2Data
        /// <summary>
        /// The empty body leaves treeNode and parentInfo unchanged, so these values are not added
        /// to the tree here.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
        }
        #endregion

        /// <summary>
        /// With IsNullable left false, a null value is left out of the serialized output rather
        /// than written as an empty element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(DataType = "normalizedString")]
        public string CPVNo
        {
            get
            {
                return this.cPVNoField;
            }
            set
            {
                this.cPVNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElement(DataType = "normalizedString")]
        public string CPVText
        {
            get
            {
                return this.cPVTextField;
            }
            set
            {
                this.cPVTextField = value;
            }
        }
    }
}
