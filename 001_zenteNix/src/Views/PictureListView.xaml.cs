/*
 * Manages the pictures attached to a check. When the parent check view model allows it, the
 * toolbar offers camera capture and gallery picking. Both handlers pass each source path to
 * CreatePictureCheck, which rejects a generated file name already in the list, stores a resized
 * copy with a thumbnail and the source EXIF data, and saves the record. The handler then adds the
 * result to the items and resets TotalCount. Failures other than cancellation are shown as a
 * toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using solbeRel;
using solbeRel.DependencyServices;
using zenteNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Essentials;
using zenteNix.Cells;

namespace zenteNix.Views
{
    public partial class PictureListView : BaseListView
    {
        public PictureListView()
        {
            InitializeComponent();

            // Each list item is rendered by PictureItemCell.
            ViewModelListView.ItemTemplate = new DataTemplate(typeof(PictureItemCell));
        }

        #region Properties

        public PictureListViewModel ViewModel
        { 
            // Null when the binding context is not a PictureListViewModel; the members below
            // dereference it without a check.
            get { return this.BindingContext as PictureListViewModel; }
        }

        #endregion

        #region ToolBar

        public override List<ToolbarItem> GenerateToolbarItems()
        {
            List<ToolbarItem> toolbars = new List<ToolbarItem>();

            // The cast assumes the parent is a CheckViewModel; when IsCheckEndable is false the
            // returned list is empty and no capture buttons appear.
            if ((ViewModel.ParentViewModel as CheckViewModel).IsCheckEndable)
            {
                ToolbarItem toolBarTakePhoto = new ToolbarItem();
                toolBarTakePhoto.IconImageSource = "Compact_Camera_White.png";
                toolBarTakePhoto.Clicked += toolBarTakePhoto_Clicked;
                toolbars.Add(toolBarTakePhoto);

                ToolbarItem toolBarPickPhoto = new ToolbarItem();
                toolBarPickPhoto.IconImageSource = "Gallery_White.png";
                toolBarPickPhoto.Clicked += toolBarPickPhoto_Clicked;
                toolbars.Add(toolBarPickPhoto);
            }

            return toolbars.Where(t => t != null).ToList();
        }

        private async void toolBarTakePhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Checks the permission first, shows a rationale alert when the platform asks for
                // one, then requests it.
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.Camera>();

                if (status != PermissionStatus.Granted)
                {
                    if (Permissions.ShouldShowRationale<Permissions.Camera>())
                    {
                        await App.Current.FlyoutPage.DisplayAlert(Translator.Instance["IS_warning"],
                            Translator.Instance["IS_warning_camera"], "OK");
                    }

                    status = await Xamarin.Essentials.Permissions.RequestAsync<Permissions.Camera>();
                }

                // Only a granted status leads to capture; Unknown ends silently, and any other
                // status throws an exception that the toast handler below reports.
                if (status == PermissionStatus.Granted)
                {
                    string dest = await Media.CrossMedia.Instance.TakePhotoAsync();
                    PictureViewModel pictureVM = CreatePictureCheck(dest);

                    if (pictureVM != null)
                    {
                        ViewModel.Items.Add(pictureVM);
                        ViewModel.TotalCount = ViewModel.Items.Count;

                        // The EXIF GPS update runs on a background task that is not awaited, so
                        // the item is listed before it finishes and its errors never reach the
                        // catch blocks here.
                        var task = System.Threading.Tasks.Task.Run(async () =>
                        {
                            await pictureVM.UpdateEXIF_GPS();
                        });
                    }
                }
                else if (status != PermissionStatus.Unknown)
                    throw new Helpers.NorsarixException("IS_cant_camera");
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // Cancellation is swallowed by the catch above; every other failure becomes a
                // toast.
                ex.ShowToast(true);
            }
        }

        private async void toolBarPickPhoto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Each selected path is processed in order, and duplicates are skipped one by one,
                // so a mixed selection adds only the new files.
                List<string> LstPath = await PlatformServices.Get<IDS_MediaService>().OpenGallery();

                foreach (string path in LstPath)
                {
                    PictureViewModel pictureVM = CreatePictureCheck(path);
                    if (pictureVM != null)
                        ViewModel.Items.Add(pictureVM);
                }

                // Set once after the loop from the item count, even when nothing was added.
                ViewModel.TotalCount = ViewModel.Items.Count;
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                ex.ShowToast(true);
            }
        }

        /// <summary>
        /// Returns the saved view model, or null after a toast when the generated name is already
        /// listed.
        /// </summary>
        private PictureViewModel CreatePictureCheck(string path)
        {
            var checkVM = ViewModel.ParentViewModel as CheckViewModel;
            PictureViewModel pictureVM = new PictureViewModel()
            {
                Model = new Models.file() { f_fk_table = "mat_chk", f_type = "img" },
            };
            pictureVM.CheckGuid = checkVM.GUID;
            string inOut = "";

            // The prefix separates check-in from check-out pictures. For example, a return check
            // with source IMG_1.jpg yields the checkin text plus "_IMG_1.jpg", so one source file
            // can be attached once per direction.
            if (checkVM.IsReturn)
                inOut = Translator.Instance["IS_checkin"];
            else
                inOut = Translator.Instance["IS_checkout"];

            pictureVM.FileName = $"{inOut}_{System.IO.Path.GetFileName(path)}";

            bool sameFile = false;
            // Compares full generated names; a match only sets the flag, and the loop still runs
            // to the end.
            foreach (var item in this.ListViewModel.Items)
            {
                if ((item as PictureViewModel).FileName == pictureVM.FileName)
                    sameFile = true;
            }

            if (!sameFile)
            {
                // The target path comes from the new view model; a missing folder is created and
                // hidden from the gallery.
                string directory = System.IO.Path.GetDirectoryName(pictureVM.Path);

                if (!PlatformServices.Get<IDS_FileIO>().DirectoryExists(directory))
                {
                    PlatformServices.Get<IDS_FileIO>().CreateDirectory(directory);
                    PlatformServices.Get<IDS_ImageService>().HidePicturesInGallery(directory);
                }

                // Fits the image within 1024 by 1024 as JPEG with rotation reset to 0; these same
                // bytes feed both the thumbnail and the stored file.
                byte[] image = PlatformServices.Get<IDS_ImageService>().ResizeImageAndRotateTo0(path, 1024, 1024, ImageFormat.Jpeg);

                Helpers.Tools.GenerateThumbnail(pictureVM.Path, image);
                pictureVM.RaisePropertyChanged("ImageThumbnail", false);

                PlatformServices.Get<IDS_FileIO>().WriteAllBytes(pictureVM.Path, image);
                // The EXIF data is copied after the write, and the CreationDate and Address
                // notifications follow the copy.
                PlatformServices.Get<IDS_ImageService>().CopyExif(path, pictureVM.Path);
                pictureVM.RaisePropertyChanged("CreationDate", false);
                pictureVM.RaisePropertyChanged("Address", false);

                // The record is persisted before the view model is handed back for listing.
                pictureVM.InsertOrUpdate();

                return pictureVM;
            }
            else
            {
                Helpers.ToolsUI.ShowToast(Translator.Instance["IS_picture_exists"]);
            }

            return null;
        }

        #endregion

        #region Tapped
        protected override System.Threading.Tasks.Task OnTapped(BaseViewModel viewModel)
        {
            // Tapping an item runs an empty task, so no action follows.
            return System.Threading.Tasks.Task.Run(() =>
            {
            });
        }
        #endregion

    }
}
