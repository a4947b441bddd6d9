/*
 * Contract each platform implements for file and folder work: well-known folder paths, existence
 * checks, listing, reading, writing, copying, deleting and zipping. Several operations come in
 * both blocking and Task forms.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace solbeRel.DependencyServices
{
    public interface IDS_FileIO
    {
        string GetDataDirectory();
        string GetzenteNixDocumentsDirectory();
        string GetPicturesDirectory();

        bool DirectoryExists(string path);
        Task<bool> DirectoryExistsAsync(string path);
        void CreateDirectory(string path);
        void DeleteDirectory(string directory);
        string[] GetDirectories(string path);
        /// <summary>
        /// extensionFilter narrows the listing to matching files; only the async form can also
        /// descend into subdirectories.
        /// </summary>
        string[] GetDirectoryFiles(string path, string extensionFilter);
        Task<string[]> GetDirectoryFilesAsync(string path, string extensionFilter, bool recursive);
        /// <summary>
        /// Three FileInfo types are in play: this list holds zenteNix.Models.FileInfo, while
        /// GetFileInfo returns System.IO.FileInfo.
        /// </summary>
        List<zenteNix.Models.FileInfo> GetDirectoryFileInfos(string path);

        bool FileExists(string path);
        System.IO.FileInfo GetFileInfo(string path);
        string GetFileNameWithoutExtension(string path);
        /// <summary>
        /// The caller owns and disposes the returned stream; share defaults to false.
        /// </summary>
        Stream OpenFile(string filename, bool share = false);
        void OpenFileWithExternalApplication(string fileName);
        byte[] ReadAllBytes(string filePath);
        void WriteAllBytes(string filePath, byte[] bytes);
        void AppendText(string path, string content);
        void SaveFile(string filename, Stream stream);
        void SaveFile(string filename, MemoryStream stream);
        Task SaveFileAsync(string filename, Stream stream);
        void CopyFile(string sourceFilePath, string destinationFilePath);
        Task CopyFileAsync(string sourceFilePath, string destinationFilePath);
        void DeleteFile(string path);
        Task DeleteFileAsync(string path);
        /// <summary>
        /// Returns the zipped files matching searchPatternFile as a byte array rather than writing
        /// a file.
        /// </summary>
        byte[] ZipFolder(string folderPath, string searchPatternFile);

        Task AndroidFileMigrationToInternal();
    }
}
