/*
 * Lets the user enter or edit the header data of an invoice and writes it into a GAEB data object.
 * The caller sets MyData and InvoiceDialogType before showing the window. On Loaded, Initialize
 * fills the controls from MyData in one of three modes. While the user edits, the text and date
 * change handlers only restore normal borders on fields that Validation marked red. The OK button
 * runs Validation, then FillMyData copies the control values back into the same MyData object and
 * may update the catalogue-assignment setting, and only then is DialogResult set to true.
 */
using GaebXmlData;
using static GaebXmlData.tgspan;
using Microsoft.Win32;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using FenveLin;
using System.Windows.Media;
using BimBase;
using System.Xml.Serialization;
using DalreRel;
using System.Windows.Input;
using System.Globalization;

namespace WinGAEB.Invoice
{
    public partial class InvoiceData : Window
    {
        /// <summary>
        /// Selects how Initialize fills the controls. NewInvoice starts mostly blank.
        /// AnotherInvoice carries data over from the previous invoice and raises the sequential
        /// number by one. EditInvoice loads every stored value. Any other value leaves the controls
        /// as they are defined in XAML.
        /// </summary>
        public DialogTypeEnum InvoiceDialogType { get; set; }
        /// <summary>
        /// The GAEB data that Initialize reads and FillMyData overwrites. It is edited in place, so
        /// after OK succeeds the caller sees the changes through its own reference. When it is
        /// null, the dialog shows its default controls and FillMyData writes nothing.
        /// </summary>
        public tgGAEB MyData { get; set; }

