namespace WinGAEB {
    public partial class LoaderWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        internal System.Windows.Controls.Label InfoText;
        internal System.Windows.Controls.ProgressBar LoaderProgress;
        internal System.Windows.Controls.Label LoadedPositionsText;
        internal System.Windows.Controls.Label AllPositionsText;
        internal System.Windows.Controls.ListBox Messages;
        internal System.Windows.Controls.Button CloseBtn;
        internal System.Windows.Controls.Button CopyToClipboardBtn;
        private bool _contentLoaded;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "17.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/wingaebx;component/loaderwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((WinGAEB.LoaderWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            return;
            case 2:
            this.InfoText = ((System.Windows.Controls.Label)(target));
            return;
            case 3:
            this.LoaderProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 4:
            this.LoadedPositionsText = ((System.Windows.Controls.Label)(target));
            return;
            case 5:
            this.AllPositionsText = ((System.Windows.Controls.Label)(target));
            return;
            case 6:
            this.Messages = ((System.Windows.Controls.ListBox)(target));
            return;
            case 7:
            this.CloseBtn = ((System.Windows.Controls.Button)(target));
            this.CloseBtn.Click += new System.Windows.RoutedEventHandler(this.CloseClick);
            return;
            case 8:
            this.CopyToClipboardBtn = ((System.Windows.Controls.Button)(target));
            this.CopyToClipboardBtn.Click += new System.Windows.RoutedEventHandler(this.OnCopyContentToClipboard);
            return;
            }
            this._contentLoaded = true;
        }
    }
}
