using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Match class for GAEB90 files
/// Provides methods for parsing
/// </summary>
public class GAEB90RootNode : GAEB90Node
{
    private int _daType;
    private int _nZA11file;
    private int _nZA21file;
    private string _ozMask;

    public int DaType
    {
        get { return _daType; }
        set { _daType = value; }
    }
    public string OzMask
    {
        get => _ozMask;
        set { _ozMask = value; }
    }
    [XmlIgnore]
    public int NZA11file
    {
        get { return _nZA11file; }
        set { _nZA11file= value; }
    }
    [XmlIgnore]
    public int NZA21file
    {
        get { return _nZA21file; }
        set { _nZA21file = value; }
    }
    public GAEB90RootNode () : base (TNode.Root)
    {}

    public virtual string Serialize ()
    {
        XmlSerializer serializer = new XmlSerializer (this.GetType ());
        MemoryStream memoryStream = new MemoryStream ();
        serializer.Serialize (memoryStream, this);
        memoryStream.Seek (0, System.IO.SeekOrigin.Begin);
        StreamReader sr = new StreamReader (memoryStream);
        return sr.ReadToEnd ();
    }

    public string Currency ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node curNode = lvNode.Children.Find (node => node.LineType == "08");
                if (curNode != null)
                {
                    retStr = curNode.Currency ();
                }

            }
        }
        return retStr;
    }
    public string CurrencyLong ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node curNode = lvNode.Children.Find (node => node.LineType == "08");
                if (curNode != null)
                {
                    retStr = curNode.CurrencyLong ();
                }

            }
        }
        return retStr;
    }
    public string LVName ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node lvNameNode = lvNode.Children.Find (node => node.LineType == "01");
                if (lvNameNode != null)
                {
                    retStr = lvNameNode.LVName ();
                }

            }
        }
        return retStr;
    }
    public List<string> ProjNames ()
    {
        List<string> retStrs = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                List<GAEB90Node> projNode = lvNode.Children.FindAll (node => node.LineType == "02");
                if (projNode != null)
                {
                    retStrs = new List<string> ();
                    foreach (GAEB90Node projRow in projNode)
                    {
                        if (projRow != null)
                        {
                            string projName = projRow.ProjName ();
                            if (projName != null)
                            {
                                retStrs.Add (projName);
                            }
                        }
                    }
                }

            }
        }
        return retStrs;
    }
    public string LVDate ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node lvDateNode = lvNode.Children.Find (node => node.LineType == "01");
                if (lvDateNode != null)
                {
                    retStr = lvDateNode.LVDate ();
                }

            }
        }
        return retStr;
    }
    public string OwnAddress ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node addrNode = lvNode.Children.Find (node => node.LineType == "03");
                if (addrNode != null)
                {
                    retStr = addrNode.OwnAddress ();
                }

            }
        }
        return retStr;
    }
    public string CtrAddress ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node addrNode = lvNode.Children.Find (node => node.LineType == "04");
                if (addrNode != null)
                {
                    retStr = addrNode.CtrAddress ();
                }

            }
        }
        return retStr;
    }
    public string OpenDate ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node lvDateNode = lvNode.Children.Find (node => node.LineType == "01");
                if (lvDateNode != null)
                {
                    retStr = lvDateNode.OpenDate ();
                }

            }
        }
        return retStr;
    }
    public string OpenTime ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node lvDateNode = lvNode.Children.Find (node => node.LineType == "01");
                if (lvDateNode != null)
                {
                    retStr = lvDateNode.OpenTime ();
                }

            }
        }
        return retStr;
    }
    public string EvalEnd ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node lvDateNode = lvNode.Children.Find (node => node.LineType == "01");
                if (lvDateNode != null)
                {
                    retStr = lvDateNode.EvalEnd ();
                }

            }
        }
        return retStr;
    }
    public string OZMask ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node ozmNode = lvNode.Children.Find (node => node.LineType == "00");
                if (ozmNode != null)
                {
                    retStr = ozmNode.OZMask ();
                }

            }
        }
        return retStr;
    }
    public string DP ()
    {
        string retStr = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node dpNode = lvNode.Children.Find (node => node.LineType == "00");
                if (dpNode != null)
                {
                    retStr = dpNode.DP ();
                }

            }
            else
            {
                retStr = string.Format ("{0:D}", _daType);
            }
        }
        return retStr;
    }

    public bool Lots ()
    {
        bool retVal = false;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                GAEB90Node lotsNode = lvNode.Children.Find (node => node.LineType == "00");
                if (lotsNode != null)
                {
                    retVal = lotsNode.Lots ();
                }

            }
        }
        return retVal;
    }
    public FenveLin.PriceSplitNames PriceSplitInfo ()
    {
        FenveLin.PriceSplitNames retVal = null;
        int namesCount = 0;
        GAEB90Node descrNode = null;
        if (this.Children != null)
        {
            GAEB90Node lvNode = this.Children.Find (node => node.Type == TNode.BeginnLV);
            if (lvNode != null && lvNode.Children != null)
            {
                descrNode = lvNode.Children.Find (node => node.LineType == "06");
                if (descrNode != null)
                {
                    namesCount = descrNode.PriceSplitCount();
                }
                else
                {
                    namesCount = 0;
                }
            }
        }
        if (namesCount > 1)
        {
            retVal = new FenveLin.PriceSplitNames (namesCount);
            retVal.Names[0] = descrNode.PriceSplitName1 ();
            retVal.Names[1] = descrNode.PriceSplitName2 ();
            if (namesCount > 2)
            {
                retVal.Names[2] = descrNode.PriceSplitName3 ();
                if (namesCount > 3)
                {
                    retVal.Names[3] = descrNode.PriceSplitName4 ();
                }
            }
        }
        else
        {
            retVal = new FenveLin.PriceSplitNames ();
        }
        return retVal;
    }
}

