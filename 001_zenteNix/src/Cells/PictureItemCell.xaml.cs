/*
 * Cell for one picture: tapping its grid opens the photo editor for the bound item, and its delete
 * button deletes the picture and updates the owning list's items and total.
 */
using System;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using zenteNix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Cells
{
    public partial class PictureItemCell : ViewCell
    {
        public PictureItemCell()
        {
            InitializeComponent();

            _DeletePicture.Clicked += _DeletePictureClicked;

            // BindingContext is read when the tap happens, so the editor gets whatever item the
            // cell is showing at that moment.
            _GridPicture.SetOnTappedAsync(async () =>
            {
                await MainController.Instance.ViewController.PrepareContentView<EditPhotoView>(BindingContext).Show();
            });
        }

        private void _DeletePictureClicked(object sender, EventArgs e)
        {
            // A null context skips deletion, but a context of another type throws here.
            var model = (PictureViewModel)BindingContext;

            if (model != null)
            {
                var parent = model.Check;

                model.Delete();

                if (parent != null)
                {
                    parent.PicturesList.Items.Remove(model);
                    // The total follows the remaining items, so three pictures minus one gives
                    // two.
                    parent.PicturesList.TotalCount = parent.PicturesList.Items.Count;
                }
            }
        }
    }
}
