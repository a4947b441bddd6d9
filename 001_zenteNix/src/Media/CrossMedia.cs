using System;
using System.Threading.Tasks;
using solbeRel.DependencyServices;

namespace zenteNix.Media
{
    /// <summary>
    /// Camera entry point; the device's media service takes the photo.
    /// </summary>
    public class CrossMedia
    {
        private static readonly CrossMedia _Instance = new CrossMedia();

        public static CrossMedia Instance => _Instance;

        /// <summary>
        /// Returns the path of the photo taken; a cancelled shot throws OperationCanceledException.
        /// </summary>
        public async Task<string> TakePhotoAsync()
        {
            string path = await PlatformServices.Get<IDS_MediaService>().TakePhoto();

            if (string.IsNullOrEmpty(path))
                throw new OperationCanceledException();

            return path;
        }
    }
}
