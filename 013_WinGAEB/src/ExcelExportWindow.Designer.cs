namespace WinGAEB {
    /// <summary>
    /// Interaction logic for ExcelExportWindow.xaml
    /// </summary>
    public partial class ExcelExportWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        internal WinGAEB.Settings.ExcelExportControl ExcelExportCtrl;
        internal System.Windows.Controls.Button CancelBtn;
        internal System.Windows.Controls.Button ExportBtn;
        internal System.Windows.Controls.Button ResetBtn;
        private bool _contentLoaded;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "17.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/wingaebx;component/settings/excelexportwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ExcelExportCtrl = ((WinGAEB.Settings.ExcelExportControl)(target));
            return;
            case 2:
            this.CancelBtn = ((System.Windows.Controls.Button)(target));
            this.CancelBtn.Click += new System.Windows.RoutedEventHandler(this.CancelBtn_Click);
            return;
            case 3:
            this.ExportBtn = ((System.Windows.Controls.Button)(target));
            this.ExportBtn.Click += new System.Windows.RoutedEventHandler(this.ExportBtn_Click);
            return;
            case 4:
            this.ResetBtn = ((System.Windows.Controls.Button)(target));
            this.ResetBtn.Click += new System.Windows.RoutedEventHandler(this.ResetBtn_Click);
            return;
            }
            this._contentLoaded = true;
        }

    }
}
