/*
 * Holds a free-text block of a GAEB XML item as two parallel arrays: the mixed content items
 * (paragraphs, spans, lists, tables, images, text complements, line and page breaks) and one
 * element name per item. Instances are built from GAEB90 nodes, from a DataPos, from plain strings
 * or by deep copy. Every conversion method walks Items in order and dispatches on the runtime type
 * to the matching element class. The outputs are markup elements, flat strings, D83 export lines
 * and a reduced copy. The remaining methods pass bidder-complement queries, merging, separation
 * and price zeroing to paragraphs and text complements that report WantMerge.
 */
#region Using directives
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;


using FenveLin.Tools;
using FenveLin;
using FenveLin.LoadStatistics;
#endregion

namespace GaebXmlData
{
	/// <summary>
	/// Bemerkungen zu tgFText:
	/// 1.	Text enthält generell ein oder mehrere Paragraphen (p oder ol).
	/// </summary>
	[XmlType]
	public class tgFText : IXml2Markup
	{
		/// <summary>
		/// Mixed content in document order; index i lines up with itemsElementNameField[i], so both
		/// arrays must be changed together.
		/// </summary>
		private object[] itemsField;
		/// <summary>
		/// Element name per item; it is the only way to tell a "br" string from a "page" string,
		/// since both are stored as string.
		/// </summary>
		private ItemsChoiceType[] itemsElementNameField;
		private string textWidthField;

		/// <summary>
		/// Default constructor
		/// </summary>
		public tgFText()
		{
			// All fields start null, which the conversion methods treat as "no content".
			itemsField = null;
			itemsElementNameField = null;
			textWidthField = null;
		}

		/// <summary>
		/// Constructor that consists only of a text, e.g. used for a long text.
		/// </summary>
		/// <param name="text">text.</param>
		public tgFText(string text)
		{
			// A single span holds the whole text, with no paragraph around it.
			itemsField = new object[1];
			itemsElementNameField = new ItemsChoiceType[1];
			tgspan tgspan0 = new tgspan(); tgspan0.Value = text;

			itemsField[0] = tgspan0;
			itemsElementNameField[0] = ItemsChoiceType.span;
			textWidthField = null;
		}

		/// <summary>
		/// Constructor that consists only of a paragraph text, e.g. used for an OZ's from EasyGAEB.
		/// </summary>
		/// <param name="text">text.</param>
		public static tgFText NewParagraph(string text)
		{
			// The object initializer sets the private arrays directly, so the single paragraph is
			// stored with its name in slot 0.
			tgFText f = new tgFText() { itemsField = new object[1], itemsElementNameField = new ItemsChoiceType[1] };

			// The paragraph gets a null style, unlike the string[] constructor, which passes an
			// empty style.
			tgp p = new tgp(text, (string)null);

			f.itemsField[0] = p;
			f.itemsElementNameField[0] = ItemsChoiceType.p;
			f.textWidthField = null;
			return f;
		}

