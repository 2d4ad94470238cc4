/*
 * Defines the reset-view routed command and its Ctrl+Z gesture as shared static instances, so the
 * main window's command and key bindings use the same objects.
 */
using System.Windows.Input;

namespace evveLin
{
    public static class CustomCommands
    {
        private static KeyGesture _resetViewCommandKeyGesture = new KeyGesture(Key.Z, ModifierKeys.Control);
        public static KeyGesture ResetViewCommandKeyGesture
        {
            get { return _resetViewCommandKeyGesture; }
        }

        private static RoutedCommand _resetViewCommand = new RoutedCommand();
        public static RoutedCommand ResetViewCommand
        {
            get { return _resetViewCommand; }
        }
    }
}
