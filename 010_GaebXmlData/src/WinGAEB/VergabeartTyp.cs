/*
 * Procedure kinds numbered from zero, so OpenProc is the default value.
 */
using System.Xml.XPath;

using WinGAEB.Tools;

namespace WinGAEB {
    public enum VergabeartTyp {
        OpenProc,
        ClosedProc,
        NegProc,
        OpenCall,
        SelectCall,
        NegCont,
        IntNATO
    }

}
