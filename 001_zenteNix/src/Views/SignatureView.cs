/*
 * Hosts a signature pad on a validation page bound to a CheckViewModel. Saving is refused while
 * the pad is empty; otherwise the drawing is copied into the check and the page pops itself
 * (PopOnSave). Ignoring the page clears the pad. Popping it re-enables the current check view held
 * by MainController.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;

namespace zenteNix.Views
{
    /// <summary>
    /// The customer signs the check on a pad; saving stores the drawing as the check's Signature
    /// (PNG), from which the check makes its thumbnail.
    /// </summary>
    public class SignatureView : BaseValidationView
    {
        /// <summary>
        /// A fixed black-on-white pad, 300 units high; OnSave stores its PhotoData.
        /// </summary>
        private readonly PhotoEditor _SignaturePad = new PhotoEditor { StrokeColor = Color.Black, BackgroundColor = Color.White, HeightRequest = 300 };

        public SignatureView()
        {
            PopOnSave = true;
            IncludePropertiesChanged.AddParams(nameof(CheckViewModel.Signature));
            // Starting a stroke announces a change of Signature, the property added to
            // IncludePropertiesChanged just above. ViewModel is null-checked because the binding
            // context may not be a CheckViewModel.
            _SignaturePad.AnimationStart = () => { ViewModel?.RaisePropertyChanged(nameof(CheckViewModel.Signature)); };
            var labelTitle = new Label { Text = Translate["IS_signature"], FontAttributes = FontAttributes.Bold, FontSize = 18, TextColor = Color.Black };
            Content = new StackLayout { Padding = 10, BackgroundColor = Color.FromHex("#E8E8E8"), Children = { labelTitle, _SignaturePad } };
        }

        public CheckViewModel ViewModel => BindingContext as CheckViewModel;

        public override Task<eValidationResult> OnSaving(bool withValidation = false)
        {
            // An empty pad stops the save by throwing, not by returning a result. The message is
            // the translated signature label followed by the must-not-be-null text.
            if (_SignaturePad.IsEmpty)
            {
                throw new ValidationException(Translate["IS_warning"], Translate["IS_signature"] + " " + Translate["IS_mustbenotnull"], "OK", null);
            }
            return base.OnSaving(withValidation);
        }

        public override Task OnSave()
        {
            // PhotoData is read only after SetPhotoData has run, so the stored copy matches the
            // strokes as they stand at save time.
            _SignaturePad.SetPhotoData();
            ViewModel.Signature = _SignaturePad.PhotoData;
            return base.OnSave();
        }

        public override void OnIgnored()
        {
            // The pad is a field that lives as long as the page, so it is cleared here to make a
            // later visit start blank.
            _SignaturePad.Clear();
        }

        public override void OnPopped()
        {
            base.OnPopped();
            // CheckInOutView disabled itself while the signature was taken.
            if (MainController.Instance.CurrentViewCheck != null)
            {
                MainController.Instance.CurrentViewCheck.IsEnabled = true;
            }
        }
    }
}
