/*
 * Adds display markup for the notification site with the same layout as the construction site. The
 * caption table gains a name row only for a non-empty NotifSiteName, then the address rows, and
 * each AddText entry is appended after the table in array order.
 */
using System.Collections.Generic;
using FenveLin;
using FenveLin.DataObjects;

namespace GaebXmlData
{
    public partial class tgNotifSite : IXml2Markup
    {
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> markupElementList = new List<MarkupElement>();
            MarkupElement markupElement = TableElementBuilder.TwoColumnsTable();
            markupElementList.Add(markupElement);
            MarkupElement child1 = TableElementBuilder.Row(TableElementBuilder.Cell("Informationen zum Benachrichtigungsort:", null, "font-size:large;font-weight:bold;"), TableElementBuilder.Cell(content: ""));
            markupElement.Children.Add(child1);
            // A null or empty name adds no row, while the caption row and table are always
            // present.
            if (NotifSiteName != null && NotifSiteName.Length != 0)
            {
                MarkupElement child2 = TableElementBuilder.Row((MarkupElement)TableElementBuilder.Cell("Name:"), TableElementBuilder.Cell(NotifSiteName));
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
    }
}
