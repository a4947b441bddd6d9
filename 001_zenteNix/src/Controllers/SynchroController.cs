/*
 * Two-way synchronisation of the local SQLite database with the DMS server through the I2C web
 * service. SynchronizeAll downloads server change logs page by page and applies each page in its
 * own transaction. It then repairs or deletes rows whose foreign keys no longer resolve, uploads
 * pending local logs (file logs in slices, the others in batches), purges old and unreferenced
 * data, and shows queued notifications. SynchronizeWithErrorsManagement wraps a run: it backs up
 * the database first, restores it on failure, and shows a progress dialog for reset or
 * installation runs; ResetData wipes the database and files before a full download. A background
 * loop calls RunSynchro repeatedly, with _CancelScheduler ending the loop and _CancelDelay cutting
 * one wait short. CreateDictionary fills _TablesListReferences, which PurgeTables reads, so it
 * must run first, as PurgeData does.
 */
#pragma warning disable CS1587 // XML comment is not placed on a valid language element
#pragma warning restore CS1587 // XML comment is not placed on a valid language element

using zenteNix.Helpers;
using zenteNix.Messages;
using zenteNix.Models;
using zenteNix.ViewModels;
using zenteNix.WebServices;
using iMobContact.Components;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Essentials;
using System.Dynamic;
using System.Diagnostics;
using SQLite.Net;
using System.IO;
using solbeRel.iMobInsights;
using solbeRel;
using solbeRel.DependencyServices;

