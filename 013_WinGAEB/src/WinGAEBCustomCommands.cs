/*
 * Holds one shared RoutedUICommand for each application action. Each command is created once by a
 * static field initializer and exposed through a read-only property that returns that same
 * instance on every call. WPF matches commands by reference, so XAML Command attributes,
 * CommandBindings and code that calls Execute must all read these properties to refer to one
 * object; a RoutedUICommand created anywhere else would never reach the handlers bound to these.
 * No handlers live here: a command runs only where some element on its routed path carries a
 * CommandBinding for it, and without one, controls bound to it report that it cannot execute.
 */
using System.Windows.Input;

namespace WinGAEB
{
  /// <summary>
  /// Static class with no instance state; its only state is this fixed set of command objects,
  /// which lasts for the whole process.
  /// </summary>
  public static class WinGAEBCustomCommands
  {
    #region Fields
    /// <summary>
    /// Every field uses the parameterless constructor, so no display text, name or input gestures
    /// are set here; menus or buttons showing these commands must supply their own text, and
    /// keyboard shortcuts must be attached somewhere else.
    /// </summary>
    private static RoutedUICommand _convertToExcelCommand = new RoutedUICommand();
    private static RoutedUICommand _headerDataCommand = new RoutedUICommand();
    private static RoutedUICommand _firstPosCommand = new RoutedUICommand();
    private static RoutedUICommand _lastPosCommand = new RoutedUICommand();
    private static RoutedUICommand _firstOpenPosCommand = new RoutedUICommand();
    private static RoutedUICommand _nextOpenPosCommand = new RoutedUICommand();
    private static RoutedUICommand _prevOpenPosCommand = new RoutedUICommand();
    private static RoutedUICommand _collapseAllCommand = new RoutedUICommand();
    private static RoutedUICommand _collapseLeafsCommand = new RoutedUICommand();
    private static RoutedUICommand _expandAllCommand = new RoutedUICommand();
    private static RoutedUICommand _hideTreeCommand = new RoutedUICommand();
    private static RoutedUICommand _showAllCommand = new RoutedUICommand();
    /// <summary>
    /// These three fields back ShowKopfdaten, ShowVortexte and ShowNachtexte; the properties add a
    /// Show prefix that the field names lack, so search by property name when tracing where they
    /// are used.
    /// </summary>
    private static RoutedUICommand _kopfdatenCommand = new RoutedUICommand();
    private static RoutedUICommand _vortexteCommand = new RoutedUICommand();
    private static RoutedUICommand _nachtexteCommand = new RoutedUICommand();
    private static RoutedUICommand _endCompilationCommand = new RoutedUICommand();
    private static RoutedUICommand _posListCommand = new RoutedUICommand();
    private static RoutedUICommand _longTextCommand = new RoutedUICommand();
    private static RoutedUICommand _shortTextMultiCommand = new RoutedUICommand();
    private static RoutedUICommand _pricePartsCommand = new RoutedUICommand();
    private static RoutedUICommand _posTypeCommand = new RoutedUICommand();
    private static RoutedUICommand _subSetCommand = new RoutedUICommand();
    private static RoutedUICommand _textCatNumberCommand = new RoutedUICommand();
    private static RoutedUICommand _bidderCommentCommand = new RoutedUICommand();
    private static RoutedUICommand _discountCommand = new RoutedUICommand();
    private static RoutedUICommand _vatInputVisibilityCommand = new RoutedUICommand();
    private static RoutedUICommand _openEntriesCommand = new RoutedUICommand();
    private static RoutedUICommand _filledEntriesCommand = new RoutedUICommand();
    private static RoutedUICommand _showBidUpDownCommand = new RoutedUICommand();
    private static RoutedUICommand _bidderDataIndexCommand = new RoutedUICommand();
    private static RoutedUICommand _showAllPosDetailsCommand = new RoutedUICommand();
    private static RoutedUICommand _hideAllPosDetailsCommand = new RoutedUICommand();
    private static RoutedUICommand _registerCommand = new RoutedUICommand();
    /// <summary>
    /// From here on, the field names drop the Command suffix, but these fields play the same role
    /// as those above.
    /// </summary>
    private static RoutedUICommand _pageView = new RoutedUICommand();
    private static RoutedUICommand _quickPrint = new RoutedUICommand();
    private static RoutedUICommand _about = new RoutedUICommand();
    private static RoutedUICommand _news = new RoutedUICommand();
    private static RoutedUICommand _loadAdditionalOffer = new RoutedUICommand();
    private static RoutedUICommand _mainMenuCommand = new RoutedUICommand();
    private static RoutedUICommand _sendOfferCommand = new RoutedUICommand();
    private static RoutedUICommand _settingsCommand = new RoutedUICommand();
    private static RoutedUICommand _gotoNextContentBlock = new RoutedUICommand();
    private static RoutedUICommand _gotoPreviousContentBlock = new RoutedUICommand();
    private static RoutedUICommand _saveAsX83 = new RoutedUICommand();
    private static RoutedUICommand _saveAsX86 = new RoutedUICommand();
    /// <summary>
    /// _saveAsD83 is exposed as SaveAsGAEB90 and _saveAsReducedX83 as SaveAsReducedXML, so for
    /// these two the public name does not repeat the field name.
    /// </summary>
    private static RoutedUICommand _saveAsD83 = new RoutedUICommand();
    private static RoutedUICommand _saveAsReducedX83 = new RoutedUICommand();
    private static RoutedUICommand _editBill = new RoutedUICommand();
    private static RoutedUICommand _zeroBill = new RoutedUICommand();
    private static RoutedUICommand _loadAllowance = new RoutedUICommand();
    private static RoutedUICommand _saveAllowance = new RoutedUICommand();
    private static RoutedUICommand _saveBill = new RoutedUICommand();
    private static RoutedUICommand _calculateFormula = new RoutedUICommand();
    private static RoutedUICommand _specialHelp = new RoutedUICommand();
    /// <summary>
    /// This is its own command object, distinct from the built-in ApplicationCommands.Close, so
    /// bindings for that built-in command do not handle it.
    /// </summary>
    private static RoutedUICommand _myClose = new RoutedUICommand();
    private static RoutedUICommand _addLicenseToFile = new RoutedUICommand();

