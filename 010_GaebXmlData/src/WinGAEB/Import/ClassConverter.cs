/*
 * Maps the root of a parsed GAEB 90 tree to a HeaderData object, as an extension method. Each text
 * field is read from one of the root's accessors and trimmed, and blank values become null. Each
 * date is accepted only if DateTime.TryParse succeeds, and its Specified flag records whether it
 * was set. Fields the root does not supply are filled with defaults and marked unspecified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WinGAEB.Import
{
    public static class ClassConverter
    {
        public static HeaderData ToHeaderData(this GAEB90RootNode rootNode)
        {
            // A null root yields null rather than an empty HeaderData.
            HeaderData headerData = null;
            if (rootNode != null)
            {
                headerData = new HeaderData();
                string tmpString;
                // Only trailing spaces are removed here, whereas the description lines below are
                // trimmed on both sides.
                if ((tmpString = rootNode.LVName()) != null) { headerData.NameLv = tmpString.TrimEnd(); }
                List<string> lblPrjs = rootNode.ProjNames();
                if (lblPrjs != null && lblPrjs.Count > 0)
                {
                    // The first project name becomes the label; the remaining entries feed the
                    // description list.
                    if ((tmpString = lblPrjs[0]) != null) { headerData.LblPrj = tmpString.TrimEnd(); }
                }
                List<string> descriptions = new List<string>();
                // Starting at index 1 skips the label, and entries that are empty after trimming
                // are dropped. So ["P", " ", "A "] gives Descrip ["A"], and when nothing is left
                // Descrip is null rather than an empty array.
                for (int i = 1; lblPrjs != null && i < lblPrjs.Count; i++)
                {
                    string item = lblPrjs[i];
                    if (item != null && item.Length > 0)
                    {
                        item = item.Trim();
                        if (item.Length > 0) { descriptions.Add(item); }
                    }
                }
                if (descriptions.Count > 0) { headerData.Descrip = descriptions.ToArray(); } else { headerData.Descrip = null; }
                string ownAddress = rootNode.OwnAddress();
                if (ownAddress != null && ownAddress.Length > 0) 
                {
                    ownAddress = ownAddress.Trim();
                    if (ownAddress.Length > 0)
                    {
                        // The whole address text goes into Name1, because the accessor returns a
                        // single string. Street, postal code and city are set to empty strings.
                        headerData.OwnAddress = new Address();
                        headerData.OwnAddress.Name1 = ownAddress;
                        headerData.OwnAddress.Street = "";
                        headerData.OwnAddress.PCode = "";
                        headerData.OwnAddress.City = "";
                    }
                    else { headerData.OwnAddress = null; }
                } else { headerData.OwnAddress = null; }
                headerData.RequesterAddresses = null;
                string ctrAddress = rootNode.CtrAddress();
                if (ctrAddress != null && ctrAddress.Length > 0)
                {
                    ctrAddress = ctrAddress.Trim();
                    if (ctrAddress.Length > 0)
                    {
                        headerData.CTRAddress = new Address();
                        headerData.CTRAddress.Name1 = ctrAddress;
                        headerData.CTRAddress.Street = "";
                        headerData.CTRAddress.PCode = "";
                        headerData.CTRAddress.City = "";
                    }
                    else { headerData.CTRAddress = null; }
                } else { headerData.CTRAddress = null; }
                headerData.CnstSiteAddresses = null;
                headerData.NotifSiteAddresses = null;
                // Placeholder values; with both Specified flags false, readers of those flags
                // treat award type and special award type as not set.
                headerData.Cat = VergabeartTyp.OpenCall;
                headerData.CatSpecified = false;
                headerData.SpecialCat = BesondereVergabeartTyp.Maint;
                headerData.SpecialCatSpecified = false;
                if ((tmpString = rootNode.Currency()) != null) { headerData.Currency = tmpString.TrimEnd(); }
                if ((tmpString = rootNode.CurrencyLong()) != null) { headerData.CurrencyLong = tmpString.TrimEnd(); }
                DateTime tmpDate;
                // Defaults are set first, so a missing or blank LV date leaves BidDate at MinValue
                // and unspecified without entering the branch.
                headerData.BidDate = DateTime.MinValue;
                headerData.BidDateSpecified = false;
                if ((tmpString = rootNode.LVDate()) != null && tmpString.Trim().Length > 0)
                {
                    string tmpTrim = tmpString.Trim();
                    tmpDate = DateTime.MinValue;
                    // TryParse uses the current culture, so the same text can parse on one machine
                    // and fail on another. On failure the date falls back to MinValue and is
                    // marked unspecified.
                    if (DateTime.TryParse(tmpTrim, out tmpDate)) 
                    { 
                        headerData.BidDate = tmpDate; 
                        headerData.BidDateSpecified = true; 
                    }
                    else 
                    { 
                        headerData.BidDate = DateTime.MinValue; 
                        headerData.BidDateSpecified = false; 
                    }
                }
                if ((tmpString = rootNode.OpenDate()) != null && DateTime.TryParse(tmpString, out tmpDate)) 
                { 
                    headerData.OpenDate = tmpDate; 
                    headerData.OpenDateSpecified = true; 
                }
                else 
                { 
                    headerData.OpenDate = DateTime.MinValue; 
                    headerData.OpenDateSpecified = false; 
                }
                // The open time is read only when the open date parsed; without a date it is
                // forced to MinValue and unspecified.
                if (headerData.OpenDateSpecified)
                {
                    if ((tmpString = rootNode.OpenTime()) != null && DateTime.TryParse(tmpString, out tmpDate)) 
                    { 
                        headerData.OpenTime = tmpDate; 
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
                if ((tmpString = rootNode.EvalEnd()) != null && DateTime.TryParse(tmpString, out tmpDate)) 
                { 
                    headerData.EvalEnd = tmpDate; 
                    headerData.EvalEndSpecified = true; 
                }
                else 
                { 
                    headerData.EvalEnd = DateTime.MinValue; 
                    headerData.EvalEndSpecified = false; 
                }
                // Submission location and construction dates are not read from the root and are
                // always cleared.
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
