/*
 * Holds the bill of quantities of a quantity-determination document and builds ordinal numbers
 * over its tree. tgBoQQD.BuildOZ passes the prefix to its body, and tgBoQBodyQD.BuildOZ visits
 * each category or item list in document order. It hands each one the prefix it received and adds
 * up the DoubleInt values they return.
 */
using System.Xml;
using System.Xml.Serialization;
using GaebXmlData;
using System.CodeDom.Compiler;



namespace GaebXmlX31Data
{  
    [System.Serializable]
public class tgBoQBodyQD {
    
    private object[] itemsField;
    
    /// <summary>
    /// These two attributes let one array hold BoQCtgy and Itemlist children mixed together, in
    /// document order, each read as its mapped type.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("BoQCtgy", typeof(tgBoQCtgyQD))]
    [System.Xml.Serialization.XmlElementAttribute("Itemlist", typeof(tgItemlistQD))]
    public object[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }

    public FenveLin.DoubleInt BuildOZ(string ozPart, string normalizedOzPart)
    {
        // Starts from a new DoubleInt, so a body with null or no items yields that value rather
        // than null.
        FenveLin.DoubleInt l = new FenveLin.DoubleInt();
        if (this.Items != null && this.Items.Length > 0)
        {
            object[] items = this.Items;

            for (int i = 0; i < items.Length; i++)
            {
                object o = items[i];

                if (o is tgBoQCtgyQD)
                {
                    // Each sibling gets the parent's unchanged prefix; a category under prefix 01
                    // with RNoPart 02 sets its own ordinal to 01.02 for its children.
                    string p = ozPart;
                    l = l + ((tgBoQCtgyQD)o).BuildOZ(p, normalizedOzPart);
                }
                else if (o is tgItemlistQD)
                {
                    string n = ozPart;
                    l = l + ((tgItemlistQD)o).BuildOZ(n, normalizedOzPart);
                }
                else
                {
                    // Any other type is reported and skipped, and the loop goes on with the rest.
                    StringHelper.ShowError("Falsches Objekt in BoQBody", ErrorLevel.Error, ErrorAudience.Internal);
                }
            }                    
        }
        return l;
    }
}

[System.SerializableAttribute()]
public class tgBoQQD {
        
    private tgBoQBkdn[] boQBkdnField;
        
    private tgCtlg ctlgField;
        
    private tgBoQBodyQD boQBodyField;
        
    private string idField;


    [System.Xml.Serialization.XmlElementAttribute("BoQBkdn")]
    public tgBoQBkdn[] BoQBkdn {
        get {
            return this.boQBkdnField;
        }
        set {
            this.boQBkdnField = value;
        }
    }
        
    public tgCtlg Ctlg {
        get {
            return this.ctlgField;
        }
        set {
            this.ctlgField = value;
        }
    }
        
    public tgBoQBodyQD BoQBody {
        get {
            return this.boQBodyField;
        }
        set {
            this.boQBodyField = value;
        }
    }
        
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }

    /// <summary>
    /// Returns null when there is no body.
    /// </summary>
    public FenveLin.DoubleInt BuildOZ(string ozPart, string normalizedOzPart)
    {
        FenveLin.DoubleInt i = null;

        if (this.BoQBody != null)
        {
            i = this.BoQBody.BuildOZ(ozPart, normalizedOzPart);
        }
        return i;
    }
}
}
