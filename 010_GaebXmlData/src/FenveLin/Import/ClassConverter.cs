/*
 * Converts a GAEB90 root node into a HeaderData, or returns null when the node is null. Text
 * fields are trimmed, the project name list is split into a label and description lines, and the
 * two addresses carry only a name. Each date is parsed into a value with a matching Specified
 * flag. All other header fields are set to null, MinValue or a fixed enum value with Specified
 * false.
 */
using GaebXmlData;
using System;

namespace FenveLin.Import
{
    public static class ClassConverter
    {
        //converts GAEB90RootNode into HeaderData
        public static HeaderData ToHeaderData(this GAEB90RootNode rootNode)
        {
            HeaderData headerData = null;
            if (rootNode != null)
            {
                headerData = new HeaderData();

                string lblLv = rootNode.LVName();
                if (lblLv != null)
                {
                    // TrimEnd with an empty array removes only trailing whitespace, so leading
                    // spaces in the name stay.
                    headerData.NameLv = lblLv.TrimEnd(Array.Empty<char>());
                }

                // the first project name is the project label, the following ones form the description
                var projNames = rootNode.ProjNames();
                if (projNames != null && projNames.Count > 0)
                {
                    string lblPrj = projNames[0];
                    if (lblPrj != null)
                    {
                        headerData.LblPrj = lblPrj.TrimEnd(Array.Empty<char>());
                    }
                }

                System.Collections.Generic.List<string> itemList = new System.Collections.Generic.List<string>();
                // For example, ["P1", "  Road  ", "", null, "Bridge"] gives LblPrj "P1" and
                // Descrip ["Road", "Bridge"]. Null, empty and all-whitespace entries are dropped.
                for (int i = 1; projNames != null && i < projNames.Count; i++)
                {
                    string desc = projNames[i];
                    if (desc != null && desc.Length > 0)
                    {
                        desc = desc.Trim();
                        if (desc.Length > 0)
                        {
                            itemList.Add(desc);
                        }
                    }
                }

                if (itemList.Count > 0)
                {
                    headerData.Descrip = itemList.ToArray();
                }
                else
                {
                    // No usable description gives null rather than an empty array.
                    headerData.Descrip = null;
                }

                // Address
                string name = rootNode.OwnAddress();
                // Only Name1 comes from the node, trimmed, and street, postal code and city are
                // empty strings. A null, empty or all-whitespace name gives no address at all.
                if (name != null && name.Length > 0)
                {
                    name = name.Trim();
                    if (name.Length > 0)
                    {
                        headerData.OwnAddress = new Address();
                        headerData.OwnAddress.Name1 = name;
                        headerData.OwnAddress.Street = "";
                        headerData.OwnAddress.PCode = "";
                        headerData.OwnAddress.City = "";
                    }
                    else
                    {
                        headerData.OwnAddress = null;
                    }
                }
                else
                {
                    headerData.OwnAddress = null;
                }
                // Requester, construction site and notification addresses are never filled from
                // the node.
                headerData.RequesterAddresses = null;

                string ctrName = rootNode.CtrAddress();
                if (ctrName != null && ctrName.Length > 0)
                {
                    ctrName = ctrName.Trim();
                    if (ctrName.Length > 0)
                    {
                        headerData.CTRAddress = new Address();
                        headerData.CTRAddress.Name1 = ctrName;
                        headerData.CTRAddress.Street = "";
                        headerData.CTRAddress.PCode = "";
                        headerData.CTRAddress.City = "";
                    }
                    else
                    {
                        headerData.CTRAddress = null;
                    }
                }
                else
                {
                    headerData.CTRAddress = null;
                }
                headerData.CnstSiteAddresses = null;
                headerData.NotifSiteAddresses = null;

                // The category values are set, but their Specified flags stay false.
                headerData.Cat = VergabeartTyp.OpenCall;
                headerData.CatSpecified = false;
                headerData.SpecialCat = BesondereVergabeartTyp.Maint;
                headerData.SpecialCatSpecified = false;

                string currency = rootNode.Currency();
                if (currency != null)
                {
                    headerData.Currency = currency.TrimEnd(Array.Empty<char>()); ;
                }

                string currencyLong = rootNode.CurrencyLong();
                if (currencyLong != null)
                {
                    headerData.CurrencyLong = currencyLong.TrimEnd(Array.Empty<char>());
                }

                // Dates
                headerData.BidDate = DateTime.MinValue;
                headerData.BidDateSpecified = false;

                {
                    string strBidDate = rootNode.LVDate();
                    if (strBidDate != null && strBidDate.Trim().Length > 0)
                    {
                        string cleanDate = strBidDate.Trim();
                        DateTime dateResult = DateTime.MinValue;
                        if (DateTime.TryParse(cleanDate, out dateResult))
                        {
                            headerData.BidDate = dateResult;
                            headerData.BidDateSpecified = true;
                        }
                        else
                        {
                            headerData.BidDate = DateTime.MinValue;
                            headerData.BidDateSpecified = false;
                        }
                    }
                }

                string strOpenDate = rootNode.OpenDate();
                DateTime result1 = DateTime.MinValue;
                // Unlike the bid date, the opening date is parsed without trimming first.
                if (strOpenDate != null && DateTime.TryParse(strOpenDate, out result1))
                {
                    headerData.OpenDate = result1;
                    headerData.OpenDateSpecified = true;
                }
                else
                {
                    headerData.OpenDate = DateTime.MinValue;
                    headerData.OpenDateSpecified = false;
                }

                // The opening time is read only when the opening date parsed. Otherwise it stays
                // unspecified even if the node has a time.
                if (headerData.OpenDateSpecified)
                {
                    string strOpenTime = rootNode.OpenTime();
                    DateTime result = DateTime.MinValue;
                    if (strOpenTime != null && DateTime.TryParse(strOpenTime, out result))
                    {
                        headerData.OpenTime = result;
                        headerData.OpenTimeSpecified = true;
                    }
                    else
                    {
                        headerData.OpenTime = DateTime.MinValue;
                        headerData.OpenTimeSpecified = false;
                    }
                }
                else
                {
                    headerData.OpenTime = DateTime.MinValue;
                    headerData.OpenTimeSpecified = false;
                }

                string strEvalEnd = rootNode.EvalEnd();
                DateTime result2 = DateTime.MinValue;
                if (strEvalEnd != null && DateTime.TryParse(strEvalEnd, out result2))
                {
                    headerData.EvalEnd = result2;
                    headerData.EvalEndSpecified = true;
                }
                else
                {
                    headerData.EvalEnd = DateTime.MinValue;
                    headerData.EvalEndSpecified = false;
                }

                // The submission location and construction period are always cleared.
                headerData.SubmLoc = null;
                headerData.CnstStart = DateTime.MinValue;
                headerData.CnstStartSpecified = false;
                headerData.CnstEnd = DateTime.MinValue;
                headerData.CnstEndSpecified = false;
            }

            return headerData;
        }
    }
}
