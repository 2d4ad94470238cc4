/*
 * A dialog window whose caller sets the title, message, button captions and visibility flags
 * before showing it. Window_Loaded copies those values into the controls. Each button records in
 * btn1Clicked/btn2Clicked which one was pressed and then closes the window, so the caller reads
 * those flags afterwards. Clicking the hyperlink hands its URI to the shell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace WinGAEB
{
    /// <summary>
    /// Plain holder for a title, a message, a link text to display and a link target to open.
    /// </summary>
    public class CustMsgboxInput
    {
        public string Title {get;set;}
        public string Message {get;set;}
        public string LinkToShow {get;set;}
        public string LinkToVisit {get;set;}
    }
    /// <summary>
    /// Interaction logic for CustMsgbox.xaml
    /// </summary>
    public partial class CustMsgbox : Window
    {
        public CustMsgbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the properties into the controls once, at load time, so they must be set before
        /// the window is shown; later changes are not reflected.
        /// </summary>
        private void Window_Loaded(object sender,RoutedEventArgs e)
        {
            Title=MessageboxTitle;
            TextBlockText.Text=MessageboxText;
            if(HyperlinkVisible)
            {
                TextBlockHyperlink.Visibility=Visibility.Visible;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the element's layout space, so the dialog does
                // not resize.
                TextBlockHyperlink.Visibility=Visibility.Hidden;
            }
            Btn1.Content=btn1Text;
            Btn2.Content=btn2Text;
            if(btn1Visible)
            {
                Btn1.Visibility=Visibility.Visible;
            }
            else
            {
                Btn1.Visibility=Visibility.Hidden;
                // With Btn1 hidden, the Escape role moves to Btn2, so Escape still acts through a
                // visible button and sets btn2Clicked.
                Btn1.IsCancel=false;
                Btn2.IsCancel = true;
            }
            if(btn2Visible)
            {
                Btn2.Visibility=Visibility.Visible;
            }
            else
            {
                Btn2.Visibility=Visibility.Hidden;
            }
        }

        #region properties
        public String MessageboxTitle
        {
            get;
            set;
        }
        public String MessageboxText
        {
            get;
            set;
        }
        public String btn1Text
        {
            get;
            set;
        }
        public String btn2Text
        {
            get;
            set;
        }

        public bool HyperlinkVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Both flags stay false if the window is closed without either button, for example from
        /// the title bar.
        /// </summary>
        public bool btn1Clicked
        {
            get;
            set;
        }
        public bool btn2Clicked
        {
            get;
            set;
        }

        public bool btn1Visible
        {
            get;
            set;
        }
        public bool btn2Visible
        {
            get;
            set;
        }
        #endregion properties

        private void Btn1_Click(object sender, RoutedEventArgs e)
        {
            btn1Clicked=true;
            btn2Clicked=false;
            Close();
        }

        private void Btn2_Click(object sender, RoutedEventArgs e)
        {
            btn1Clicked=false;
            btn2Clicked=true;
            Close();
        }


        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops the Hyperlink from also trying to navigate inside
            // the window.
            e.Handled=true;
        }
    }
}
