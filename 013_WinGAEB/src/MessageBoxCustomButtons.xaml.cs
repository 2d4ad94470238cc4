/*
 * Shows a fixed license-registration message in a list. The button closes this window and passes
 * control to the owner's RegisterCommandHandler, with this window as sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace WinGAEB
{
    /// <summary>
    /// Interaction logic for MessageBoxCustomButtons.xaml
    /// </summary>
    public partial class MessageBoxCustomButtons : Window
    {
        public MessageBoxCustomButtons(WinGAEBMainWindow owner)
        {
            // Owner is taken from the constructor argument, because ShowLicenseClick casts it back
            // to WinGAEBMainWindow.
            this.Owner = owner;
            InitializeComponent();
            
            ListBoxItem item = new ListBoxItem();
            item.Content = "Ihr Programm wurde mit einem neuen Lizenzschlüssel registriert";
            Messages.Items.Add(item);
        }

        private void ShowLicenseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            (Owner as WinGAEBMainWindow).RegisterCommandHandler(this, e);
        }
    }
}
