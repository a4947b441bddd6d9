/*
 * Provides the Android implementation of the shared file-access service, mostly as thin wrappers
 * over System.IO. Async methods push their blocking call onto the thread pool with Task.Run, and
 * sync twins cover the same operations. Beyond plain wrappers, the class builds zip archives in
 * memory by walking a folder tree (ZipFolder drives the recursive CompressFolder). It also moves a
 * legacy public Documents folder into app-specific storage, and hands files to other apps through
 * a view intent. The only state is two lazily cached directory paths.
 */
using Android.Webkit;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using solbeRel.DependencyServices;
using solbeRel.Models;

namespace solbeRel.Droid.DependencyServices
{
	/// <summary>
	/// Holds no state besides the two cached paths, so one instance can serve the whole app.
	/// </summary>
	public class DS_FileIO : IDS_FileIO
    {
        /// <summary>
        /// Filled on the first call to GetPicturesDirectory and reused afterwards, so later calls
        /// skip the Android context lookup.
        /// </summary>
        private string _DirectoryPictures;
        /// <summary>
        /// Filled on the first call to GetzenteNixDocumentsDirectory, which is also the destination
        /// used by AndroidFileMigrationToInternal.
        /// </summary>
        private string _DirectoryDocuments;

        public Task<byte[]> ReadAllBytesAsync(string filePath)
        {
            return Task.Run(() => System.IO.File.ReadAllBytes(filePath));
        }

        public Task SetAttributesAsync(string filePath, FileAttributes fileAtt)
        {
            return Task.Run(() => System.IO.File.SetAttributes(filePath, fileAtt));
        }

        // Write raw bytes to a file (async)
        public Task WriteAllBytesAsync(string filePath, byte[] bytes)
        {
            return Task.Run(() => System.IO.File.WriteAllBytes(filePath, bytes));
        }