		/// <summary>
		/// Constructor that consists of multiple paragraphs.
		/// </summary>
		/// <param name="texts">Texts.</param>
		/// <param name="buildParagraphs">If true, each text is an own paragraph.</param>
		public tgFText(string[] texts, bool buildParagraphs = false)
			: this()
		{
			// For a null or empty array the fields stay null from the default constructor.
			if (texts != null && texts.Length > 0)
			{
				List<object> myItems = new List<object>();
				List<ItemsChoiceType> myItemsElementName = new List<ItemsChoiceType>();

				if (buildParagraphs)
				{
					// One paragraph per input string, so {"a","b"} gives two p items with the
					// names [p, p].
					foreach (string oneText in texts)
					{
						tgp paragraph = new tgp(oneText, "");
						myItems.Add(paragraph);
						myItemsElementName.Add(ItemsChoiceType.p);
					}
				}
				else
				{
					// Without buildParagraphs all strings go into one paragraph, so {"a","b"}
					// gives a single p item.
					tgp paragraph = new tgp(texts.ToList());
					myItems.Add(paragraph);
					myItemsElementName.Add(ItemsChoiceType.p);
				}

				if (myItems.Count > 0)
				{
					itemsField = myItems.ToArray();
					itemsElementNameField = myItemsElementName.ToArray();
				}
			}
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="src"> source object</param>
		public tgFText(tgFText src)
		{
			// Deep copy: each known element type is cloned through its own copy constructor, so
			// changes to the copy do not reach src.
			if (src.Items != null)
			{
				itemsField = new object[src.Items.Length];
				if (src.itemsField.Length > 0)
				{
					int i = 0;
					foreach (object o in src.Items)
					{
						tgImage img = o as tgImage;
						if (img != null)
						{
							itemsField[i++] = new tgImage(img);
							continue;
						}
						string str = o as string;
						if (str != null)
						{
							// Strings are immutable, so the same instance can be shared.
							itemsField[i++] = str;
							continue;
						}
						tgdiv div = o as tgdiv;
						if (div != null)
						{
							itemsField[i++] = new tgdiv(div);
							continue;
						}
						tgol ol = o as tgol;
						if (ol != null)
						{
							itemsField[i++] = new tgol(ol);
							continue;
						}
						tgp p = o as tgp;
						if (p != null)
						{
							itemsField[i++] = new tgp(p);
							continue;
						}
						tgspan span = o as tgspan;
						if (span != null)
						{
							itemsField[i++] = new tgspan(span);
							continue;
						}
						tgtable table = o as tgtable;
						if (table != null)
						{
							itemsField[i++] = new tgtable(table);
							continue;
						}
						tgul ul = o as tgul;
						if (ul != null)
						{
							itemsField[i++] = new tgul(ul);
							continue;
						}
						tgTextComplement textComplement = o as tgTextComplement;
						if (textComplement != null)
						{
							itemsField[i++] = new tgTextComplement(textComplement);
							continue;
						}
						// Entries of any other type are not copied:
						// the slot stays null. The index still advances so the copied names keep
						// lining up with their items.
						i++;
					}
				}
			}
			else
			{
				itemsField = null;
			}

			// The names are copied into a new array of the same length, keeping the index
			// alignment with the copied items.
			if (src.ItemsElementName != null)
			{
				ItemsElementName = new ItemsChoiceType[src.ItemsElementName.Length];
				if (src.ItemsElementName.Length > 0)
				{
					int i = 0;
					foreach (ItemsChoiceType itemsChoice in src.ItemsElementName)
					{
						ItemsElementName[i++] = itemsChoice;
					}
				}
			}
			else
			{
				ItemsElementName = null;
			}
			// Both branches give the same value as a plain assignment would.
			if (src.textWidthField != null)
			{
				textWidthField = src.textWidthField;
			}
			else
			{
				textWidthField = null;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GaebXmlData.tgFText"/> class.
		/// </summary>
		/// <param name="src">Source.</param>
		/// <param name="breakOnTextComplement">If set to <c>true</c> break on text complement.</param>
		public static tgFText BuildObject(GAEB90Node src, bool breakOnTextComplement)
		{
			// Stays null unless at least one child yields text, so callers get null rather than an
			// empty text.
			tgFText tgFText = null;
			if (src.Children != null && src.Children.Count > 0)
			{
				List<object> myItems = new List<object>();
				List<ItemsChoiceType> itemsElementNameList = new List<ItemsChoiceType>();

				foreach (GAEB90Node item in src.Children)
				{
					// Children that an earlier call has already consumed are skipped, so repeated
					// calls on the same node take only the remaining lines.
					if (item.Consumed == false)
					{
						// Stops at the first unconsumed child whose complement kind is "B"; that
						// child is left unconsumed for later processing, and so are all children
						// after it.
						if (breakOnTextComplement && item.TextComplementKind() == "B")
						{
							break;
						}
						// Beim Löschen einer gesamten Position werden bei EasyAddIn die Zeilenumbrüche I gelöscht, das ergibt natürlich einen falschen Export. 
						// Obwohl dann korrekterweise Zeilenumbrüche gesetzt werden sollten, ist es sinnvoll, hier jegliche übrig gebliebenen Zeilenumbrüche 
						// am Ende eines Textes zu entfernen.
						string strText = item.Text();
						if (strText != null && strText.Length > 0)
						{
							// Trailing whitespace is trimmed per line, e.g. "Line1   " becomes
							// "Line1"; a line that is empty before trimming adds no paragraph but
							// is still marked consumed.
							strText = strText.TrimEnd();
							// Each GAEB90 line becomes its own paragraph styled with the
							// fixed-length font, which keeps the column layout of the source line.
							tgp textParagraph = new tgp(strText, "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";");
							myItems.Add(textParagraph);
							itemsElementNameList.Add(ItemsChoiceType.p);
						}
						// Marks the child as used even when its text was empty, so it is not read
						// again.
						item.Consumed = true;
					}
				}

				if (myItems.Count > 0)
				{
					// no font
					tgFText = new tgFText() { itemsField = myItems.ToArray(), itemsElementNameField = itemsElementNameList.ToArray() };
				}
			}

			return tgFText;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GaebXmlData.tgFText"/> class.
		/// </summary>
		/// <param name="src">Source.</param>
		public static tgFText BuildObject(DataPos src)
		{
			// Returns null for a null src or an empty description; otherwise a text with exactly
			// one fixed-font paragraph.
			tgFText tgFText = null;
			if (src != null)
			{
				List<object> myItems = new List<object>();
				List<ItemsChoiceType> itemsElementNameList = new List<ItemsChoiceType>();

				string strText = src.Artikelbeschreibung;
				if (strText != null && strText.Length > 0)
				{
					tgp textParagraph = new tgp(strText, "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";");
					myItems.Add(textParagraph);
					itemsElementNameList.Add(ItemsChoiceType.p);
				}

				if (myItems.Count > 0)
				{
					// no font
					tgFText = new tgFText();
					tgFText.itemsField = myItems.ToArray();
					tgFText.itemsElementNameField = itemsElementNameList.ToArray();
				}
			}

			return tgFText;
		}


		/// <summary>
		/// Converts the contents of the <see cref="T:GaebXmlData.tgFText"/> to HTML and enumerates through each of them.
		/// </summary>
		public List<MarkupElement> MarkupElements(InfoClass parentInfo)
		{
			List<MarkupElement> list = new List<MarkupElement>();
			if (Items != null)                                                 // item is object because textlines contain mixed types
			{
				// index runs in step with Items so the string case can look up the element name at
				// the same position.
				int index = 0;
				foreach (object item in Items)
				{
					// Each known element produces its own markup elements; they are appended in
					// item order.
					if (item is tgImage)
					{
						list.AddRange((item as tgImage).MarkupElements(parentInfo));
					}
					else if (item is tgdiv)
					{
						list.AddRange((item as tgdiv).MarkupElements(parentInfo));
					}
					else if (item is tgol)
					{
						list.AddRange((item as tgol).MarkupElements(parentInfo));
					}
					else if (item is tgp)
					{
						list.AddRange((item as tgp).MarkupElements(parentInfo));
					}
					else if (item is tgspan)
					{
						list.AddRange((item as tgspan).MarkupElements(parentInfo));
					}
					else if (item is tgtable)
					{
						list.AddRange((item as tgtable).MarkupElements(parentInfo));
					}
					else if (item is tgul)
					{
						list.AddRange((item as tgul).MarkupElements(parentInfo));
					}
					else if (item is tgTextComplement)
					{
						list.AddRange((item as tgTextComplement).MarkupElements(parentInfo));
					}
					else if (item is string)
					{
						MarkupElement markupElement = new MarkupElement(ElementType.br);
						// A string item is a line break unless its name in the same slot is page,
						// e.g. names [p, page] make Items[1] a page break (pbr); a missing or
						// shorter name array falls back to br.
						if (ItemsElementName != null && ItemsElementName.Length > index && ItemsElementName[index] == ItemsChoiceType.page)
						{
							markupElement = new MarkupElement(ElementType.pbr);
						}
						list.Add(markupElement);
					}
					else
					{
						// something strange
						string message = string.Format("Position \"{0}\" enthält ein nicht zulässiges Objekt im Text: \"{1}\"", parentInfo.OZ, item.GetType().FullName);
						parentInfo.LoadStats.AddWarning(message);
						ParserGlobals.Instance.FileLog.Log(LogLevel.Warning, "tgFText::MarkupElements()", message);
					}
					index++;
				}
			}
			return list;
		}





		/// <summary>
		/// Konvertiert den Inhalt von GaebXmlData.tgFText in einen Text und zählt durch. 
		/// </summary>
		public List<string> Strings(LoadStatistics loadStatistics, tMessageSource messageSource, tgspan.SuppressStrikeThrough suppressStrikeThrough)
		{
			// Flat line list in which "<br>" marks a line break; the list is later wrapped by
			// StringHelper.StringListConversion in the export helpers.
			List<string> result = new List<string>();

			if (Items != null)                                                 // item is object because textlines contain mixed types
			{
				foreach (object item in Items)
				{
					if (item is tgImage)
					{
						// Images cannot be shown as text, so a placeholder is written and the
						// removal is counted.
						result.Add("<Grafik fehlt>");
						loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
					}
					else if (item is tgdiv)
					{
						result.AddRange((item as tgdiv).Strings(loadStatistics, messageSource));
					}
					else if (item is tgol)
					{
						result.AddRange((item as tgol).Strings(null, loadStatistics, messageSource));
					}
					else if (item is tgp)
					{
						// Paragraphs are framed by "<br>" without doubling: with result ["a"] and
						// a paragraph giving ["b"], the list becomes ["a","<br>","b","<br>"]; an
						// empty result gets no leading break.
						if ((result.Count > 0) && (result.Last() != "<br>"))
						{
							result.Add("<br>");
						}
						result.AddRange((item as tgp).Strings(loadStatistics, messageSource, suppressStrikeThrough));
						if ((result.Count > 0) && (result.Last() != "<br>"))
						{
							result.Add("<br>");
						}
					}
					else if (item is tgspan)
					{
						// A null span result, for example when its strike-through text is
						// suppressed, adds nothing.
						string temp = (item as tgspan).String(loadStatistics, messageSource, suppressStrikeThrough);
						if (temp != null)
						{
							result.Add(temp);
						}
					}
					else if (item is tgtable)
					{
						result.AddRange((item as tgtable).Strings(loadStatistics, messageSource));
						// The table counter is raised only in SuppressAndCount mode, so plain
						// Suppress calls do not count tables twice.
						if (suppressStrikeThrough == tgspan.SuppressStrikeThrough.SuppressAndCount)
						{
							loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsTableRemoved);
						}
					}
					else if (item is tgul)
					{
						result.AddRange((item as tgul).Strings(null, loadStatistics, messageSource));
					}
					else if (item is tgTextComplement)
					{
						result.AddRange((item as tgTextComplement).Strings(loadStatistics, messageSource));
					}
					else if (item is String)
					{
						result.Add("<br>");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Konvertiert den Inhalt von GaebXmlData.tgFText in einen Text, erweitert das Item und zählt durch. 
		/// </summary>
		public tgTextComplementKind? GetD83Export(GAEB90ExportNode itemNode, LoadStatistics loadStatistics, tMessageSource messageSource)
		{
			// Returns the kind of the last text complement seen, except that Bidder sticks once
			// reached, e.g. Owner then Bidder gives Bidder, and Bidder then Owner also gives
			// Bidder; it stays null if there is no complement.
			tgTextComplementKind? result = null;
			try
			{
				if (Items != null)                                                 // item is object because textlines contain mixed types
				{
					// Text of simple items is buffered here and written to itemNode only when
					// flushed by StringsToD83, so output order follows item order.
					List<string> result1 = new List<string>();
					foreach (object item in Items)
					{
						if (item is tgImage)
						{
							result1.Add("<Grafik fehlt>");
							loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
						}
						else if (item is tgdiv)
						{
							result1.AddRange((item as tgdiv).Strings(loadStatistics, messageSource));
						}
						else if (item is tgol)
						{
							result1.AddRange((item as tgol).Strings(null, loadStatistics, messageSource));
						}
						else if (item is tgp)
						{
							tgp tgp = item as tgp;
							// The buffered text is flushed before the paragraph writes its own
							// lines, so earlier text stays in front of it.
							StringsToD83(itemNode, loadStatistics, result1);
							tgp.GetD83Export(itemNode, loadStatistics, messageSource);
						}
						else if (item is tgspan)
						{
							// Strike-through text in spans is suppressed here and not counted.
							string temp = (item as tgspan).String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
							if (temp != null)
							{
								result1.Add(temp);
							}
						}
						else if (item is tgtable)
						{
							result1.AddRange((item as tgtable).Strings(loadStatistics, messageSource));
						}
						else if (item is tgul)
						{
							result1.AddRange((item as tgul).Strings(null, loadStatistics, messageSource));
						}
						else if (item is tgTextComplement)
						{
							tgTextComplement tgTextComplement = item as tgTextComplement;
							// The buffered text is flushed first so the complement lines follow
							// the text that precedes them.
							StringsToD83(itemNode, loadStatistics, result1);
							if (result == null || result != tgTextComplementKind.Bidder)
							{
								result = tgTextComplement.Kind;
							}
							// Complement lines are produced at a width of 55, the same width
							// StringsToD83 uses for full text.
							List<TextComplementLine> textComplementLines = tgTextComplement.TextComplements(loadStatistics, messageSource, 55, false);
							if (textComplementLines != null && textComplementLines.Count > 0)
							{
								foreach (TextComplementLine textComplementLine in textComplementLines)
								{
									// Owner complements are written with type "B", all other kinds
									// with "A".
									string textComplementType = tgTextComplement.Kind == tgTextComplementKind.Owner ? "B" : "A";
									itemNode.AddTextComplementLine(textComplementLine.Id, textComplementLine.Content, textComplementType);
								}
							}
						}
						else if (item is String)
						{
							result1.Add("<br>");
						}
					}
					// A final flush writes any text that follows the last paragraph or complement.
					StringsToD83(itemNode, loadStatistics, result1);
				}
			}
			catch (Exception e)
			{
				ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgFText::GetGAEB90Export", e);
				loadStatistics.AddFatalError("Exception");
				string message = "Fehler beim Exportieren einer D83\n" + e.Message;
				loadStatistics.AddFatalError(message);
				tMessage ex = new tMessage("E1122", "GAEB_DA_XML.Convert",
					"GaebXmlData.tgFText", "GetD83Export()", "Error", "Exception",
					message,
					messageSource);
				loadStatistics.MessagesAward.AddError(ex);
			}
			return result;
		}

		/// <summary>
		/// Konvertiert den Inhalt von GaebXmlData.tgFText in einen Text und zählt durch. 
		/// </summary>
		public static void StringsToD83(GAEB90ExportNode itemNode, LoadStatistics loadStatistics, List<string> strings)
		{
			// An empty list is a no-op; otherwise the strings are wrapped to 55 characters, each
			// line is added as full text, and the list is cleared so the caller can keep using it
			// as a buffer.
			if (strings.Count > 0)
			{
				List<string> stringList = StringHelper.StringListConversion(strings, 55, loadStatistics);
				foreach (string line in stringList)
				{
					itemNode.AddFullTextLine(line);
				}
				strings.Clear();
			}
		}

		/// <summary>
		/// Reduziert den Inhalt von GaebXmlData.tgFText. 
		/// </summary>
		public tgFText GetReducedXML(LoadStatistics loadStatistics, tMessageSource messageSource)
		{
			// A new instance is always returned; when Items is null it has null arrays like the
			// default constructor.
			tgFText tgFText = new tgFText();
			if (Items != null)                                                 // item is object because textlines contain mixed types
			{
				List<object> itemsList = new List<object>();
				List<ItemsChoiceType> itemsElementNameList = new List<ItemsChoiceType>();

				foreach (object item in Items)
				{
					if (item is tgImage)
					{
						// Images are replaced by a placeholder span and counted as removed.
						itemsList.Add(tgspan.NewSpan("<Grafik fehlt>"));
						itemsElementNameList.Add(ItemsChoiceType.span);
						loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
					}
					else if (item is tgdiv)
					{
						// A div is flattened into this text: only its string breaks, images (as
						// placeholders) and spans are kept; other child types are dropped.
						if (((tgdiv)item).Items != null)
						{
							foreach (object obj in ((tgdiv)item).Items)
							{
								if (obj is string)
								{
									itemsList.Add(obj as string);
									itemsElementNameList.Add(ItemsChoiceType.br);
								}
								else if (obj is tgImage)
								{
									itemsList.Add(tgspan.NewSpan("<Grafik fehlt>"));
									itemsElementNameList.Add(ItemsChoiceType.span);
									loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
								}
								else if (obj is tgspan)
								{
									itemsList.Add(new tgspan((tgspan)obj));
									itemsElementNameList.Add(ItemsChoiceType.span);
								}
							}
						}
					}
					else if (item is tgol)
					{
						// Lists and tables lose their structure and become one paragraph built
						// from their text lines.
						itemsList.Add(new tgp((item as tgol).Strings(null, loadStatistics, messageSource)));
						itemsElementNameList.Add(ItemsChoiceType.p);
					}
					else if (item is tgp)
					{
						// Paragraphs reduce themselves recursively and keep their p name.
						itemsList.Add((item as tgp).GetReducedXml(loadStatistics, messageSource));
						itemsElementNameList.Add(ItemsChoiceType.p);
					}
					else if (item is tgspan)
					{
						string temp = (item as tgspan).String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
						if (temp != null)
						{
							itemsList.Add(tgspan.NewSpan(temp));
							itemsElementNameList.Add(ItemsChoiceType.span);
						}
					}
					else if (item is tgtable)
					{
						itemsList.Add(new tgp((item as tgtable).Strings(loadStatistics, messageSource)));
						itemsElementNameList.Add(ItemsChoiceType.p);
						loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsTableRemoved);
					}
					else if (item is tgul)
					{
						itemsList.Add(new tgp((item as tgul).Strings(null, loadStatistics, messageSource)));
						itemsElementNameList.Add(ItemsChoiceType.p);
					}
					else if (item is tgTextComplement && (item as tgTextComplement).Kind == tgTextComplementKind.Owner)
					{
						itemsList.Add(new tgp((item as tgTextComplement).Strings(loadStatistics, messageSource)));
						itemsElementNameList.Add(ItemsChoiceType.p);
					}
					else if (item is string)
					{
						// Break strings are re-added under the br name, even when the source slot
						// was named page.
						itemsList.Add(item as string);
						itemsElementNameList.Add(ItemsChoiceType.br);
					}
				}
				// Both arrays are built in the same steps, so the reduced items and names stay
				// aligned.
				tgFText.itemsField = itemsList.ToArray();
				tgFText.itemsElementNameField = itemsElementNameList.ToArray();
				tgFText.textWidthField = null;
			}
			return tgFText;
		}


		/// <summary>
		/// Liefert alle Bieterzusätze von GaebXmlData.tgFText. 
		/// </summary>
		public List<tgTextComplement> GetBidderTextComplements(LoadStatistics loadStatistics, tMessageSource messageSource)
		{
			// Collects the complements that the paragraphs report, plus reduced copies of
			// Owner-kind complements placed directly in the text.
			List<tgTextComplement> result = new List<tgTextComplement>();
			if (Items != null)                                                 // item is object because textlines contain mixed types
			{
				foreach (object item in Items)
				{
					if (item is tgp)
					{
						List<tgTextComplement> textComplements = (item as tgp).GetBidderTextComplements(loadStatistics, messageSource);
						if (textComplements.Count > 0)
						{
							result.AddRange(textComplements);
						}
					}
					else if (item is tgTextComplement && (item as tgTextComplement).Kind == tgTextComplementKind.Owner)
					{
						result.Add((item as tgTextComplement).GetReducedXML(loadStatistics, messageSource));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Konvertiert den Inhalt von GaebXmlData.tgFText in einen Text. 
		/// </summary>
		public List<string> GetGAEB90ExportTextLines(int lineLength, LoadStatistics loadStatistics, tMessageSource messageSource)
		{
			// Flattens with strike-through suppressed and not counted, then wraps the strings to
			// lineLength.
			return StringHelper.StringListConversion(Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress), lineLength, loadStatistics);
		}

		/// <summary>
		/// Konvertiert den Inhalt von GaebXmlData.tgFText in einen Text. 
		/// </summary>
		public string GetFirstLine(int lineLength, LoadStatistics loadStatistics, tMessageSource messageSource)
		{
			// Null when the text yields no line at all.
			string result = null;
			// SuppressAndCount means this call also raises the statistics counters for suppressed
			// spans and tables.
			List<string> lines = StringHelper.StringListConversion(Strings(loadStatistics, messageSource, 
				tgspan.SuppressStrikeThrough.SuppressAndCount), lineLength, loadStatistics);
			if (lines.Count > 0)
			{
				result = lines.First();
			}
			return result;
		}

		/// <summary>
		/// Determines whether this instance wants merge.
		/// </summary>
		/// <returns><c>true</c> if this instance wants merge; otherwise, <c>false</c>.</returns>
		public bool WantMerge()
		{
			// True as soon as one paragraph or direct text complement wants merging; other item
			// types are ignored.
			bool result = false;
			if (Items != null)
			{
				foreach (object item in Items)
				{
					if (item is tgp)
					{
						if ((item as tgp).WantMerge())
						{
							result = true;
							break;
						}
					}
					else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Determines whether this instance has bidder complement the specified sID.
		/// </summary>
		/// <param name="sID">S identifier.</param>
		/// <returns><c>true</c> if this instance has bidder complement the specified sID; otherwise, <c>false</c>.</returns>
		public bool HasBidderComplement(string sID)
		{
			// Searches paragraphs and direct text complements in item order and stops at the first
			// match for sID.
			bool result = false;
			if (Items != null)
			{
				foreach (object item in Items)
				{
					if (item is tgp)
					{
						if ((item as tgp).HasBidderComplement(sID))
						{
							result = true;
							break;
						}
					}
					else
					{
						tgTextComplement textComplement = item as tgTextComplement;
						if (textComplement != null && textComplement.HasBidderComplement(sID))
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the bidder complement.
		/// </summary>
		/// <returns>The bidder complement.</returns>
		/// <param name="sID">S identifier.</param>
		public tgTextComplement GetBidderComplement(string sID)
		{
			// Returns the first complement matching sID in item order, or null when there is none.
			tgTextComplement result = null;
			if (Items != null)
			{
				foreach (object item in Items)
				{
					tgp p = item as tgp;
					if (p != null)
					{
						if (p.HasBidderComplement(sID))
						{
							// The lookup is passed on to the paragraph that was found.
							result = p.GetBidderComplement(sID);
							break;
						}
					}
					else
					{
						tgTextComplement textComplement = item as tgTextComplement;
						if (textComplement != null && textComplement.HasBidderComplement(sID))
						{
							result = textComplement;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// True if any paragraph or direct complement both wants merging and is already filled; the
		/// WantMerge check comes first, so filled items that do not want merging are not counted.
		/// </summary>
		public bool BidderComplementIsFilled()
		{
			bool result = false;
			if (Items != null)
			{
				foreach (object item in Items)
				{
					if (item is tgp)
					{
						if ((item as tgp).WantMerge() && (item as tgp).BidderComplementIsFilled())
						{
							result = true;
							break;
						}
					}
					else if (item is tgTextComplement && (item as tgTextComplement).WantMerge() && (item as tgTextComplement).BidderComplementIsFilled())
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns all Zusätze as text.
		/// </summary>
		/// <returns>The bidder complements.</returns>
		public List<TextComplementLine> BidderComplements(LoadStatistics loadStatistics, tMessageSource messageSource)
		{
			// Collects the complement lines of every item that wants merging and is filled, in
			// item order.
			List<TextComplementLine> result = new List<TextComplementLine>();
			if (Items != null)
			{
				foreach (object item in Items)
				{
					if (item is tgp)
					{
						if ((item as tgp).WantMerge() && (item as tgp).BidderComplementIsFilled())
						{
							result.AddRange((item as tgp).BidderComplements(loadStatistics, messageSource));
						}
					}
					else if (item is tgTextComplement && (item as tgTextComplement).WantMerge() && (item as tgTextComplement).BidderComplementIsFilled())
					{
						result.AddRange((item as tgTextComplement).BidderComplements(loadStatistics, messageSource));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Requires Items to be non-null. Only items that want merging are checked; the result is
		/// that of the last one checked, the loop stops at the first invalid one, and it is false
		/// when no item wants merging.
		/// </summary>
		public bool HasValidContent()
		{
			bool result = false;
			foreach (object item in Items)
			{
				if (item is tgp)
				{
					if ((item as tgp).WantMerge())
					{
						result = (item as tgp).HasValidContent();
						if (!result)
						{
							break;
						}
					}
				}
				else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
				{
					result = (item as tgTextComplement).HasValidContent();
					if (!result)
					{
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sums the paragraph counts and adds 1 for each direct complement that wants merging;
		/// requires Items to be non-null.
		/// </summary>
		public int CountBidderTextComplements()
		{
			int result = 0;
			foreach (object item in Items)
			{
				if (item is tgp)
				{
					result += (item as tgp).CountBidderTextComplements();
				}
				else if (item is tgTextComplement)
				{
					result += (item as tgTextComplement).WantMerge() ? 1 : 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the first item that wants merging, even if its paragraph returns null, and does
		/// not search further.
		/// </summary>
		public string IdOfFirstBidderComplement()
		{
			string result = null;
			foreach (object item in Items)
			{
				if (item is tgp && (item as tgp).WantMerge())
				{
					result = (item as tgp).IdOfFirstBidderComplement();
					break;
				}
				else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
				{
					result = (item as tgTextComplement).MarkLbl;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Ids in item order; a direct complement contributes its MarkLbl.
		/// </summary>
		public List<string> IdsOfBidderComplements()
		{
			List<string> result = new List<string>();
			foreach (object item in Items)
			{
				if (item is tgp && (item as tgp).WantMerge())
				{
					result.AddRange((item as tgp).IdsOfBidderComplements());
				}
				else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
				{
					result.Add((item as tgTextComplement).MarkLbl);
				}
			}
			return result;
		}

		/// <summary>
		/// Merges the specified x84TextComplement.
		/// </summary>
		/// <returns><c>true</c>, if it merged, <c>false</c> otherwise.</returns>
		/// <param name="x84TextComplement">x84 text complement.</param>
		public bool Merge(tgTextComplement x84TextComplement, bool ignoreId, LoadStatistics loadStatistics)
		{
			// Merges into at most one item: the first that wants merging and either matches the
			// complement's MarkLbl or is accepted through ignoreId.
			bool result = false;
			foreach (object item in Items)
			{
				if (item is tgp && (item as tgp).WantMerge())
				{
					// With ignoreId the very first item that wants merging takes the complement,
					// whatever its id.
					if (ignoreId || (item as tgp).HasBidderComplement(x84TextComplement.MarkLbl))
					{
						result = (item as tgp).Merge(x84TextComplement, ignoreId, loadStatistics);
						break;
					}
				}
				else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
				{
					if (ignoreId || (item as tgTextComplement).HasBidderComplement(x84TextComplement.MarkLbl))
					{
						result = (item as tgTextComplement).Merge(x84TextComplement, loadStatistics);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Merges the specified bieterangaben.
		/// </summary>
		/// <returns><c>true</c>, if it merged, <c>false</c> otherwise.</returns>
		/// <param name="bieterangaben">Bieterangaben.</param>
		public bool Merge(List<Bieterangabe> bieterangaben)
		{
			// Every item that wants merging is merged, not just the first; the result is set again
			// by each such item, so a later item decides the return value.
			bool result = false;
			foreach (object item in Items)
			{
				if (item is tgp && (item as tgp).WantMerge())
				{
					result = (item as tgp).Merge(bieterangaben);
				}
				else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
				{
					// A direct complement gets the first entry not yet taken, or null when all
					// entries are taken.
					Bieterangabe found = bieterangaben.FirstOrDefault(a => a.Taken == false);
					(item as tgTextComplement).Merge(found);
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Removes all Zusätze from item and returns them.
		/// </summary>
		/// <returns>The separated text complements.</returns>
		/// <param name="reduced">If set to <c>true</c> a reduced file is generated.</param>
		public List<tgTextComplement> Separate(bool reduced)
		{
			// Gathers the complements separated from all items that want merging, in item order.
			List<tgTextComplement> result = new List<tgTextComplement>();
			foreach (object item in Items)
			{
				if (item is tgp && (item as tgp).WantMerge())
				{
					List<tgTextComplement> myResult = (item as tgp).Separate(reduced);
					if (myResult.Count > 0)
					{
						result.AddRange(myResult);
					}
				}
				else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
				{
					result.Add((item as tgTextComplement).Separate(reduced));
				}
			}
			return result;
		}



		/// <summary>
		/// Alle Preise im Paramter mit 0.00 füllen.
		/// </summary>
		/// <param name="loadStatistics">Statistiken.</param>
		public int ZeroPrices(LoadStatistics loadStatistics)
		{
			// Not a count: returns 1 if at least one item that wants merging had its prices
			// zeroed, else 0.
			int count = 0;
			foreach (object item in Items)
			{
				if (item is tgp && (item as tgp).WantMerge())
				{
					(item as tgp).ZeroPrices(loadStatistics);
					count = 1;
				}
				else if (item is tgTextComplement && (item as tgTextComplement).WantMerge())
				{
					(item as tgTextComplement).ZeroPrices(loadStatistics);
					count = 1;
				}
			}
			return count;
		}

		/// <summary>
		/// XmlChoiceIdentifier makes the serializer pick each element name from ItemsElementName at
		/// the same index; br and page both map to string, so only the name array tells them apart.
		/// </summary>
		[XmlElement("Image", typeof(tgImage))]
		[XmlElement("br", typeof(string), DataType = "normalizedString")]
		[XmlElement("div", typeof(tgdiv))]
		[XmlElement("ol", typeof(tgol))]
		[XmlElement("p", typeof(tgp))]
		[XmlElement("page", typeof(string), DataType = "normalizedString")]
		[XmlElement("span", typeof(tgspan))]
		[XmlElement("table", typeof(tgtable))]
		[XmlElement("ul", typeof(tgul))]
		[XmlElement("TextComplement", typeof(tgTextComplement))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items
		{
			get
			{
				return itemsField;
			}
			set
			{
				itemsField = value;
			}
		}

		/// <summary>
		/// XmlIgnore keeps the name array out of the XML; it exists only to drive the choice of
		/// element names for Items.
		/// </summary>
		[XmlElement("ItemsElementName")]
		[XmlIgnore]
		public ItemsChoiceType[] ItemsElementName
		{
			get
			{
				return itemsElementNameField;
			}
			set
			{
				itemsElementNameField = value;
			}
		}

		/// <summary>
		/// Serialized as a normalizedString attribute; every builder in this class leaves it null,
		/// and only the copy constructor copies it.
		/// </summary>
		[XmlAttribute(DataType = "normalizedString")]
		public string textWidth
		{
			get
			{
				return textWidthField;
			}
			set
			{
				textWidthField = value;
			}
		}
	}
}