/// <summary>
/// Implements a Node of the GAEBDA81 Match Tree
/// </summary>
public class GAEB90Node
{
    protected TNode           _type;
    protected bool            _visible;
    protected GAEB90Node      _parent;
    protected string          _data;
    protected string          _lineType;
    private List<GAEB90Node>  _children;
    private bool              _consumed;
    private bool              _ignoreBidderTextComplementKind;

    public override string ToString ()
    {
        string retStr = _type.ToString ();
        if (_type == TNode.Zeile)
        {
            retStr += $": {_lineType}";
        }
        return retStr;
    }

    public TNode Type
    {
        get { return _type; }
        set { _type = value; }
    }

    [XmlIgnore]
    public bool Visible
    {
        get { return _visible; }
        set { _visible = value; }
    }

    [XmlIgnore]
    public GAEB90Node Parent
    {
        get { return _parent; }
        set { _parent = value; }
    }

    public string Data
    {
        get => _data;
        set
        {
            if (_data != value)
            {
                _data = value;
                if (_data != null)
                {
                    _lineType = _data.Substring (0, 2);
                }
            }
        }
    }

    public string TraversedData ()
    {
        string retStr = _data;
        if (string.IsNullOrEmpty (retStr) && _children != null)
        {
            foreach (GAEB90Node child in _children)
            {
                if (child != null)
                {
                    retStr = child.TraversedData ();
                }
                if (!string.IsNullOrEmpty (retStr))
                {
                    break;
                }
            }
        }
        return retStr;
    }

    public string LineType
    {
        get { return _lineType; }
        set { _lineType = value; }
    }
    public bool Consumed
    {
        get { return _consumed; }
        set { _consumed = value; }
    }
    public bool IgnoreBidderTextComplementKind
    {
        get { return _ignoreBidderTextComplementKind; }
        set { _ignoreBidderTextComplementKind = value; }
    }

    public GAEB90Node (TNode type)
    {
        _type = type;
        _visible = false;
        _parent = null;
        _children = new List<GAEB90Node> ();
        _data = null;
        _consumed = false;
        _ignoreBidderTextComplementKind = false;
    }

    public void AddChild (GAEB90Node newChild)
    {
        newChild._parent = this;
        _children.Add (newChild);
    }

    public bool RemoveChild (GAEB90Node child)
    {
        return _children.Remove (child);
    }

    public List<GAEB90Node> Children
    {
        get => _children;
    }

