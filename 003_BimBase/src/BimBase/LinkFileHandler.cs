/*
 * Reads a link file into the Links collection. Set LinkFileName and both tags first. ReadLinkFile
 * loads the model with LinkModel_Type.LoadFromFile and lets FillEntities select entities by the
 * two tags. On success it replaces Links and returns the count. Otherwise it returns 0, leaves
 * Links unchanged and reports German error text with a caption.
 */
using System;
using System.Globalization;
using System.IO;
using LinkModel;

namespace BimBase
{
  public class LinkFileHandler
  {
    public string LinkFileName 
    { 
      get;
      set;
    }

    public string GaebLinkTag
    {
      get;
      set;
    }

    public string IfcLinkTag
    {
      get;
      set;
    }

    public LinkModel.LinkFileEntities Links
    {
      get;
      set;
    }

    /// <summary>
    /// Empty defaults avoid nulls; File.Exists on an empty name returns false, giving the "not
    /// found" message.
    /// </summary>
    public LinkFileHandler()
    {
      LinkFileName = string.Empty;
      GaebLinkTag = string.Empty;
      IfcLinkTag = string.Empty;
      Links = new LinkFileEntities();
    }


    /// <summary>
    /// errorMessage is always assigned, default-constructed when reading succeeds.
    /// </summary>
    public int ReadLinkFile(out ErrorMessage errorMessage)
    {
      int result = 0;
      errorMessage = new ErrorMessage();
      if (File.Exists(LinkFileName))
      {
        LinkModel_Type tmpModel;
        Exception exception;
        if (LinkModel_Type.LoadFromFile(LinkFileName, out tmpModel, out exception))
        {
          string errTxt;
          // A true load result with a non-null exception still counts as a read error.
          if (exception == null)
          {
            // A null model yields a null int?, and null > 0 is false, so it reports "no
            // processable links".
            if (tmpModel?.FillEntities(GaebLinkTag, IfcLinkTag) > 0)
            {
              Links = tmpModel.Entities;
              result = Links.Count;
            }
            else
            {
              errTxt = string.Format(CultureInfo.CurrentCulture, "Die Link Datei '{0}' enthält keine verarbeitbaren Links.", LinkFileName);
              errorMessage = new ErrorMessage(errTxt, "Fehler beim Öffnen der Datei");
            }
          }
          else
          {
            errTxt = string.Format(CultureInfo.CurrentCulture, "Exception: '{0}'", exception.ToString());
            errorMessage = new ErrorMessage(errTxt, "Fehler beim Lesen der Datei");
          }
        }
        else
        {
          string exceptionStr = string.Format(CultureInfo.CurrentCulture, "Die Link Datei '{0}' konnte nicht gelesen werden.", LinkFileName);
          errorMessage = new ErrorMessage(exceptionStr, "Fehler beim Öffnen der Datei");
        }
      }
      else
      {
        string exceptionStr = string.Format(CultureInfo.CurrentCulture, "Keine Link Datei '{0}' gefunden.", LinkFileName);
        errorMessage = new ErrorMessage(exceptionStr, "Fehler beim Öffnen der Datei");
      }
      return result;
    } // ReadLinkFile
  } // LinkFileHandler
} // BimBase
