using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using solbeRel.DependencyServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using zenteNix.Controllers;
using zenteNix.Helpers;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// A photo attached to a check (file row of type img); its thumbnail is the file beside it
    /// ending in ".thumb", and the place it was taken is kept in f_metadata_json.
    /// </summary>
    public class PictureViewModel : FileViewModel
    {
        public ImageSource ImageThumbnail
        {
            get
            {
                string thumbnail = Path + ".thumb";
                IDS_FileIO fileIO = PlatformServices.Get<IDS_FileIO>();
                if (!fileIO.FileExists(thumbnail))
                    return null;
                byte[] data = fileIO.ReadAllBytes(thumbnail);
                return ImageSource.FromStream(() => new MemoryStream(data));
            }
        }

        /// <summary>
        /// Coordinates where the photo was taken, as "latitude, longitude"; null when unknown.
        /// </summary>
        public string Address
        {
            get
            {
                if (string.IsNullOrEmpty(Model.f_metadata_json))
                    return null;
                JObject metadata = JObject.Parse(Model.f_metadata_json);
                return string.Format("{0:F5}, {1:F5}", (double)metadata["Latitude"], (double)metadata["Longitude"]);
            }
        }

        /// <summary>
        /// A photo can be drawn on while its check can be ended.
        /// </summary>
        public bool PictureIsEditable => Check?.IsCheckEndable == true;

        /// <summary>
        /// A new photo is dated when first saved.
        /// </summary>
        public override void OnSaving()
        {
            base.OnSaving();
            if (CreationDate == null)
                CreationDate = DateTime.Now;
        }

        /// <summary>
        /// Records the device's current location as the place the photo was taken.
        /// </summary>
        public async Task UpdateEXIF_GPS()
        {
            Location location = await Geolocation.GetLocationAsync();
            if (location == null)
                return;

            Model.f_metadata_json = new JObject { ["Latitude"] = location.Latitude, ["Longitude"] = location.Longitude }.ToString(Newtonsoft.Json.Formatting.None);
            MainController.Instance.DBConnection.InsertOrReplace(Model);
            ToolsUI.RunOnUiThread(() => RaisePropertyChanged(nameof(Address), true));
        }

        /// <summary>
        /// After the photo file was rewritten: saves it as modified, so the new image is uploaded,
        /// and rebuilds its thumbnail.
        /// </summary>
        public async Task RefreshImageAsync()
        {
            ModificationDate = DateTime.Now;
            InsertOrUpdate();
            await Task.Run(() => Tools.GenerateThumbnail(Path, PlatformServices.Get<IDS_FileIO>().ReadAllBytes(Path)));
            RaisePropertyChanged(nameof(ImageThumbnail), true);
        }
    }
}
