/*
 * Connects the main ribbon window's routed commands to their handlers. AddCommandBindings builds
 * one CommandBinding per command. Each binding pairs a built-in ApplicationCommands entry or a
 * WinGAEBCustomCommands entry with an Executed handler, and usually with a CanExecute handler.
 * Many ribbon buttons get their Command property set here, so clicking one routes the command up
 * to this window's bindings. WPF also asks the matching CanExecute handler whether the button
 * should be enabled. A few keyboard gestures are added as window InputBindings so that the same
 * commands can be reached from the keyboard.
 */
using System.ComponentModel;
using System.IO.Compression;
using System.IO.Packaging;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Win32;
using PrintDll;
using System.Reflection.Emit;

namespace WinGAEB
{
    /// <summary>
    /// Interaktionslogik für WinGAEBMainWindow.xaml
    /// </summary>
    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Registers every window-level binding and then points the named buttons at their
        /// commands. It reads the named controls (PageView, QuickPrint and so on), so it has to run
        /// once they exist; otherwise setting Command throws a NullReferenceException. Each call
        /// appends new bindings and gestures, so a second call leaves two bindings for every
        /// command.
        /// </summary>
        private void AddCommandBindings()
        {
            // ApplicationCommands.Open is handled here at window level. A built-in command raised
            // by any element inside the window bubbles up and lands on OpenCommandHandler, and
            // OpenCanExecuteHandler decides whether Open is currently enabled.
            CommandBinding X83CmdBinding = new CommandBinding(ApplicationCommands.Open, OpenCommandHandler, OpenCanExecuteHandler);
            CommandBindings.Add(X83CmdBinding);

            CommandBinding SaveCmdBinding = new CommandBinding(ApplicationCommands.Save, SaveCommandHandler, SaveCanExecuteHandler);
            CommandBindings.Add(SaveCmdBinding);

            CommandBinding SaveAsCmdBinding = new CommandBinding(ApplicationCommands.SaveAs, SaveAsCommandHandler, SaveAsCanExecuteHandler);
            CommandBindings.Add(SaveAsCmdBinding);

            // Plain Help and the custom SpecialHelp command below share HelpCanExecuteHandler.
            // Both are therefore enabled or disabled together, even though they run different
            // Executed handlers.
            CommandBinding HelpCmdBinding = new CommandBinding(ApplicationCommands.Help, HelpCommandHandler, HelpCanExecuteHandler);
            CommandBindings.Add(HelpCmdBinding);

            CommandBinding FindCmdBinding = new CommandBinding(ApplicationCommands.Find, FindCommandHandler, FindCanExecuteHandler);
            CommandBindings.Add(FindCmdBinding);

            CommandBinding HelpQtyCmdBinding = new CommandBinding(WinGAEBCustomCommands.SpecialHelp, HelpQtyCommandHandler, HelpCanExecuteHandler);
            CommandBindings.Add(HelpQtyCmdBinding);

            CommandBinding PrintCmdBinding = new CommandBinding(ApplicationCommands.Print, PrintCommandHandler, PrintCanExecuteHandler);
            CommandBindings.Add(PrintCmdBinding);

            // No CanExecute handler is given, so WPF treats this binding as always executable. A
            // button bound to MyClose is never greyed out by this binding.
            CommandBinding CloseCmdBinding = new CommandBinding(WinGAEBCustomCommands.MyClose, MyCloseCommandHandler);
            CommandBindings.Add(CloseCmdBinding);

            // The built-in Close command goes to MyShutdownCommandHandler, while the custom
            // MyClose above goes to MyCloseCommandHandler. The two close paths run separate code,
            // so a change to one does not affect the other.
            CommandBinding ShutdownCmdBinding = new CommandBinding(ApplicationCommands.Close, MyShutdownCommandHandler);
            CommandBindings.Add(ShutdownCmdBinding);

            CommandBinding LoadAdditionalOffer = new CommandBinding(WinGAEBCustomCommands.LoadAdditionalOffer, LoadAdditionalOfferCommandHandler, LoadAdditionalOfferCanExecuteHandler);
            CommandBindings.Add(LoadAdditionalOffer);

            // This is the first binding that also sets a button's Command. The button raises
            // WinGAEBCustomCommands.PageView, and the event bubbles to this window. The binding
            // catches it there, so the button needs no Click handler of its own.
            CommandBinding PageViewCmdBinding = new CommandBinding(WinGAEBCustomCommands.PageView, PageViewCommandHandler, PageViewCanExecuteHandler);
            CommandBindings.Add(PageViewCmdBinding);
            // Setting Command also makes the button ask PageViewCanExecuteHandler whenever WPF
            // requeries commands. Requeries happen on focus and input changes. If state changes
            // from code alone, CommandManager.InvalidateRequerySuggested is needed before the
            // button's enabled state refreshes.
            PageView.Command = WinGAEBCustomCommands.PageView;

            CommandBinding QuickPrintCmdBinding = new CommandBinding(WinGAEBCustomCommands.QuickPrint, QuickPrintCommandHandler, QuickPrintCanExecuteHandler);
            CommandBindings.Add(QuickPrintCmdBinding);
            QuickPrint.Command = WinGAEBCustomCommands.QuickPrint;

            CommandBinding ConvertToExcelCmdBinding = new CommandBinding(WinGAEBCustomCommands.ConvertToExcel, ConvertToExcelCommandHandler, ConvertToExcelCanExecuteHandler);
            CommandBindings.Add(ConvertToExcelCmdBinding);
            ConvertToExcelBtn.Command = WinGAEBCustomCommands.ConvertToExcel;

            // The three SaveAs bindings that follow (X83, X86, GAEB90) and the reduced XML one
            // each have their own Executed and CanExecute pair. Each export can therefore be
            // enabled independently of the plain SaveAs command bound above.
            CommandBinding SaveAsX83CmdBinding = new CommandBinding(WinGAEBCustomCommands.SaveAsX83, SaveAsX83CommandHandler, SaveAsX83CanExecuteHandler);
            CommandBindings.Add(SaveAsX83CmdBinding);
            ConvertToX83Btn.Command = WinGAEBCustomCommands.SaveAsX83;

            CommandBinding SaveAsX86CmdBinding = new CommandBinding(WinGAEBCustomCommands.SaveAsX86, SaveAsX86CommandHandler, SaveAsX86CanExecuteHandler);
            CommandBindings.Add(SaveAsX86CmdBinding);
            ConvertToX86Btn.Command = WinGAEBCustomCommands.SaveAsX86;

            CommandBinding SaveAsGAEB90CmdBinding = new CommandBinding(WinGAEBCustomCommands.SaveAsGAEB90, SaveAsGAEB90CommandHandler, SaveAsGAEB90CanExecuteHandler);
            CommandBindings.Add(SaveAsGAEB90CmdBinding);
            ConvertToGAEB90Btn.Command = WinGAEBCustomCommands.SaveAsGAEB90;

            CommandBinding SaveAsReducedXMLCmdBinding = new CommandBinding(WinGAEBCustomCommands.SaveAsReducedXML, SaveAsReducedXMLCommandHandler, SaveAsReducedXMLCanExecuteHandler);
            CommandBindings.Add(SaveAsReducedXMLCmdBinding);
            ConvertToReducedXMLBtn.Command = WinGAEBCustomCommands.SaveAsReducedXML;

            CommandBinding SendOfferCmdBinding = new CommandBinding(WinGAEBCustomCommands.SendOffer, SendOfferCommandHandler, SendOfferCanExecuteHandler);
            CommandBindings.Add(SendOfferCmdBinding);
            SendOfferBtn.Command = WinGAEBCustomCommands.SendOffer;

            // HeaderData and ShowKopfdaten further down are separate commands with separate
            // handlers and separate buttons. They share nothing through this method.
            CommandBinding HeaderDataCmdBinding = new CommandBinding(WinGAEBCustomCommands.HeaderData, HeaderDataCommandHandler, HeaderDataCanExecuteHandler);
            CommandBindings.Add(HeaderDataCmdBinding);
            HeaderDataBtn.Command = WinGAEBCustomCommands.HeaderData;

            CommandBinding FirstPositionCmdBinding = new CommandBinding(WinGAEBCustomCommands.FirstPosition, FirstPosCommandHandler, FirstPosCanExecuteHandler);
            // Alt+Home raises FirstPosition from anywhere in the window. The gesture is added
            // before the CommandBinding, but the order does not matter, because WPF resolves the
            // binding only when the command is invoked.
            this.InputBindings.Add(new InputBinding(WinGAEBCustomCommands.FirstPosition, new KeyGesture(Key.Home, ModifierKeys.Alt)));
            CommandBindings.Add(FirstPositionCmdBinding);
            FirstPosBtn.Command = WinGAEBCustomCommands.FirstPosition;

            CommandBinding LastPositionCmdBinding = new CommandBinding(WinGAEBCustomCommands.LastPosition, LastPosCommandHandler, LastPosCanExecuteHandler);
            CommandBindings.Add(LastPositionCmdBinding);
            // LastPosition gets two gestures, Alt+End and Shift+End. FirstPosition has only
            // Alt+Home. When focus is in an element that handles Shift+End itself, such as a
            // TextBox selecting to the line end, the key is consumed there and this window binding
            // does not fire.
            this.InputBindings.Add(new InputBinding(WinGAEBCustomCommands.LastPosition, new KeyGesture(Key.End, ModifierKeys.Alt)));
            this.InputBindings.Add(new InputBinding(WinGAEBCustomCommands.LastPosition, new KeyGesture(Key.End, ModifierKeys.Shift)));
            LastPosBtn.Command = WinGAEBCustomCommands.LastPosition;

            // The First, Next and Previous open-position commands each have their own CanExecute
            // handler. The Next and Previous buttons can therefore be disabled separately, for
            // example at the ends of the list.
            CommandBinding FirstOpenPositionCmdBinding = new CommandBinding(WinGAEBCustomCommands.FirstOpenPosition, FirstOpenPosCommandHandler, FirstOpenPosCanExecuteHandler);
            CommandBindings.Add(FirstOpenPositionCmdBinding);
            FirstOpenPosBtn.Command = WinGAEBCustomCommands.FirstOpenPosition;

            CommandBinding NextOpenPositionCmdBinding = new CommandBinding(WinGAEBCustomCommands.NextOpenPosition, NextOpenPosCommandHandler, NextOpenPosCanExecuteHandler);
            CommandBindings.Add(NextOpenPositionCmdBinding);
            NextOpenPosBtn.Command = WinGAEBCustomCommands.NextOpenPosition;

            CommandBinding PreviousOpenPositionCmdBinding = new CommandBinding(WinGAEBCustomCommands.PreviousOpenPosition, PreviousOpenPosCommandHandler, PreviousOpenPosCanExecuteHandler);
            CommandBindings.Add(PreviousOpenPositionCmdBinding);
            PreviousOpenPosBtn.Command = WinGAEBCustomCommands.PreviousOpenPosition;

            // ExpandAll, CollapseAll, CollapseLeafs, HideTree and ShowAll each get their own
            // binding and button. This method does not make them mutually exclusive; any such rule
            // lives in their CanExecute handlers.
            CommandBinding ExpandAllCmdBinding = new CommandBinding(WinGAEBCustomCommands.ExpandAll, ExpandAllCommandHandler, ExpandAllCanExecuteHandler);
            CommandBindings.Add(ExpandAllCmdBinding);
            ExpandAllBtn.Command = WinGAEBCustomCommands.ExpandAll;

            CommandBinding CollapseAllCmdBinding = new CommandBinding(WinGAEBCustomCommands.CollapseAll, CollapseAllCommandHandler, CollapseAllCanExecuteHandler);
            CommandBindings.Add(CollapseAllCmdBinding);
            CollapseAllBtn.Command = WinGAEBCustomCommands.CollapseAll;

            CommandBinding CollapseLeafsCmdBinding = new CommandBinding(WinGAEBCustomCommands.CollapseLeafs, CollapseLeafsCommandHandler, CollapseLeafsCanExecuteHandler);
            CommandBindings.Add(CollapseLeafsCmdBinding);
            CollapseLeafsBtn.Command = WinGAEBCustomCommands.CollapseLeafs;

            CommandBinding HideTreeCmdBinding = new CommandBinding(WinGAEBCustomCommands.HideTree, HideTreeCommandHandler, HideTreeCanExecuteHandler);
            CommandBindings.Add(HideTreeCmdBinding);
            HideTreeBtn.Command = WinGAEBCustomCommands.HideTree;

            CommandBinding ShowAllCmdBinding = new CommandBinding(WinGAEBCustomCommands.ShowAll, ShowAllCommandHandler, ShowAllCanExecuteHandler);
            CommandBindings.Add(ShowAllCmdBinding);
            ShowAllBtn.Command = WinGAEBCustomCommands.ShowAll;

            // The EndCompilation command is wired to the ShowEndCompilation handler pair. The
            // button is named after the command, not after the handlers.
            CommandBinding EndCompilationCmdBinding = new CommandBinding(WinGAEBCustomCommands.EndCompilation, ShowEndCompilationCommandHandler, ShowEndCompilationCanExecuteHandler);
            CommandBindings.Add(EndCompilationCmdBinding);
            EndCompilationBtn.Command = WinGAEBCustomCommands.EndCompilation;

            // The command name ShowBidUpDownCommand carries a Command suffix, unlike most custom
            // commands here. The button still binds to it in the same way.
            CommandBinding ShowBidUpDownBinding = new CommandBinding(WinGAEBCustomCommands.ShowBidUpDownCommand, ShowBidUpDownCommandHandler, ShowBidUpDownCanExecuteHandler);
            CommandBindings.Add(ShowBidUpDownBinding);
            ShowBidUpDownBtn.Command = WinGAEBCustomCommands.ShowBidUpDownCommand;

            CommandBinding KopfdatenCmdBinding = new CommandBinding(WinGAEBCustomCommands.ShowKopfdaten, KopfdatenCommandHandler, KopfdatenCanExecuteHandler);
            CommandBindings.Add(KopfdatenCmdBinding);
            KopfdatenBtn.Command = WinGAEBCustomCommands.ShowKopfdaten;

            CommandBinding VortexteCmdBinding = new CommandBinding(WinGAEBCustomCommands.ShowVortexte, VortexteCommandHandler, VortexteCanExecuteHandler);
            CommandBindings.Add(VortexteCmdBinding);
            VortexteBtn.Command = WinGAEBCustomCommands.ShowVortexte;

            CommandBinding NachtexteCmdBinding = new CommandBinding(WinGAEBCustomCommands.ShowNachtexte, NachtexteCommandHandler, NachtexteCanExecuteHandler);
            CommandBindings.Add(NachtexteCmdBinding);
            NachtexteBtn.Command = WinGAEBCustomCommands.ShowNachtexte;

            // The display-option commands from PosList through BidderComment follow the same
            // pattern: one binding, one CanExecute handler and one button each.
            CommandBinding PosListCmdBinding = new CommandBinding(WinGAEBCustomCommands.PosList, PosListCommandHandler, PosListCanExecuteHandler);
            CommandBindings.Add(PosListCmdBinding);
            PosListBtn.Command = WinGAEBCustomCommands.PosList;

            CommandBinding LongTextCmdBinding = new CommandBinding(WinGAEBCustomCommands.LongText, LongTextCommandHandler, LongTextCanExecuteHandler);
            CommandBindings.Add(LongTextCmdBinding);
            LongTextBtn.Command = WinGAEBCustomCommands.LongText;

            CommandBinding ShortTextMultiCmdBinding = new CommandBinding(WinGAEBCustomCommands.ShortTextMulti, ShortTextMultiCommandHandler, ShortTextMultiCanExecuteHandler);
            CommandBindings.Add(ShortTextMultiCmdBinding);
            ShortTextMultiBtn.Command = WinGAEBCustomCommands.ShortTextMulti;

            CommandBinding PricePartsCmdBinding = new CommandBinding(WinGAEBCustomCommands.PriceParts, PricePartsCommandHandler, PricePartsCanExecuteHandler);
            CommandBindings.Add(PricePartsCmdBinding);
            PricePartsBtn.Command = WinGAEBCustomCommands.PriceParts;

            CommandBinding PosTypeCmdBinding = new CommandBinding(WinGAEBCustomCommands.PosType, PosTypeCommandHandler, PosTypeCanExecuteHandler);
            CommandBindings.Add(PosTypeCmdBinding);
            PosTypeBtn.Command = WinGAEBCustomCommands.PosType;

            CommandBinding SubSetCmdBinding = new CommandBinding(WinGAEBCustomCommands.SubSet, SubSetCommandHandler, SubSetCanExecuteHandler);
            CommandBindings.Add(SubSetCmdBinding);
            SubSetBtn.Command = WinGAEBCustomCommands.SubSet;

            CommandBinding TextCatNumberCmdBinding = new CommandBinding(WinGAEBCustomCommands.TextCatNumber, TextCatNumberCommandHandler, TextCatNumberCanExecuteHandler);
            CommandBindings.Add(TextCatNumberCmdBinding);
            TextCatNumberBtn.Command = WinGAEBCustomCommands.TextCatNumber;

            CommandBinding BidderCommentCmdBinding = new CommandBinding(WinGAEBCustomCommands.BidderComment, BidderCommentCommandHandler, BidderCommentCanExecuteHandler);
            CommandBindings.Add(BidderCommentCmdBinding);
            BidderCommentBtn.Command = WinGAEBCustomCommands.BidderComment;

            // From here on, several CanExecute handlers use the CommandCanExecuteHandler suffix.
            // Only the names differ; the binding works the same.
            CommandBinding OpenEntriesCmdBinding = new CommandBinding(WinGAEBCustomCommands.OpenEntries, OpenEntriesCommandHandler, OpenEntriesCommandCanExecuteHandler);
            CommandBindings.Add(OpenEntriesCmdBinding);
            OpenEntriesBtn.Command = WinGAEBCustomCommands.OpenEntries;

            CommandBinding FilledEntriesCmdBinding = new CommandBinding(WinGAEBCustomCommands.FilledEntries, FilledEntriesCommandHandler, FilledEntriesCommandCanExecuteHandler);
            CommandBindings.Add(FilledEntriesCmdBinding);
            FilledEntriesBtn.Command = WinGAEBCustomCommands.FilledEntries;

            CommandBinding BidderDataIndexCmdBinding = new CommandBinding(WinGAEBCustomCommands.BidderDataIndexCommand, BidderDataIndexCommandHandler, BidderDataIndexCommandCanExecuteHandler);
            CommandBindings.Add(BidderDataIndexCmdBinding);
            BidderDataIndexBtn.Command = WinGAEBCustomCommands.BidderDataIndexCommand;

            CommandBinding DiscountCmdBinding = new CommandBinding(WinGAEBCustomCommands.Discount, DiscountCommandHandler, DiscountCommandCanExecuteHandler);
            CommandBindings.Add(DiscountCmdBinding);
            DiscountBtn.Command = WinGAEBCustomCommands.Discount;

            // The VAT button is bound to VatInputVisibilityCommand. Its handler names refer to
            // visibility rather than to a VAT value.
            CommandBinding VatCmdBinding = new CommandBinding(WinGAEBCustomCommands.VatInputVisibilityCommand, VatInputVisibilityCommandHandler, VatInputVisibilityCanExecuteHandler);
            CommandBindings.Add(VatCmdBinding);
            VatBtn.Command = WinGAEBCustomCommands.VatInputVisibilityCommand;

            // ShowAllPosDetails and HideAllPosDetails are two separate commands, not one toggle.
            // Each has its own button and its own CanExecute rule.
            CommandBinding ShowAllPosDetailsCmdBinding = new CommandBinding(WinGAEBCustomCommands.ShowAllPosDetails, ShowAllPosDetailsCommandHandler, ShowAllPosDetailsCommandCanExecuteHandler);
            CommandBindings.Add(ShowAllPosDetailsCmdBinding);
            ShowAllPositionsDetails.Command = WinGAEBCustomCommands.ShowAllPosDetails;

            CommandBinding HideAllPosDetailsCmdBinding = new CommandBinding(WinGAEBCustomCommands.HideAllPosDetails, HideAllPosDetailsCommandHandler, HideAllPosDetailsCommandCanExecuteHandler);
            CommandBindings.Add(HideAllPosDetailsCmdBinding);
            HideAllPositionsDetails.Command = WinGAEBCustomCommands.HideAllPosDetails;

            // Register is bound here, and the built-in CorrectionList below reuses the same two
            // handlers.
            CommandBinding RegisterCmdBinding = new CommandBinding(WinGAEBCustomCommands.Register, RegisterCommandHandler, RegisterCanExecuteHandler);
            CommandBindings.Add(RegisterCmdBinding);
            RegisterBtn.Command = WinGAEBCustomCommands.Register;

            // ApplicationCommands.CorrectionList is routed to RegisterCommandHandler and
            // RegisterCanExecuteHandler. Invoking CorrectionList anywhere in the window runs the
            // registration code, and it is enabled exactly when Register is.
            CommandBinding CorrectionListCmdBinding = new CommandBinding(ApplicationCommands.CorrectionList, RegisterCommandHandler, RegisterCanExecuteHandler);
            CommandBindings.Add(CorrectionListCmdBinding);

            // About and News have only Executed handlers, so both buttons are always enabled as
            // far as these bindings decide.
            CommandBinding AboutCmdBinding = new CommandBinding(WinGAEBCustomCommands.About, AboutCommandHandler);
            CommandBindings.Add(AboutCmdBinding);
            WinGEABInfoBtn.Command = WinGAEBCustomCommands.About;

            CommandBinding NewsCmdBinding = new CommandBinding(WinGAEBCustomCommands.News, NewsCommandHandler);
            CommandBindings.Add(NewsCmdBinding);
            WinGEABNewsBtn.Command = WinGAEBCustomCommands.News;

            // Settings has no CanExecute handler and no button assignment here. It is reached only
            // through a source that names WinGAEBCustomCommands.Settings directly and is always
            // executable.
            CommandBinding SettingsCmdBinding = new CommandBinding(WinGAEBCustomCommands.Settings, SettingsCommandHandler);
            CommandBindings.Add(SettingsCmdBinding);

            // GotoPreviousContentBlock likewise has only an Executed handler and no button or
            // gesture set in this method.
            CommandBinding GotoPrevCmdBinding = new CommandBinding(WinGAEBCustomCommands.GotoPreviousContentBlock, GotoPreviousContentBlockCommandHandler);
            CommandBindings.Add(GotoPrevCmdBinding);

            // The bill and allowance commands from EditBill through CalculateFormula get
            // CanExecute handlers but no Command assignment here. Their enabled state shows only
            // on controls that name these commands themselves.
            CommandBinding EditBillCmdBinding = new CommandBinding(WinGAEBCustomCommands.EditBill, EditBillCommandHandler, EditBillCanExecuteHandler);
            CommandBindings.Add(EditBillCmdBinding);

            CommandBinding ZeroBillCmdBinding = new CommandBinding(WinGAEBCustomCommands.ZeroBill, ZeroBillCommandHandler, ZeroBillCanExecuteHandler);
            CommandBindings.Add(ZeroBillCmdBinding);

            CommandBinding LoadAllowanceCmdBinding = new CommandBinding(WinGAEBCustomCommands.LoadAllowance, LoadAllowanceCommandHandler, LoadAllowanceCanExecuteHandler);
            CommandBindings.Add(LoadAllowanceCmdBinding);

            CommandBinding SaveAllowanceCmdBinding = new CommandBinding(WinGAEBCustomCommands.SaveAllowance, SaveAllowanceCommandHandler, SaveAllowanceCanExecuteHandler);
            CommandBindings.Add(SaveAllowanceCmdBinding);

            // The SaveBill command is routed to the SaveX86Bill handler pair. The command name and
            // the handler names differ, so a search for either name alone will miss the other.
            CommandBinding SaveBillCmdBinding = new CommandBinding(WinGAEBCustomCommands.SaveBill, SaveX86BillCommandHandler, SaveX86BillCanExecuteHandler);
            CommandBindings.Add(SaveBillCmdBinding);

            CommandBinding CalculateFormulaCmdBinding = new CommandBinding(WinGAEBCustomCommands.CalculateFormula, CalculateFormulaCommandHandler, CalculateFormulaCanExecuteHandler);
            CommandBindings.Add(CalculateFormulaCmdBinding);

            // ValidateAward and ValidateQuote each get a binding and a button, with separate
            // CanExecute rules.
            CommandBinding ValidateAwardCmdBinding = new CommandBinding(WinGAEBCustomCommands.ValidateAward, ValidateAwardCommandHandler, ValidateAwardCanExecuteHandler);
            CommandBindings.Add(ValidateAwardCmdBinding);
            ValidateAwardBtn.Command = WinGAEBCustomCommands.ValidateAward;

            CommandBinding ValidateQuoteCmdBinding = new CommandBinding(WinGAEBCustomCommands.ValidateQuote, ValidateQuoteCommandHandler, ValidateQuoteCanExecuteHandler);
            CommandBindings.Add(ValidateQuoteCmdBinding);
            ValidateQuoteBtn.Command = WinGAEBCustomCommands.ValidateQuote;

            // ShowInvoiceDialog is bound without any button assignment in this method.
            CommandBinding ShowInvoiceCmdBinding = new CommandBinding(WinGAEBCustomCommands.ShowInvoiceDialog, ShowInvoiceDialogCommandHandler, ShowInvoiceDialogCanExecuteHandler);
            CommandBindings.Add(ShowInvoiceCmdBinding);

            // OpenMmcFileCmd is the last binding and also gets no button here. Like the others, it
            // takes effect only for command sources inside this window, since the binding sits on
            // the window.
            CommandBinding OpenMmcCmdBinding = new CommandBinding(WinGAEBCustomCommands.OpenMmcFileCmd, OpenMmcCommandHandler, OpenMmcCanExecuteHandler);
            CommandBindings.Add(OpenMmcCmdBinding);
        }
    }
}