namespace zenteNix.Controllers
{
    /// <summary>
    /// Classe de gestion de la synchronisation avec le DMS
    /// </summary>
	public class SynchroController : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Pour générer le rapport d'erreur
        /// </summary>
        private static string _ErrorReportDir = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), "Report");

        /// <summary>
        /// Maps a referenced table's GUID column to every column in other models that points at it
        /// through a ForeignKeyJoin marked DeleteOnCascade. CreateDictionary rebuilds it on each
        /// call and PurgeTables reads it; it stays null until CreateDictionary has run once.
        /// </summary>
        private Dictionary<ModelFieldInfo, List<ModelFieldInfo>> _TablesListReferences;

        // Scheduler
        private string _SchedulerState;
        /// <summary>
        /// Backing field of SynchroInProgress, set for the length of each RunSynchro call.
        /// </summary>
        private bool _SynchroInProgress = false;
        /// <summary>
        /// Set by StopSchedulerSynchronization and cleared by
        /// StartSchedulerSynchronizationIfNeeded. The progress dialog's cancel action reads it to
        /// choose between showing a cancelled message and simply hiding the dialog.
        /// </summary>
        private bool _SynchroCancelling = false;
        /// <summary>
        /// Ends the scheduler loop. It is also the token source handed to every scheduled
        /// RunSynchro, so cancelling it cancels a synchronisation that is already running.
        /// </summary>
        private CancellationTokenSource _CancelScheduler;
        /// <summary>
        /// Cancels only the current wait between scheduled runs. A cancelled source cannot be
        /// reused, so it is replaced after every wait and at the end of every RunSynchro.
        /// </summary>
        private CancellationTokenSource _CancelDelay;
        #endregion

        /// <summary>
        /// Scheduler
        /// </summary>
        public Task BackgroundScheduledTask { get; set; }

        /// <summary>
        /// Builds a new object on every read, so each request carries the current user, version and
        /// device id from App.Setup at the moment it is built.
        /// </summary>
        public InterfaceSetup InterfaceSetup
        {
            get
            {
                InterfaceSetup interfaceSetup = new InterfaceSetup
                {
                    Model = 30,
                    MfrUser = App.Setup.MfrUser,
                    ApplicationVersion = VersionInfo.ProgramVersion,
                    DeviceId = PlatformServices.Get<IDS_Tools>().GetUUID()
                };
                // While the first download after installation is running, the server is asked for
                // a Restore extract rather than a normal one.
                if (App.Setup.FromInstallation)
                {
                    interfaceSetup.ExtractType = EExtractType.Restore;
                }

                return interfaceSetup;
            }
        }

        /// <summary>
        /// Filled by ProcessLogsFromDMS only after a page commits, and drained near the end of
        /// SynchronizeAll. If a run fails before draining, the queued messages stay here and are
        /// shown by the next run that reaches that point.
        /// </summary>
        private Queue<SynchroNotificationMessage> _Notifications = new Queue<SynchroNotificationMessage>();

        /// <summary>
        /// La gestion de la synchronisation vers le DMS
        /// </summary>
        public SynchroController()
        {
            // The scheduler starts out reported as stopped. StartSchedulerSynchronizationIfNeeded
            // switches the text to running only when it actually starts the loop.
            SchedulerState = Translator.Instance["IS_synchro_service_is_stopped"];
        }
        
        /// <summary>
        /// Génère l'archive zip du rapport d'erreur (copie de la base et listes des fichiers)
        /// </summary>
        /// <returns></returns>
        public static async Task<byte[]> GenerateZipErrorReport()
        {
            // Returns null, with no files written, when there is no setup or while the first
            // installation download is still running. Callers must accept a null archive.
            if (App.Setup == null || App.Setup.FromInstallation)
            {
                return null;
            }

            // CreateDirectory is called on every run, but the Report directory is never emptied
            // here. Files written by earlier calls stay in it and are zipped along with the new
            // ones.
            PlatformServices.Get<IDS_FileIO>().CreateDirectory(_ErrorReportDir);
            string databasePath = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), MainController.DBName);
            string databaseCopyPath = Path.Combine(_ErrorReportDir, MainController.DBName);
            // The live database file is copied as it stands. No transaction or lock is taken here
            // around the copy.
            PlatformServices.Get<IDS_FileIO>().CopyFile(databasePath, databaseCopyPath);

            // Lists the documents directory, which holds the downloaded files, and serialises the
            // list to XML in the report. This lets a report show which files were on the device.
            List<zenteNix.Models.FileInfo> fileList = PlatformServices.Get<IDS_FileIO>().GetDirectoryFileInfos(PlatformServices.Get<IDS_FileIO>().GetzenteNixDocumentsDirectory());
            XmlSerializer serializer = new XmlSerializer(typeof(List<zenteNix.Models.FileInfo>));

            using (MemoryStream memoryStream = new MemoryStream())
            {
                serializer.Serialize(memoryStream, fileList);
                PlatformServices.Get<IDS_FileIO>().SaveFile(Path.Combine(_ErrorReportDir, "filesInDocument.xml"), memoryStream);
            }

            // The data directory listing is written to a second XML file, using the same
            // serializer.
            List<zenteNix.Models.FileInfo> fileListInData = PlatformServices.Get<IDS_FileIO>().GetDirectoryFileInfos(PlatformServices.Get<IDS_FileIO>().GetDataDirectory());

            using (MemoryStream memoryStream = new MemoryStream())
            {
                serializer.Serialize(memoryStream, fileListInData);
                PlatformServices.Get<IDS_FileIO>().SaveFile(Path.Combine(_ErrorReportDir, "filesInData.xml"), memoryStream);
            }

            // Zipping the whole Report folder runs on a thread-pool thread so the caller's thread
            // is not blocked. The archive bytes are returned to the caller.
            return await Task.Run(() =>
            PlatformServices.Get<IDS_FileIO>().ZipFolder(_ErrorReportDir, "*"));
        }

        /// <summary>
        /// Récupérer un nouveau client i2c
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NorsarixNoConnectionException"></exception>
        public IDS_I2cWebServices GetNewClient()
        {
            // Throws NorsarixNoConnectionException without internet access. Each call builds a
            // client with the current credentials and URL.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                IDS_I2cWebServices client = PlatformServices.Get<IDS_I2cWebServices>();
                client.Credentials = new NetworkCredential
                {
                    UserName = App.Setup.Login,
                    Password = App.Setup.Password
                };
                client.Url = App.Setup.Url;

                return client;
            }

            throw new NorsarixNoConnectionException();
        }

        /// <summary>
        /// A missing setting, a null value or text that bool.TryParse rejects all count as enabled.
        /// Only a value that parses to false turns automatic synchronisation off; for example "0"
        /// fails to parse and so yields true.
        /// </summary>
        public static bool IsSynchroAutoEnable()
        {
            SettingViewModel synchroAutoSetting = App.Setup.SettingListViewModel.FirstOrDefault(setting => setting.Key == "SynchroAuto");
            if (synchroAutoSetting == null || synchroAutoSetting.Value == null)
            {
                return true;
            }

            if (!bool.TryParse(synchroAutoSetting.Value?.ToString() ?? "", out bool isEnable))
            {
                isEnable = true;
            }

            return isEnable;
        }

        /// <summary>
        /// Falls back to 1 when the setting is missing, null or not an integer. The scheduler reads
        /// the value as minutes between runs, except 9999, which it treats as a 10-second wait. A
        /// value of 0 or below keeps StartSchedulerSynchronizationIfNeeded from starting the loop.
        /// </summary>
        public static int GetSynchroFrequency()
        {
            SettingViewModel synchroFrequencySetting = App.Setup.SettingListViewModel.FirstOrDefault(setting => setting.Key == "SynchroFrequency");
            if (synchroFrequencySetting == null || synchroFrequencySetting.Value == null)
            {
                return 1;
            }

            if (!int.TryParse(synchroFrequencySetting.Value?.ToString() ?? "", out int frequency))
            {
                frequency = 1;
            }

            return frequency;
        }

        #region Synchronisation process
        
        /// <summary>
        /// Synchronise all datas
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        /// <exception cref="NorsarixNoConnectionException"></exception>
        private async Task<SynchroInfo> SynchronizeAll(CancellationToken token, bool reset, NorsarixProgressDialog progressDialog)
        {
            // The returned info carries only NeedRefreshCheckList, set by ProcessLogsFromDMS and
            // ApplyLogs. Success is left for the caller to set.
            SynchroInfo synchroInfo = new SynchroInfo();

            PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("Start synchro " + DateTime.Now.ToString());
            // Progress is split in three parts. The download moves toward 95, the foreign-key
            // repair adds up to 5, and the upload shares whatever is left up to 100.
            int percentProgression = 0;
            int progressCount = 0;
            int limitSize = 100;
            DateTime startSynchroTime = DateTime.Now;
            // Logs are requested in pages of 100 after the last sequence number already applied.
            // That starting number is fixed for the whole loop, and only Offset advances from page
            // to page.
            GetLogsRequest requestGetLogs = new GetLogsRequest
            {
                LimitSize = limitSize,
                LastSequenceNumber = App.Setup.LastSequenceNumber
            };

            // On a reset the request's interface asks for a Restore extract, which matches what
            // InterfaceSetup does during installation.
            if (reset)
            {
                requestGetLogs.Interface.ExtractType = EExtractType.Restore;
            }

            // Pending uploads are read before anything is downloaded. ApplyLogs appends the
            // received-date logs it creates to this same list, so those are uploaded later in the
            // same run.
            var logs = GetLogsToUpload();

            // Throws before any server call when there is no internet access, so an offline run
            // changes nothing locally.
            IDS_I2cWebServices client = GetNewClient();

            PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("Start read i2c");
            // EnsureSuccessCode turns a failed server response into an exception, which aborts the
            // whole run.
            GetLogsResponse responseGetLogs = await client.GetLogs(requestGetLogs, token);
            responseGetLogs.EnsureSuccessCode(); // Le EnsureSuccessCode peut lever des exception
            PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("Read i2c done");

            // The loop ends at the first empty page.
            while (responseGetLogs.Logs.Count > 0)
            {
                token.ThrowIfCancellationRequested();
                // Offset moves past the page in hand before the next request is built. With 100
                // logs in the first page, the next call asks from offset 100.
                requestGetLogs.Offset += responseGetLogs.Logs.Count;
                // The next page is requested before this one is applied, so the network call
                // overlaps with the local database work on the current page.
                Task<GetLogsResponse> tNextLogs = client.GetLogs(requestGetLogs, token);
                // The newest log with ApplicationId 29 carries the server version. It is
                // read from the page about to be applied, before its checks are. A
                // non-numeric ApplicationVersion leaves DMSVersion unchanged.
                Log lastLogForVersion = responseGetLogs.Logs.LastOrDefault(l => l.ApplicationId == 29);
                if (lastLogForVersion != null && !string.IsNullOrEmpty(lastLogForVersion.ApplicationVersion))
                {
                    if (int.TryParse(lastLogForVersion.ApplicationVersion, out int dmsNumber))
                    {
                        MainController.Instance.DMSVersion.Number = dmsNumber;
                        // Saved at once, outside the page transaction that ProcessLogsFromDMS
                        // opens. This way the version checks in ApplyLogs for this page already
                        // see the new number.
                        MainController.Instance.DBConnection.InsertOrReplace(MainController.Instance.DMSVersion);
                    }
                }

                // Each page is validated, applied and committed separately, and LastSequenceNumber
                // is saved with it. A failure rolls back only the current page; pages committed
                // earlier stay applied.
                ProcessLogsFromDMS(token, responseGetLogs.Logs, reset, synchroInfo, logs);

                (await tNextLogs).EnsureSuccessCode();
                // The task was awaited just above, so reading Result here does not block.
                responseGetLogs = tNextLogs.Result;

                // Counts logs in the pages fetched after the first one, against the server's total
                // plus the pending uploads.
                progressCount += responseGetLogs.Logs.Count;
                if (responseGetLogs.NumberOfRecords > 0)
                {
                    // For example, 150 logs counted out of 990 records plus 10 uploads gives 150 /
                    // 1000 × 95 = 14.25, which truncates to 14.
                    percentProgression = (int)((((decimal)progressCount / (decimal)(responseGetLogs.NumberOfRecords + logs.Count)) * 95));
                }

                // L'utilisateur a typé Synchro. On affiche la progression 
                if (reset || App.Setup.FromInstallation)
                {
                    // A progress dialog exists only for reset or installation runs; otherwise
                    // progressDialog is null. This guard and the ones like it below are therefore
                    // required, not just cosmetic.
                    if (!token.IsCancellationRequested)
                    {
                        progressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                        progressDialog.SetProgression(percentProgression);
                    }
                }
            }

            // Deferred creates of some tables are applied once, after every page is in, inside
            // their own transaction.
            ProcessDefferedLogs(token, reset, synchroInfo);

            // Clears the SynchroInProgress flag on every check row once downloading is over.
            MainController.Instance.DBConnection.Execute("UPDATE mat_chk SET SynchroInProgress = 0 WHERE SynchroInProgress = 1 ");

            token.ThrowIfCancellationRequested();

            // The foreign-key repair runs only when the last response reports records on the
            // server. Models marked DisableLog are skipped.
            if (responseGetLogs.NumberOfRecords > 0)
            {
                int currentPosType = 0;
                foreach (Type modelType in MainController.Instance.ModelTypesByName.Values)
                {
                    currentPosType++;

                    token.ThrowIfCancellationRequested();

                    if (modelType.GetTypeInfo().GetCustomAttribute<DisableLogAttribute>() == null)
                    {
                        string tableName = modelType.Name;
                        foreach (PropertyInfo property in modelType.GetTypeInfo().DeclaredProperties)
                        {
                            token.ThrowIfCancellationRequested();
                            ForeignKeyJoinAttribute foreignKeyJoin = property.GetCustomAttribute<ForeignKeyJoinAttribute>();
                            if (foreignKeyJoin != null)
                            {
                                var modelRef = foreignKeyJoin.ForeignType;
                                GuidColumnAttribute modelRefGuidAttribute = modelRef.GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>();
                                if (modelRefGuidAttribute == null)
                                {
                                    // A ForeignKeyJoin whose target has no GUID column aborts the
                                    // whole run.
                                    throw new NorsarixException("No GuidColumnAttribute on Model :" + modelRef.Name);
                                }

                                string modelRefGUIDName = modelRefGuidAttribute.FieldName;

                                //on remet à zéro la foreignKey si elle ne pointe pas vers des enregistrements existants
                                string updateSQL = "UPDATE " + tableName + " SET " + property.Name + " = ( SELECT " + modelRefGUIDName + $" FROM {(foreignKeyJoin.Alias == null ? modelRef.Name : modelRef.Name + " AS " + foreignKeyJoin.Alias)}" + $" WHERE {foreignKeyJoin.SQLJoin})";
                                // Only keys that are NULL, equal to Guid.Empty, or different from
                                // what the join now resolves to are rewritten.
                                updateSQL += $" WHERE " + property.Name + " IS NULL OR " + property.Name + $" = '{Guid.Empty}' ";
                                updateSQL += $" OR ( SELECT " + modelRefGUIDName + $" FROM {(foreignKeyJoin.Alias == null ? modelRef.Name : modelRef.Name + " AS " + foreignKeyJoin.Alias)}" + $" WHERE {foreignKeyJoin.SQLJoin}) <> " + property.Name;

                                MainController.Instance.DBConnection.Execute(updateSQL);

                                //on supprime les lignes dont la foreignKey ne pointe pas vers des enregistrements existants
                                string selectSQL = "SELECT * FROM " + tableName;
                                // Selects rows whose join finds no target and whose key is still
                                // non-null, meaning the rows the UPDATE above could not repair.
                                string fromReferencedTableSQL = " WHERE NOT EXISTS (SELECT * FROM " + $"{(foreignKeyJoin.Alias == null ? modelRef.Name : modelRef.Name + " AS " + foreignKeyJoin.Alias)}" + $" WHERE {foreignKeyJoin.SQLJoin})";
                                fromReferencedTableSQL += " AND " + property.Name + " IS NOT NULL ";
                                Dictionary<string, string> deleteParams = new Dictionary<string, string>();

                                foreach (var association in foreignKeyJoin.Associations)
                                {
                                    // Associations with a null key add no condition to the delete.
                                    if (association.Key == null)
                                    {
                                        continue;
                                    }

                                    if (association.Key.Table == tableName)
                                    {
                                        // With a null value, the column name alone is appended, so
                                        // SQLite uses its truthiness as the condition. With a
                                        // value, the column must be non-null for the row to be
                                        // deleted.
                                        if (association.Value == null)
                                        {
                                            fromReferencedTableSQL += " AND " + association.Key.Name;
                                        }
                                        else
                                        {
                                            fromReferencedTableSQL += " AND " + association.Key.Name + " IS NOT NULL ";
                                            deleteParams.Add(association.Key.Name, association.Value.Name);
                                        }
                                    }
                                    else if (foreignKeyJoin.ForeignType.Name == tableName)
                                    {
                                        if (association.Value == null)
                                        {
                                            fromReferencedTableSQL += " AND " + association.Key.Name;
                                        }
                                        else
                                        {
                                            fromReferencedTableSQL += " AND " + association.Value.Name + " IS NOT NULL ";
                                            deleteParams.Add(association.Key.Name, association.Value.Name);
                                        }
                                    }
                                }

                                selectSQL += fromReferencedTableSQL;

                                TableMapping tm = MainController.Instance.DBConnection.GetMapping(modelType);
                                // The rows are loaded only to count them; the count decides
                                // whether the DELETE below runs.
                                var nonRefRowsCount = MainController.Instance.DBConnection.Query(tm, selectSQL).Count;

                                // Rows with a dangling key are removed only when the attribute
                                // allows it; otherwise they stay with their unresolved key.
                                if (nonRefRowsCount > 0 && foreignKeyJoin.DeleteIfForeignKeyNotFound)
                                {
                                    //Il y a des lignes à supprimer
                                    string deleteSQL = "DELETE FROM " + tableName + fromReferencedTableSQL;
                                    MainController.Instance.DBConnection.Execute(deleteSQL);
                                }
                            }
                        }

                        if (reset || App.Setup.FromInstallation)
                        {
                            if (!token.IsCancellationRequested)
                            {
                                progressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                                // Spreads the 5 repair points over the model types. For example,
                                // with progress at 95 and type 4 of 10, the dialog shows 95 + 2 =
                                // 97.
                                progressDialog.SetProgression(percentProgression + (int)((decimal)currentPosType / MainController.Instance.ModelTypesByName.Values.Count * 5));
                            }
                        }
                    }
                }
            }

            // The download and repair share is marked done, whether or not the repair block ran.
            percentProgression += 5;

            token.ThrowIfCancellationRequested();
            //Purger les logs
            if (logs.Count > 0)
            {
                // Drops logs that earlier runs already marked uploaded, before this run marks its
                // own.
                string deleteLogs = $"DELETE FROM Log WHERE Uploaded = 1 ";
                MainController.Instance.DBConnection.Execute(deleteLogs);

                // Groups logs by whether their type is file. Ordering by the bool key puts false
                // first, so check logs are uploaded before file logs.
                var logGroupBy = logs.GroupBy(log => log.DataType == "file").OrderBy(logFileOrOther => logFileOrOther.Key);

                progressCount = 0;

                // The upload gets whatever percentage remains. For example, at 100 there is
                // nothing left and the bar stays at 100.
                int remainingPercentProgression = 100 - percentProgression;

                foreach (IGrouping<bool, Log> groupLogsFileOrOther in logGroupBy)
                {
                    if (groupLogsFileOrOther.Key)
                    {
                        foreach (Log oneLogFile in groupLogsFileOrOther)
                        {
                            try
                            {
                                zenteNix.Models.file file;
                                try
                                {
                                    // A file log's DataAfter holds the file model as JSON. When
                                    // that JSON cannot be read, the model is rebuilt from the file
                                    // table by its GUID, and the run fails only if that row is
                                    // missing as well.
                                    file = NorsarixJsonConvert.DeserializeObject<zenteNix.Models.file>(oneLogFile.DataAfter);
                                }
                                catch (Exception e)
                                {
                                    iMobInsightsClient.Report(new Exception("Pb pour déserialiser le DataAfter pour le log de type file et ayant pour DataGuid = " + oneLogFile.DataGuid.ToString() + ". On repart de file pour regénérer DataAfter. Exception.Message = " + e.Message)
                                    {
                                        Data = { { "DataAfter", oneLogFile.DataAfter } }
                                    }, Severity.Error);
                                    //on est retombé en erreur lors de la deserialization du file.
                                    //Essayons de repartir du file qui est en base de données pour régénérer DataAfter
                                    file = MainController.Instance.DBConnection.Query<zenteNix.Models.file>("SELECT * FROM file WHERE f_guid = ?", oneLogFile.DataGuid).FirstOrDefault();
                                    if (file == null)
                                    {
                                        throw new Exception("Pb pour déserialiser le DataAfter pour le log de type file et ayant pour DataGuid = " + oneLogFile.DataGuid.ToString() + ". Impossible de trouver file dans la base de données. Exception.Message = " + e.Message)
                                        {
                                            Data = { { "DataAfter", oneLogFile.DataAfter } }
                                        };
                                    }
                                }

                                // When the JSON carries no inline bytes, they are read from f_path
                                // on disk before the upload.
                                if ((file.f_data == null || file.f_data.Length == 0))
                                {
                                    bool fileExists = PlatformServices.Get<IDS_FileIO>().FileExists(file.f_path);
                                    // A missing file is reported and nothing is sent. The log is
                                    // still marked uploaded below, so it is not tried again.
                                    if (!fileExists)
                                    {
                                        iMobInsightsClient.Report(new FileNotFoundException(" : Problème lors l'envoi du log de donnée de type '" + oneLogFile.DataType + "' AND data_guid = '" + oneLogFile.DataGuid.ToString() + "'", file.f_path)
                                        {
                                            Data =
                                            {
                                                { "f_fk_guid", file.f_fk_guid },
                                                { "f_fk_table", file.f_fk_table },
                                                { "f_filename", file.f_filename },
                                                { "f_type", file.f_type },
                                                { "f_creationdate", file.f_creationdate },
                                                { "f_modificationdate", file.f_modificationdate },
                                                { "f_path", file.f_path }
                                            }
                                        }, Severity.Error);
                                    }
                                    else
                                    {
                                        file.f_data = PlatformServices.Get<IDS_FileIO>().ReadAllBytes(file.f_path);
                                        // A zero-byte read is reported and not sent, but the log
                                        // is still marked uploaded as well.
                                        if (file.f_data.Length == 0)
                                        {
                                        using (MemoryStream ms = new MemoryStream(file.f_data))
                                        {
                                            iMobInsightsClient.Report(new ProblemPdfException("Le fichier PDF lu fait 0 ko! ", file.f_path, ms), Severity.Error);
                                        }
                                        }
                                        else
                                        {
                                            var request = new SetLogsRequest
                                            {
                                                Interface = MainController.Instance.SynchroController.InterfaceSetup
                                            };
                                        // Sends the file JSON in slices through
                                        // SynchronizeLogFile, advancing the dialog inside each
                                        // slice.
                                        await SynchronizeLogFile(request, oneLogFile, file, percentProgression, remainingPercentProgression, progressCount, logs.Count, token, reset, progressDialog);
                                        }
                                    }

                                    // Each file log is marked and saved as soon as it is handled.
                                    // A later failure in the loop therefore does not resend files
                                    // already done in this run.
                                    oneLogFile.Uploaded = true;
                                    MainController.Instance.DBConnection.InsertOrReplace(oneLogFile);
                                }
                                else
                                {
                                    SetLogsRequest request = new SetLogsRequest
                                    {
                                        Interface = MainController.Instance.SynchroController.InterfaceSetup
                                    };

                                    await SynchronizeLogFile(request, oneLogFile, file, percentProgression,
                                        remainingPercentProgression, progressCount, logs.Count, token, reset,
                                        progressDialog);

                                    oneLogFile.Uploaded = true;
                                    MainController.Instance.DBConnection.InsertOrReplace(oneLogFile);
                                }
                            }
                            catch (OperationCanceledException operationCanceledException)
                            {
                                // Cancellation and timeouts pass straight through. The caller can
                                // still tell them apart, rather than receiving an
                                // UploadLogDataException.
                                throw operationCanceledException;
                            }
                            catch (TimeOutException timeOutException)
                            {
                                throw timeOutException;
                            }
                            catch (Exception exception)
                            {
                                // Any other failure is wrapped together with the log. The fields
                                // of DataAfter are copied into the exception data, except f_data,
                                // so the report does not carry the file bytes.
                                Dictionary<string, string> backupDictionaryForGenerateException = null;
                                try
                                {
                                    backupDictionaryForGenerateException = NorsarixJsonConvert.DeserializeObject<Dictionary<string, string>>(oneLogFile.DataAfter);
                                    if (backupDictionaryForGenerateException.ContainsKey("f_data"))
                                    {
                                        backupDictionaryForGenerateException.Remove("f_data");
                                    }
                                }
                                catch (Exception)
                                {
                                    // If DataAfter is not a flat string-to-string JSON object, the
                                    // exception simply carries no extra fields.
                                    backupDictionaryForGenerateException = new Dictionary<string, string>();
                                }

                                UploadLogDataException uploadLogDataException = new UploadLogDataException(oneLogFile, exception);
                                foreach (KeyValuePair<string, string> pair in backupDictionaryForGenerateException)
                                {
                                    uploadLogDataException.Data.Add(pair.Key, pair.Value);
                                }

                                throw uploadLogDataException;
                            }

                            progressCount++;

                            if (reset || App.Setup.FromInstallation)
                            {
                                if (!token.IsCancellationRequested)
                                {
                                    progressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                                    // For example, at 60 percent with 40 remaining, after 3 of 10
                                    // logs the dialog shows 60 + 40 × 3 / 10 = 72.
                                    progressDialog.SetProgression(percentProgression + (int)((double)(remainingPercentProgression * progressCount) / (double)logs.Count));
                                }
                            }
                        }
                    }
                    else
                    {
                        // The non-file logs are sent in a single SetLogs batch.
                        IDS_I2cWebServices clientSetLogs = GetNewClient();

                        var logsToUpload = groupLogsFileOrOther.ToList();
                        try
                        {
                            (await clientSetLogs.SetLogs(new SetLogsRequest
                            {
                                Interface = MainController.Instance.SynchroController.InterfaceSetup,
                                Logs = logsToUpload
                            }, token)).EnsureSuccessCode();
                        }
                        catch (OperationCanceledException operationCanceledException)
                        {
                            throw operationCanceledException;
                        }
                        catch (TimeOutException timeOutException)
                        {
                            throw timeOutException;
                        }
                        catch (Exception)
                        {
                            // If the batch fails for any reason other than cancellation or
                            // timeout, each log is resent alone. The first single-log failure ends
                            // the run.
                            foreach (Log log in logsToUpload)
                            {
                                (await clientSetLogs.SetLogs(new SetLogsRequest
                                {
                                    Interface = MainController.Instance.SynchroController.InterfaceSetup,
                                    Logs = new List<Log>() { log }
                                }, token)).EnsureSuccessCode();
                            }
                        }

                        // GroupBy buffers the same Log instances that logsToUpload holds, so the
                        // group saved below carries these Uploaded flags.
                        foreach (Log l in logsToUpload)
                        {
                            l.Uploaded = true;
                        }

                        MainController.Instance.DBConnection.InsertOrReplaceAll(groupLogsFileOrOther);
                        // A fresh backup is taken after the batch is marked, so the saved copy
                        // records these logs as uploaded.
                        MainController.Instance.BackupDatabase();

                        progressCount += groupLogsFileOrOther.Count();

                        if (reset || App.Setup.FromInstallation)
                        {
                            if (!token.IsCancellationRequested)
                            {
                                progressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                                progressDialog.SetProgression(percentProgression + (int)((double)(remainingPercentProgression * progressCount) / (double)logs.Count));
                            }
                        }
                    }
                }
            }

            #region Nettoyage des données physiques

            // Purging runs after the uploads, so file rows and files whose logs were just sent are
            // still present while they are being uploaded.
            await PurgeData();

            // Compacts the database file after the deletes made by the repair, the upload and the
            // purge.
            MainController.Instance.DBConnection.VACUUM();

            #endregion

            if (reset || App.Setup.FromInstallation)
            {
                if (!token.IsCancellationRequested)
                {
                    progressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                    progressDialog.SetProgression(100);
                }
            }

            #region Notification

            try
            {
                // Shows every queued notification, passing the check GUID in its data. An
                // exception ends the loop; the message being shown is already dequeued, and the
                // others stay queued.
                while (_Notifications.Count > 0)
                {
                    SynchroNotificationMessage message = _Notifications.Dequeue();

                    var backupDict = new Dictionary<string, string>();
                    backupDict.Add("CheckGUID", message.GUID.ToString());

                    LocalNotificationService.Show(message.Title, message.Description, message.CheckID, backupDict);
                }
            }
            catch (Exception exc)
            {
                iMobInsightsClient.Report(exc, Severity.Error);
            }

            #endregion

            // Reached only when every step above succeeded, so a failed run keeps the previous
            // synchronisation date.
            App.Setup.LastSynchroDate = DateTime.Now;
            App.Setup.InsertOrUpdate();

            if (MainController.Instance?.CurrentListChecks != null)
            {
                // Lets a bound check list refresh its last-synchronisation label.
                MainController.Instance.CurrentListChecks.RaisePropertyChanged(nameof(CheckListViewModel.LastSynchroDate));
            }

            return synchroInfo;
        }

        private void ProcessDefferedLogs(CancellationToken token, bool reset, SynchroInfo synchroInfo)
        {
            // DefferedLog rows are stored by ApplyLogs for creates of sav_sal, agr_tab, agr_soc,
            // agr_succ and mob_chp, and are read back here as Log instances.
            List<Log> deferredLogs = MainController.Instance.DBConnection.Table<DefferedLog>().Cast<Log>().ToList();
            if (deferredLogs.Count > 0)
            {
                bool isProcessOk = false;
                MainController.Instance.DBConnection.BeginTransaction();
                try
                {
                    // Only agr_tab and sav_sal are emptied before the stored creates are replayed,
                    // so those two tables are rebuilt entirely from the deferred logs.
                    MainController.Instance.DBConnection.DeleteAll<agr_tab>();
                    MainController.Instance.DBConnection.DeleteAll<sav_sal>();
                    // Each item is a DefferedLog, so ApplyLogs takes its create path instead of
                    // deferring the log again. Logs created for upload during this replay go into
                    // a throwaway list.
                    ApplyLogs(token, deferredLogs, reset, synchroInfo, new List<Log>());
                    // The stored logs are removed in the same transaction, so a failure keeps both
                    // them and the two tables as they were.
                    MainController.Instance.DBConnection.DeleteAll<DefferedLog>();
                    isProcessOk = true;
                }
                finally
                {
                    if (isProcessOk)
                    {
                        MainController.Instance.DBConnection.Commit();
                    }
                    else
                    {
                        MainController.Instance.DBConnection.Rollback();
                    }
                }
            }
        }

        private List<Log> GetLogsToUpload()
        {
            // Selects logs not yet uploaded for checks with mchk_pos = 1, ordered by creation
            // time. These are file logs whose file belongs to such a check, and logs of those
            // checks themselves. Logs of any other table are not picked up here.
            string sql = $@"SELECT log.* FROM log, file, mat_chk
                 WHERE log.DataType = ?
                 AND log.Uploaded = 0
                AND log.DataGuid = file.f_guid
                AND file.f_fk_table = ?
                AND mat_chk.mchk_guid = file.f_fk_guid
                AND mat_chk.mchk_pos = 1
                UNION ALL SELECT log.* FROM log, mat_chk
                WHERE log.DataType = ?
                AND log.Uploaded = 0
                AND log.DataGuid = mat_chk.mchk_guid
                AND mat_chk.mchk_pos = 1
                ORDER BY log.CreationDate";

            // Parameters fill the placeholders in order: the file type, the owning table for
            // files, then the check type.
            List<Log> results = MainController.Instance.DBConnection.Query<Log>(sql, "file", "mat_chk", "mat_chk");
            foreach (Log log in results)
            {
                // EndInit is called on each loaded log before SynchronizeLogFile or the upload
                // code changes it.
                log.EndInit();
            }

            return results;
        }

        /// <summary>
        /// Sends one file log as a series of SetLogs calls of at most 100,000 characters of the
        /// file's JSON each, reusing the same log and request. For example, 250,000 characters go
        /// out as 100,000, 100,000 and 50,000, with offsets 0, 100,000 and 200,000. IsMultiPart is
        /// set on all three, and MultiPartFinish is true only on the last. A JSON of 100,000
        /// characters or fewer goes out as a single request without the multi-part flags.
        /// </summary>
        public async Task SynchronizeLogFile(SetLogsRequest request, Log oneLogFile, zenteNix.Models.file file, int percentProgression, int remainingPercentProgression, int progressCount, int logsCount, CancellationToken token, bool reset, NorsarixProgressDialog progressDialog)
        {
            int partSize = 100000;
            string jsonFileFull = NorsarixJsonConvert.SerializeObject(file);

            try
            {
                using (StringReader sr = new StringReader(jsonFileFull))
                {
                    char[] bufferRead = new char[partSize];
                    int charsRead;
                    int offset = 0;


                    while ((charsRead = await sr.ReadAsync(bufferRead, 0, partSize)) > 0)
                    {
                        token.ThrowIfCancellationRequested();
                        // A new client is requested for each slice, with the current credentials
                        // and URL.
                        IDS_I2cWebServices clientSetLogs = MainController.Instance.SynchroController.GetNewClient();

                        if (offset == 0)
                        {
                            // The first slice is sent as a create and every later slice as an
                            // update of the same log.
                            oneLogFile.OperationType = "C";
                        }
                        else
                        {
                            oneLogFile.OperationType = "U";
                        }

                        // new string copies the whole buffer. Substring keeps only the characters
                        // read this time, so a short last slice does not carry leftovers from the
                        // slice before it.
                        oneLogFile.DataAfter = new string(bufferRead).Substring(0, charsRead);
                        request.Logs = new List<Log>() { oneLogFile };

                        // Multi-part applies when this is not the first slice or the first slice
                        // did not cover the whole JSON.
                        if (offset != 0 || charsRead != jsonFileFull.Length)
                        {
                            bool isMultiplePartFinish = offset + charsRead == jsonFileFull.Length;
                            request.IsMultiPart = true;
                            request.MultiPartFinish = isMultiplePartFinish;
                            /**
                             * Pour être en multi-part il faui absolument que DataAfter soit le partie de 
                             * fichier
                             */
                        }

                        // The request object is reused across slices, so once IsMultiPart is set
                        // it stays set for the remaining slices.
                        SetLogsResponse setLogsResponse = await clientSetLogs.SetLogs(request, token);

                        // The offset is advanced before the response is checked; it is used only
                        // for the progress computation below.
                        offset += charsRead;

                        setLogsResponse.EnsureSuccessCode();
                        if (reset || App.Setup.FromInstallation)
                        {
                            if (!token.IsCancellationRequested)
                            {
                                // Counts the slices already sent as a fraction of one log. For
                                // example, at 60 percent with 40 remaining, 2 logs done, half of
                                // this one sent and 10 logs in all, the dialog shows 60 + 40 × 2.5
                                // / 10 = 70.
                                int percent = percentProgression + (int)((double)(remainingPercentProgression * (progressCount + ((double)offset / (double)jsonFileFull.Length))) / logsCount);

                                progressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                                progressDialog.SetProgression(percent);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs after success or failure, on the log whose OperationType and DataAfter were
                // overwritten for each slice.
                oneLogFile.RejectChanges();
            }
        }

	    /// <summary>
        ///supprime les fichier physique 1 mois après la date de placement
        /// </summary>
        /// <returns></returns>
        private async Task PurgeData()
        {
            // The database deletes below share one transaction, committed only if every step
            // finishes. Files deleted from disk are not restored by the rollback.
            bool bProcessDone = false;
            MainController.Instance.DBConnection.BeginTransaction();
            try
            {
                //Suppression des cache d'images 
                string photoCachePath = Path.Combine(FileIO.GetPicturesDirectory(), "temp");
                // Everything in the temporary photo cache is deleted on each purge, without any
                // age check.
                if ((await FileIO.DirectoryExistsAsync(photoCachePath)))
                {
                    foreach (string fileName in (await FileIO.GetDirectoryFilesAsync(photoCachePath, "*.*", false)))
                    {
                        await FileIO.DeleteFileAsync(fileName);
                    }
                }

                // Suppression des informations de mesure des mat_chk de mois de 1 mois
                // Suppression des mat_chk de mois de 1 mois
                string deleteMatChk = "DELETE FROM mat_chk WHERE mchk_datedem < ? ";
                // The cutoff is today minus one calendar month, and only checks whose mchk_datedem
                // is strictly earlier are deleted.
                DateTime oneMonthAgo = DateTime.Today.AddMonths(-1);

                string selectMatChk = "SELECT * FROM mat_chk WHERE mchk_datedem < ? ";
                // The rows are loaded first; the DELETE runs only when at least one row matches.
                List<mat_chk> todelete = MainController.Instance.DBConnection.Query<mat_chk>(selectMatChk, oneMonthAgo);
                if (todelete.Count > 0)
                {
                    string guids = "";
                    foreach (BaseModel cls in todelete)
                    {
                        guids += cls.GUID.ToString() + " ; ";
                    }
                    MainController.Instance.DBConnection.Execute(deleteMatChk, oneMonthAgo);
                }

                // Suppression des fichiers n'ayant plus de correspondance 
                // avec la clé étrangère qui leur est conférée 
                PurgeFiles();

                //On crée une liste des dépendances sur les références à l'index
                CreateDictionary();

                //on purge les tables
                PurgeTables();

                bProcessDone = true;
            }
            finally
            {
                if (bProcessDone)
                {
                    MainController.Instance.DBConnection.Commit();
                }
                else
                {
                    MainController.Instance.DBConnection.Rollback();
                }
            }
        }

        /// <summary>
        /// Each subfolder whose name parses as a GUID belongs to one owning record. It is deleted
        /// when no kept file row has that GUID as its foreign key. Folders with other names are
        /// left alone, and a missing directory is skipped.
        /// </summary>
        private void PurgeFilesInternal(string directory, List<zenteNix.Models.file> filesToKeep)
        {
            if (PlatformServices.Get<IDS_FileIO>().DirectoryExists(directory))
            {
                foreach (string subdir in PlatformServices.Get<IDS_FileIO>().GetDirectories(directory))
                {
                    if (Guid.TryParse(Path.GetFileName(subdir), out Guid fk_guid))
                    {
                        if (!filesToKeep.Any(f => f.f_fk_guid == fk_guid))
                        {
                            //Il n'y a plus de fichier pour ce répertoire !                            
                            PlatformServices.Get<IDS_FileIO>().DeleteDirectory(subdir);
                        }
                    }
                }
            }
        }

        public void PurgeFiles()
        {
            //On récupère toutes les tables qui contiennent des fichiers
            List<zenteNix.Models.file> filesTable = MainController.Instance.DBConnection.Query<zenteNix.Models.file>("SELECT DISTINCT f_fk_table FROM file");

            //Pour chaque table qui utilise le gestionnaire de fichier
            //on recherche les fichiers qui ne sont plus utilisés
            foreach (KeyValuePair<string, Type> item in MainController.Instance.ModelTypesByName.Where(m => MainController.Instance.DBConnection.GetTableInfo(m.Key).Count > 0 && m.Key != "file"))
            {

                // Only tables that exist in the database are handled, and the file table itself is
                // skipped.
                var modelType = item.Value;
                GuidColumnAttribute modelRefGuidAttribute = modelType.GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>();
                // Tables without a GUID column cannot own files and are skipped.
                if (modelRefGuidAttribute != null)
                {
                    // Kept files are those whose foreign key matches an existing row of this
                    // table.
                    string selectQuery = "SELECT * FROM file," + item.Key + " WHERE " + modelRefGuidAttribute.FieldName + " = file.f_fk_guid AND file.f_fk_table = '" + item.Key + "'";
                    List<zenteNix.Models.file> filesToKeep = MainController.Instance.DBConnection.Query<zenteNix.Models.file>(selectQuery);
                    
                    string directoryPDF = zenteNix.Models.file.GetDirectoryByTable(item.Key, "pdf");
                    string directoryImg = zenteNix.Models.file.GetDirectoryByTable(item.Key, "img");

                    //on supprime les fichiers qui ne sont plus référencés
                    string deleteQuery = "DELETE FROM file WHERE NOT EXISTS(SELECT * FROM file," + item.Key + " WHERE " + modelRefGuidAttribute.FieldName + " = file.f_fk_guid AND file.f_fk_table = '" + item.Key + "') AND file.f_fk_table = '" + item.Key  +"'";
                    MainController.Instance.DBConnection.Execute(deleteQuery);

                    // PDF and image folders are pruned against the files loaded before the delete.
                    PurgeFilesInternal(directoryPDF, filesToKeep);
                    PurgeFilesInternal(directoryImg, filesToKeep);
                }
            }
        }

        public void CreateDictionary()
        {
            // Only types whose namespace contains .Models are scanned, and models marked
            // DisableLog are left out below.
            List<Type> lstTablesWithModel = MainController.Instance.ModelTypesByName.Values.Where(modelType => modelType.Namespace.Contains(".Models")).ToList();
            _TablesListReferences = new Dictionary<ModelFieldInfo, List<ModelFieldInfo>>();

            foreach (Type modelType in lstTablesWithModel)
            {
                if (modelType.GetTypeInfo().GetCustomAttribute<DisableLogAttribute>() == null)
                {
                    foreach (PropertyInfo property in modelType.GetRuntimeProperties())
                    {
                        ForeignKeyJoinAttribute foreignKeyJoin = property.GetCustomAttribute<ForeignKeyJoinAttribute>();
                        // Only foreign keys marked DeleteOnCascade make a referenced row count as
                        // still in use for PurgeTables.
                        if (foreignKeyJoin != null && foreignKeyJoin.DeleteOnCascade)
                        {
                            var modelRef = foreignKeyJoin.ForeignType;
                            GuidColumnAttribute modelRefGuidAttribute = modelRef.GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>();
                            if (modelRefGuidAttribute == null)
                            {
                                // A cascade key whose target has no GUID column aborts the purge,
                                // and with it the run.
                                throw new NorsarixException("No GuidColumnAttribute on Model :" + modelRef.Name);
                            }

                            List<ModelFieldInfo> dependency = null;
                            ModelFieldInfo modelFieldRef = new ModelFieldInfo { Model = modelRef.Name, Name = modelRefGuidAttribute.FieldName };
                            if (!_TablesListReferences.TryGetValue(modelFieldRef, out dependency))
                            {
                                dependency = new List<ModelFieldInfo>();
                                _TablesListReferences.Add(modelFieldRef, dependency);
                            }

                            // For example, a property P of model A that points at model B adds (A,
                            // P) to the list stored under B and B's GUID column.
                            dependency.Add(new ModelFieldInfo { Model = modelType.Name, Name = property.Name });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Permet de vider les tables des données inutilisées
        /// </summary>
        public void PurgeTables()
        {
            //We don't purge the file table
            List<Type> modelTypeList = MainController.Instance.ModelTypesByName.Values.Where(modelType => modelType.Namespace.Contains(".Models") && modelType != typeof(file)).ToList();

            foreach (Type modelType in modelTypeList)
            {
                GuidColumnAttribute modelRefGuidAttribute = modelType.GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>();
                if (modelRefGuidAttribute != null)
                {
                    string modelRefGUIDName = modelRefGuidAttribute.FieldName;
                    ModelFieldInfo modelFieldRef = new ModelFieldInfo { Model = modelType.Name, Name = modelRefGUIDName };
                    List<ModelFieldInfo> dependencies;
                    // Only tables that at least one cascade foreign key points to are considered.
                    // Any other table keeps all of its rows.
                    if (_TablesListReferences.TryGetValue(modelFieldRef, out dependencies))
                    {
                        // Checks are never removed by this pass; PurgeData removes them by date
                        // instead.
                        if (modelType != typeof(mat_chk))
                        {
                            string unionQuery = "";

                            // For each dependency a join query is built that lists the GUIDs still
                            // referenced, and the queries are chained with UNION ALL.
                            string selectParts = "SELECT " + modelType.Name + "." + modelRefGUIDName;
                            string joinParts = " FROM " + (modelType.Name);
                            string groupByParts = " GROUP BY " + modelType.Name + "." + modelRefGUIDName;

                            bool first = true;

                            foreach (ModelFieldInfo model in dependencies)
                            {
                                string joinPart = "";
                                if (first)
                                {
                                    joinPart = " JOIN " + model.Model + " ON " + modelType.Name + "." + modelRefGUIDName + " = " + model.Model + "." + model.Name;

                                    first = false;
                                }
                                else
                                {
                                    unionQuery += " UNION ALL ";
                                    joinPart = " JOIN " + model.Model + " ON " + modelType.Name + "." + modelRefGUIDName + " = " + model.Model + "." + model.Name;
                                }

                                // For example, table B with GUID column g and dependencies (A, P)
                                // and (C, Q) gives: SELECT B.g FROM B JOIN A ON B.g = A.P GROUP BY
                                // B.g UNION ALL SELECT B.g FROM B JOIN C ON B.g = C.Q GROUP BY
                                // B.g.
                                unionQuery += selectParts + joinParts + joinPart + groupByParts;
                            }

                            //select * from model_without_ref where guid not in (select DISTINCT guid from req1 union all select DISTINCT guid from req2 union all select distinct guid from req3...)
                            string queryName = "SELECT * FROM " + modelType.Name + " WHERE " + modelType.Name + "." + modelRefGUIDName + " NOT IN ( " + unionQuery + " )";
                            TableMapping tm = MainController.Instance.DBConnection.GetMapping(modelType);
                            var list = MainController.Instance.DBConnection.Query(tm, queryName);
                            // The DELETE runs only when at least one row of this table is
                            // referenced by none of its dependencies.
                            if (list.Count > 0)
                            {
                                string guids = "";
                                foreach (BaseModel cls in list)
                                {
                                    guids += cls.GUID.ToString() + " ; ";
                                }

                                string deleteQueryName = "DELETE FROM " + modelType.Name + " WHERE " + modelType.Name + "." + modelRefGUIDName + " NOT IN ( " + unionQuery + " )";
                                MainController.Instance.DBConnection.Execute(deleteQueryName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On reset / on purge les données
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        /// <exception cref="NorsarixNoConnectionException"></exception>
        private async Task ResetData(CancellationToken token, NorsarixProgressDialog progressDialog)
        {
            // Both flags are stored by App.Setup.InsertOrUpdate further down, after the data has
            // been rebuilt.
            App.Setup.IsNew = true; // We reset the database, resend all client model to Norsarix
            App.Setup.FromInstallation = true; //Read all data from Server, No generation of log
          
            // The reset runs under its own monitoring session, labelled with the target user,
            // login and URL, and stopped once the files are recreated.
            iMobInsightsClient.StartSession("Réinitialisation vers " + App.Setup.MfrUser + " " + App.Setup.Login + " " + App.Setup.Url, true);
          
            // Taking the connection's LOCK_TOKEN keeps other code that locks on the same object
            // off the connection while the database file is deleted and replaced.
            lock (MainController.Instance.DBConnection.LOCK_TOKEN)
            {
                PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("ResetData Before Close DBConnection");
                // The connection is closed before its database file is deleted.
                MainController.Instance.DBConnection.Close();
                // Destroy database
                // Destroy Photo
                // Destroy Files 
                // Create a new explicitly Database
                //Remove Database

                // destroy database
                string databasePath = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), MainController.DBName);
                PlatformServices.Get<IDS_FileIO>().DeleteFile(databasePath);

                // remove all Images and files
                string filesDir = PlatformServices.Get<IDS_FileIO>().GetzenteNixDocumentsDirectory();
                // The documents folder is deleted and recreated empty, which removes every
                // downloaded image and PDF.
                PlatformServices.Get<IDS_FileIO>().DeleteDirectory(filesDir);
                // recreate it
                PlatformServices.Get<IDS_FileIO>().CreateDirectory(filesDir);

                // remove backup database
                string backupDir = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), "backup");
                // The backup folder is cleared too. A later restore after a failed reset therefore
                // cannot bring back the data from before the reset.
                if (PlatformServices.Get<IDS_FileIO>().DirectoryExists(backupDir))
                {
                    PlatformServices.Get<IDS_FileIO>().DeleteDirectory(backupDir);
                }

                PlatformServices.Get<IDS_FileIO>().CreateDirectory(backupDir);

                // remove mat_chk database
                string mat_chkDir = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), "mat_chk");
                if (PlatformServices.Get<IDS_FileIO>().DirectoryExists(mat_chkDir))
                {
                    PlatformServices.Get<IDS_FileIO>().DeleteDirectory(mat_chkDir);
                }

                PlatformServices.Get<IDS_FileIO>().CreateDirectory(mat_chkDir);

                // The new connection replaces the closed one for every later database call.
                MainController.Instance.DBConnection = PlatformServices.Get<IDS_Tools>().GetNewConnection();
                PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("ResetData After GetNewConnection");
            }

            //stop session
            iMobInsightsClient.ChangeSessionState(SessionState.Stopped);
            MainController.Instance.InitializeData();
            // Starting again from zero makes the next download fetch the server's full history.
            App.Setup.LastSequenceNumber = 0;
            foreach (SettingViewModel settingViewModel in App.Setup.SettingListViewModel.Items)
            {
                // Marked as new, so the settings are written again into the rebuilt database.
                settingViewModel.IsNew = true;
            }

            App.Setup.InsertOrUpdate();
            // Synchro
           await SynchronizeAll(token, true, progressDialog);
        }

        /// <summary>
        /// Process Logs from DMS
        /// </summary>
        /// <param name="token"></param>
        /// <param name="logsFromDMS"></param>
        /// <param name="reset"></param>
        /// <param name="synchroInfo"></param>
        private void ProcessLogsFromDMS(CancellationToken token, List<Log> logsFromDMS, bool reset, SynchroInfo synchroInfo, List<Log> logsToUpload)
        {
            // One transaction covers this page's logs and the saved sequence number, so they
            // commit or roll back together.
            bool isProcessOk = false;
            MainController.Instance.DBConnection.BeginTransaction();
            List<SynchroNotificationMessage> notificationMessages = new List<SynchroNotificationMessage>();
            try
            {
                string error;
                List<string> invalidLogs = new List<string>();
                List<Log> validLogs = new List<Log>();
                foreach (Log log in logsFromDMS)
                {
                    // Each check overwrites error, so a log that fails several checks reports only
                    // the last one.
                    error = string.Empty;
                    token.ThrowIfCancellationRequested();
                    if (log.DataGuid == Guid.Empty)
                    {
                        error = "No DataGuid in log at index " + logsFromDMS.IndexOf(log);
                    }

                    if (string.IsNullOrWhiteSpace(log.DataType))
                    {
                        error = "No Table in log with GUID = " + log.GUID;
                    }

                    if (string.IsNullOrWhiteSpace(log.OperationType))
                    {
                        error = "No OperationType in log with GUID = " + log.GUID;
                    }

                    if (log.OperationType == "C" || log.OperationType == "I")
                    {
                        if (string.IsNullOrWhiteSpace(log.DataAfter))
                        {
                            error = "Creation : No DataAfter in log with GUID = " + log.GUID;
                        }
                    }
                    if (error != string.Empty)
                    {
                        invalidLogs.Add(error);
                    }
                    else
                    {
                        validLogs.Add(log);
                    }
                }

                // Invalid logs are reported together and skipped. They are not applied, and the
                // run goes on.
                if (invalidLogs.Count > 0)
                {
                    iMobInsightsClient.Report(new Exception(string.Join(Environment.NewLine, invalidLogs)), Severity.Error);
                }

                notificationMessages = ApplyLogs(token, validLogs, reset, synchroInfo, logsToUpload);

                // The highest sequence of the page is saved, invalid logs included, so skipped
                // logs are not fetched again. The caller never passes an empty page, which Max
                // would reject.
                App.Setup.LastSequenceNumber = logsFromDMS.Max(l => l.Sequence);
                
                App.Setup.InsertOrUpdate();

                isProcessOk = true;
            }
            finally
            {
                // Notifications are queued only after the commit and only on normal runs.
                // NeedRefreshCheckList is set only when at least one was produced.
                if (isProcessOk)
                {
                    MainController.Instance.DBConnection.Commit();
                    if (!reset && !App.Setup.FromInstallation)
                    {
                        foreach (SynchroNotificationMessage notification in notificationMessages)
                        {
                            _Notifications.Enqueue(notification);
                            synchroInfo.NeedRefreshCheckList = true;
                        }
                    }
                }
                else
                {
                    MainController.Instance.DBConnection.Rollback();
                }
            }
        }

        /// <summary>
        /// Convert log into model
        /// </summary>
        /// <param name="log"></param>
        /// <param name="modelType"></param>
        /// <returns></returns>
        private BaseModel ConvertLogToModel(Log log, Type modelType)
        {
            try
            {
                // The JSON in DataAfter is read into the model type, and the GUID is then taken
                // from the log's DataGuid.
                BaseModel model = (BaseModel)NorsarixJsonConvert.DeserializeObject(log.DataAfter, modelType);
                model.GUID = log.DataGuid;

                return model;
            }
            catch (Exception exc)
            {
                // On failure the error is reported, a toast is shown and null is returned;
                // ApplyLogs then skips the log. The inner catch also returns null if the reporting
                // or the toast itself fails.
                try
                {
                    iMobInsightsClient.Report(new Exception("Error to deserialize log with guid : " + log.GUID, exc), Severity.Error);
                    ToolsUI.ShowToast(Translator.Instance["IS_synchro_pb"]);
                    return null;
                }
                catch (Exception encapsulation)
                {
                    iMobInsightsClient.Report(new Exception("Problem to generate error log", encapsulation), Severity.Error);
                    return null;
                }
            }
        }

        /// <summary>
        /// Apply logs.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="logs"></param>
        /// <param name="reset"></param>
        /// <returns></returns>
        private List<SynchroNotificationMessage> ApplyLogs(CancellationToken token, List<Log> logs, bool reset, SynchroInfo synchroInfo, List<Log> logsToUpload)
        {
            List<SynchroNotificationMessage> notificationMessages = new List<SynchroNotificationMessage>();

            foreach (Log log in logs)
            {
                token.ThrowIfCancellationRequested();
                Type logType;
                // Logs whose DataType names no known model are skipped without a report. Operation
                // types other than C, U and D fall through the switch and do nothing.
                if (MainController.Instance.ModelTypesByName.TryGetValue(log.DataType, out logType))
                {
                    switch (log.OperationType)
                    {
                        case "C":
                            // Creates for sav_sal, agr_tab, agr_soc, agr_succ and mob_chp are
                            // stored as DefferedLog and applied later by ProcessDefferedLogs. A
                            // log that is already a DefferedLog is applied here.
                            if ((log is DefferedLog) || (log.DataType != "sav_sal" && log.DataType != "agr_tab" && log.DataType != "agr_soc" && log.DataType != "agr_succ" && log.DataType != "mob_chp"))
                            {
                                BaseModel model = (BaseModel)MainController.Instance.DBConnection.Find(log.DataGuid, MainController.Instance.DBConnection.GetMapping(logType));
                                // A create for a row that already exists is applied as an update
                                // of that row.
                                if (model == null)
                                {
                                    model = ConvertLogToModel(log, logType);
                                    if (model == null)
                                    {
                                        // A log whose DataAfter cannot be deserialised is skipped
                                        // and the loop goes on.
                                        continue;
                                    }
                                    
                                    model.CreateFromLog(log, token);
                                    
                                    model.EndInit();
                                }
                                else
                                {
                                    model.EndInit();
                                    model.UpdateFromLog(log, token);
                                }

                                // A notification is added for a check in a create log whether the
                                // row was new or already present.
                                if (model is mat_chk check)
                                {
                                    // Every stored deferred log is deleted whenever a check create
                                    // is applied, inside the current transaction.
                                    MainController.Instance.DBConnection.DeleteAll<DefferedLog>();
                                    // From server version number 2500, the receipt date is set on
                                    // the check's view model. The log that InsertOrUpdate returns
                                    // joins the run's pending uploads.
                                    if (MainController.Instance.DMSVersion.Number >= 2500)
                                    {
                                        //si DSMVersion >= 2.2.4.669 il faut mettre ar_mchk_recu 
                                        CheckViewModel checkViewModel = MainController.Instance.GetViewModelFromModel<CheckViewModel>(model);
                                        if (checkViewModel != null)
                                        {
                                            checkViewModel.ReceivedDate = DateTime.Now;
                                            Log insertLog = checkViewModel.InsertOrUpdate();
                                            if (insertLog != null)
                                            {
                                                logsToUpload.Add(insertLog);
                                            }
                                        }
                                    }

                                    // No notifications are built during reset or installation
                                    // runs.
                                    if (!reset && !App.Setup.FromInstallation)
                                    {
                                        notificationMessages.Add(new SynchroNotificationMessage()
                                        {
                                            Title = "Nouveau check " + check.mchk_titre + " le " + check.mchk_datedem.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture),
                                            Description = check.mchk_instruction,
                                            GUID = check.GUID,
                                            CheckID = check.mchk_id
                                        });
                                    }
                                }
                            }
                            else
                            {
                                DefferedLog defferedLog = new DefferedLog();
                                // The deferred copy takes the log's initial values, so
                                // ProcessDefferedLogs can replay it later as a create.
                                defferedLog.SetInitValues(log.GetInitValues());
                                MainController.Instance.DBConnection.InsertOrReplace(defferedLog);
                            }

                            break;
                        case "U":
                            BaseModel modelToUpdate = (BaseModel)MainController.Instance.DBConnection.Find(log.DataGuid, MainController.Instance.DBConnection.GetMapping(logType));
                            if (modelToUpdate == null)
                            {
                                // An update for a row that is not present locally is skipped
                                // without a report.
                                continue;
                            }

                            modelToUpdate.EndInit();
                            synchroInfo.NeedRefreshCheckList = true;
                            modelToUpdate.UpdateFromLog(log, token);

                            break;
                        case "D":
                            // Only file and check deletes remove anything. A delete log for any
                            // other table only sets NeedRefreshCheckList.
                            if (logType == typeof(file))
                            {
                                zenteNix.Models.file file = MainController.Instance.DBConnection.Query<zenteNix.Models.file>("SELECT * FROM file WHERE f_guid = ?", log.DataGuid).FirstOrDefault();
                                if (file != null)
                                {
                                    //On supprime le fichier physique
                                    if (PlatformServices.Get<IDS_FileIO>().FileExists(file.f_path))
                                    {
                                        // The physical file is deleted before its row, and only if
                                        // it exists.
                                        PlatformServices.Get<IDS_FileIO>().DeleteFile(file.f_path);
                                    }

                                    MainController.Instance.DBConnection.Execute($"DELETE FROM file WHERE f_guid = ? ", log.DataGuid);
                                }
                            }

                            if (logType == typeof(mat_chk))
                            {
                                mat_chk mat_chkToDelete = MainController.Instance.DBConnection.Query<mat_chk>("SELECT * FROM mat_chk WHERE mchk_guid = ?", log.DataGuid).FirstOrDefault();
                                if (mat_chkToDelete != null)
                                {
                                    // ToList takes a snapshot, so the search does not run over the
                                    // list while it changes.
                                    CheckViewModel checkViewModelToDelete = MainController.Instance.CurrentListChecks?.ToList().FirstOrDefault(c => c.GUID == mat_chkToDelete.GUID);
                                    if (checkViewModelToDelete != null)
                                    {
                                        MainController.Instance.CurrentListChecks.Delete(checkViewModelToDelete);
                                    }

                                    // Cancels any local notification shown for this check id.
                                    LocalNotificationService.Cancel(mat_chkToDelete.mchk_id);

                                    // A warning is queued only when the deleted check has a start
                                    // value in mchk_debutrea.
                                    if (mat_chkToDelete.mchk_debutrea != null)
                                    {
                                        notificationMessages.Add(new SynchroNotificationMessage()
                                        {
                                            Title = Translator.Instance["IS_warning"]
                                                              + ": " + Translator.Instance["IS_check_is_deleted"]
                                                              + " : " + mat_chkToDelete.mchk_titre
                                                              + " du " + mat_chkToDelete.mchk_datedem.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture)
                                                              + " à " + mat_chkToDelete.mchk_datedem.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern, CultureInfo.CurrentCulture),
                                            Description = mat_chkToDelete.mchk_instruction
                                        });
                                    }

                                    //delete kcd_souches
                                    if (mat_chkToDelete.mchk_ksou_guid.HasValue)
                                    {
                                        string deleteQueryName = "DELETE FROM kcd_sou WHERE ksou_guid = ?";
                                        MainController.Instance.DBConnection.Execute(deleteQueryName, mat_chkToDelete.mchk_ksou_guid);
                                        //delete kcd_mvt
                                        deleteQueryName = "DELETE FROM kcd_mvt WHERE kmvt_ksou_guid = ?";
                                        MainController.Instance.DBConnection.Execute(deleteQueryName, mat_chkToDelete.mchk_ksou_guid);
                                    }
                                    else
                                    {
                                        //delete kcd_mvt
                                        string deleteQueryName = "DELETE FROM kcd_mvt WHERE kmvt_mmat_guid = ? AND kmvt_kent_guid = ?";
                                        MainController.Instance.DBConnection.Execute(deleteQueryName, mat_chkToDelete.mchk_mmat_guid, mat_chkToDelete.mchk_kent_guid);
                                    }

                                    // The check row itself is removed last, through its view model
                                    // when the model declares one.
                                    DeleteModelFromLog(log, logType);
                                }
                            }

                            synchroInfo.NeedRefreshCheckList = true;

                            break;
                    }
                }
            }

            return notificationMessages;
        }

        private void DeleteModelFromLog(Log log, Type modelType)
        {
            GuidColumnAttribute guidAttribute = modelType.GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>();
            ViewModelDeleteAttribute viewModelDelete = modelType.GetTypeInfo().GetCustomAttribute<ViewModelDeleteAttribute>();
            // With ViewModelDeleteAttribute, the row is deleted through its view model. When no
            // loaded view model is found, nothing is deleted.
            if (viewModelDelete != null)
            {
                BaseViewModel viewModelToDelete = MainController.Instance.GetViewModelByKey(viewModelDelete.ViewModelType, log.DataGuid);
                if (viewModelToDelete != null)
                {
                    // GenerateLog is off during Delete and is set back in finally, even if Delete
                    // throws.
                    viewModelToDelete.GenerateLog = false;
                    try
                    {
                        viewModelToDelete.Delete();
                    }
                    finally
                    {
                        viewModelToDelete.GenerateLog = true;
                    }
                }
            }
            else
            {
                // Without the attribute, the row is deleted directly by its GUID column.
                MainController.Instance.DBConnection.Execute("DELETE FROM " + log.DataType + " WHERE " + guidAttribute.FieldName + " = ? ", log.DataGuid);
            }
        }

        #endregion

        #region Calls : Synchronize All / ForceSynchro

        /// <summary>
        /// Synchro avec confirmation de la synchro en cas de problème
        /// </summary>
        /// <param name="reset"></param>
        /// <returns></returns>
        public async Task<bool> DisplayAndRunSynchronizationWithRetry(bool reset = false)
        {
            // Returns false without trying when CrossConnectivity reports no connection.
            CancellationTokenSource token = new CancellationTokenSource();
            bool synchroDone = false;
            bool retry = false;

            if (MainController.Instance.SynchroController.IsConnected)
            {
                do
                {
                    retry = false;
                    try
                    {
                        await SynchronizeWithErrorsManagement(token, reset);
                        synchroDone = true;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation ends the loop with false and shows no prompt.
                        synchroDone = false;
                    }
                    catch (Exception exception)
                    {
                        synchroDone = false;
                        iMobInsightsClient.Report(exception, Severity.Error);
                        bool reponse;
                        if (exception is NorsarixException)
                        {
                            // Wrong credentials get a plain OK alert and are never retried.
                            if (exception is InvalidUserOrPasswordException)
                            {
                                await MainController.Instance.ViewController.DisplayAlert(string.Empty, exception.Message, "OK");
                                reponse = false;
                            }
                            else
                            {
                                // Other errors of the app's own type show their message with a
                                // yes/no prompt to retry. Any remaining error shows the translated
                                // warning and the full exception text.
                                reponse = await MainController.Instance.ViewController.DisplayAlert(string.Empty, exception.Message, "IS_yes", "IS_no");
                            }
                        }
                        else
                        {
                            reponse = await MainController.Instance.ViewController.DisplayAlert(string.Empty, Translator.Instance["IS_all_files_not_sync"] + Environment.NewLine + exception.GetFullMessageException(), "IS_yes", "IS_no");
                        }

                        if (reponse)
                        {
                            // Each retry gets a fresh token source.
                            token = new CancellationTokenSource();
                            retry = true;
                        }
                        else
                        {
                            retry = false;
                        }
                    }
                }
                while (retry);
            }

            return synchroDone;
        }

        /// <summary>
        /// Sauvegarde la DB avant la synchro
        /// Exécution de la synchro
        /// Remplacer la DB par la nouvelle
        /// Affichage de la progression en cas de reset
        /// </summary>
        /// <param name="token"></param>
        /// <param name="reset"></param>
        /// <returns></returns>
        /// <exception cref="NorsarixNoConnectionException"></exception>
        /// <exception cref="TimeOutException"></exception>
        public async Task SynchronizeWithErrorsManagement(CancellationTokenSource token, bool reset)
        {
            SynchroInfo synchroInfo = new SynchroInfo();
            // In demo mode nothing is synchronised; only the cache refresh at the end runs.
            if (!App.Setup.DemoMode)
            {
                //sauvegarde db
                PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("Synchro backup database");
                // The backup taken here is what RestoreDatabase puts back if the run fails.
                MainController.Instance.BackupDatabase();
                token.Token.ThrowIfCancellationRequested();

                Exception synchroException = null;
                NorsarixProgressDialog progressDialog = null;

                // A dialog is shown only for reset or installation runs, matching the null checks
                // inside SynchronizeAll.
                if (reset || App.Setup.FromInstallation)
                {
                    progressDialog = new NorsarixProgressDialog();
                    progressDialog.SetProgression(0);
                    progressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                    await progressDialog.SetCancelAction(async () =>
                    {
                        if (token != null)
                        {
                            await ToolsUI.RunOnUiThreadAsync(async () =>
                            {
                                //Le token sera canceled uniquement via SynchroController.StopSchedulerSynchronization.
                                if (_SynchroCancelling)
                                {
                                    progressDialog.SetMessage(Translator.Instance["IS_synchrocancelled"]);
                                    progressDialog.SetProgression(0);
                                    await progressDialog.SetCancelAction(null);
                                }
                                else
                                {
                                    await progressDialog.Hide();
                                }

                            });
                            // The token is cancelled after the dialog has been updated on the UI
                            // thread. The running synchronisation then stops at its next
                            // cancellation check.
                            token.Cancel();
                        }
                    });

                    await progressDialog.Show();
                }

                try
                {
                    if (reset)
                    {
                        await ResetData(token.Token, progressDialog);
                    }
                    else
                    {
                        synchroInfo = await SynchronizeAll(token.Token, false, progressDialog);
                    }

                    // Success is set only when the whole run returns; a reset run keeps its new
                    // SynchroInfo and is marked here.
                    synchroInfo.Success = true;
                }
                catch (Exception synchroExc)
                {
                    synchroException = synchroExc;
                }
                finally
                {
                    // On any failure the pre-run backup is restored and the data reloaded. For
                    // dialog runs a toast explains the failure, and the exception is then
                    // rethrown.
                    if (!synchroInfo.Success)
                    {
                        //synchro not ok
                        MainController.Instance.RestoreDatabase();
                        MainController.Instance.InitializeData();
                        if (reset || App.Setup.FromInstallation)
                        {
                            await ToolsUI.RunOnUiThreadAsync(async () =>
                            {
                                await progressDialog.Hide();
                                MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
                            });
                            if (synchroException is OperationCanceledException)
                            {
                                ToolsUI.ShowToast(Translator.Instance["IS_synchrocancelled"]);
                            }
                            else if (synchroException is NorsarixException)
                            {
                                ToolsUI.ShowToast(synchroException.Message);
                            }
                            else
                            {
                                string message = Translator.Instance["IS_synchro_pb"];
                                if (synchroException != null)
                                {
                                    message += Environment.NewLine + synchroException.GetFullMessageException();
                                }

                                ToolsUI.ShowToast(message);
                            }
                        }

                        throw synchroException;
                    }

                    // The installation flag is cleared only after a successful run, so an
                    // interrupted first download runs again as an installation.
                    App.Setup.FromInstallation = false;
                    App.Setup.InsertOrUpdate();
                    App.Setup.PropertiesChanged.Clear();
                    // synchro ok : new database, update user interface
                    MainController.Instance.BackupDatabase();

                    // The dialog was shown for a reset or an installation; the flag is cleared above.
                    if (progressDialog != null)
                    {
                        await ToolsUI.RunOnUiThreadAsync(async () =>
                        {
                            await progressDialog.Hide();
                            MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
                        });
                        ToolsUI.ShowToast("IS_synchrocompleted");
                    }
                }
            }

            // Caches are cleared and checks reloaded when the run changed checks, and always after
            // a reset.
            if (synchroInfo.NeedRefreshCheckList || reset)
            {
                MainController.Instance.CacheViewModel.Clear();
                MainController.Instance.CurrentListChecks?.RefreshChecks();
                MainController.Instance.CheckingTables.ClearCache();
            }

            if (MainController.Instance.CurrentListChecks != null)
            {
                // Upload status is refreshed on every call, demo mode included.
                foreach (CheckViewModel check in MainController.Instance.CurrentListChecks.Items)
                {
                    check.RefreshUploadedStatus();
                }
            }
        }
        #endregion

        #region Events

        public String SchedulerState
        {
            get => _SchedulerState;

            // PropertyChanged is raised only when the text actually changes.
            private set
            {
                if (_SchedulerState != value)
                {
                    _SchedulerState = value;

                    RaisePropertyChanged();
                }
            }
        }

        public bool SynchroInProgress
        {

            get => _SynchroInProgress;

            set
            {
                if (_SynchroInProgress != value)
                {
                    _SynchroInProgress = value;
                    RaisePropertyChanged();
                    // The combined property is raised too, since it depends on this value.
                    RaisePropertyChanged("IsConnectedSynchroNotInProgress");
                }
            }
        }

        public bool IsConnectedSynchroNotInProgress => IsConnected && !SynchroInProgress;

        /// <summary>
        /// Uses Plugin.Connectivity, while GetNewClient checks Xamarin.Essentials. A true value
        /// here does not guarantee that GetNewClient succeeds.
        /// </summary>
        public bool IsConnected => CrossConnectivity.Current.IsConnected;
        #endregion

        #region Scheduler

        public void ForceSynchro()
        {
            if (!IsSynchroAutoEnable())
            {
                // With automatic synchronisation off, a single run is started with a token source
                // that nothing cancels. Its task is discarded, and RunSynchro handles its own
                // errors.
                _ = RunSynchro(new CancellationTokenSource()); //fake token
            }
            else
            {
                // While the scheduler waits, cancelling the delay makes it run at once. Without a
                // scheduler one is started and kept, so no second loop can start beside it.
                if (BackgroundScheduledTask != null)
                {
                    _CancelDelay.Cancel();
                }
                else
                {
                    StartSchedulerSynchronizationIfNeeded();
                }
            }
        }

        public async Task StopSchedulerSynchronization(bool waitForCompletion = false)
        {
            // Read by a reset dialog's cancel action to show a cancelled state instead of just
            // hiding.
            _SynchroCancelling = true;
            if (_CancelScheduler != null)
            {
                // Cancelling the scheduler also cancels a synchronisation in progress, since it
                // runs on this token.
                _CancelScheduler.Cancel();
            }

            if (_CancelDelay != null)
            {
                _CancelDelay.Cancel();
            }

            if (BackgroundScheduledTask != null)
            {
                try
                {
                    Task tWait = BackgroundScheduledTask;
                    // With waitForCompletion, the call waits for the loop to finish, and its
                    // exception, if any, is swallowed by the catch below. Without it, a background
                    // task waits and sets the state when the loop ends.
                    if (waitForCompletion)
                    {
                        await tWait;
                        SchedulerState = Translator.Instance["IS_synchro_service_is_stopped"];
                    }
                    else
                    {
                        _ = Task.Run(async () =>
                         {
                             try
                             {
                                 await tWait;
                             }
                             catch
                             {
                             }
                             finally
                             {
                                 SchedulerState = Translator.Instance["IS_synchro_service_is_stopped"];
                             }
                         });
                    }
                }
                catch
                {
                }
                finally
                {
                    // The stopped text is set here at once as well, even when the loop is still
                    // finishing in the background.
                    SchedulerState = Translator.Instance["IS_synchro_service_is_stopped"];
                }

                // Clearing the task lets StartSchedulerSynchronizationIfNeeded create a new loop
                // later.
                BackgroundScheduledTask = null;
            }
            else
            {
                SchedulerState = Translator.Instance["IS_synchro_service_is_stopped"];
            }
        }

        public void StartSchedulerSynchronizationIfNeeded()
        {
            // No scheduler is started while the first installation download is pending.
            if (!App.Setup.FromInstallation)
            {
                // The loop starts only when automatic synchronisation is on, the frequency is
                // positive and no loop is already stored.
                if (IsSynchroAutoEnable() && GetSynchroFrequency() > 0 && BackgroundScheduledTask == null)
                {
                    BackgroundScheduledTask = RunSynchroAutoScheduledTask();
                    SchedulerState = Translator.Instance["IS_synchro_service_is_running"];
                }
            }

            // The cancelling flag is cleared on every call, whether or not a loop was started.
            _SynchroCancelling = false;
        }

        private async Task RunSynchro(CancellationTokenSource cancellationTokenSource)
        {
           
            try
            {
                // SynchroInProgress is set before any check, and the finally below clears it on
                // every exit.
                MainController.Instance.SynchroController.SynchroInProgress = true;

                // A run is skipped while a check is open; the scheduler tries again after the next
                // wait.
                if (MainController.Instance.CurrentCheck != null)
                {
                    PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("Wait because a check is opened");
                    return;
                }

                PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("DisplayAndRunSynchronize");
                if (MainController.Instance == null)
                {
                    PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("no main controller");
                }

                // Cancellation, lack of connection and timeouts end the run silently. Other errors
                // are logged and reported, and any failure in reporting them is ignored.
                await MainController.Instance.SynchroController.SynchronizeWithErrorsManagement(cancellationTokenSource, false);
                PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("Synchro done");
            }
            catch (OperationCanceledException)
            {
            }
            catch (NorsarixNoConnectionException)
            {
            }
            catch (TimeOutException)
            {
            }
            catch (Exception exception)
            {
                try
                {
                    PlatformServices.Get<IDS_Tools>().DebugDeviceLogging(exception.GetFullMessageExceptionWithStacktrace());
                    iMobInsightsClient.Report(exception, Severity.Error);
                }
                catch
                {
                }
            }
            finally
            {
                MainController.Instance.SynchroController.SynchroInProgress = false;
                // Replacing the delay source here means a ForceSynchro that cancelled the old
                // source during the run does not shorten the wait that follows.
                _CancelDelay = new CancellationTokenSource();
            }
        }


        private async Task RunSynchroAutoScheduledTask()
        {
            // Fresh sources are created each time a loop starts, replacing any left from a
            // previous loop.
            _CancelScheduler = new CancellationTokenSource();
            _CancelDelay = new CancellationTokenSource();
            int nextDurationDelay;

            PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("Schedule Synchro");
            // The loop runs on the thread pool. If the scheduler token is already cancelled before
            // the task starts, Task.Run cancels the task and the loop body never runs.
            await Task.Run(async () =>
            {
                try
                {
                    nextDurationDelay = GetSynchroFrequency();
                    while (_CancelScheduler != null && !_CancelScheduler.IsCancellationRequested)
                    {
                        await RunSynchro(_CancelScheduler);

                        // The frequency is read again after each run, so a changed setting applies
                        // from the next wait on.
                        nextDurationDelay = GetSynchroFrequency();

                        try
                        {
                            // 9999 gives a 10-second wait; any other value is minutes, so 5 waits
                            // 5 minutes.
                            if (nextDurationDelay == 9999)
                            {
                                await Task.Delay(new TimeSpan(0, 0, 10), _CancelDelay.Token);
                            }
                            else
                            {
                                await Task.Delay(new TimeSpan(0, nextDurationDelay, 0), _CancelDelay.Token);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        finally
                        {
                            _CancelDelay = new CancellationTokenSource();
                        }
                    }
                }
                finally
                {
                    // When the loop ends, the scheduler stops itself. This marks the state stopped
                    // and clears BackgroundScheduledTask.
                    await StopSchedulerSynchronization();
                }
            }, _CancelScheduler.Token);
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters above pass no
        /// argument.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscriber the event is null, and raising it is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #endregion
    }
}