        // Append raw bytes to a file (async)
        public async Task AppendAllBytesAsync(string path, byte[] bytes)
        {
            // FileMode.Append creates the file when it is missing and positions the stream at its
            // end, so earlier content is kept.
            using (var stream = new FileStream(path, FileMode.Append))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        // Check for directory existence (async)
        public Task<bool> DirectoryExistsAsync(string path)
        {
            // Returns false rather than throwing when the path is missing or is a file.
            return Task.Run(() => Directory.Exists(path));
        }

        // Delete a directory (async)
        public Task DeleteDirectoryAsync(string directory)
        {
            return Task.Run(() => {
                if (Directory.Exists(directory))
                {
                    // Deletes recursively, including files and subfolders; a missing directory is
                    // silently skipped.
                    Directory.Delete(directory, true);
                }
            });
        }

        // Create a directory, returns DirectoryInfo (async)
        public Task CreateDirectoryAsync(string path)
        {
            return Task.Run(() => Directory.CreateDirectory(path));
        }

        // Retrieve files in a directory with filter (async)
        public Task<string[]> GetDirectoryFilesAsync(string path, string extensionFilter, bool recursive)
        {
            return Task.Run(() => {
                // A missing directory yields an empty array instead of an exception;
                // extensionFilter is a search pattern such as "*.pdf", and recursive picks
                // AllDirectories.
                return (Directory.Exists(path)) ? Directory.GetFiles(path, extensionFilter, (recursive)
                           ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly) : new string[] { };
            });
        }

        // Open a filestream (async)
        public Task<Stream> OpenFileAsync(string filename)
        {
            return Task.Run(() =>
            {
                // File.Open with only a mode opens read-write and unshared; the caller owns the
                // returned stream and should release it through CloseFile.
                return (Stream)System.IO.File.Open(filename, FileMode.Open);
            });
        }

        // Close a filestream
        public void CloseFile(Stream fileStream)
        {
            fileStream.Close();
        }

        // Delete a file (async)
        public Task DeleteFileAsync(string path)
        {
            return Task.Run(() => System.IO.File.Delete(path));
        }

        // Copy an existing file to a new location (async)
        public Task CopyFileAsync(string sourceFilePath, string destinationFilePath)
        {
            // Overwrites an existing destination, but unlike CopyFile it does not create the
            // destination folder first.
            return Task.Run(() => System.IO.File.Copy(sourceFilePath, destinationFilePath, true));
        }

        // Save a file from a stream (async)
        public Task SaveFileAsync(string filename, Stream stream)
        {
            return Task.Run(async () => {
                // Any existing file is removed before File.Create recreates it, so the result
                // holds only the new content.
                if (await FileExistsAsync(filename)) await DeleteFileAsync(filename);
                using (Stream destination = System.IO.File.Create(filename))
                {
                    // A null stream still leaves an empty file behind, because File.Create has
                    // already run.
                    if (stream != null)
                    {
                        if (stream.CanSeek)
                        {
                            // Rewinds seekable streams so the whole content is copied even if the
                            // caller has already read from them; non-seekable streams copy from
                            // their current position.
                            stream.Seek(0, SeekOrigin.Begin);
                        }
                        stream.CopyTo(destination);
                    }
                }
            });
        }

        // Check for a file existence (async)
        public Task<bool> FileExistsAsync(string path)
        {
            return Task.Run(() => System.IO.File.Exists(path));
        }

        // Append text to a file (async)
        public Task AppendTextAsync(string path, string content)
        {
            return Task.Run(() => System.IO.File.AppendAllText(path, content));
        }

        // Get data directory (async)
        public Task<string> GetDataDirectoryAsync()
        {
            // Resolves to the same folder as GetPersonalFolderAsync and GetDataDirectory.
            return Task.Run(() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        // Get Pictures directory (sync)
        public string GetPicturesDirectory()
        {
            if(_DirectoryPictures == null)
                _DirectoryPictures = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath;

            return _DirectoryPictures;
        }

        // Get zenteNix Documents directory (sync)
        public string GetzenteNixDocumentsDirectory()
        {
            if(_DirectoryDocuments == null)
                _DirectoryDocuments = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDocuments).AbsolutePath;

            return _DirectoryDocuments;
        }

        // Get file last write time (async)
        public Task<DateTime> GetLastWriteTimeAsync(string path)
        {
            return Task.Run(() => new System.IO.FileInfo(path).LastWriteTime);
        }

        // Get file creation time (async)
        public Task<DateTime> GetCreationTimeAsync(string path)
        {
            return Task.Run(() => new System.IO.FileInfo(path).CreationTime);
        }

        // Create a file (async)
        public Task<Stream> CreateFileAsync(string path)
        {
            return Task.Run<Stream>(() => System.IO.File.Create(path));
        }

        // Get directory separator character (async)
        public Task<char> GetDirectorySeparatorCharAsync()
        {
            return Task.Run(() => Path.DirectorySeparatorChar);
        }

        // Get my documents special folder (async)
        public Task<string> GetPersonalFolderAsync()
        {
            return Task.Run(() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        // Get all directories (async)
        public Task<List<DirInfo>> GetAllDirectoriesAsync(string path)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (Directory.Exists(path))
                    {
                        // Walks every nested level, and for each folder found it queries the file
                        // system again to compute IsEmpty.
                        return Directory.GetDirectories(path, "*", SearchOption.AllDirectories)
                            .Select(childPath =>
                            {
                                return new DirInfo()
                                {
                                    Name = childPath.Split(Path.DirectorySeparatorChar).Last(),
                                    Path = childPath,
                                    IsEmpty = (Directory.GetDirectories(childPath).Length == 0 && Directory.GetFiles(childPath).Length == 0)
                                };
                            }).ToList();
                    }

                    return new List<DirInfo>();
                }
                catch { return new List<DirInfo>(); }
            });
        }

        // Get directory file infos (async)
        public Task<List<solbeRel.Models.FileInfo>> GetDirectoryFileInfosAsync(string path)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (Directory.Exists(path))
                    {
                        // Only the top-level files are listed, unlike the recursive sync
                        // GetDirectoryFileInfos, and times are taken in UTC.
                        return new DirectoryInfo(path).GetFiles()
                            .Select(fi =>
                            {
                                return new solbeRel.Models.FileInfo()
                                {
                                    Path = fi.FullName,
                                    Name = fi.Name,
                                    DateModifiedUtc = fi.LastWriteTimeUtc
                                };
                            }).ToList();
                    }

