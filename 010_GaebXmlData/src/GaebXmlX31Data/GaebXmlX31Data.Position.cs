/*
 * Models one quantity-determination item and its takeoff lines for GAEB XML. tgItemQD carries the
 * position attributes and wraps a GaebXmlData.tgQDeterm; tgQDetermItem pairs one takeoff row with
 * catalogue assignments; tgQDetermItemQTakeoff holds a fixed-column text row. Position numbers are
 * built top-down by BuildOZ and cached on each item for GetOz and GetNormalizedOz. Takeoff rows
 * are cut into fields by column for display (PrettyRow) and rebuilt through DA11ExportNode when
 * the editor writes a value back (RowFromEdit, SetRowFromQty), with the page number taken from the
 * shared GAEB90ExportLineDA11 counter. A '*' at index 12 marks a comment row, and the result is
 * cached in the nullable IsCommentLine.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using FenveLin;
using FenveLin.Tools;
using GaebXmlData;
using ClosedXML.Excel;

namespace GaebXmlX31Data
{
	/// <summary>
	/// The quantity properties are wrappers over one lazily created tgQDeterm. The ShouldSerialize
	/// methods returning false keep XmlSerializer from writing Qty and QDetermItem as elements of
	/// this item.
	/// </summary>
	[System.SerializableAttribute()]
	public class tgItemQD
	{
        /// <summary>
        /// Created on the first write through Qty, QtySpecified or QDetermItem. While it is null,
        /// the getters return zero, false or null.
        /// </summary>
        private GaebXmlData.tgQDeterm _qtyDeterm;

        private string idField;

        private string rNoPartField;

        private string rNoIndexField;

        // interface to tgQDeterm - one could also use this class by dereference to the members of tgQDeterm
        public GaebXmlData.tgQDeterm QtyDeterm
        {
            get
            {
                return _qtyDeterm;
            }
            set
            {
                _qtyDeterm = value;
            }
        }

        public decimal Qty
        {
            get
            {
                if (_qtyDeterm == null)
                    return Decimal.Zero;

                return _qtyDeterm.Qty;
            }
            set
            {
                if (_qtyDeterm == null)
                    _qtyDeterm = new GaebXmlData.tgQDeterm();

                _qtyDeterm.Qty = value;
            }
        }
        
        /// <summary>
        /// XmlSerializer calls this by naming convention; returning false means Qty is never
        /// written out for this item.
        /// </summary>
        public Boolean ShouldSerializeQty()
        {
            return false;
        }

        [XmlIgnore]
        public Boolean QtySpecified
        {
            get
            {
                if (_qtyDeterm == null)
                    return false;

                return _qtyDeterm.QtySpecified;
            }
            set
            {
                if (_qtyDeterm == null)
                    _qtyDeterm = new GaebXmlData.tgQDeterm();

                _qtyDeterm.QtySpecified = value;
            }
        }

        [XmlIgnore]
        public tgQDetermItem[] QDetermItem
        {
            get
            {
                if (_qtyDeterm == null)
                    return null;

                return _qtyDeterm.QDetermItem;
            }
            set
            {
                if (_qtyDeterm == null)
                    _qtyDeterm = new GaebXmlData.tgQDeterm();

                _qtyDeterm.QDetermItem = value;
            }
        }

        public Boolean ShouldSerializeQDetermItem()
        {
            return false;
        }

        [XmlAttributeAttribute(DataType = "ID")]
        public string ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [XmlAttributeAttribute(DataType = "token")]
        public string RNoPart
        {
            get
            {
                return this.rNoPartField;
            }
            set
            {
                this.rNoPartField = value;
            }
        }

        [XmlAttributeAttribute(DataType = "token")]
        public string RNoIndex
        {
            get
            {
                return this.rNoIndexField;
            }
            set
            {
                this.rNoIndexField = value;
            }
        }
        private string _oz;
        private string _normalizedOz;
        
        // build the OZ from a previous one. Can be easily described with a format.
        // but here, it's a kind of simpler. not sure, what is better for performing.
        // ozPart must be a valid String (and not null)
        // normalizedOzPart must be a valid normalizedString (and not null)
        // This one will also return an int, indicating the number of steps to be added ahead.
        // This is needed in the recursive structure of itemlist (child is a separated object). Just add one to the result.
        public DoubleInt BuildOZ(String ozPart, String normalizedOzPart)
        {
            // With prefix "01" and RNoPart "002", the raw OZ becomes "01.002". The normalized part
            // is built the same way from the trimmed RNoPart passed through
            // StringHelper.TrimStartZerosExceptTheLastOne. An empty prefix marks a top-level item,
            // so no leading dot is added.
            if (this.RNoPart != null)
            {
                if (ozPart == "")
                {
                    _oz = ozPart = this.RNoPart;
                    _normalizedOz = normalizedOzPart = StringHelper.TrimStartZerosExceptTheLastOne(this.RNoPart.Trim());
                }
                else
                {
                    _oz = ozPart = ozPart + "." + this.RNoPart;
                    _normalizedOz = normalizedOzPart = normalizedOzPart + "." + StringHelper.TrimStartZerosExceptTheLastOne(this.RNoPart.Trim());
                }

                // RNoIndex is appended only to the stored numbers, for example "01.002" with index
                // "A" gives "01.002.A". A null or empty index adds nothing.
                if ((this.RNoIndex != null) && (this.RNoIndex.Length > 0))
                {
                    _oz = _oz + "." + this.RNoIndex;
                    _normalizedOz = _normalizedOz + "." + StringHelper.TrimStartZerosExceptTheLastOne(this.RNoIndex.Trim());
                }
            }
            else
            {
                // Without RNoPart the item keeps the prefix followed by a dot, for example "01.";
                // with an empty prefix that is just ".".
                _oz = ozPart + ".";
                _normalizedOz = normalizedOzPart + ".";
            }

            // Left is always 1 for this item. Right is 1 only when the wrapped tgQDeterm exists
            // and reports QtySpecified.
            DoubleInt ret = new DoubleInt(1, 0);
            
            if (this.QtySpecified == true)
                ret.Right = 1;

            return ret;
        }

        /// <summary>
        /// Both getters return null until BuildOZ has run on this item.
        /// </summary>
        public String GetOz()
        {
            return _oz;
        }

        public String GetNormalizedOz()
        {
            return _normalizedOz;
        }

        /// <summary>
        /// Writes this object, using its runtime type, into a MemoryStream with tab indentation and
        /// CRLF line breaks, then reads the stream back from the start as a string. Any failure is
        /// logged and yields an empty string.
        /// </summary>
        public virtual String Serialize()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(this.GetType());

                XmlWriterSettings xmlws = new XmlWriterSettings();
                xmlws.NewLineChars = "\r\n";
                xmlws.Indent = true;
                xmlws.IndentChars = "\t";
                MemoryStream xmlStream = new MemoryStream();
                XmlWriter w = XmlWriter.Create(xmlStream, xmlws);

                serializer.Serialize(w, this);

                xmlStream.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(xmlStream);
                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItemQD::Serialize()", ex);
            }
            return "";
        }

        /// <summary>
        /// Parses one item from an XML string. On any error obj stays null, the exception is handed
        /// out and false is returned. With XmlResolver set to null the reader does not resolve
        /// external resources referenced by the document.
        /// </summary>
        public static Boolean Deserialize(String xml, out tgItemQD obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            bool success = false;

            try
            {
                StringReader sr = new StringReader(xml);
                XmlTextReader reader = new XmlTextReader(sr);
                reader.XmlResolver = null;
                XmlSerializer xmlSer = new XmlSerializer(typeof(tgItemQD));

                obj = (tgItemQD)xmlSer.Deserialize(reader);

                success = true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                success = false;
            }

            return success;
        }
	}

	////////////////////////////////////////////////////////////
	[XmlType("QDetermItem")]
	public partial class tgQDetermItem
	{
        /// <summary>
        /// Every constructor creates a QTakeoff, so it is non-null unless it is later set to null.
        /// </summary>
        private tgQDetermItemQTakeoff qTakeoffField;

        private tgCtlgAssign1[] ctlgAssignField;

        public tgQDetermItemQTakeoff QTakeoff
        {
            get
            {
                return this.qTakeoffField;
            }
            set
            {
                this.qTakeoffField = value;
            }
        }

        [XmlElement("CtlgAssign")]
        public tgCtlgAssign1[] CtlgAssign
        {
            get
            {
                return this.ctlgAssignField;
            }
            set
            {
                this.ctlgAssignField = value;
            }
        }

        /// <summary>
        /// The null argument binds to the String overload of tgQDetermItemQTakeoff, which gives a
        /// null Row and IsCommentLine false.
        /// </summary>
        public tgQDetermItem()
        {
            this.qTakeoffField = new tgQDetermItemQTakeoff(null);
            this.ctlgAssignField = null;
        }

        public tgQDetermItem(Boolean isCommentLine)
        {
            this.qTakeoffField = new tgQDetermItemQTakeoff(isCommentLine);
            this.ctlgAssignField = null;
        }

        // zuweisung einer String-QTakeoff mit CtlgAssign
        public tgQDetermItem(String init, tgCtlgAssign1[] ctlgAssignSrcArray)
        {
            // The Boolean argument selects the constructor that rewrites the address columns of
            // rows longer than 75 characters.
            this.qTakeoffField = new tgQDetermItemQTakeoff(init, true);
            this.ctlgAssignField = null;

            // Each catalogue assignment is copied into a new tgCtlgAssign1, so this item shares no
            // instances with the source array. A null or empty source leaves CtlgAssign null.
            if ((ctlgAssignSrcArray != null) && (ctlgAssignSrcArray.Length > 0))
            {
                this.ctlgAssignField = new tgCtlgAssign1[ctlgAssignSrcArray.Length];
                int i = 0;
                foreach (tgCtlgAssign1 item in ctlgAssignSrcArray)
                {
                    this.ctlgAssignField[i] = new tgCtlgAssign1(item);
                    i++;
                }
            }
        }

        // zuweisung einer Decimal-QTakeoff mit CtlgAssign
        public tgQDetermItem(decimal init, tgCtlgAssign1[] ctlgAssignSrcArray)
        {
            this.qTakeoffField = new tgQDetermItemQTakeoff(init);
            this.ctlgAssignField = null;

            if ((ctlgAssignSrcArray != null) && (ctlgAssignSrcArray.Length > 0))
            {
                this.ctlgAssignField = new tgCtlgAssign1[ctlgAssignSrcArray.Length];
                int i = 0;
                foreach (tgCtlgAssign1 item in ctlgAssignSrcArray)
                {
                    this.ctlgAssignField[i] = new tgCtlgAssign1(item);
                    i++;
                }
            }
        }

        // zuweisung einer String-QTakeoff
        public tgQDetermItem(String init)
        {
            this.qTakeoffField = new tgQDetermItemQTakeoff(init);
            this.ctlgAssignField = null;

        }

        // zuweisung einer Decimal-QTakeoff
        public tgQDetermItem(decimal init)
        {
            this.qTakeoffField = new tgQDetermItemQTakeoff(init);
            this.ctlgAssignField = null;
        }

        /// <summary>
        /// True when QTakeoff is null or its Row is null or empty.
        /// </summary>
        public Boolean IsEmpty()
        {
            Boolean isEmpty = true;

            if ((this.QTakeoff != null) && (this.QTakeoff.IsEmpty() == false))
            {
                isEmpty = false;
            }

            return isEmpty;
        }
        public Boolean IsNoCommentLine()
        {
            Boolean isNoCommentLoine = false;

            // IsCommentLine is derived from the row on first need and then cached. The result is
            // true only for rows known not to be comment lines, and false when QTakeoff is null.
            if (this.QTakeoff != null)
            {
                if (this.QTakeoff.IsCommentLine == null)
                    this.QTakeoff.FillIsCommentLine();

                if (this.QTakeoff.IsCommentLine == false)
                    isNoCommentLoine = true;
            }
            return isNoCommentLoine;
        }
    }

	////////////////////////////////////////////////////////////
	[XmlType("QTakeoff")]
    public class tgQDetermItemQTakeoff
    {
        /// <summary>
        /// Holds one fixed-column text row; the column offsets used below are zero-based character
        /// indexes into it.
        /// </summary>
        private string rowField;

        /// <summary>
        /// Null means not yet determined. The decimal constructor leaves it null, and
        /// IsNoCommentLine or FillIsCommentLine fills it later from the row.
        /// </summary>
        [XmlIgnore]
        public Boolean? IsCommentLine { get; set; }

        public void FillIsCommentLine()
        {
            this.IsCommentLine = GetIsCommentLine(this.Row);
        }

        /// <summary>
        /// A row is a comment line when it has at least 13 characters and index 12 holds '*'. Null,
        /// empty or shorter rows are never comment lines.
        /// </summary>
        public static Boolean GetIsCommentLine(String row)
        {
            Boolean returnValue = false;

            if ((!String.IsNullOrEmpty(row)) && (row.Length > 12) && (row[12] == '*'))
            {
                returnValue = true;
            }

            return returnValue;
        }

        [XmlAttribute(DataType = "normalizedString")]
        public string Row
        {
            get
            {
                return this.rowField;
            }
            set
            {
                this.rowField = value;
            }
        }

        // PrettyRow prepared the Row for output and sets IsCommentLine property as a side-effect.
        [XmlIgnore]
        public string PrettyRow
        {
            get
            {
                String returnValue = null;

                // Null or empty rows, and rows of 69 characters or fewer, are returned unchanged
                // and leave IsCommentLine untouched.
                if (!String.IsNullOrEmpty(this.Row))
                {
                    if (rowField.Length > 69)
                    {
                        // Fields read: the comment indicator at index 12, the short comment at 13
                        // to 21, the formula at 31 to 68 and the long comment at 13 to 67. The
                        // formula span needs the length check above.
                        String commentField = rowField.Substring(13, 9); // from XmlGeodataCopyCodeStringV1.prj
                        String formulaField = rowField.Substring(31, 38); // from XmlGeodataCopyCodeStringV1.prj start-number 31
                        String commentIndicator = rowField.Substring(12, 1);
                        String longCommentField = rowField.Substring(13, 55); // up to column 69 read der Zeile 69 min - normal formula-counter (75-69=6?)

                        if (commentIndicator == "*")
                        {
                            this.IsCommentLine = true;
                            returnValue = longCommentField.TrimEnd();
                        }
                        else
                        {
                            this.IsCommentLine = false;

                            // For example, short comment "Wand" and formula "2*3" come out as
                            // "Wand:2*3", while a blank short comment gives just "2*3".
                            // RowFromEdit splits this colon form again.
                            if (!String.IsNullOrEmpty(commentField.Trim()))
                            {
                                returnValue = commentField.TrimEnd() + ":" + formulaField.TrimEnd();
                            }
                            else
                                returnValue = formulaField.TrimEnd();
                        }
                    }
                    else
                    {
                        returnValue = rowField;
                    }
                }
                else 
                {
                    returnValue = rowField;
                }

                return returnValue;
            }
        }

        [XmlIgnore]
        public string RowFromEdit
        {
            // Reverses PrettyRow: the edited text is put into a new DA11ExportNode and the row is
            // rebuilt with SaveToString(false). A null or empty value is stored as it is.
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    DA11ExportNode DA11newNode = new DA11ExportNode();

                    // Comment lines take the whole text as the long comment, and get no formula
                    // type or page number.
                    if (this.IsCommentLine == true)
                    {
                        DA11newNode.LongComment = value;
                    }
                    else
                    {
                        if (value.Contains(":"))
                        {
                            // Only the first and last parts are used, so "a:b:c" gives comment "a"
                            // and formula "c", and a leading colon gives an empty comment.
                            string[] stringArray = value.Split(':');

                            string comment = stringArray[0];
                            string formula = stringArray[stringArray.Length - 1];

                            DA11newNode.Comment = comment;
                            DA11newNode.Formula = formula;
                        }
                        else
                            DA11newNode.Formula = value;

                        DA11newNode.FormulaType = "91"; // 3 stellig

                        // The page number comes from the shared static counter, formatted to four
                        // digits; for example 7 becomes "0007".
                        DA11newNode.LineDA11.Blattnummer = GAEB90ExportLineDA11._blattnummerCounter.ToString("0000");
                    }

                    this.rowField = DA11newNode.SaveToString(false);
                }
                else
                {
                    this.rowField = value;
                }
            }
        }

        // for writing mass-determination from the editor
        public void SetRowFromQty(decimal init)
        {
            DA11ExportNode xmlNode = new DA11ExportNode();

            // The German culture writes a decimal comma, so 12.5 becomes the formula "12,5=".
            xmlNode.Formula = String.Format(germanCultureInfo, "{0}=", init);
            xmlNode.FormulaType = "91"; // 3 stellig

            xmlNode.LineDA11.Blattnummer = GAEB90ExportLineDA11._blattnummerCounter.ToString("0000");

            this.rowField = xmlNode.SaveToString(false);
        }

        public tgQDetermItemQTakeoff()
        {
            this.rowField = string.Empty;
            this.IsCommentLine = null;
        }

        public tgQDetermItemQTakeoff(Boolean isCommentLine)
        {
            this.rowField = string.Empty;
            this.IsCommentLine = isCommentLine;
        }

        public tgQDetermItemQTakeoff(String init, Boolean patchAddress)
        {
            // Only rows longer than 75 characters are patched. The six characters at index 69 to
            // 74 are replaced by an address built from the page counter, the line counter and a
            // final digit, 1 for normal lines and 2 for comment lines. The row keeps its length
            // only when that address is six characters long.
            if (init.Length > 75)
            {
                int patchValue = 1;

                if (tgQDetermItemQTakeoff.GetIsCommentLine(init) == true)
                    patchValue = 2;

                // A null _zeileCounter yields null through ?. and is concatenated as an empty
                // string.
                String address = GAEB90ExportLineDA11._blattnummerCounter.ToString("0000") + GAEB90ExportLineDA11._zeileCounter?.ToString() + patchValue.ToString();

                init = init.Substring(0, 69) + address + init.Substring(75);
            }

            this.rowField = init;
            // IsCommentLine is always recomputed from the final row, after any patch.
            this.FillIsCommentLine();
        }

        public tgQDetermItemQTakeoff(String init)
        {
            this.rowField = init;
            this.FillIsCommentLine();
        }

        public tgQDetermItemQTakeoff(decimal init)
        {
            this.SetRowFromQty(init);
        }

        public Boolean IsEmpty()
        {
            return (string.IsNullOrEmpty(this.Row));
        }

        /// <summary>
        /// Every edit goes through RowFromEdit, so the current IsCommentLine decides whether the
        /// text becomes a long comment or a comment:formula pair.
        /// </summary>
        public void SetValue(string value)
        {
            this.RowFromEdit = value;
        }

        /// <summary>
        /// Hands the editor a delegate bound to this instance's SetValue.
        /// </summary>
        public MarkupElement.FunctionToCallOnEditType SetterFunction()
        {
            return new MarkupElement.FunctionToCallOnEditType(SetValue);
        }

        /// <summary>
        /// As a static field it is initialized before any instance constructor runs, including the
        /// decimal constructor that formats with it.
        /// </summary>
        private static System.Globalization.CultureInfo germanCultureInfo = new System.Globalization.CultureInfo("de-DE");
        
        /// <summary>
        /// Null or empty rows and rows shorter than 13 characters are left alone. Otherwise only
        /// index 12 is overwritten with '*'. IsCommentLine itself is not changed; FillIsCommentLine
        /// re-derives it from the new row.
        /// </summary>
        public void MakeThisACommentLine()
        {
            if (String.IsNullOrEmpty(this.Row))
                return;

            if (this.Row.Length < 13)
                return;

            if (this.IsCommentLine != true)
            {
                this.Row = this.Row.Substring(0, 12) + "*" + this.Row.Substring(13);
            }
        }
    }

	////////////////////////////////////////////////////////////
	/// <remarks/>
	[System.SerializableAttribute()]
    public class tgCtlgAssign1
    {
        /// <summary>
        /// The default constructor uses empty strings. The copy constructor copies both strings
        /// from src, which must not be null. IsEmpty treats whitespace-only values as empty.
        /// </summary>
        private string ctlgIDField;

        private string ctlgCodeField;

        /// <remarks/>
        public tgCtlgAssign1()
        {
            this.ctlgIDField = string.Empty;
            this.ctlgCodeField = string.Empty;
        }

        public tgCtlgAssign1(tgCtlgAssign1 src)
        {
            this.ctlgIDField = src.ctlgIDField;
            this.ctlgCodeField = src.ctlgCodeField;
        }

        public tgCtlgAssign1(string id, string code)
        {
            this.ctlgIDField = id;
            this.ctlgCodeField = code;
        }

        public Boolean IsEmpty()
        {
            return ((String.IsNullOrWhiteSpace(this.ctlgIDField)) && 
                    (String.IsNullOrWhiteSpace(this.ctlgCodeField)));
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string CtlgID
        {
            get
            {
                return this.ctlgIDField;
            }
            set
            {
                this.ctlgIDField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string CtlgCode
        {
            get
            {
                return this.ctlgCodeField;
            }
            set
            {
                this.ctlgCodeField = value;
            }
        }
    }

}
