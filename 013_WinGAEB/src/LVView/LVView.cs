/*
 * Callback type for reporting a selected DataClass node together with the object that raised it.
 */
using System.Windows.Markup;
using WinGAEB.Controls;
using WinGAEBGlobals = WinGAEB.WinGAEBGlobals;
using FenveLin.Tools;
using FenveLin;
using System.Runtime.CompilerServices;
using System.Windows;

namespace WinGAEB.LVView
{
    public delegate void OnSelectedItemChanged(object sender, DataClass dataClass);
}