                    return new List<solbeRel.Models.FileInfo>();
                }
                catch { return new List<solbeRel.Models.FileInfo>(); }
            });
        }

        // Get temp directory (async)
        public Task<string> GetTempDirectoryAsync()
        {
            return Task.Run(() => Path.GetTempPath());
        }

        // Move a file to a new location (async)
        public Task MoveFileAsync(string sourceFileName, string destFileName)
        {
            return Task.Run(() => System.IO.File.Move(sourceFileName, destFileName));
        }

        // Get file last write time
        public DateTime GetLastWriteTime(string path)
        {
            // Local-time counterpart of GetLastWriteTimeAsync, run on the calling thread.
            return new System.IO.FileInfo(path).LastWriteTime;
        }

        // Move a directory to a new location (async)
        public Task MoveDirectoryAsync(string source, string destination)
        {
            return Task.Run(() => Directory.Move(source, destination));
        }

        /// <summary>
        /// folderOffset is the count of leading characters cut from each file path to form the
        /// entry name, e.g. offset 6 turns "/data/docs/a.txt" into "docs/a.txt"; with offset 0 the
        /// full path is used and CleanName strips the leading separator.
        /// </summary>
        public void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset, string searchPatternFile)
        {
            // The search pattern filters files at every level, while subfolders below are always
            // descended into.
            var files = Directory.GetFiles(path, searchPatternFile);
            foreach (string file in files)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(file);
                string entryName = file.Substring(folderOffset);
                // CleanName normalises the name to zip form, with forward slashes and no leading
                // slash or drive.
                entryName = ZipEntry.CleanName(entryName);
                ZipEntry newEntry = new ZipEntry(entryName);
                newEntry.DateTime = fi.LastWriteTime;
                // Size and time are set before PutNextEntry so the entry header carries them.
                newEntry.Size = fi.Length;

                zipStream.PutNextEntry(newEntry);

                byte[] buffer = new byte[4096];
                using (FileStream streamReader = System.IO.File.OpenRead(file))
                {
                    // Streams the file in 4096-byte chunks instead of loading it whole.
                    StreamUtils.Copy(streamReader, zipStream, buffer);
                }
                // Each entry must be closed before the next PutNextEntry, so files are written one
                // at a time.
                zipStream.CloseEntry();
            }

            // Files of a folder are written before its subfolders, giving a depth-first order.
            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                CompressFolder(folder, zipStream, folderOffset, searchPatternFile);
            }
        }

        public Task AndroidFileMigrationToInternal()
        {
            return Task.Run(() =>
            {
                // The source is the "zenteNix" folder in the shared public Documents directory.
                var sourcePath = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath, "zenteNix");

                if (System.IO.Directory.Exists(sourcePath))
                {
                    // The target is the app-specific external Documents folder, the same one
                    // GetzenteNixDocumentsDirectory returns.
                    var destPath = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDocuments).AbsolutePath;

                    // The folder tree is recreated first so every file copy below finds its target
                    // folder already present.
                    foreach (string dirPath in System.IO.Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                        System.IO.Directory.CreateDirectory(dirPath.Replace(sourcePath, destPath));

                    foreach (string newPath in System.IO.Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
                        System.IO.File.Copy(newPath, newPath.Replace(sourcePath, destPath), true);

                    // The source is deleted only after every copy has succeeded; a failed copy
                    // throws before this line, leaving the source intact and faulting the returned
                    // task.
                    System.IO.Directory.Delete(sourcePath, true);
                }
            });
        }

        public byte[] ReadAllBytes(string filePath)
        {
            return System.IO.File.ReadAllBytes(filePath);
        }

        public void WriteAllBytes(string filePath, byte[] bytes)
        {
            System.IO.File.WriteAllBytes(filePath, bytes);
        }

        public Stream ByteArrayToStream(byte[] byteArray)
        {
            // The MemoryStream wraps the given array rather than copying it, and it cannot grow
            // beyond it.
            return new MemoryStream(byteArray);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public string[] GetDirectoryFiles(string path, string extensionFilter)
        {
            try
            {
                // Any failure, including a missing directory, yields an empty array.
                return Directory.GetFiles(path, extensionFilter);
            }
            catch
            {
                return new string[] { };
            }
        }

        public List<zenteNix.Models.FileInfo> GetDirectoryFileInfos(string path)
        {
            try
            {
                // Unlike GetDirectoryFileInfosAsync, this walks all subfolders, and an error
                // anywhere returns an empty list.
                return new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories)
                    .Select(fileInfo =>
                    {
                        return new zenteNix.Models.FileInfo()
                        {
                            FullName = fileInfo.FullName,
                            Name = fileInfo.Name,
                            Length = fileInfo.Length,
                            ReadOnly = fileInfo.IsReadOnly,
                            DirectoryName = fileInfo.Directory.Name
                        };
                    }).ToList();
            }
            catch
            {
                return new List<zenteNix.Models.FileInfo>();
            }
        }

        public System.IO.FileInfo GetFileInfo(string path)
        {
            return new System.IO.FileInfo(path);
        }

        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        public Stream OpenFile(string filename, bool share = false)
        {
            // Opens an existing file for reading and writing; with share set, other handles may
            // read it while this one is open.
            return System.IO.File.Open(filename, FileMode.Open,
                FileAccess.ReadWrite, (share) ? FileShare.Read : FileShare.Inheritable);
        }

        public void DeleteFile(string path)
        {
            try
            {
                System.IO.File.Delete(path);
            }
            catch (IOException ex)
            {
                // Only IOException, typically a lock held by another process, is rewrapped with
                // this message; other exceptions such as access denial propagate unchanged.
                throw new Exception("You can't do this action because the file is opened in an external application", ex);
            }
        }

        public void CopyFile(string sourceFilePath, string destinationFilePath)
        {
            // Creates the destination folder when needed, so the copy works into a new folder
            // tree; the copy then overwrites any existing file.
            if (!DirectoryExists(Path.GetDirectoryName(destinationFilePath)))
                CreateDirectory(Path.GetDirectoryName(destinationFilePath));

            System.IO.File.Copy(sourceFilePath, destinationFilePath, true);
        }

        public void SaveFile(string filename, Stream stream)
        {
            if (System.IO.File.Exists(filename))
            {
                // Goes through DeleteFile so a locked target surfaces with the same message.
                DeleteFile(filename);
            }

            using (FileStream destination = System.IO.File.Create(filename))
            {
                // Copies from the stream's current position without rewinding, unlike the
                // MemoryStream overload below.
                stream.CopyTo(destination);
                destination.Flush();
                destination.Close();
            }
        }

        public void SaveFile(string filename, MemoryStream stream)
        {
            if (System.IO.File.Exists(filename))
            {
                DeleteFile(filename);
            }

            using (FileStream destination = System.IO.File.Create(filename))
            {
                // Rewinds first, so a MemoryStream that was just written can be saved whole; a
                // MemoryStream argument statically typed as such picks this overload.
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(destination);
                destination.Flush();
                destination.Close();
            }
        }

        // Open File with an external application determined by file extension
        public void OpenFileWithExternalApplication(string fileName)
        {
            using (var file = new Java.IO.File(fileName))
            {
                if (file.Exists())
                {
                    Android.Net.Uri uri;
                    // From Android 7 on, a file URI may not leave the app, so a content URI from
                    // FileProvider is used. The authority string must match a provider declared for the app.
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
                    {
                       uri = AndroidX.Core.Content.FileProvider.GetUriForFile(CrossCurrentActivity.Current.AppContext, "com.ralrevio.check.fileprovider",file);
                    }
                    else
                        uri = Android.Net.Uri.FromFile(file);

                    // The extension is always read from a file URI built from the path, so the
                    // MIME lookup works the same whichever URI kind is sent.
                    var extension =  MimeTypeMap.GetFileExtensionFromUrl(Android.Net.Uri.FromFile(file).ToString());
                    // An unrecognised extension gives no MIME type, and the intent is then sent
                    // with a null type.
                    var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

                    var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
                    intent.SetDataAndType(uri, mimeType);
                    // ClipData and the grant flags let the receiving app read and write the
                    // content URI.
                    intent.ClipData = Android.Content.ClipData.NewRawUri("", uri);
                    intent.AddFlags(Android.Content.ActivityFlags.GrantReadUriPermission | Android.Content.ActivityFlags.GrantWriteUriPermission);

                    try
                    {
                        CrossCurrentActivity.Current.Activity.StartActivity(intent);
                    }
                    catch (Android.Content.ActivityNotFoundException)
                    {
                        // The original exception is not kept as the inner exception; callers only
                        // see this message.
                        throw new Exception("No External Application found to open this document");
                    }
                }
                else
                {
                    // A missing file is reported with its path instead of being passed on to
                    // another app.
                    throw new Exception($"Can't open file because it does not exists. File path = {fileName}");
                }
            }
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public bool FileExists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public void AppendText(string path, string content)
        {
            System.IO.File.AppendAllText(path, content);
        }

        public byte[] ZipFolder(string folderPath, string searchPatternFile)
        {
            using (MemoryStream mem_stream = new MemoryStream())
            {
                // The zip stream writes into memory, so the whole archive is held in RAM before
                // being returned.
                ZipOutputStream zipStream = new ZipOutputStream(mem_stream);
                // Offset 0 means entry names are the full paths, cleaned of their leading
                // separator.
                CompressFolder(folderPath, zipStream, 0, searchPatternFile);
                // With stream ownership turned off, closing the zip stream leaves the memory
                // stream open for reading below.
                zipStream.IsStreamOwner = false;
                // Close finishes the archive by writing its central directory; reading the bytes
                // before this would give an incomplete zip.
                zipStream.Close();
                mem_stream.Position = 0;

                // ToArray copies the whole buffer regardless of Position.
                return mem_stream.ToArray();
            }
        }

        public string GetDataDirectory()
        {
            // Sync version of GetDataDirectoryAsync, returning the same folder.
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }
    }
}