    public GAEB90Node Last
    {
        get { return _children [_children.Count - 1]; }
    }
    public string LVName ()
    {
        string retStr = null;
        if (_lineType == "01" && _data != null)
        {
            retStr = _data.Substring (2, 40);
        }
        return retStr;
    }
    public string LVDate ()
    {
        string retStr = null;
        if (_lineType == "01" && _data != null)
        {
            retStr = _data.Substring (42, 8);
        }
        return retStr;
    }
    public string OZMask ()
    {
        string retStr = null;
        if (_lineType == "00" && _data != null)
        {
            retStr = _data.Substring (62, 9);
        }
        return retStr;
    }
    public string DP ()
    {
        string retStr = null;
        if (_lineType == "00" && _data != null)
        {
            retStr = _data.Substring (10, 2);
        }
        return retStr;
    }
    public bool Lots ()
    {
        bool retVal = false;
        if (_lineType == "00" && _data != null)
        {
            string lots = _data.Substring (73, 1);
            retVal = lots.ToUpper () == "X";
        }
        return retVal;
    }
    public string ProjName ()
    {
        string retStr = null;
        if (_lineType == "02" && _data != null)
        {
            retStr = _data.Substring (2, 60);
        }
        return retStr;
    }
    public string OwnAddress ()
    {
        string retStr = null;
        if (_lineType == "03" && _data != null)
        {
            retStr = _data.Substring (2, 60);
        }
        return retStr;
    }
    public string CtrAddress ()
    {
        string retStr = null;
        if (_lineType == "04" && _data != null)
        {
            retStr = _data.Substring(2, 60);
        }
        return retStr;
    }
    public string Currency ()
    {
        string retStr = null;
        if (_lineType == "08" && _data != null)
        {
            retStr = _data.Substring (2, 6);
        }
        return retStr;
    }
    public string CurrencyLong ()
    {
        string retStr = null;
        if (_lineType == "08" && _data != null)
        {
            retStr = _data.Substring (8, 50);
        }
        return retStr;
    }
    public string OpenDate ()
    {
        string retStr = null;
        if (_lineType == "01" && _data != null)
        {
            retStr = _data.Substring (50, 8);
        }
        return retStr;
    }
    public string OpenTime ()
    {
        string retStr = null;
        if (_lineType == "01" && _data != null)
        {
            retStr = _data.Substring (58, 5);
        }
        return retStr;
    }
    public string EvalEnd ()
    {
        string retStr = null;
        if (_lineType == "01" && _data != null)
        {
            retStr = _data.Substring (63, 8);
        }
        return retStr;
    }
    public int PriceSplitCount ()
    {
        int retVal = 0;
        if (_lineType == "06" && _data != null)
        {
            if (!int.TryParse (_data.Substring (2, 1), out retVal))
            {
                retVal = 0;
            }
        }
        return retVal;
    }
    public bool PriceSplit ()
    {
        bool retVal = false;
        if (_lineType == "21" && _data != null)
        {
            string splitMark = _data.Substring (18, 1);
            retVal = splitMark != null && splitMark.ToUpper () == "X";
        }
        return retVal;
    }
    public string PriceSplitName1 ()
    {
        string retStr = null;
        if (_lineType == "06" && _data != null)
        {
            retStr = _data.Substring (17, 14);
        }
        return retStr;
    }
    public string PriceSplitName2 ()
    {
        string retStr = null;
        if (_lineType == "06" && _data != null)
        {
            retStr = _data.Substring (31, 14);
        }
        return retStr;
    }
    public string PriceSplitName3 ()
    {
        string retStr = null;
        if (_lineType == "06" && _data != null)
        {
            retStr = _data.Substring (45, 14);
        }
        return retStr;
    }
    public string PriceSplitName4 ()
    {
        string retStr = null;
        if (_lineType == "06" && _data != null)
        {
            retStr = _data.Substring (59, 14);
        }
        return retStr;
    }
    public string Text ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "T1":
                retStr = _data.Substring (2, 72);
                break;
            case "25":
                retStr = _data.Substring (2, 70);
                break;
            case "26":
                retStr = _data.Substring (5, 55);
                break;
            }
        }
        return retStr;
    }
    public string Name()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "10":
                retStr = _data.Substring(4, 40);
                break;
            case "12":
                retStr = _data.Substring(2, 40);
                break;
            case "41":
                retStr = _data.Substring(6, 55);
                break;
            }
        }
        return retStr;
    }    
    public string OZ ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "10":
                retStr = _data.Substring (2, 2);
                break;
            case "11":
            case "21":
                retStr = _data.Substring (2, 9);
                break;
            case "28":
                retStr = _data.Substring(57, 9);
                break;
            case "33":
                retStr = _data.Substring (2, 2);
                break;
            }
        }
        return retStr;
    }
    public string Quantity ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "21":
                retStr = _data.Substring (23, 11);
                break;
            case "22":
                retStr = _data.Substring (37, 11);
                break;
            case "23":
                retStr = _data.Substring (37, 11);
                break;
            case "24":
                retStr = _data.Substring (5, 11);
                break;
            }
        }
        return retStr;
    }
    public string QuantitySign()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "21":
                retStr = _data.Substring(22, 1);
                break;
            case "22":
                retStr = _data.Substring(36, 1);
                break;
            case "23":
                retStr = _data.Substring(36, 1);
                break;
            case "24":
                retStr = _data.Substring(4, 1);
                break;
            }
        }
        return retStr;
    }
    public string QuantityUnit ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "21":
                retStr = _data.Substring (34, 4);
                break;
            case "24":
                retStr = _data.Substring (16, 4);
                break;
            }
        }
        return retStr;
    }
    public string UnitPrice ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "22":
                retStr = _data.Substring (12, 10);
                if (retStr.Trim ().Length > 0)
                {
                    string sign = _data.Substring (11, 1);
                    if (sign == "-")
                    {
                        retStr = sign + retStr;
                    }
                }
                break;
            case "23":
                retStr = _data.Substring (12, 10);
                if (retStr.Trim ().Length > 0)
                {
                    string sign = _data.Substring (11, 1);
                    if (sign == "-")
                    {
                        retStr = sign + retStr;
                    }
                }
                break;
            }
        }
        return retStr;
    }
    public string UnitPricePerMill ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "22":
                retStr = _data.Substring (22, 1);
                if (retStr.Trim ().Length <= 0 || retStr == "0")
                {
                    retStr = null;
                }
                break;
            case "23":
                retStr = _data.Substring (22, 1);
                if (retStr.Trim ().Length <= 0 || retStr == "0")
                {
                    retStr = null;
                }
                break;
            }
        }
        return retStr;
    }
    public string SumPrice ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "22":
                retStr = _data.Substring (24, 12);
                if (retStr.Trim ().Length > 0)
                {
                    string sign = _data.Substring (23, 1);
                    if (sign == "-")
                    {
                        retStr = sign + retStr;
                    }
                }
                break;
            case "23":
                retStr = _data.Substring (24, 12);
                if (retStr.Trim ().Length > 0)
                {
                    string sign = _data.Substring (23, 1);
                    if (sign == "-")
                    {
                        retStr = sign + retStr;
                    }
                }
                break;
            }
        }
        return retStr;
    }
    public string DiscAbs ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "32":
                retStr = _data.Substring (32, 12);
                if (retStr.Trim ().Length > 0 && _data.Substring (31, 1) != "-")
                {
                    retStr = "-" + retStr;
                }
                break;
            case "33":
                retStr = _data.Substring (40, 12);
                if (retStr.Trim ().Length > 0 && _data.Substring (39, 1) != "-")
                {
                    retStr = "-" + retStr;
                }
                break;
            case "99":
                retStr = _data.Substring (38, 12);
                if (retStr.Trim ().Length > 0 && _data.Substring (37, 1) != "-")
                {
                    retStr = "-" + retStr;
                }
                break;
            }
        }
        return retStr;
    }
    public string DiscRel ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "32":
                retStr = _data.Substring (24, 7);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            case "33":
                retStr = _data.Substring (16, 7);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            case "99":
                retStr = _data.Substring (14, 7);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            }
        }
        return retStr;
    }
    public string Sum ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "32":
                retStr = _data.Substring (12, 12);
                if (retStr.Trim ().Length > 0)
                {
                    string sign = _data.Substring (11, 1);
                    if (sign == "-")
                    {
                        retStr = sign + retStr;
                    }
                }
                else
                {
                    retStr = null;
                }
                break;
            case "33":
                retStr = _data.Substring (4, 12);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            case "99":
                retStr = _data.Substring (2, 12);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            }
        }
        return retStr;
    }
    public string GrosSum ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "32":
                break;
            case "33":
                retStr = _data.Substring (27, 12);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            case "99":
                retStr = _data.Substring (25, 12);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            }
        }
        return retStr;
    }
    public string Ust ()
    {
        string retStr = null;
        if (_data != null)
        {
            switch (_lineType)
            {
            case "32":
                break;
            case "33":
                retStr = _data.Substring (23, 4);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            case "99":
                retStr = _data.Substring (21, 4);
                if (retStr.Trim ().Length <= 0)
                {
                    retStr = null;
                }
                break;
            }
        }
        return retStr;
    }
    public string MarkupMark ()
    {
        string retStr = " ";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (19, 1);
        }
        return retStr;
    }
    public string ReferenceMark ()
    {
        string retStr = " ";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (20, 1);
        }
        return retStr;
    }
    public string ItemKind1 ()
    {
        string retStr = "";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (11, 1);
        }
        return retStr;
    }
    public string ItemKind2 ()
    {
        string retStr = "";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (12, 1);
        }
        return retStr;
    }
    public string ItemType ()
    {
        string retStr = "";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (13, 1);
        }
        return retStr;
    }
    public string ZZ ()
    {
        string retStr = "";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (14, 4);
        }
        return retStr;
    }
    public string Freiemenge ()
    {
        string retStr = " ";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (21, 1);
        }
        return retStr;
    }
    public string ItemState ()
    {
        string retStr = "";
        if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (61, 1);
        }
        return retStr;
    }
    public string PerfDescrNo ()
    {
        string retStr = "";
        if (_lineType == "28" && _data != null)
        {
            retStr = _data.Substring (66, 4);
        }
        else if (_lineType == "41" && _data != null)
        {
            retStr = _data.Substring(2, 4);
        }
        if (retStr != null && retStr.Length > 0)
        {
            retStr = retStr.Trim ();
        }
        return retStr;
    }
    public string SubDescrNo ()
    {
        string retStr = "";
        if (_lineType == "24" && _data != null)
        {
            retStr = _data.Substring (2, 2);
        }
        return retStr;
    }
    public string TextComplementKind ()
    {
        string retStr = " ";
        if (_lineType == "26" && _data != null && !_ignoreBidderTextComplementKind)
        {
            retStr = _data.Substring (4, 1);
        }
        return retStr;
    }
    public string TextComplementNo ()
    {
        string retStr = " ";
        if (_lineType == "26" && _data != null)
        {
            retStr = _data.Substring (2, 2);
        }
        return retStr;
    }
    public string TextComplementBidder ()
    {
        string retStr = " ";
        if (_lineType == "20" && _data != null)
        {
            retStr = _data.Substring (3, 1);
        }
        else if (_lineType == "21" && _data != null)
        {
            retStr = _data.Substring (42, 1);
        }
        else if (_lineType == "24" && _data != null)
        {
            retStr = _data.Substring (21, 1);
        }
        else if (_lineType == "42" && _data != null)
        {
            retStr = _data.Substring (3, 1);
        }
        return retStr;
    }
    public string TextSysNo ()
    {
        string retStr = null;
        if (_lineType == "20" && _data != null && _data.Length > 5)
        {
            retStr = _data.Substring (4, 1);
        }
        else if (_lineType == "21" && _data != null && _data.Length > 44)
        {
            retStr = _data.Substring (43, 1);
        }
        else if (_lineType == "24" && _data != null && _data.Length > 23)
        {
            retStr = _data.Substring (22, 1);
        }
        else if (_lineType == "42" && _data != null && _data.Length > 5)
        {
            retStr = _data.Substring (4, 1);
        }
        return retStr;
    }
    public string STLNo()
    {
        string retStr = null;
        if (_lineType == "20" && _data != null && _data.Length > 22)
        {
            retStr = _data.Substring(5, 17);
        }
        else if (_lineType == "21" && _data != null && _data.Length > 61)
        {
            retStr = _data.Substring(44, 17);
        }
        else if (_lineType == "24" && _data != null && _data.Length > 40)
        {
            retStr = _data.Substring(23, 17);
        }
        else if (_lineType == "42" && _data != null && _data.Length > 22)
        {
            retStr = _data.Substring(5, 17);
        }
        if (!string.IsNullOrEmpty(retStr))
        {
            retStr = retStr.Trim();
        }
        return retStr;
    }
    public string CatalogName ()
    {
        string retStr = null;
        if (_lineType == "79")
        {
            retStr = _data.Substring (2, 10);
        }
        return retStr;
    }
    public string CatalogKey ()
    {
        string retStr = null;
        if (_lineType == "79")
        {
            retStr = _data.Substring (12, 62);        
        }
        return retStr;
    }

    public class STLWERTPre
    {
        public const string vjahrMarker = "VJ";
        public const string vmonMarker = "VM";
        public const string LBKueMarker = "LB";
        public const string tlgIdMarker = "TLG";

        public string vjahr;
        public string vmon;
        public string LBKue;
        public string tlgId;

        public STLWERTPre ()
        {
            vjahr = null;
            vmon = null;
            LBKue = null;
            tlgId = null;
        }
    }
    public class STLWERTMain
    {
        public const string smeIdMarker = "BM";
        public const string smtSmiMarker = "BMI";
        public const string aprIdMarker = "AP";

        public string smeId;
        public string smtSmi;
        public string aprId;

        public STLWERTMain ()
        {
            smeId = null;
            smtSmi = null;
            aprId = null;
        }
    }
    public class STLWERTComplete
    {
        public STLWERTPre _pre;
        public STLWERTMain[] _main;

        public STLWERTComplete()
        {
            _pre = null;
            _main = null;
        }
    }

    public static STLWERTComplete AnalyzeCatalogKey (string key)
    {
        STLWERTComplete stlw = null;
        if (key != null && key.Length > 12)
        {
            string[] units = key.Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (units.Length >= 8)
            {
                stlw = new STLWERTComplete ();
                stlw._pre = new STLWERTPre ();
                if (units[0] == STLWERTPre.vjahrMarker)
                {
                    stlw._pre.vjahr = units[1];
                    if (units[2] == STLWERTPre.vmonMarker)
                    {
                        stlw._pre.vmon = units[3];
                        if (units[4] == STLWERTPre.LBKueMarker)
                        {
                            stlw._pre.LBKue = units[5];
                            if (units[6] == STLWERTPre.tlgIdMarker)
                            {
                                stlw._pre.tlgId = units[7];
                            }
                        }
                    }
                }
            }
        }
        return stlw;
    }

    public bool BegruendetEineItemListe ()
    {
        bool retVal = false;
        foreach (GAEB90Node node in _children)
        {
            if (node._type == TNode.Normalbeschreibung ||
                node._type == TNode.LeitUndUnterbeschreibung ||
                node._type == TNode.LeitUndUnterbeschreibungAusfuehr ||
                node._type == TNode.LeitUndUnterbeschreibungWiederh ||
                node._type == TNode.NormalbeschreibungWiederh)
            {
                retVal = true;
                break;
            }
        }
        return retVal;
    }
}

/// <summary>
/// Container for an incrementing line counter
/// </summary>
public class LineCounter
{
    private int _line;
    public int Line
    {
        get => _line;
        private set { _line = value; }
    }

    public void Increase ()
    {
        Line = Line + 1;
    }

    public LineCounter ()
    {
        _line = 0;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.schema-vendor.example/DA31/3.2")]
[System.Xml.Serialization.XmlRootAttribute("Invoice", Namespace = "http://www.schema-vendor.example/DA31/3.2", IsNullable = false)]
public class tgInvoice {
    
    private tgReducedCnstSite cnstSiteField;
    
    private tgInvoiceHeader invoiceHeaderField;
    
    public tgInvoice() {
        this.invoiceHeaderField = new tgInvoiceHeader();
        this.cnstSiteField = new tgReducedCnstSite();
    }
    
    public tgReducedCnstSite CnstSite {
        get {
            return this.cnstSiteField;
        }
        set {
            this.cnstSiteField = value;
        }
    }
    
    public tgInvoiceHeader InvoiceHeader {
        get {
            return this.invoiceHeaderField;
        }
        set {
            this.invoiceHeaderField = value;
        }
    }
}
