using System.Collections.Generic;
using System.Threading.Tasks;

namespace solbeRel.DependencyServices
{
    public interface IDS_MediaService
    {
        /// <summary>
        /// Paths of the pictures picked; empty when the user cancels.
        /// </summary>
        Task<List<string>> OpenGallery();

        /// <summary>
        /// Path of the photo taken; null when the user cancels.
        /// </summary>
        Task<string> TakePhoto();
    }
}
