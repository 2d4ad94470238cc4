/*
 * A text box built on PrintDll.ExtendedTextBox that takes that base type's style resource and can
 * move keyboard focus to itself after pending dispatcher work. DelayedFocus uses focusLock as a
 * gate, so at most one delayed focus request is queued at a time.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using WinGAEBGlobals = WinGAEB.WinGAEBGlobals;
using FenveLin.Tools;

namespace WinGAEB.Controls
{
    public class ExtendedTextBoxDF : PrintDll.ExtendedTextBox
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public ExtendedTextBoxDF() : base()
        {
            // Looks up the style keyed by the base type, so this subclass gets the same look as
            // PrintDll.ExtendedTextBox.
            this.SetResourceReference(Control.StyleProperty, typeof(PrintDll.ExtendedTextBox));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void DelayedFocus()
        {
            // WaitOne(0) returns at once. If the gate is already taken, a focus request is already
            // queued and this call does nothing.
            if (focusLock.WaitOne(0))
            {
                try
                {
                    this.BringIntoView();
                    // SystemIdle priority runs the focus only after other queued dispatcher work,
                    // including the layout from BringIntoView. The finally block releases the gate
                    // once the callback has run.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                        new Action(
                            () =>
                            {
                                try
                                {
                                    this.Focus();
                                    WinGAEBGlobals.Instance.FileLog.TraceMessage(LogLevel.Blather, "ExtendedTextBox::DelayedFocus", String.Format("Focus: {0}", this.ID));
                                }
                                catch (Exception ef)
                                {
                                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "ExtendedTextBox::DelayedFocus", ef);
                                }
                                finally
                                {
                                    focusLock.Release();
                                }
                            }));
                }
                catch
                {
                    focusLock.Release();
                }
            }
        }
    }
}
