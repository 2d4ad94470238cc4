/*
 * Walks the item list of a quantity determination to give every item its position number (OZ) from
 * a shared prefix, and reads back the first item's normalized number. BuildOZ hands the same
 * prefix to each item's tgItemQD.BuildOZ and combines the returned DoubleInt pairs with
 * DoubleInt's addition operator. An item whose call throws is logged and skipped. IdOfFirstItem
 * only has a value after BuildOZ has run, because the numbers are stored on the items there.
 */
using System;
using System.Xml.Serialization;
using GaebXmlData;
using FenveLin;
using FenveLin.Tools;

namespace GaebXmlX31Data
{
	/// <remarks/>
	[System.SerializableAttribute()]
	public class tgItemlistQD
	{
        private tgItemQD[] itemField;

        [XmlElement("Item")]
        public tgItemQD[] Item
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

        public DoubleInt BuildOZ(String ozPart, String normalizedOzPart)
        {
            DoubleInt addOne = new DoubleInt();

            if (this.Item != null)
            {
                foreach (Object item in this.Item)
                {
                    String ozPartForElement = ozPart;
                    String normalizedOzPartForElement = normalizedOzPart;

                    if (item is tgItemQD)
                    {
                        try
                        {
                            addOne += ((tgItemQD)item).BuildOZ(ozPartForElement, normalizedOzPartForElement);
                        }
                        catch (Exception ex)
                        {
                            ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItemListQD::BuildOZ()", ex);
                        }
                    }
                    else
                    {
                        // Item is typed tgItemQD[], so this branch is reached for null array
                        // entries, which are reported and skipped.
                        StringHelper.ShowError("Falsches Objekt in tgItemList", ErrorLevel.Error, ErrorAudience.Internal);  
                    }
                    
                }
            }

            return addOne;
        }

        [XmlIgnore] // just to attach an additional property
        public String IdOfFirstItem
        {
            get
            {
                String id = null;

                if (Item != null)
                {
                    foreach (var item in Item)
                    {
                        if (item is tgItemQD)
                        {
                            // Takes the stored normalized OZ of the first non-null item, which is
                            // still null if BuildOZ has not run; a null list also gives null.
                            id = ((tgItemQD)item).GetNormalizedOz();
                            break;
                        }
                    }
                }

                return id;
            }
        }
    }
}
