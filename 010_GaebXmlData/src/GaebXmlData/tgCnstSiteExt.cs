/*
 * Adds display markup for the construction site. It builds a two-column table with a bold caption,
 * a name row when CnstSiteName is non-empty and the address rows, followed by each AddText entry
 * as separate top-level markup. SetCnstSiteName is a method form of the property setter.
 */
using System.Collections.Generic;
using FenveLin;
using FenveLin.DataObjects;

namespace GaebXmlData
{
    public partial class tgCnstSite : IXml2Markup
    {
        /// <summary>
        /// The table is always the first list element, so even a site with every field null yields
        /// one element holding only the caption row.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> markupElementList = new List<MarkupElement>();
            MarkupElement markupElement = TableElementBuilder.TwoColumnsTable();
            markupElementList.Add(markupElement);
            MarkupElement child1 = TableElementBuilder.Row(TableElementBuilder.Cell("Informationen zum Ausführungsort:", null, "font-size:large;font-weight:bold;"), TableElementBuilder.Cell(content: ""));
            markupElement.Children.Add(child1);
            if (CnstSiteName != null && CnstSiteName.Length != 0)
            {
                MarkupElement child2 = TableElementBuilder.Row((MarkupElement)TableElementBuilder.Cell("Name:"), TableElementBuilder.Cell(CnstSiteName));
                markupElement.Children.Add(child2);
            }
            if (Address != null)
                markupElement.Children.AddRange((IEnumerable<MarkupElement>)Address.MarkupElements(parentInfo));
            if (AddText != null && AddText.Length != 0)
            {
                foreach (tgAddText tgAddText in AddText)
                    markupElementList.AddRange((IEnumerable<MarkupElement>)tgAddText.MarkupElements(parentInfo));
            }
            return markupElementList;
        }

        public void SetCnstSiteName(string value)
        {
            CnstSiteName = value;
        }
    }
}
