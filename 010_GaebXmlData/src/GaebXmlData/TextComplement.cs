/*
 * Models a text complement for XmlSerializer, made of an optional caption, a body held as tgMLText
 * or as a typed Item, an optional tail and several attributes, where Kind marks bidder
 * complements. Instances come from deserialized XML, from the copy constructor, or from Create,
 * which reads GAEB90Node children and splits their text at apostrophes into caption, fill-in lines
 * and tail. MarkupElements renders the complement for display and caches the editable bidder spans
 * in _bidderComplementMarkup. BidderComplementIsFilled and therefore Separate read that cache, so
 * MarkupElements must run first for them to see entered text. The remaining methods flatten the
 * complement into strings or TextComplementLine rows, merge entered values into the body, or build
 * reduced copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.Import;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
	/// <summary>
	/// One output row of a complement, holding the mark label it belongs to, its rendered text and
	/// the complement kind; BidderComplements and TextComplements return lists of these.
	/// </summary>
	public class TextComplementLine
	{
		public string Id { get; set; }
		public string Content { get; set; }
		public tgTextComplementKind Kind { get; set; }

		/// <summary>
		/// Defaults Kind to Bidder, the same default that tgTextComplement's parameterless
		/// constructor uses.
		/// </summary>
		public TextComplementLine()
		{
			Id = null;
			Content = null;
			Kind = tgTextComplementKind.Bidder;
		}
		public TextComplementLine(string id, string content, tgTextComplementKind kind)
		{
			Id = id;
			Content = content;
			Kind = kind;
		}
	}

    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgTextComplement : IXml2Markup
    {
        
        private tgMLText complCaptionField;
        
        /// <summary>
        /// Holds either a tgComplBodyDec or a tgComplBodyInt; the two XmlElement attributes on Item
        /// make XmlSerializer choose the element name ComplBodyDec or ComplBodyInt from the runtime
        /// type.
        /// </summary>
        private object itemField;
        
        private tgMLText complBodyField;
        
        private tgMLText complTailField;
        
        private string markLblField;
        
        private tgTextComplementKind kindField;
        
        private tgYes emptyField;
        
        /// <summary>
        /// Follows the XmlSerializer "Specified" pattern: while this is false, the Empty attribute
        /// is left out of the output whatever its value.
        /// </summary>
        private bool emptyFieldSpecified;
        
        private string artChrIdentField;
        
        /// <summary>
        /// Editable spans for the bidder body, built by MarkupElements; it stays null until that
        /// method runs on a bidder complement outside an up/down category.
        /// </summary>
        private ValidityGroupOr _bidderComplementMarkup;

        public tgMLText ComplCaption
		{
            get
			{
                return this.complCaptionField;
            }
            set
			{
                this.complCaptionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ComplBodyDec", typeof(tgComplBodyDec))]
        [System.Xml.Serialization.XmlElementAttribute("ComplBodyInt", typeof(tgComplBodyInt))]
        public object Item
		{
            get
			{
                return this.itemField;
            }
            set
			{
                this.itemField = value;
            }
        }
        
        public tgMLText ComplBody
		{
            get
			{
                return this.complBodyField;
            }
            set
			{
                this.complBodyField = value;
            }
        }
        
        public tgMLText ComplTail
		{
            get
			{
                return this.complTailField;
            }
            set
			{
                this.complTailField = value;
            }
        }
        
        /// <summary>
        /// Serialized as an xsd integer but kept as a string, so it is copied and compared as text
        /// (see HasBidderComplement and the lbl marker in Strings).
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string MarkLbl
		{
            get
			{
                return this.markLblField;
            }
            set
			{
                this.markLblField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgTextComplementKind Kind
		{
            get
			{
                return this.kindField;
            }
            set
			{
                this.kindField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgYes Empty
		{
            get
			{
                return this.emptyField;
            }
            set
			{
                this.emptyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EmptySpecified
		{
            get
			{
                return this.emptyFieldSpecified;
            }
            set
			{
                this.emptyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string ArtChrIdent
		{
            get
			{
                return this.artChrIdentField;
            }
            set
			{
                this.artChrIdentField = value;
            }
        }

        /// <summary>
        /// Of all the copying methods, only Separate carries GUID into the new instance; the copy
        /// constructor and GetReducedXML leave it null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
		public string GUID { set; get; }

		/// <summary>
		/// Empty defaults to Yes, but EmptySpecified starts false, so the attribute is not written
		/// until that flag is set.
		/// </summary>
		public tgTextComplement()
        {
            this.complCaptionField = null;
            this.itemField = null;
            this.complBodyField = null;
            this.complTailField = null;
            this.markLblField = null;
            this.kindField = tgTextComplementKind.Bidder;
            this.emptyField = tgYes.Yes;
            this.emptyFieldSpecified = false;
            this.artChrIdentField = null;
        }

        /// <summary>
        /// Deep-copies caption, body, tail and Item through their own copy constructors and copies
        /// the attributes. A null src leaves the defaults set by this(), an Item of any other type
        /// stays null, and GUID and the cached bidder markup are not copied.
        /// </summary>
        public tgTextComplement(tgTextComplement src)
            : this()
        {
            if (src != null)
            {
                if (src.complCaptionField != null)
                {
                    this.complCaptionField = new tgMLText(src.complCaptionField);
                }
                if (src.itemField != null)
                {
                    if (src.itemField is tgComplBodyDec)
                    {
                        this.itemField = new tgComplBodyDec(src.itemField as tgComplBodyDec);
                    }
                    else if (src.itemField is tgComplBodyInt)
                    {
                        this.itemField = new tgComplBodyInt(src.itemField as tgComplBodyInt);
                    }
                }
                if (src.complBodyField != null)
                {
                    this.complBodyField = new tgMLText(src.complBodyField);
                }
                if (src.complTailField != null)
                {
                    this.complTailField = new tgMLText(src.complTailField);
                }
                this.markLblField = src.markLblField;
                this.kindField = src.kindField;
                this.emptyField = src.emptyField;
                this.emptyFieldSpecified = src.emptyFieldSpecified;
                this.artChrIdentField = src.artChrIdentField;
            }
        }

		/// <summary>
		/// Collects markup in the order caption, body, tail. For a bidder complement outside an
		/// up/down category, and not while LoadingEditableDA86 is set, the body becomes editable
		/// text spans, one per editable element. In every other case the body's own markup is used.
		/// </summary>
		public List<MarkupElement> MarkupElements(InfoClass parentInfo)
		{
            List<MarkupElement> markupElements = new List<MarkupElement>();
            if (ComplCaption != null)
            {
                markupElements.AddRange(ComplCaption.MarkupElements(parentInfo));
            }
            // A missing body, or a body without items, gets a single empty span first, so an
            // unfilled bidder complement still renders one editable field.
            if (Kind == tgTextComplementKind.Bidder && !ParserGlobals.Instance.LoadingEditableDA86 && !parentInfo.PartOfUpDownBoqCtgy)
            {
                if (ComplBody == null)
                {
                    ComplBody = new tgMLText();
                }
                if (ComplBody.Items == null)
                {
                    ComplBody.Items = new object[] { tgspan.NewSpan("") };
                }
                if (ComplBody != null && ComplBody.Items != null)
                {
                    // Rebuilt on every call, which replaces the spans from any earlier call, so
                    // BidderComplementIsFilled sees the latest rendering.
                    _bidderComplementMarkup = new ValidityGroupOr();
                    bool first = true;
                    ComplBody.MeltSpans();
                    List<string> elements = ComplBody.EditableElements(parentInfo);
                    // Styles and setter functions are paired with elements by position. Each
                    // enumerator is advanced once per element before Current is read, because an
                    // enumerator starts before its first item.
                    var elementStyleIterator = ComplBody.EditableElementStyles(parentInfo).GetEnumerator();
                    var functionsIterator = ComplBody.SetterFunctions().GetEnumerator();
                    foreach (string element in elements)
                    {
                        functionsIterator.MoveNext();
                        elementStyleIterator.MoveNext();
                        // A br goes between consecutive elements, so three editable lines give
                        // span, br, span, br, span.
                        if (!first)
                        {
                            MarkupElement br = new MarkupElement(ElementType.br);
                            _bidderComplementMarkup.Add(br);
                        }
                        else
                        {
                            first = false;
                        }
                        BidirectionalMarkupElement textSpan = null;
                        if (parentInfo.PartOfUpDownBoqCtgy)
                        {
                            textSpan = BidirectionalMarkupElement.TextSpan(element, functionsIterator.Current, GaebInputFieldType.BidderComplement);
                        }
                        else
                        {
                            textSpan = EditableMarkupElement.TextSpan(element, functionsIterator.Current, GaebInputFieldType.BidderComplement);
                        }
                        textSpan.Style = elementStyleIterator.Current;
                        _bidderComplementMarkup.Add(textSpan);
                    }
                    markupElements.AddRange(_bidderComplementMarkup);
                }
                else
                {
                    StringHelper.ShowError("Textergänzung mit leerem Body obwohl einer angelegt wurde!", ErrorLevel.Error, ErrorAudience.Internal);
                }
            }
            else if (ComplBody != null)
            {
                markupElements.AddRange(ComplBody.MarkupElements(parentInfo));
            }

            // The tail's markup is appended after the body in both branches, so caption, body and
            // tail keep their document order.
            if (ComplTail != null)
            {
                List<MarkupElement> tailElements = ComplTail.MarkupElements(parentInfo);
                markupElements.AddRange(tailElements);
            }
            // Every collected element, caption and tail included, is tagged EmptyBidderComplement;
            // unlike the body branch, this condition does not test LoadingEditableDA86.
            if (Kind == tgTextComplementKind.Bidder && !parentInfo.PartOfUpDownBoqCtgy)
            {
                foreach (var me in markupElements)
                {
                    me.EditableMarkupType = EditableMarkupElementType.EmptyBidderComplement;
                }
            }
			return markupElements;
		}

        /// <summary>
        /// wandelt die einzelnen Text-Elemente in eine Liste von Strings an einzelnen Zeilen um
        /// </summary>
        public List<string> Strings(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<string> lines = new List<string>();
			// Caption and tail are skipped when their Items are null, while the body is checked
			// only for null.
			if (ComplCaption != null && ComplCaption.Items != null)
            {
                lines.AddRange(ComplCaption.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
            }
            if (ComplBody != null)
            {
                // A bidder body is framed by a marker line pair carrying the mark label; MarkLbl
                // "3" gives "<bc lbl=3>" before the body lines and "</bc>" after them. A null
                // label gives "<bc lbl=>", and other kinds write the body lines bare.
                if (kindField == tgTextComplementKind.Bidder)
				{
                    string v = string.Format("<bc lbl={0}>", markLblField);
                    lines.Add(v);
				}
                lines.AddRange(ComplBody.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
				if (kindField == tgTextComplementKind.Bidder)
				{
                    lines.Add("</bc>");
				}
            }

			if (ComplTail != null && ComplTail.Items != null)
            {
                lines.AddRange(ComplTail.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
            }

            return lines;
        }

        /// <summary>
        /// wandelt die einzelnen Text-Elemente in eine Liste von Strings an einzelnen Zeilen um
        /// </summary>
        public List<string> StringsShortVersion(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<string> lines = new List<string>();
            string caption = "";
            string o_c_quote = "";
            string body = "";
            string back = "";
            // Each part is fused into one string and all parts end up on a single line. For
            // example, caption "Make", bidder body "ABC" and tail "or equal" give "Make 'ABC' or
            // equal". A space is added after the caption and before the tail only when that part
            // is non-empty and lacks one.
            if (ComplCaption != null && ComplCaption.Items != null)
            {
                caption = StringHelper.StringListFusion(ComplCaption.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
                if (!string.IsNullOrEmpty(caption) && !caption.EndsWith(" "))
                {
                    caption += " ";
                }
            }
            if (ComplBody != null)
            {
                // Only bidder bodies are quoted; for other kinds the quote string stays empty, so
                // the body sits directly between caption and tail.
                if (Kind == tgTextComplementKind.Bidder)
                {
                    o_c_quote = "'";
                }
                body = StringHelper.StringListFusion(ComplBody.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
            }

			if (ComplTail != null && ComplTail.Items != null)
			{
				back = StringHelper.StringListFusion(ComplTail.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
				if (!string.IsNullOrEmpty(back) && !back.StartsWith(" "))
				{
					back = " " + back;
				}
			}

			lines.Add(caption + o_c_quote + body + o_c_quote + back);
			return lines;
        }

        /// <summary>
        /// Replaces this body with a copy of x84's body only when that body fuses to non-empty
        /// text, then returns HasValidContent for the new body. A null x84, or a missing or empty
        /// body, leaves this instance unchanged and returns false.
        /// </summary>
        public bool Merge(tgTextComplement x84, LoadStatistics loadStatistics)
        {
            bool valid = false;
            if (x84 == null)
            {
                return valid;
            }
            string l;
            if (x84.ComplBody == null)
            {
                l = null;
            }
            else
            {
                l = StringHelper.StringListFusion(x84.ComplBody.Strings(loadStatistics, null, tgspan.SuppressStrikeThrough.Suppress));
            }
            if (!string.IsNullOrEmpty(l))
            {
                this.ComplBody = new tgMLText(x84.ComplBody);
                valid = HasValidContent();
            }
            return valid;
        }

        /// <summary>
        /// Builds the body from a plain content string. Taken is set on the source whenever its
        /// content is non-empty, even when HasValidContent then returns false.
        /// </summary>
        public bool Merge(Bieterangabe bieterangabe)
        {
            bool valid = false;
            if (bieterangabe == null)
            {
                return valid;
            }
            if (!string.IsNullOrEmpty(bieterangabe.Content))
            {
                ComplBody = new tgMLText(bieterangabe.Content);
                valid = HasValidContent();
                bieterangabe.Taken = true;
            }
            return valid;
        }

        /// <summary>
        /// Fuses the body text and strips apostrophes, spaces, tabs, double quotes and dots from
        /// both ends, then counts what remains. A body of "'......'" is therefore not valid
        /// content, while "'5 mm'" is. Requires a non-null body; both Merge overloads set one
        /// before calling.
        /// </summary>
        public bool HasValidContent()
        {
			return StringHelper.StringListFusion(this.complBodyField.Strings(LoadStatistics.GetDummy(), null, tgspan.SuppressStrikeThrough.Suppress), true, false).Trim(new char[] { '\'', ' ', '\t', '\"', '.' }).Length > 0;
        }

		public bool WantMerge()
		{
			// True only for bidder complements while LoadingEditableDA86 is not set.
			bool merge = Kind == tgTextComplementKind.Bidder && !ParserGlobals.Instance.LoadingEditableDA86;
			return merge;
		}

		/// <summary>
		/// The copy keeps Item, body, mark label, kind and GUID, but not caption, tail or
		/// ArtChrIdent.
		/// </summary>
		public tgTextComplement Separate(bool reduced)
		{
			tgTextComplement reducedTextComplement = new tgTextComplement();
			if (itemField != null)
			{
				if (itemField is tgComplBodyDec)
				{
					reducedTextComplement.itemField = new tgComplBodyDec((tgComplBodyDec)itemField);
				}
				else if (itemField is tgComplBodyInt)
				{
					reducedTextComplement.itemField = new tgComplBodyInt((tgComplBodyInt)itemField);
				}
			}
			if (complBodyField != null)
			{
				reducedTextComplement.complBodyField = new tgMLText(complBodyField);
			}
			if (markLblField != null)
			{
				reducedTextComplement.markLblField = markLblField;
			}
			reducedTextComplement.kindField = kindField;
			if (complBodyField != null)
			{
				// Depends on the span cache from an earlier MarkupElements call. A filled body
				// drops the Empty attribute from output; an unfilled one, or one never rendered,
				// keeps Empty and its flag.
				if (BidderComplementIsFilled())
				{
					reducedTextComplement.emptyFieldSpecified = false;
				}
				else
				{
					reducedTextComplement.emptyField = emptyField;
					reducedTextComplement.emptyFieldSpecified = emptyFieldSpecified;
				}
			}
			else
			{
				reducedTextComplement.emptyField = emptyField;
				reducedTextComplement.emptyFieldSpecified = emptyFieldSpecified;
			}
			if (!string.IsNullOrEmpty(GUID))
			{
				reducedTextComplement.GUID = GUID;
			}
			return reducedTextComplement;
		}

		public bool ImportDA90Line(SingleBidderComplement importItem)
		{
			bool success = false;
			// Only bidder complements whose import item has text are passed on to the body, which
			// must then be non-null; every other case returns false and leaves the body untouched.
			if (kindField == tgTextComplementKind.Bidder && importItem.Text != null)
			{
				success = complBodyField.ImportDA90Line(importItem);
			}
			return success;
		}

		public bool BidderComplementIsFilled()
		{
			bool filled = false;
			// Returns true as soon as any cached span reports ContentIsFilled, and false when no
			// spans have been built yet.
			if (_bidderComplementMarkup != null && _bidderComplementMarkup.Count > 0)
			{
				foreach (MarkupElement element in _bidderComplementMarkup)
				{
					if (element.ContentIsFilled)
					{
						filled = true;
						break;
					}
				}
			}
			return filled;
		}

		/// <summary>
		/// Reads the leading run of unconsumed "B" children of src and splits each child's text at
		/// apostrophes. Text before the first apostrophe becomes the caption, quoted text becomes
		/// fill-in lines with a MaxLength style, and text after the closing apostrophe becomes the
		/// tail. Every child it uses is marked Consumed, so later passes skip it. Returns null when
		/// no fill-in line was found or when an exception occurred.
		/// </summary>
		public static tgTextComplement Create(GAEB90Node src, LoadStatistics loadStatistics)
        {
            tgTextComplement tgbc = null;
            try
            {
                if (src.Children != null && src.Children.Count > 0)
                {
                    string id = null;
                    string before = string.Empty;
                    List<string> centre = new List<string>();
                    List<string> maxl = new List<string>();
                    string after = string.Empty;
                    GAEB90Node nodeWithAfter = null;
                    string afterFromTwoElements = null;
					string tailWithoutId = null;
					GAEB90Node tailNode = null;
					bool twoPartBidderComplementWithoutUpDown = false;
                    bool warned = false;
                    foreach (GAEB90Node child in src.Children)
                    {
                        // After a closing apostrophe, only the next child is examined as a
                        // possible continuation, and the loop ends after it whatever it holds.
                        if (twoPartBidderComplementWithoutUpDown)
                        {
							string tailOrHead = child.Text();
							string tcNo = child.TextComplementNo();
							if (tailOrHead != null && tailOrHead.Length > 0)
							{
								string[] remainder = tailOrHead.Split(new char[] { '\'' });
								// A continuation line without apostrophes is only held as a tail
								// candidate; it is used and consumed after the loop only if the
								// opening line gave no tail.
								if (remainder.Length == 1)
								{
									if (id != null)
									{
										// second line
										child.IgnoreBidderTextComplementKind = true;
										tailWithoutId = remainder[0];
										tailNode = child;
									}
								}
								else if (remainder.Length == 3)
								{
									// A continuation with exactly two apostrophes is used only
									// when it carries the same complement number as the opening
									// line; it then adds one more fill-in line and takes its tail.
									if (!string.IsNullOrWhiteSpace(id) && id == tcNo)
									{
										// complete second line
										tailWithoutId = remainder[2]?.TrimEnd();
										tailNode = child;
										centre.Add(string.IsNullOrEmpty(remainder[1]) ? "......" : remainder[1]);
										maxl.Add(String.Format("MaxLength:{0};font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";", 53));
										child.Consumed = true;
									}
								}
							}
							break;
						}
                        else
                        {
                            if (!child.Consumed)
                            {
                                // The first child whose kind is not "B" ends the scan, so "B"
                                // children after it are not read by this call.
                                if (child.TextComplementKind() != "B")
                                {
                                    break;
                                }
                                string remainder = child.Text();
                                string tcNo = child.TextComplementNo();
                                if (remainder != null && remainder.Length > 0)
                                {
                                    // The part count sets the line's role. "Make 'ABC' or equal"
                                    // gives three parts (caption, fill-in, tail). "Make 'ABC"
                                    // gives two parts that open a fill-in, and "ABC' or equal"
                                    // after an open fill-in gives two parts that close it. A line
                                    // without apostrophes gives one part.
                                    string[] remainderArray = remainder.Split(new char[] { '\'' });
                                    if (remainderArray.Length == 1)
                                    {
                                        // While a fill-in is open, a line without apostrophes
                                        // becomes another fill-in line; before any opening line,
                                        // it is held as a caption candidate.
                                        if (id != null)
                                        {
                                            centre.Add(remainderArray[0]);
                                            maxl.Add(String.Format("MaxLength:{0};font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";", 53));
                                            child.Consumed = true;
                                        }
                                        else
                                        {
											child.IgnoreBidderTextComplementKind = true;
											afterFromTwoElements = remainderArray[0];
											nodeWithAfter = child;
                                        }
                                    }
                                    else if (remainderArray.Length == 2)
                                    {
                                        if (id != null)
                                        {
                                            after = remainderArray[1]?.TrimEnd();
                                            // An empty quoted part is shown as "......", so the
                                            // fill-in never has zero length.
                                            centre.Add(string.IsNullOrEmpty(remainderArray[0]) ? "......" : remainderArray[0]);
                                            maxl.Add(String.Format("MaxLength:{0};font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";", 53));
                                            child.Consumed = true;
											// This line closes the fill-in, so the loop looks at
											// only one more child (see the branch at the top of
											// the loop).
											twoPartBidderComplementWithoutUpDown = true;
                                        }
                                        else
                                        {
                                            id = tcNo;
                                            before = remainderArray[0]?.TrimEnd();
                                            centre.Add(string.IsNullOrEmpty(remainderArray[1]) ? "......" : remainderArray[1]);
                                            // The first fill-in line's MaxLength is 53 minus the
                                            // caption length, for example 49 for the trimmed
                                            // caption "Make". Continuation lines get the full 53.
                                            maxl.Add(String.Format("MaxLength:{0};font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";", 53 - before.Length));
                                            child.Consumed = true;
                                        }
                                    }
                                    else if (remainderArray.Length == 3)
                                    {
                                        // Opens and closes on one line: "Make 'ABC' or equal"
                                        // gives before "Make ", fill-in "ABC" and after " or
                                        // equal". Here before is not trimmed, so its MaxLength is
                                        // 53 - 5 = 48, and after is trimmed only when the tail is
                                        // built.
                                        id = tcNo;
                                        before = remainderArray[0];
                                        after = remainderArray[2];
                                        centre.Add((string.IsNullOrEmpty(remainderArray[1]) ? "......" : remainderArray[1]));
                                        maxl.Add(String.Format("MaxLength:{0};font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";", 53 - before.Length));
										twoPartBidderComplementWithoutUpDown = true;
										child.Consumed = true;
                                    }
                                    else
                                    {
                                        // Three or more apostrophes are ignored, and only the
                                        // first such line seen in this call raises warning W2192.
                                        if (!warned)
                                        {
                                            warned = true;
                                            string explanation = string.Format("Die Bietertextergänzung '{0}' enthält zu viele Hochkommata", tcNo);
                                            tMessageSource messageSource = null;
                                            string o = src.TraversedData();
                                            // The line number is taken from zero-based positions
                                            // 74 to 79, so the traversed data must be at least 74
                                            // + 6 = 80 characters long. Shorter data produces the
                                            // warning without a message source.
                                            if (!string.IsNullOrEmpty(o) && o.Length >= 80)
                                            {
                                                string lineNoText = o.Substring(74, 6);
                                                messageSource = new tMessageSource();
                                                messageSource.LineNo = lineNoText;
                                            }
                                            tMessage mess = new tMessage(
                                                "W2192",
                                                "GAEB_DA_XML.Convert",
                                                "GaebXmlData.tgTextComplement",
                                                "Create()",
                                                "Warning",
                                                "Bietertextergänzung fehlerhaft",
                                                explanation,
                                                messageSource);
                                            loadStatistics.MessagesAward.AddWarning(mess);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A caption or tail candidate held without quotes is used only when the quoted
                    // lines left that part empty, and its node is then marked Consumed.
                    if (centre.Count > 0)
                    {
                        if (string.IsNullOrEmpty(before) && !string.IsNullOrEmpty(afterFromTwoElements))
                        {
                            before = afterFromTwoElements.TrimEnd();
                            nodeWithAfter.Consumed = true;
                        }
                        if (string.IsNullOrEmpty(after) && !string.IsNullOrEmpty(tailWithoutId))
                        {
                            after = tailWithoutId.TrimEnd();
                            tailNode.Consumed = true;
                        }
                        tgbc = new tgTextComplement();
                        tgbc.MarkLbl = id;
                        tgbc.ComplCaption = new tgMLText(before, "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";");
                        tgbc.ComplBody = new tgMLText(centre, maxl);
                        tgbc.ComplTail = new tgMLText(after?.TrimEnd(), "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";");
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception discards the partial result; the message is recorded both as a
                // load error and as award error E1216.
                string explanation = StringHelper.Message(exc, 3);
                loadStatistics.AddError(explanation);
                tMessage messageUsedData = new tMessage(
                    "E1216",                    //Schlüssel
                    "GaebXmlData.tgTextComplement",       //Button
                    "tgTextComplement",   //PageName
                    "Create()",      //MethodName
                    "Error",
                    "Exception",                //HeadLine
                    explanation,      //Explanation
                    null);
                loadStatistics.MessagesAward.AddError(messageUsedData);
                tgbc = null;
            }
            return tgbc;
        }

        /// <summary>
        /// Returns one row per non-empty body string of a bidder complement, skipping "&lt;br&gt;"
        /// entries. The first row gets the caption and an opening apostrophe, and the last row gets
        /// a closing apostrophe and the tail. Caption "Make ", body "ABC" and tail " or equal" give
        /// "Make 'ABC' or equal". Other kinds, or a null body, give an empty list.
        /// </summary>
        public List<TextComplementLine> BidderComplements(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<TextComplementLine> lines = new List<TextComplementLine>();
            if (Kind == tgTextComplementKind.Bidder && ComplBody != null)
            {
                string id = MarkLbl;
                string beforeBC = null;
                List<string> bodyList = new List<string>();
                string afterBC = null;
                if (ComplCaption != null && ComplCaption.Items != null)
                {
                    beforeBC = StringHelper.StringListFusion(ComplCaption.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
                }
                if (ComplBody != null)
                {
                    List<string> strings = ComplBody.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
                    if (strings != null && strings.Count > 0)
                    {
                        foreach (string bodyBCString in strings)
                        {
                            if (bodyBCString != null && bodyBCString.Length > 0 && bodyBCString != "<br>")
                            {
                                bodyList.Add(bodyBCString);
                            }
                        }
                    }
                }
                if (ComplTail != null && ComplTail.Items != null)
                {
                    afterBC = StringHelper.StringListFusion(ComplTail.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
                }
                if (bodyList.Count > 0)
                {
                    int line = 1;
                    bool blok = true;
                    foreach (string lineString in bodyList)
                    {
                        bool last = bodyList.Count == line;
                        string lineResult = lineString;
                        if (blok)
                        {
                            lineResult = beforeBC + "'" + lineString;
                            blok = false;
                        }
                        if (last)
                        {
                            lineResult += "'" + afterBC;
                        }
                        ++line;
                        TextComplementLine bc = new TextComplementLine(id, lineResult, Kind);
                        lines.Add(bc);
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Builds fixed-width rows: caption, body and tail are wrapped to lineLength, and only the
        /// first caption line and the first tail line are used. For bidder complements, each body
        /// line becomes dots, or with withContent its text padded with dots, sized so the quotes,
        /// caption and tail fit in lineLength. For other kinds, body lines pass through unchanged.
        /// </summary>
        public List<TextComplementLine> TextComplements(LoadStatistics loadStatistics, tMessageSource messageSource, int lineLength, bool withContent = false)
        {
            List<TextComplementLine> lines = new List<TextComplementLine>();
            string id = MarkLbl;
            List<string> beforeBC = new List<string>();
            List<string> bodyList = new List<string>();
            if (ComplCaption != null && ComplCaption.Items != null)
            {
                beforeBC = StringHelper.StringListConversion(ComplCaption.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress), lineLength, loadStatistics);
                if (beforeBC.Count == 0)
                {
                    beforeBC.Add("");
                }
            }
            else
            {
                beforeBC.Add("");
            }
            if (ComplBody != null)
            {
                bodyList = StringHelper.StringListConversion(ComplBody.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress), lineLength, loadStatistics);
                if (bodyList.Count == 0)
                {
                    // A quoted placeholder stands in for an empty or missing body, so at least one
                    // row is produced; withContent strips its quotes before padding.
                    bodyList.Add("'............'");
                }
            }
            else
            {
                bodyList.Add("'............'");
            }
            string afterBC;
            if (ComplTail != null && ComplTail.Items != null)
            {
                List<string> list = StringHelper.StringListConversion(ComplTail.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress), lineLength, loadStatistics);
                if (list.Count == 0)
                {
                    afterBC = "";
                }
                else
                {
                    afterBC = list.First();
                }
            }
            else
            {
                afterBC = "";
            }
            // The tail is trimmed, so it is joined right after the closing apostrophe without a
            // space.
            afterBC = afterBC.Trim();
            if (bodyList.Count > 0)
            {
                int line = 1;
                bool blok = true;
                foreach (string lineString in bodyList)
                {
                    bool last = bodyList.Count == line;
                    string lineResult = "";
                    if (Kind == tgTextComplementKind.Bidder)
                    {
                        // Worked example: lineLength 40, caption line "Make", tail "or equal" and
                        // one body line without content give 40 - (4 + 1) - (8 + 1) = 26 dots. The
                        // row "Make'" + 26 dots + "'or equal" is then exactly 40 characters long.
                        int max = lineLength;
                        if (blok)
                        {
                            // With content, the caption is not written, so the first row reserves
                            // only one column, for the opening apostrophe.
                            if (withContent)
                            {
                                --max;
                            }
                            else
                            {
                                max -= beforeBC.First().Length + 1;
                            }
                        }
                        if (last)
                        {
                            // Closing quote and tail come off the last line's width; a single line
                            // loses both. A non-positive width yields an empty fill-in.
                            max -= afterBC.Length + 1;
                        }
                        if (withContent)
                        {
                            string dots = "";
                            for (int i = 0; i < max; ++i)
                            {
                                dots += ".";
                            }
                            // The text is padded with max dots and then cut to max characters, so
                            // a line longer than its budget is truncated. A non-positive budget
                            // gives an empty string instead of an exception.
                            lineResult = (lineString == "'............'" ? lineString.Trim('\'') : lineString) + dots;
                            lineResult = lineResult.Substring(0, Math.Max(max, 0));
                        }
                        else
                        {
                            for (int i = 0; i < max; ++i)
                            {
                                lineResult += ".";
                            }
                        }
                        if (blok)
                        {
                            if (withContent)
                            {
                                lineResult = "'" + lineResult;
                            }
                            else
                            {
                                lineResult = beforeBC.First() + "'" + lineResult;
                            }
                            blok = false;
                        }
                        if (last)
                        {
                            lineResult += "'" + afterBC;
                        }
                    }
                    else
                    {
                        lineResult = lineString;
                        // A line that already contains an apostrophe gets no added quotes, so
                        // caption and tail are joined to it directly.
                        bool ind = !lineResult.Contains('\'');
                        if (blok)
                        {
                            lineResult = beforeBC.First() + (ind ? "'" : "") + lineResult;
                            blok = false;
                        }
                        if (last)
                        {
                            lineResult += (ind ? "'" : "") + afterBC;
                        }
                    }
                    ++line;
                    TextComplementLine bc = new TextComplementLine(id, lineResult, Kind);
                    lines.Add(bc);
                }
            }
            return lines;
        }

        /// <summary>
        /// Caption, body and tail are replaced by their tgMLText reduced forms with strikethrough
        /// suppressed, Item is deep-copied and the attributes are copied, but GUID is not.
        /// </summary>
        public tgTextComplement GetReducedXML(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            tgTextComplement reducedTextComplement = new tgTextComplement();
            if (this.complCaptionField != null)
            {
                reducedTextComplement.complCaptionField = this.complCaptionField.GetReducedXML(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
            }
            if (itemField != null)
            {
                if (itemField is tgComplBodyDec)
                {
                    reducedTextComplement.itemField = new tgComplBodyDec((tgComplBodyDec)itemField);
                }
                else if (itemField is tgComplBodyInt)
                {
                    reducedTextComplement.itemField = new tgComplBodyInt((tgComplBodyInt)itemField);
                }
            }
            if (this.complBodyField != null)
            {
                reducedTextComplement.complBodyField = this.ComplBody.GetReducedXML(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
            }
            if (this.complTailField != null)
            {
                reducedTextComplement.complTailField = ComplTail.GetReducedXML(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
            }
            reducedTextComplement.markLblField = this.markLblField;
            reducedTextComplement.kindField = this.kindField;
            reducedTextComplement.emptyField = this.emptyField;
            reducedTextComplement.emptyFieldSpecified = this.emptyFieldSpecified;
            reducedTextComplement.artChrIdentField = this.artChrIdentField;
            return reducedTextComplement;
        }

        public bool HasBidderComplement(string sID)
        {
            bool bc = false;

            // Compares only the mark label, using ordinal string equality and ignoring Kind; two
            // null labels also match.
            if (this.MarkLbl == sID)
                bc = true;

            return bc;
        }

        public int ZeroPrices(LoadStatistics loadStatistics)
        {
            // Removes the whole body, including any entered bidder text, and returns 1 as the
            // count; caption and tail are kept.
            this.complBodyField = null;
            return 1;
        }
    }
}
