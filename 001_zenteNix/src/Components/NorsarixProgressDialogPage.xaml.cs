/*
 * Read-only accessors expose this popup's message label, progress label, cancel button and
 * progress bar, so calling code sets the text and progress and attaches any cancel handling
 * itself.
 */
namespace zenteNix.Components {
    public partial class NorsarixProgressDialogPage : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        public NorsarixProgressDialogPage() {
            this.InitializeComponent();
        }
        
        public global::Xamarin.Forms.Label LabelMessage {
            get {
                return this._LabelMessage;
            }
        }
        
        public global::Xamarin.Forms.Label LabelProgression {
            get {
                return this._LabelProgression;
            }
        }
        
        public global::Xamarin.Forms.Button BtCancel {
            get {
                return this._BtCancel;
            }
        }
        
        public global::Xamarin.Forms.ProgressBar ProgressBar {
            get {
                return this._ProgressBar;
            }
        }
        
        /// <summary>
        /// Returning true marks the back press as handled, so the back button cannot dismiss the
        /// popup; it must be closed from code.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            return true;
        }
    }
}
