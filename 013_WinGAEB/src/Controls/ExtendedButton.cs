/*
 * A WPF Button that also implements INotifyPropertyChanged; NotifyPropertyChanged raises
 * PropertyChanged with the given property name, and only when a handler is attached.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;

namespace WinGAEB.Controls
{
    public class ExtendedButton : Button, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
