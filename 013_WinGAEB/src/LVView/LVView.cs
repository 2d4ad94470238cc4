using System.Windows.Markup;
using CSSparser;
using WinGAEB.Controls;
using WinGAEB.MarkupElementOutput;
using WinGAEBGlobals = WinGAEB.WinGAEBGlobals;
using FenveLin.Tools;
using FenveLin;
using WinGAEB.Tools.ClipboardReplacement;
using WinGAEB.Preview;
using System.Runtime.CompilerServices;
using System.Windows;
using FenveLin.Parser;

namespace WinGAEB.LVView
{
    /// <summary>
    /// Handler signature carrying the sender and a DataClass.
    /// </summary>
    public delegate void OnSelectedItemChanged(object sender, DataClass dataClass);
}