        public InvoiceData()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, EventArgs e)
        {
            // Runs on Loaded rather than in the constructor, so that MyData and InvoiceDialogType,
            // which the caller assigns after construction, are already set.
            Initialize();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// All three modes read Award.QtyDetermInfo.CnstSite, Award.AwardInfo and ANAddress without
        /// null checks, so those parts must exist in MyData. EditInvoice also needs
        /// Award.CTR.AddText with at least one element.
        /// </summary>
        private void Initialize()
        {
            //Steuerelemente belegen
            if (MyData != null)
            {
                //Check check box state
                if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssignSpecified)
                {
                    // The checkbox shows the stored CopyCtlgAssign value only when that value is
                    // marked as specified; otherwise it starts unchecked.
                    if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssign)
                    {
                        CtlgAssignCheckBox.IsChecked = true;
                    }
                    else
                        CtlgAssignCheckBox.IsChecked = false;
                }
                else
                {
                    CtlgAssignCheckBox.IsChecked = false;
                }
                //Steuerelemente belegen
                if (InvoiceDialogType == DialogTypeEnum.NewInvoice)
                {
                    // New invoice: no invoice number, no work period and the first invoice and
                    // settlement type. Invoice and registration dates are set to today and the
                    // sequential number to 1. Only the site, contract data and contact are taken
                    // from MyData.
                    InvoiceNo.Text = "";

                    if (!string.IsNullOrEmpty(MyData.Award.QtyDetermInfo.CnstSite.CnstSiteName))
                        CnstSite.Text = MyData.Award.QtyDetermInfo.CnstSite.CnstSiteName;
                    dpStartOfWorkDate.Text = "";
                    dpEndOfWorkDate.Text = "";
                    InvoiceType.SelectedIndex = 0;
                    // Setting SelectedDate raises the picker's SelectedDateChanged handler, so
                    // CheckDates already runs during initialization.
                    dpInvDate.SelectedDate = System.DateTime.Today;
                    dpRegDate.SelectedDate = System.DateTime.Today;

                    // Because InvoiceType was set to index 0 just above, the sequential number box
                    // stays enabled for this value.
                    SequentialNo.Text = "1";

                    SettlementType.SelectedIndex = 0;
                    OutlineAddText.Text = "";
                    DetailAddText.Text = "";

                    if (!string.IsNullOrEmpty(MyData.Award.AwardInfo.ContrNo))
                        ContrNo.Text = MyData.Award.AwardInfo.ContrNo;
                    if (MyData.Award.AwardInfo.ContrDateSpecified)
                        dpContrDate.SelectedDate = MyData.Award.AwardInfo.ContrDateAsDateTime;
                    // The contact is read from ANAddress here and in the other modes, while
                    // FillMyData writes it to Award.CTR.Address.
                    if (!string.IsNullOrEmpty(MyData.ANAddress.Contact))
                        Contact.Text = MyData.ANAddress.Contact;
                }
                else if (InvoiceDialogType == DialogTypeEnum.AnotherInvoice)
                {
                    // Another invoice: keeps the site, contact, start of work, invoice type,
                    // settlement type and contract data of the previous invoice. It clears the
                    // invoice number, the end of work and both additional texts.
                    InvoiceNo.Text = "";

                    if (!string.IsNullOrEmpty(MyData.Award.QtyDetermInfo.CnstSite.CnstSiteName))
                        CnstSite.Text = MyData.Award.QtyDetermInfo.CnstSite.CnstSiteName;
                    if (MyData.Award.QtyDetermInfo.ServiceProvisionStartDateSpecified)
                        dpStartOfWorkDate.SelectedDate = MyData.Award.QtyDetermInfo.ServiceProvisionStartDateAsDate;

                    if (!string.IsNullOrEmpty(MyData.ANAddress.Contact))
                        Contact.Text = MyData.ANAddress.Contact;

                    dpEndOfWorkDate.Text = "";

                    // Rechnungsart = Invoice.InvoiceType 
                    if (MyData.InvoiceHeader.InvoiceTypeSpecified)
                    {
                        // The index order 0 deduction, 1 partfinalaccount, 2 finalaccount, 3
                        // advancepayment must match the item order of the InvoiceType combo box
                        // and the switch in FillMyData. A type that is not specified falls back to
                        // index 0. A changed index raises InvoiceType_SelectionChanged, which
                        // clears and disables SequentialNo for indices 1 and 2.
                        if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.deduction)
                            InvoiceType.SelectedIndex = 0;
                        else if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.partfinalaccount)
                            InvoiceType.SelectedIndex = 1;
                        else if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.finalaccount)
                            InvoiceType.SelectedIndex = 2;
                        else if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.advancepayment)
                            InvoiceType.SelectedIndex = 3;
                    }
                    else
                    {
                        InvoiceType.SelectedIndex = 0;
                    }
                    dpInvDate.SelectedDate = DateTime.Today;
                    dpRegDate.SelectedDate = DateTime.Today;

                    // Versionen um eins hoch gesetzt
                    if (!string.IsNullOrEmpty(MyData.InvoiceHeader.SequentialNo))
                    {
                        int result;
                        // Raises the stored sequential number by one, for example "3" becomes "4".
                        // An empty or non-numeric value leaves the box unchanged. Because this
                        // step runs after the invoice type is set, the number is written even when
                        // the selection handler has just disabled the box.
                        if (Int32.TryParse(MyData.InvoiceHeader.SequentialNo, out result))
                        {
                            // Int32.TryParse without a culture also uses the current culture, so
                            // this parse matches the check above.
                            int temp = Int32.Parse(MyData.InvoiceHeader.SequentialNo, CultureInfo.CurrentCulture);
                            temp += 1;
                            SequentialNo.Text = temp.ToString(CultureInfo.CurrentCulture);
                        }
                    }

                    // Auftragstyp = Invoice.SettlementType
                    if (MyData.InvoiceHeader.SettlementType == tgInvoiceHeaderSettlementType.accumulated)
                    {
                        // Any settlement type other than accumulated selects index 1, which
                        // FillMyData writes back as periodic.
                        SettlementType.SelectedIndex = 0;
                    }
                    else
                    {
                        SettlementType.SelectedIndex = 1;
                    }
                    OutlineAddText.Text = "";
                    DetailAddText.Text = "";

                    if (!string.IsNullOrEmpty(MyData.Award.AwardInfo.ContrNo))
                        ContrNo.Text = MyData.Award.AwardInfo.ContrNo;
                    if (MyData.Award.AwardInfo.ContrDateSpecified)
                        dpContrDate.SelectedDate = MyData.Award.AwardInfo.ContrDateAsDateTime;
                }
                else if (InvoiceDialogType == DialogTypeEnum.EditInvoice)
                {
                    // Edit mode fills each control only when the matching value is present. An
                    // absent value leaves that control at its XAML default.
                    if (!string.IsNullOrEmpty(MyData.InvoiceHeader.InvoiceNo))
                        InvoiceNo.Text = MyData.InvoiceHeader.InvoiceNo;
                    if (MyData.InvoiceHeader.InvoiceDateSpecified)
                        dpInvDate.SelectedDate = MyData.InvoiceHeader.InvoiceDate;
                    if (MyData.Award.QtyDetermInfo.CaptureDateSpecified)
                        dpRegDate.SelectedDate = MyData.Award.QtyDetermInfo.CaptureDate;
                    if (!string.IsNullOrEmpty(MyData.Award.QtyDetermInfo.CnstSite.CnstSiteName))
                        CnstSite.Text = MyData.Award.QtyDetermInfo.CnstSite.CnstSiteName;
                    if (!string.IsNullOrEmpty(MyData.ANAddress.Contact))
                        Contact.Text = MyData.ANAddress.Contact;
                    if (MyData.Award.QtyDetermInfo.ServiceProvisionStartDateSpecified)
                        dpStartOfWorkDate.SelectedDate = MyData.Award.QtyDetermInfo.ServiceProvisionStartDateAsDate;
                    if (MyData.Award.QtyDetermInfo.ServiceProvisionEndDateSpecified)
                        dpEndOfWorkDate.SelectedDate = MyData.Award.QtyDetermInfo.ServiceProvisionEndDateAsDate;
                    if (MyData.InvoiceHeader.InvoiceTypeSpecified)
                    {
                        if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.deduction)
                            InvoiceType.SelectedIndex = 0;
                        else if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.partfinalaccount)
                            InvoiceType.SelectedIndex = 1;
                        else if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.finalaccount)
                            InvoiceType.SelectedIndex = 2;
                        else if (MyData.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.advancepayment)
                            InvoiceType.SelectedIndex = 3;
                    }
                    else
                    {
                        InvoiceType.SelectedIndex = 0;
                    }
                    if (!string.IsNullOrEmpty(MyData.InvoiceHeader.SequentialNo))
                    {
                        int result;
                        if (Int32.TryParse(MyData.InvoiceHeader.SequentialNo, out result))
                        {
                            // The stored number is shown unchanged, but only when it parses as an
                            // integer.
                            SequentialNo.Text = MyData.InvoiceHeader.SequentialNo;
                        }
                    }
                    if (MyData.InvoiceHeader.SettlementType == tgInvoiceHeaderSettlementType.accumulated)
                    {
                        SettlementType.SelectedIndex = 0;
                    }
                    else
                    {
                        SettlementType.SelectedIndex = 1;
                    }
                    // Only the first AddText entry is used, both here and in FillMyData. Strings
                    // returns the text as a list of strings, and StringListFusion joins that list
                    // into the single string the text box shows.
                    if (MyData.Award.CTR.AddText[0].OutlineAddText != null)
                    {
                        OutlineAddText.Text = StringHelper.StringListFusion(
                            MyData.Award.CTR.AddText[0].OutlineAddText.Strings(FenveLin.LoadStatistics.LoadStatistics.GetDummy(), null, SuppressStrikeThrough.No));
                    }
                    if (MyData.Award.CTR.AddText[0].DetailAddText != null)
                    {
                        string strDetailAddText = StringHelper.StringListFusion(
                            MyData.Award.CTR.AddText[0].DetailAddText.Strings(FenveLin.LoadStatistics.LoadStatistics.GetDummy(), null, SuppressStrikeThrough.No));
                        // The detail text stores line breaks as "<br></br>". They become CRLF here
                        // for the text box, and FillMyData converts them back.
                        DetailAddText.Text = strDetailAddText.Replace("<br></br>", "\r\n");
                    }
                    //Vertrag
                    if (!string.IsNullOrEmpty(MyData.Award.AwardInfo.ContrNo))
                        ContrNo.Text = MyData.Award.AwardInfo.ContrNo;
                    if (MyData.Award.AwardInfo.ContrDateSpecified)
                        dpContrDate.SelectedDate = MyData.Award.AwardInfo.ContrDateAsDateTime;
                }
            }
        }

        /// <summary>
        /// Removes the red border that Validation sets, once the field has text again. Emptying the
        /// field does not restore the red border until the next press of OK.
        /// </summary>
        private void InvoiceNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(InvoiceNo.Text))
            {
                InvoiceNo.BorderBrush = SystemColors.ActiveBorderBrush;
                InvoiceNo.BorderThickness = new Thickness(1);
            }
        }

        /// <summary>
        /// Same border reset as for the invoice number, applied to the contact field.
        /// </summary>
        private void Contact_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Contact.Text))
            {
                Contact.BorderBrush = SystemColors.ActiveBorderBrush;
                Contact.BorderThickness = new Thickness(1);
            }
        }

        /// <summary>
        /// Same border reset, applied to the outline text.
        /// </summary>
        private void OutlineAddText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(OutlineAddText.Text))
            {
                OutlineAddText.BorderBrush = SystemColors.ActiveBorderBrush;
                OutlineAddText.BorderThickness = new Thickness(1);
            }
        }

        /// <summary>
        /// SelectionChanged can fire while InitializeComponent is still creating the named
        /// elements, so SequentialNo may not exist yet when this first runs.
        /// </summary>
        private void InvoiceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (SequentialNo != null)
                {
                    //disables textbox if invoice type is set to 'Schlußrechnung'
                    if (InvoiceType.SelectedIndex == 1 || InvoiceType.SelectedIndex == 2)
                    {
                        // Indices 1 and 2 (partfinalaccount and finalaccount in Initialize and
                        // FillMyData) take no sequential number. The box is cleared, any red
                        // border is reset and input is blocked. FillMyData then stores null for
                        // SequentialNo.
                        SequentialNo.Text = "";
                        SequentialNo.BorderBrush = SystemColors.ActiveBorderBrush;
                        SequentialNo.BorderThickness = new Thickness(1);
                        SequentialNo.IsEnabled = false;
                    }
                    else
                        SequentialNo.IsEnabled = true;
                }
            }
            catch { }
        }

        //Leistungszeiträume auf die Fehlversorgung überprüfen
        #region SelectedDateChanged()
        private void dpInvDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // All five date pickers call CheckDates. CheckDates can only reset a border to normal;
            // only Validation marks a date red.
            CheckDates();
        }

        private void dpRegDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckDates();
        }

        private void dpContrDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckDates();
        }

        private void dpStartOfWorkDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckDates();
        }

        private void dpEndOfWorkDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckDates();
        }

        #endregion

        /// <summary>
        /// Same border reset as for the other text fields, applied to the construction site.
        /// </summary>
        private void CnstSite_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(CnstSite.Text))
            {
                CnstSite.BorderBrush = SystemColors.ActiveBorderBrush;
                CnstSite.BorderThickness = new Thickness(1);
            }
        }

        /// <summary>
        /// Each No flag is true while its picker is empty. Each order flag starts true and becomes
        /// false only when both of its dates are present and in the expected order. A picker's
        /// border is reset only if it has a date and every order flag that involves it is false, so
        /// a border that Validation marked red stays red while a related date is still missing or
        /// in the wrong order.
        /// </summary>
        private void CheckDates()
        {
            bool NoStartOfWorkDate = true;
            bool NoInvDate = true;
            bool NoContrDate = true;
            bool NoRegDate = true;
            bool NoEndOfWorkDate = true;
            bool InvAftRegDate = true;
            bool InvAftContrDate = true;
            bool RegAftEOW = true;
            bool EOWAftSOW = true;
            bool SOWAftContrDate = true;

            if (!string.IsNullOrEmpty(dpInvDate.Text))
            {
                NoInvDate = false;
                if (!string.IsNullOrEmpty(dpContrDate.Text))
                {
                    NoContrDate = false;
                    // The flag is true when the invoice date is earlier than the contract date,
                    // which is the conflicting order. Equal dates count as correct.
                    if (DateTime.Parse(dpInvDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpContrDate.Text, CultureInfo.CurrentCulture))
                        InvAftContrDate = true;
                    else
                        InvAftContrDate = false;

                }
                else
                    NoContrDate = true;
            }
            else
                NoInvDate = true;

            if (!string.IsNullOrEmpty(dpInvDate.Text))
            {
                NoInvDate = false;
                if (!string.IsNullOrEmpty(dpRegDate.Text))
                {
                    NoRegDate = false;
                    // True when the invoice is dated before registration. Both dates are parsed
                    // with the current culture, the same culture the DatePicker uses to format its
                    // text.
                    if (DateTime.Parse(dpInvDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpRegDate.Text, CultureInfo.CurrentCulture))
                        InvAftRegDate = true;
                    else
                        InvAftRegDate = false;
                }
                else
                    NoRegDate = true;
            }
            else
                NoInvDate = true;

            if (!string.IsNullOrEmpty(dpRegDate.Text))
            {
                NoRegDate = false;
                if (!string.IsNullOrEmpty(dpEndOfWorkDate.Text))
                {
                    NoEndOfWorkDate = false;
                    // True when registration comes before the end of work.
                    if (DateTime.Parse(dpRegDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpEndOfWorkDate.Text, CultureInfo.CurrentCulture))
                        RegAftEOW = true;
                    else
                        RegAftEOW = false;
                }
                else
                    NoEndOfWorkDate = true;
            }
            else
                NoRegDate = true;

            if (!string.IsNullOrEmpty(dpEndOfWorkDate.Text))
            {
                NoEndOfWorkDate = false;
                if (!string.IsNullOrEmpty(dpStartOfWorkDate.Text))
                {
                    NoStartOfWorkDate = false;
                    // True when the end of work comes before its start.
                    if (DateTime.Parse(dpEndOfWorkDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpStartOfWorkDate.Text, CultureInfo.CurrentCulture))
                        EOWAftSOW = true;
                    else
                        EOWAftSOW = false;
                }
                else
                    NoStartOfWorkDate = true;
            }
            else
                NoEndOfWorkDate = true;

            if (!string.IsNullOrEmpty(dpStartOfWorkDate.Text))
            {
                NoStartOfWorkDate = false;
                if (!string.IsNullOrEmpty(dpContrDate.Text))
                {
                    NoContrDate = false;
                    // True when work starts before the contract date.
                    if (DateTime.Parse(dpStartOfWorkDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpContrDate.Text, CultureInfo.CurrentCulture))
                        SOWAftContrDate = true;
                    else
                        SOWAftContrDate = false;
                }
                else
                    NoContrDate = true;
            }
            else
                NoStartOfWorkDate = true;

            // Example: invoice 10.03., contract 01.03. and registration 05.03. make
            // InvAftContrDate and InvAftRegDate false, so the invoice border is reset. With the
            // registration date empty, InvAftRegDate stays true and the invoice border keeps its
            // current look.
            if (NoInvDate == false && InvAftContrDate == false && InvAftRegDate == false)
            {
                dpInvDate.BorderBrush = SystemColors.ActiveBorderBrush;
                dpInvDate.BorderThickness = new Thickness() { Top = 1, Bottom = 1, Left = 1, Right = 1 };
            }
            if (NoContrDate == false && InvAftContrDate == false && SOWAftContrDate == false)
            {
                dpContrDate.BorderBrush = SystemColors.ActiveBorderBrush;
                dpContrDate.BorderThickness = new Thickness() { Top = 1, Bottom = 1, Left = 1, Right = 1 };
            }
            if (NoRegDate == false && InvAftRegDate == false && RegAftEOW == false)
            {
                dpRegDate.BorderBrush = SystemColors.ActiveBorderBrush;
                dpRegDate.BorderThickness = new Thickness() { Top = 1, Bottom = 1, Left = 1, Right = 1 };
            }
            if (NoStartOfWorkDate == false && EOWAftSOW == false && SOWAftContrDate == false)
            {
                dpStartOfWorkDate.BorderBrush = SystemColors.ActiveBorderBrush;
                dpStartOfWorkDate.BorderThickness = new Thickness() { Top = 1, Bottom = 1, Left = 1, Right = 1 };
            }
            // The end-of-work border also requires an invoice date, although that date is not
            // compared with the end of work.
            if (NoEndOfWorkDate == false && NoInvDate == false && RegAftEOW == false && EOWAftSOW == false)
            {
                dpEndOfWorkDate.BorderBrush = SystemColors.ActiveBorderBrush;
                dpEndOfWorkDate.BorderThickness = new Thickness() { Top = 1, Bottom = 1, Left = 1, Right = 1 };
            }
        }

        private void SequentialNo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput runs before the typed text reaches the box. Setting Handled to true
            // drops the input, so only digits, '.' and '-' can be typed.
            e.Handled = !onlyNumeric(e.Text);
        }


        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The data is written only after validation passes or the user accepts the values.
                // Any exception that FillMyData throws is shown to the user, and the dialog then
                // stays open without a result.
                if (Validation() == true)
                {
                    FillMyData();
                    // The window must be opened with ShowDialog. Setting DialogResult on a window
                    // opened with Show throws, and the catch below then shows that message.
                    DialogResult = true;
                    Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns false only when the user chooses to go on editing; otherwise it returns true,
        /// whether all checks pass or the user accepts the values. Required fields are the invoice
        /// number, contact, site, outline text and all five dates; the sequential number is
        /// required for one invoice type. If anything here throws, for example DateTime.Parse on
        /// unparseable picker text, the method returns true and the data is written.
        /// </summary>
        private bool Validation()
        {
            try
            {
                bool noInvoiceNo;
                bool noInvDate;
                bool noContrDate;
                bool noRegDate;
                bool noStartofWorkDate;
                bool noEndOfWorkDate;
                bool noSequentialNo;
                bool noOutlineAddText;
                bool noCnstSite;
                bool noContact;
                // The five check flags start true, so a pair with a missing date also counts as
                // failing. The missing date in that pair is already flagged by the required-field
                // checks.
                bool noCheck1 = true;
                bool noCheck2 = true;
                bool noCheck3 = true;
                bool noCheck4 = true;
                bool noCheck5 = true;

                //Invoice.InvoiceNo
                if (string.IsNullOrEmpty(InvoiceNo.Text))
                {
                    // Failing fields get a red border 1.5 wide. Fields that pass are not reset
                    // here, except the sequential number and the outline text; the others rely on
                    // the change handlers.
                    InvoiceNo.BorderBrush = Brushes.Red;
                    InvoiceNo.BorderThickness = new Thickness(1.5);
                    noInvoiceNo = true;
                }
                else
                    noInvoiceNo = false;
                if (string.IsNullOrEmpty(dpInvDate.Text))
                {
                    noInvDate = true;
                    dpInvDate.BorderBrush = Brushes.Red;
                    dpInvDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                }
                else
                    noInvDate = false;
                if (string.IsNullOrEmpty(dpRegDate.Text))
                {
                    noRegDate = true;
                    dpRegDate.BorderBrush = Brushes.Red;
                    dpRegDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                }
                else
                    noRegDate = false;
                if (string.IsNullOrEmpty(Contact.Text))
                {
                    noContact = true;
                    Contact.BorderBrush = Brushes.Red;
                    Contact.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                }
                else
                    noContact = false;
                if (string.IsNullOrEmpty(dpContrDate.Text))
                {
                    noContrDate = true;
                    dpContrDate.BorderBrush = Brushes.Red;
                    dpContrDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                }
                else
                    noContrDate = false;
                if (string.IsNullOrEmpty(dpStartOfWorkDate.Text))
                {
                    noStartofWorkDate = true;
                    dpStartOfWorkDate.BorderBrush = Brushes.Red;
                    dpStartOfWorkDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                }
                else
                    noStartofWorkDate = false;
                if (string.IsNullOrEmpty(dpEndOfWorkDate.Text))
                {
                    noEndOfWorkDate = true;
                    dpEndOfWorkDate.BorderBrush = Brushes.Red;
                    dpEndOfWorkDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                }
                else
                    noEndOfWorkDate = false;

                //Leistungszeiträume auf die Fehlversorgung überprüfen
                #region Fehlversorgung
                if (noInvDate == false && noContrDate == false)
                {
                    // Together the five checks require contract ≤ start of work ≤ end of work ≤
                    // registration ≤ invoice, and also contract ≤ invoice. Each uses <, so equal
                    // dates pass. Example: invoice 01.03. and contract 05.03. mark both pickers
                    // red.
                    if (DateTime.Parse(dpInvDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpContrDate.Text, CultureInfo.CurrentCulture))
                    {
                        noCheck1 = true;
                        dpInvDate.BorderBrush = Brushes.Red;
                        dpInvDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                        dpContrDate.BorderBrush = Brushes.Red;
                        dpContrDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                    }
                    else
                        noCheck1 = false;
                }

                if (noInvDate == false && noRegDate == false)
                {
                    // Registration must not be later than the invoice date; if it is, both pickers
                    // turn red.
                    if (DateTime.Parse(dpInvDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpRegDate.Text, CultureInfo.CurrentCulture))
                    {
                        noCheck2 = true;
                        dpInvDate.BorderBrush = Brushes.Red;
                        dpInvDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                        dpRegDate.BorderBrush = Brushes.Red;
                        dpRegDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                    }
                    else
                        noCheck2 = false;
                }

                if (noRegDate == false && noEndOfWorkDate == false)
                {
                    // End of work must not be later than registration.
                    if (DateTime.Parse(dpRegDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpEndOfWorkDate.Text, CultureInfo.CurrentCulture))
                    {
                        noCheck3 = true;
                        dpRegDate.BorderBrush = Brushes.Red;
                        dpRegDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                        dpEndOfWorkDate.BorderBrush = Brushes.Red;
                        dpEndOfWorkDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                    }
                    else
                        noCheck3 = false;
                }

                if (noEndOfWorkDate == false && noStartofWorkDate == false)
                {
                    // Start of work must not be later than its end.
                    if (DateTime.Parse(dpEndOfWorkDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpStartOfWorkDate.Text, CultureInfo.CurrentCulture))
                    {
                        noCheck4 = true;
                        dpEndOfWorkDate.BorderBrush = Brushes.Red;
                        dpEndOfWorkDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                        dpStartOfWorkDate.BorderBrush = Brushes.Red;
                        dpStartOfWorkDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                    }
                    else
                        noCheck4 = false;
                }

                if (noStartofWorkDate == false && noContrDate == false)
                {
                    // Work must not start before the contract date.
                    if (DateTime.Parse(dpStartOfWorkDate.Text, CultureInfo.CurrentCulture) < DateTime.Parse(dpContrDate.Text, CultureInfo.CurrentCulture))
                    {
                        noCheck5 = true;
                        dpStartOfWorkDate.BorderBrush = Brushes.Red;
                        dpStartOfWorkDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                        dpContrDate.BorderBrush = Brushes.Red;
                        dpContrDate.BorderThickness = new Thickness() { Top = 1.5, Bottom = 1.5, Left = 1.5, Right = 1.5 };
                    }
                    else
                        noCheck5 = false;
                }
                #endregion

                //SequentialNo
                if (string.IsNullOrEmpty(SequentialNo.Text) && InvoiceType.Text == "Abschlag")
                {
                    // Reached only when the box is empty and the displayed text of the selected
                    // invoice type equals "Abschlag". That makes the check depend on the exact
                    // item text in XAML, and for any other type an empty number passes.
                    SequentialNo.BorderBrush = Brushes.Red;
                    SequentialNo.BorderThickness = new Thickness(1.5);
                    noSequentialNo = true;
                }
                else
                {
                    // Resets the border here, because a disabled or no longer required box may
                    // still show red from an earlier run.
                    SequentialNo.BorderBrush = SystemColors.ActiveBorderBrush;
                    SequentialNo.BorderThickness = new Thickness(1);
                    noSequentialNo = false;
                }
                //OutlinaeAddText = MLText
                if (string.IsNullOrEmpty(OutlineAddText.Text))
                {
                    // Unlike the outline text, the detail text and the contract number are not
                    // checked at all.
                    OutlineAddText.BorderBrush = Brushes.Red;
                    OutlineAddText.BorderThickness = new Thickness(1.5);
                    noOutlineAddText = true;
                }
                else
                {
                    OutlineAddText.BorderBrush = SystemColors.ActiveBorderBrush;
                    OutlineAddText.BorderThickness = new Thickness(1);
                    noOutlineAddText = false;
                }
                //CnstSite = Baustelle
                if (string.IsNullOrEmpty(CnstSite.Text))
                {
                    CnstSite.BorderBrush = Brushes.Red;
                    CnstSite.BorderThickness = new Thickness(1.5);
                    noCnstSite = true;
                }
                else
                    noCnstSite = false;

                // Any failed required field or failed date pair leads to the same question to the
                // user. The detail text and the contract number never cause it.
                if (noInvoiceNo || noInvDate || noContrDate || noCheck1 || noStartofWorkDate || noEndOfWorkDate || noSequentialNo || noOutlineAddText || noRegDate || noCheck2 || noCheck3 || noCheck5 || noCheck4 || noCnstSite || noContact)
                {
                    CustMsgbox msgbox = new CustMsgbox()
                    {
                        Owner = this,
                        MessageboxText = "Die Angaben sind zum Teil nicht plausibel. Möchten Sie diese nachbearbeiten oder so übernehmen?",
                        MessageboxTitle = "Plausiblitätsprüfung",
                        btn1Text = "Nachbearbeiten",
                        btn2Text = "Übernehmen",
                        HyperlinkVisible = false,
                        btn1Visible = true,
                        btn2Visible = true
                    };
                    // Choosing btn1 returns false, so OkBtn_Click keeps the dialog open. Any other
                    // way of closing the message box, including btn2, counts as accepting the
                    // values.
                    msgbox.ShowDialog();
                    if (msgbox.btn1Clicked == true)
                        return false;
                    else
                        return true;
                }
                else
                    return true;
            }
            catch { return true; }
        }

        /// <summary>
        /// Writes only controls that have content, so an emptied control keeps the previous value
        /// in MyData. The sequential number and the settlement type are exceptions. It needs the
        /// same sub-objects as Initialize, plus Award.CTR.AddText[0] when either additional text is
        /// filled.
        /// </summary>
        private void FillMyData()
        {
            //Steuerelemente überschreiben die Datenelemente
            if (MyData != null)
            {
                //Invoice.InvoiceNo
                if (!string.IsNullOrEmpty(InvoiceNo.Text))
                    MyData.InvoiceHeader.InvoiceNo = InvoiceNo.Text;
                if (!string.IsNullOrEmpty(dpInvDate.Text))
                {
                    DateTime dtInvDate = DateTime.Today;
                    // DateTime.TryParse uses the current culture, like the picker's text. On a
                    // failed parse the stored date is left as it was, because the out value is not
                    // used.
                    if (DateTime.TryParse(dpInvDate.Text, out dtInvDate))
                    {
                        MyData.InvoiceHeader.InvoiceDate = dtInvDate;
                        MyData.InvoiceHeader.InvoiceDateSpecified = true;
                    }

                }
                if (!string.IsNullOrEmpty(dpRegDate.Text))
                {
                    DateTime dtRegDate = DateTime.Today;
                    if (DateTime.TryParse(dpRegDate.Text, out dtRegDate))
                    {
                        MyData.Award.QtyDetermInfo.CaptureDate = dtRegDate;
                        MyData.Award.QtyDetermInfo.CaptureDateSpecified = true;
                    }
                }
                if (!string.IsNullOrEmpty(CnstSite.Text))
                    MyData.Award.QtyDetermInfo.CnstSite.CnstSiteName = CnstSite.Text;
                // The contact goes to Award.CTR.Address and is skipped without notice when any
                // link in that chain is null.
                if (!string.IsNullOrEmpty(Contact.Text))
                    if ((MyData.Award != null && MyData.Award.CTR != null && MyData.Award.CTR.Address != null))
                        MyData.Award.CTR.Address.Contact = Contact.Text;
                // Start, end and contract dates are passed to the data object as the picker's
                // display text, while invoice and capture dates are stored as DateTime values.
                if (!string.IsNullOrWhiteSpace(dpStartOfWorkDate.Text))
                    MyData.Award.QtyDetermInfo.ServiceProvisionStartDate = dpStartOfWorkDate.Text;
                if (!string.IsNullOrWhiteSpace(dpEndOfWorkDate.Text))
                    MyData.Award.QtyDetermInfo.ServiceProvisionEndDate = dpEndOfWorkDate.Text;
                if (!string.IsNullOrEmpty(InvoiceType.Text))
                {
                    MyData.InvoiceHeader.InvoiceTypeSpecified = true;
                    // Same index mapping as in Initialize. An index outside 0 to 3 clears
                    // InvoiceTypeSpecified instead of keeping an older type. With no selection,
                    // the Text check above skips the block, so the stored type stays.
                    switch (InvoiceType.SelectedIndex)
                    {
                        case 0:
                            MyData.InvoiceHeader.InvoiceType = tgInvoiceHeaderInvoiceType.deduction;
                            break;
                        case 1:
                            MyData.InvoiceHeader.InvoiceType = tgInvoiceHeaderInvoiceType.partfinalaccount;
                            break;
                        case 2:
                            MyData.InvoiceHeader.InvoiceType = tgInvoiceHeaderInvoiceType.finalaccount;
                            break;
                        case 3:
                            MyData.InvoiceHeader.InvoiceType = tgInvoiceHeaderInvoiceType.advancepayment;
                            break;
                        default:
                            MyData.InvoiceHeader.InvoiceTypeSpecified = false;
                            break;
                    }
                }
                // An empty box writes null and removes any earlier number, for example after a
                // final-account type has cleared the box.
                if (!string.IsNullOrEmpty(SequentialNo.Text))
                    MyData.InvoiceHeader.SequentialNo = SequentialNo.Text;
                else
                    MyData.InvoiceHeader.SequentialNo = null;
                // The settlement type is always written and marked specified: index 0 becomes
                // accumulated and any other index periodic.
                if (SettlementType.SelectedIndex == 0)
                {
                    MyData.InvoiceHeader.SettlementType = tgInvoiceHeaderSettlementType.accumulated;
                    MyData.InvoiceHeader.SettlementTypeSpecified = true;
                }
                else
                {
                    MyData.InvoiceHeader.SettlementType = tgInvoiceHeaderSettlementType.periodic;
                    MyData.InvoiceHeader.SettlementTypeSpecified = true;
                }
                if (!string.IsNullOrEmpty(OutlineAddText.Text))
                {
                    // Replaces the whole text object of the first AddText entry. An empty box
                    // keeps the old text.
                    MyData.Award.CTR.AddText[0].OutlineAddText = new tgMLText(OutlineAddText.Text);
                }
                if (!string.IsNullOrEmpty(DetailAddText.Text))
                {
                    // Reverses the conversion in Initialize: each CRLF becomes "<br></br>".
                    MyData.Award.CTR.AddText[0].DetailAddText = new tgFText(DetailAddText.Text.Replace("\r\n", "<br></br>"));
                }
                if (!string.IsNullOrWhiteSpace(ContrNo.Text))
                    MyData.Award.AwardInfo.ContrNo = ContrNo.Text;
                if (!string.IsNullOrWhiteSpace(dpContrDate.Text))
                    MyData.Award.AwardInfo.ContrDate = dpContrDate.Text;

                //Check check box state
                if (CtlgAssignCheckBox.IsChecked.HasValue)
                {
                    // A three-state checkbox left indeterminate has no value, and then the setting
                    // is untouched. The settings manager and ParserGlobals each hold the value, so
                    // both copies are updated together, and the settings are saved only when the
                    // value actually changes.
                    if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssignSpecified)
                    {
                        if (CtlgAssignCheckBox.IsChecked == true)
                        {
                            if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssign == false)
                            {
                                //Kataloginterner und GAEB-interner Wert
                                WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssign = true;
                                FenveLin.ParserGlobals.Instance.WinGAEBApplicationSettings.CopyCtlgAssign = true;
                                WinGAEBGlobals.Instance.SettingsManager.SaveApplicationSettings();
                            }
                        }
                        else
                        {
                            if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssign == true)
                            {
                                //Kataloginterner und GAEB-interner Wert
                                WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssign = false;
                                FenveLin.ParserGlobals.Instance.WinGAEBApplicationSettings.CopyCtlgAssign = false;
                                WinGAEBGlobals.Instance.SettingsManager.SaveApplicationSettings();
                            }
                        }
                    }
                    else
                    {
                        // When the setting is not specified, only a checked box creates it as true
                        // and specified. An unchecked box leaves it unspecified, which Initialize
                        // also shows as unchecked.
                        if (CtlgAssignCheckBox.IsChecked == true)
                        {
                            //Kataloginterner und GAEB-interner Wert
                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssign = true;
                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CopyCtlgAssignSpecified = true;
                            FenveLin.ParserGlobals.Instance.WinGAEBApplicationSettings.CopyCtlgAssign = true;
                            WinGAEBGlobals.Instance.SettingsManager.SaveApplicationSettings();
                        }
                    }
                }
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult and without calling FillMyData, so MyData and
            // the settings keep their earlier values.
            Close();
        }

        private static bool onlyNumeric(string text)
        {
            // The negated character class matches any character other than a digit, '.' or '-',
            // and the method returns true when there is none. For example "7" and "-" pass and "a"
            // fails; an empty string also passes.
            Regex regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(text);
        }


    }
}
