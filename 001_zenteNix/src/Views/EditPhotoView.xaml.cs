/*
 * A photo editor view whose stroke colour comes from the saved setup and is changed by tapping
 * colour swatches, each choice being saved back to the setup. Saving writes the editor's image
 * bytes over the file at the view model's Path, keeping that file's EXIF, then refreshes the
 * image; ignoring clears the editor.
 */
using System;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using solbeRel;
using solbeRel.DependencyServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPhotoView : BaseValidationView, IGenerateToolbarItems
    {

        public EditPhotoView()
        {
            InitializeComponent();
            PopOnSave = true;

            IncludePropertiesChanged.AddParams<string>("Path");

            // When the editor starts an animation, Path is raised as changed so its bindings read
            // it again.
            _PhotoEditor.AnimationStart = () => { ViewModel.RaisePropertyChanged(nameof(ViewModel.Path)); };

            _PhotoEditor.StrokeColor = App.Setup.DefaultStrokeColor;
            foreach (Frame frameColor in _StackColors.Children.OfType<Frame>())
            {
                // le frame qui est sélectionné par defaut
                var frame = (Frame)frameColor.Content;
                // Each swatch is a Frame inside a Frame inside the outer Frame, and the innermost
                // background is the colour; another layout makes these casts throw.
                frame = (Frame)frame.Content;

                // Only a swatch matching the saved colour starts highlighted; if none matches,
                // none is.
                if (frame.BackgroundColor == App.Setup.DefaultStrokeColor)
                {
                    frameColor.BackgroundColor = Color.Black;
                }

                Tools.SetOnTapped(frameColor,
                    () =>
                    {
                        SelectStrokeColor(frameColor);
                        _PhotoEditor.StrokeColor = frame.BackgroundColor;
                        // The choice is stored and persisted, so the next editor opens with it.
                        App.Setup.DefaultStrokeColor = _PhotoEditor.StrokeColor;
                        App.Setup.InsertOrUpdate();
                    }
                );
            }
        }

        private void SelectStrokeColor(Frame selectedFrame)
        {
            foreach (var frame in _StackColors.Children.OfType<Frame>())
            {
                // Exactly the tapped swatch turns black and every other becomes transparent.
                if (frame != selectedFrame)
                {
                    frame.BackgroundColor = Color.Transparent;
                }
                else
                {
                    frame.BackgroundColor = Color.Black;
                }
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent is ContentPage contentPage)
            {
                contentPage.Title = Translator.Instance["IS_photo_editor"];
            }
        }

        public PictureViewModel ViewModel
        {
            get => BindingContext as PictureViewModel;
        }

        public override List<ToolbarItem> GenerateToolbarItems()
        {
            var tbrItems = new List<ToolbarItem>();
            tbrItems.AddRange(base.GenerateToolbarItems());

            tbrItems.Add(MainController.Instance.ViewController.GenerateBackToolbarItem(ToolbarItemOrder.Primary));

            return tbrItems;
        }

        public override Task OnSave()
        {
            // This must run first so that PhotoData holds the current drawing.
            _PhotoEditor.SetPhotoData();

            // The EXIF is read before the file is overwritten, so it can be written back after.
            var exif = PlatformServices.Get<IDS_ImageService>().GetExif(ViewModel.Path);

            PlatformServices.Get<IDS_FileIO>().WriteAllBytes(ViewModel.Path, _PhotoEditor.PhotoData);
            PlatformServices.Get<IDS_ImageService>().SetExif(ViewModel.Path, exif);

            // The refresh is not awaited, so the save finishes before it does.
            ViewModel.RefreshImageAsync();

            return Task.CompletedTask;
        }

        public override void OnIgnored()
        {
            _PhotoEditor.Clear();
        }
    }
}
