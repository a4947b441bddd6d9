/*
 * Static shortcuts over the IDS_FileIO service, covering only the folder paths, the async calls
 * and the migration. Each member looks the service up anew and forwards its arguments unchanged.
 */
using System.IO;
using System.Threading.Tasks;
using solbeRel.DependencyServices;

namespace solbeRel
{
    /// <summary>
    /// Static access to the platform's IDS_FileIO.
    /// </summary>
    public static class FileIO
    {
        /// <summary>
        /// Looked up on every access rather than cached, so it follows whatever PlatformServices
        /// returns at call time.
        /// </summary>
        private static IDS_FileIO Service => PlatformServices.Get<IDS_FileIO>();

        public static string GetzenteNixDocumentsDirectory()
        {
            return Service.GetzenteNixDocumentsDirectory();
        }

        public static string GetPicturesDirectory()
        {
            return Service.GetPicturesDirectory();
        }

        public static Task<bool> DirectoryExistsAsync(string path)
        {
            return Service.DirectoryExistsAsync(path);
        }

        public static Task<string[]> GetDirectoryFilesAsync(string path, string extensionFilter, bool recursive)
        {
            return Service.GetDirectoryFilesAsync(path, extensionFilter, recursive);
        }

        public static Task SaveFileAsync(string filename, Stream stream)
        {
            return Service.SaveFileAsync(filename, stream);
        }

        public static Task CopyFileAsync(string sourceFilePath, string destinationFilePath)
        {
            return Service.CopyFileAsync(sourceFilePath, destinationFilePath);
        }

        public static Task DeleteFileAsync(string path)
        {
            return Service.DeleteFileAsync(path);
        }

        /// <summary>
        /// Returned as a Task, so callers can await the whole migration before touching files.
        /// </summary>
        public static Task AndroidFileMigrationToInternal()
        {
            return Service.AndroidFileMigrationToInternal();
        }
    }
}
