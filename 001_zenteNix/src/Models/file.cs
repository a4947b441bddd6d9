/*
 * Maps a stored file that belongs to a row of another table, named by f_fk_table and f_fk_guid,
 * and works out where its bytes live on disk. Most columns go through GetValue and SetValue, while
 * the key, the bytes and f_metadata_json use plain storage. Images go under the data directory and
 * other types under the documents files folder, each in one subfolder per owning row, with a
 * second copy in a backup tree. CreateFromLog first drops rows for the same file, then writes the
 * bytes and the backup if the disk copy is missing or empty, then upserts the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenteNix.Controllers;
using SQLite.Net.Attributes;
using System.IO;
using solbeRel.iMobInsights;
using System.Threading;
using Newtonsoft.Json;
using zenteNix.Helpers;
using solbeRel.DependencyServices;

namespace zenteNix.Models
{
    [GuidColumn("f_guid")]
    public class file : BaseModel
    {
        private Guid _f_guid;
        /// <summary>
        /// The key is kept out of JSON and held in a backing field rather than in the value store.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey]
		[NotNull]
		public Guid f_guid {
            get { return _f_guid; }
            set { _f_guid = value; }
        }
        public virtual Guid? f_fk_guid {
			get { return GetValue("f_fk_guid"); }
			set { SetValue(value, "f_fk_guid"); }
        }
        public string f_fk_table
        {
            get { return GetValue("f_fk_table"); }
            set { SetValue(value, "f_fk_table"); }
        }
        public string f_filename
        {
            get { return GetValue("f_filename"); }
            set { SetValue(value, "f_filename"); }
        }
		/// <summary>
		/// [Ignore] keeps the bytes out of the table; they exist only in memory until CreateFromLog
		/// writes them to disk.
		/// </summary>
		private byte[] _f_data;
		[Ignore]
        public byte[] f_data {
            get { return _f_data; }
            set { _f_data = value; }
        }
        public string f_type
        {
            get { return GetValue("f_type"); }//img/file
            set { SetValue(value, "f_type"); }//img/file
        }
        public bool f_main
        {
            get { return GetValue("f_main"); }
            set { SetValue(value, "f_main"); }
        }
        public DateTime? f_creationdate {
            get { return GetValue("f_creationdate"); }
            set { SetValue(value, "f_creationdate"); }
        }
        public DateTime? f_modificationdate
        {
            get { return GetValue("f_modificationdate"); }
            set { SetValue(value, "f_modificationdate"); }
        }
        [JsonIgnore]
        [Ignore]
        public string f_path {
            get {
				// Only the last segment of f_filename is used, so "scans/a.jpg" ends up as
				// f_directory/a.jpg.
				return Path.Combine(f_directory, Path.GetFileName(f_filename));
            }
        }
        [JsonIgnore]
        [Ignore]
        public string f_backup_path
        {
            get
            {
                // Layout is <data>/backup/<table>/<guid as 32 hex digits without hyphens>/<name>;
                // unlike f_directory it does not split by type, so a row's images and documents
                // share one backup folder.
                return Path.Combine(Path.Combine(GetBackupDirectoryByTable(f_fk_table), $"{f_fk_guid?.ToString("N")}"), Path.GetFileName(f_filename));
            }
        }

        public static string GetBackupDirectoryByTable(string tableName)
        {
            return Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), "backup", TableDirectoryName(tableName));
        }

        private static string TableDirectoryName(string tableName)
        {
            // Null passes through; ".." and any name with a directory part, such as "a/b" whose
            // file name is "b", throw, so the result stays one folder level below its parent.
            if (tableName != null && (tableName == ".." || Path.GetFileName(tableName) != tableName))
            {
                throw new ArgumentException($"Invalid table name '{tableName}'", nameof(tableName));
            }
            return tableName;
        }

        [JsonIgnore]
        public string f_directory
        {
            get
            {
                // A null f_fk_guid formats as an empty string, and Path.Combine then returns the
                // table folder itself.
                return Path.Combine(GetDirectoryByTable(f_fk_table, f_type), $"{f_fk_guid?.ToString("N")}");
            }
        }
        public static string GetDirectoryByTable(string tableName, string type) {
            var serv = PlatformServices.Get<IDS_FileIO>();
            tableName = TableDirectoryName(tableName);
            // Only the exact type "img" goes to the data directory; null or any other type goes to
            // <documents>/files/<table>.
            if (type == "img")
            {
                return Path.Combine(serv.GetDataDirectory(), tableName);
            }
            else
            {
                return Path.Combine(serv.GetzenteNixDocumentsDirectory(), "files", tableName);
            }
        }

        #region Synchro
        /// <summary>
        /// Get a dictionnary wich contains the columns of file before sync
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> GetDataBefore()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Get a dictionnary wich contains the columns of file after sync
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> GetDataAfter()
        {
            return GetInitValues();
        }
        #endregion
        /// <summary>
        /// Récupérer les données liées a l'objet file
        /// </summary>
        public string f_metadata_json { get; set; }
        

        /// <summary>
        /// Handle creation of another file if the same exists
        /// </summary>
        /// <param name="log"></param>
        /// <param name="token"></param>
        public override void CreateFromLog(Log log, CancellationToken token)
        {
    
            // First delete data for the same table, same line, same type and filename
            var paramsDeleteFile = new object[]{ f_fk_table, f_fk_guid, f_filename, f_type, f_main};
            // The five '?' placeholders bind by position to paramsDeleteFile, so both must keep
            // the same order; SQLite treats = and == alike.
            var sqlDeleteFile = @"SELECT * FROM file 
WHERE file.f_fk_table = ? 
AND file.f_fk_guid == ? 
AND file.f_filename == ? 
AND file.f_type == ? 
AND  file.f_main == ?";
            
            /// Delete files  data for the same table, same line, same type and filename
            foreach (file f in MainController.Instance.DBConnection.Query<
                file>(sqlDeleteFile, paramsDeleteFile))
            {
                // Rows deleted before cancellation stay deleted; nothing here restores them.
                token.ThrowIfCancellationRequested(); 
                string deleteSqlQueryForLog = "";
                string[] sqlSplitted = sqlDeleteFile.Split('?'); //Put the query in an array by spliting on '?'
                for (int i = 0; i < sqlSplitted.Length - 1; i++)
                {
                    deleteSqlQueryForLog = deleteSqlQueryForLog + sqlSplitted[i] + "'" + paramsDeleteFile[i]?.ToString() + "'"; 
                }
                /// And put the last one
                deleteSqlQueryForLog = deleteSqlQueryForLog + sqlSplitted.Last();
                Dictionary<string, string> inversedDataAfterLog = NorsarixJsonConvert.DeserializeObject<Dictionary<string, string>>(log.DataAfter);
	            if (inversedDataAfterLog.ContainsKey("f_data"))
		            inversedDataAfterLog.Remove("f_data");
               
				// Only the database row is deleted, by its primary key; a file already on disk
				// stays and can be kept by the check below.
				MainController.Instance.DBConnection.Delete(f);
            }
            // Then insert the new data
			var dir = Path.GetDirectoryName(f_path);

			// dir is f_directory; it is created, and gallery hiding is requested for it, even when
			// no bytes end up written.
			PlatformServices.Get<IDS_FileIO>().CreateDirectory(dir);
            PlatformServices.Get<IDS_ImageService>().HidePicturesInGallery(dir);
			// Without bytes or a non-blank name, nothing is written and no row is inserted; the
			// case is only reported.
			if (f_data != null && f_data.Length > 0 && (!string.IsNullOrWhiteSpace(f_filename))) {
				var fileInfo = PlatformServices.Get<IDS_FileIO>().GetFileInfo(f_path);
				// A non-empty file already on disk is kept as it is, and the backup is then not
				// refreshed either; the row is still upserted.
				if (!fileInfo.Exists || fileInfo.Length == 0) {
					PlatformServices.Get<IDS_FileIO>().WriteAllBytes(f_path, f_data);
	                // The backup tree is separate from f_directory, so its folder has to be
	                // created on its own.
	                PlatformServices.Get<IDS_FileIO>().CreateDirectory(Path.GetDirectoryName(f_backup_path));
	                PlatformServices.Get<IDS_FileIO>().WriteAllBytes(f_backup_path, f_data);
				}
				// InsertOrReplace keys on f_guid, so a row sent again with the same key replaces
				// the stored one.
				MainController.Instance.DBConnection.InsertOrReplace(this);
            } else {
                // The message carries the GUID, the file name or " sans nom ", and the byte count
                // or " et vide ".
                iMobInsightsClient.Report(new SyncFileException($"Fichier avec le data_guid = '{this.GUID}" +
                        $"{(string.IsNullOrWhiteSpace(this.f_filename)? " sans nom " : "nom : "+this.f_filename)}" +
                        $"{(this.f_data != null && this.f_data.Length > 0? " et de taille " + this.f_data.Length : " et vide ")}"), Severity.Error, false);
            }
        }
    }

    /// <summary>
    /// Plain holder of file properties with no behavior; inside this namespace the name FileInfo
    /// resolves to this class ahead of System.IO.FileInfo.
    /// </summary>
    public class FileInfo
    {
        public string FullName { get; set; }
        public string Name { get; set; }
        public string DirectoryName { get; set; }
        public long Length { get; set; }
        public bool ReadOnly { get; set; }
        public bool Exists { get; set; }
    }
}