    /// <summary>
    /// This group is initialized the same way; static field initializers run in declaration order
    /// before the class is first used, so every command exists before any property can be read.
    /// </summary>
    private static RoutedUICommand _validateAward = new RoutedUICommand();
    private static RoutedUICommand _validateQuote = new RoutedUICommand();
    private static RoutedUICommand _showInvoiceDialog = new RoutedUICommand();
    private static RoutedUICommand _openMmcFile = new RoutedUICommand();
    #endregion Fields

    /// <summary>
    /// Gets the convert to excel command.
    /// </summary>
    /// <value>The convert to excel command.</value>
    public static RoutedUICommand ConvertToExcel => _convertToExcelCommand;
    /// <summary>
    /// Expression-bodied getters with no setter: callers cannot replace a command, so a binding
    /// registered at startup keeps matching later Execute calls.
    /// </summary>
    public static RoutedUICommand HeaderData => _headerDataCommand;
    /// <summary>
    /// The property names spell out Position while the fields use Pos, for example FirstPosition
    /// reading _firstPosCommand.
    /// </summary>
    public static RoutedUICommand FirstPosition => _firstPosCommand;
    public static RoutedUICommand LastPosition => _lastPosCommand;
    public static RoutedUICommand FirstOpenPosition => _firstOpenPosCommand;
    public static RoutedUICommand NextOpenPosition => _nextOpenPosCommand;
    public static RoutedUICommand PreviousOpenPosition => _prevOpenPosCommand;
    public static RoutedUICommand CollapseAll => _collapseAllCommand;
    public static RoutedUICommand CollapseLeafs => _collapseLeafsCommand;
    public static RoutedUICommand ExpandAll => _expandAllCommand;
    public static RoutedUICommand HideTree => _hideTreeCommand;
    public static RoutedUICommand ShowAll => _showAllCommand;
    public static RoutedUICommand ShowKopfdaten => _kopfdatenCommand;
    public static RoutedUICommand ShowVortexte => _vortexteCommand;
    public static RoutedUICommand ShowNachtexte => _nachtexteCommand;
    public static RoutedUICommand EndCompilation => _endCompilationCommand;
    public static RoutedUICommand PosList => _posListCommand;
    public static RoutedUICommand LongText => _longTextCommand;
    public static RoutedUICommand ShortTextMulti => _shortTextMultiCommand;
    public static RoutedUICommand PriceParts => _pricePartsCommand;
    public static RoutedUICommand PosType => _posTypeCommand;
    public static RoutedUICommand SubSet => _subSetCommand;
    public static RoutedUICommand TextCatNumber => _textCatNumberCommand;
    public static RoutedUICommand BidderComment => _bidderCommentCommand;
    public static RoutedUICommand Discount => _discountCommand;
    /// <summary>
    /// This property, like ShowBidUpDownCommand and BidderDataIndexCommand below, keeps the Command
    /// suffix while most others drop it, so usages must spell it out in full.
    /// </summary>
    public static RoutedUICommand VatInputVisibilityCommand => _vatInputVisibilityCommand;
    public static RoutedUICommand OpenEntries => _openEntriesCommand;
    public static RoutedUICommand FilledEntries => _filledEntriesCommand;
    public static RoutedUICommand ShowBidUpDownCommand => _showBidUpDownCommand;
    public static RoutedUICommand BidderDataIndexCommand => _bidderDataIndexCommand;
    public static RoutedUICommand ShowAllPosDetails => _showAllPosDetailsCommand;
    public static RoutedUICommand HideAllPosDetails => _hideAllPosDetailsCommand;
    public static RoutedUICommand Register => _registerCommand;
    public static RoutedUICommand PageView => _pageView;
    public static RoutedUICommand QuickPrint => _quickPrint;
    /// <summary>
    /// This property shares its name with the About window class in this namespace; code elsewhere
    /// in WinGAEB that writes About alone gets the window type, so it must write
    /// WinGAEBCustomCommands.About to reach the command.
    /// </summary>
    public static RoutedUICommand About => _about;
    public static RoutedUICommand News => _news;
    public static RoutedUICommand LoadAdditionalOffer => _loadAdditionalOffer;
    public static RoutedUICommand MainMenu => _mainMenuCommand;
    public static RoutedUICommand SendOffer => _sendOfferCommand;
    public static RoutedUICommand Settings => _settingsCommand;
    public static RoutedUICommand GotoNextContentBlock => _gotoNextContentBlock;
    public static RoutedUICommand GotoPreviousContentBlock => _gotoPreviousContentBlock;
    public static RoutedUICommand SaveAsX83 => _saveAsX83;
    public static RoutedUICommand SaveAsX86 => _saveAsX86;
    /// <summary>
    /// The property names here differ from their field names; see the note on the fields.
    /// </summary>
    public static RoutedUICommand SaveAsGAEB90 => _saveAsD83;
    public static RoutedUICommand SaveAsReducedXML => _saveAsReducedX83;
    public static RoutedUICommand EditBill => _editBill;
    public static RoutedUICommand ZeroBill => _zeroBill;
    public static RoutedUICommand LoadAllowance => _loadAllowance;
    public static RoutedUICommand SaveAllowance => _saveAllowance;
    public static RoutedUICommand SaveBill => _saveBill;
    public static RoutedUICommand CalculateFormula => _calculateFormula;
    public static RoutedUICommand SpecialHelp => _specialHelp;
    public static RoutedUICommand MyClose => _myClose;
    public static RoutedUICommand AddLicenseToFile => _addLicenseToFile;

    public static RoutedUICommand ValidateAward => _validateAward;
    public static RoutedUICommand ValidateQuote => _validateQuote;
    public static RoutedUICommand ShowInvoiceDialog => _showInvoiceDialog;
    /// <summary>
    /// Exposed with a Cmd suffix that neither its field nor the other properties use.
    /// </summary>
    public static RoutedUICommand OpenMmcFileCmd => _openMmcFile;
  }
}
