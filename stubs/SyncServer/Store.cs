// Stands in for the company's web service (the "i2c" DMS): its tables, the change journal of each tablet, the uploads
// already applied and the stored files, kept in a SQLite file and a files folder under the data folder.
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace SyncServer
{
    public class RowRecord
    {
        [PrimaryKey] public string Key { get; set; }
        [Indexed] public string TableName { get; set; }
        public string Guid { get; set; }
        public string Json { get; set; }
    }

    public class JournalEntry
    {
        [PrimaryKey] public int Sequence { get; set; }
        [Indexed] public string MfrUser { get; set; }
        public string LogGuid { get; set; }
        public string DataType { get; set; }
        public string DataGuid { get; set; }
        public string OperationType { get; set; }
        public string DataAfter { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class AppliedLog
    {
        [PrimaryKey] public string LogGuid { get; set; }
        public string MfrUser { get; set; }
        public string DataType { get; set; }
        public string DataGuid { get; set; }
        public string OperationType { get; set; }
        public string Status { get; set; }
        public DateTime At { get; set; }
    }

    public class PartBuffer
    {
        [PrimaryKey] public string LogGuid { get; set; }
        public string Text { get; set; }
    }

    public class Tablet
    {
        [PrimaryKey] public string MfrUser { get; set; }
        public string DeviceId { get; set; }
        public string ApplicationVersion { get; set; }
        public DateTime LastSeen { get; set; }
    }

    public class Account
    {
        [PrimaryKey] public string Login { get; set; }
        public string Password { get; set; }
    }

    public class Setting
    {
        [PrimaryKey] public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A log as a tablet uploads it.</summary>
    public class UploadedLog
    {
        public string LogGuid, DataGuid, DataType, OperationType, DataAfter;
    }

    public class Store
    {
        /// <summary>The tables the app synchronises with their GUID column, in snapshot order; the reference block is last.</summary>
        public static readonly (string Table, string GuidColumn)[] Tables =
        {
            ("cli_bse", "cbse_guid"), ("cli_res", "cres_guid"), ("kcd_adl", "kadl_guid"), ("kcd_bon", "kbon_guid"),
            ("kcd_ent", "kent_guid"), ("kcd_art", "kart_guid"), ("kcd_sou", "ksou_guid"), ("kcd_mvt", "kmvt_guid"),
            ("kcd_com", "kcom_guid"), ("mat_mat", "mmat_guid"), ("mat_fvn", "mfvn_guid"), ("mat_txt", "mtxt_guid"),
            ("mat_ctm", "mctm_guid"), ("mat_chk", "mchk_guid"), ("file", "f_guid"),
            ("sav_sal", "ssal_guid"), ("agr_tab", "atab_guid"), ("agr_soc", "asoc_guid"), ("agr_succ", "asuc_guid"), ("mob_chp", "mchp_guid")
        };

        private static readonly string[] _ReferenceTables = { "sav_sal", "agr_tab", "agr_soc", "agr_succ", "mob_chp" };
        private static readonly Regex _UtcDate = new Regex(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d(\.\d+)?Z$");
        private static readonly JsonSerializerSettings _JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };

        private readonly object _Lock = new object();
        private readonly SQLiteConnection _Db;
        private readonly string _FilesDir;

        public Store(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            _FilesDir = Path.Combine(dataDir, "files");
            Directory.CreateDirectory(_FilesDir);
            _Db = new SQLiteConnection(Path.Combine(dataDir, "state.db3"));
            _Db.CreateTable<RowRecord>();
            _Db.CreateTable<JournalEntry>();
            _Db.CreateTable<AppliedLog>();
            _Db.CreateTable<PartBuffer>();
            _Db.CreateTable<Tablet>();
            _Db.CreateTable<Account>();
            _Db.CreateTable<Setting>();
        }

        public bool IsEmpty => _Db.Table<Account>().Count() == 0;

        public static string GuidColumn(string table) => Tables.FirstOrDefault(t => t.Table == table).GuidColumn;

        public static JObject ParseJson(string json) => JsonConvert.DeserializeObject<JObject>(json, _JsonSettings);

        #region Seed and admin

        public void Seed(JObject seed, Func<JObject, byte[]> pdfForm)
        {
            lock (_Lock)
            {
                _Db.RunInTransaction(() =>
                {
                    foreach (JObject user in seed["users"] ?? new JArray())
                    {
                        _Db.InsertOrReplace(new Account { Login = (string)user["login"], Password = (string)user["password"] });
                    }

                    foreach (JProperty setting in (seed["config"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    {
                        SetSetting(setting.Name, (string)setting.Value);
                    }

                    foreach (JProperty table in ((JObject)seed["tables"]).Properties())
                    {
                        foreach (JObject row in table.Value)
                        {
                            if (row["pdfFields"] != null)
                            {
                                row["f_data"] = Convert.ToBase64String(pdfForm(row));
                                row.Remove("pdfFields");
                            }

                            Change(table.Name, (string)row[GuidColumn(table.Name)] ?? System.Guid.NewGuid().ToString(), "C", row, null, new HashSet<string>());
                        }
                    }
                });
            }
        }

        public List<JObject> Rows(string table)
        {
            lock (_Lock)
            {
                return RowsOf(table).Select(r =>
                {
                    JObject row = ParseJson(r.Json);
                    row[GuidColumn(table)] = r.Guid;
                    return row;
                }).ToList();
            }
        }

        /// <summary>Creates or changes a row as the DMS would and journals it for every tablet; returns its GUID.</summary>
        public string PutRow(string table, JObject row)
        {
            string guid = (string)row[GuidColumn(table)] ?? System.Guid.NewGuid().ToString();
            Mutate(refs => Change(table, guid, "C", row, null, refs));
            return guid;
        }

        public bool DeleteRow(string table, string guid)
        {
            bool found = false;
            Mutate(refs => found = Change(table, guid, "D", null, null, refs));
            return found;
        }

        #endregion

        #region Service

        public bool CheckUser(string login, string password)
        {
            lock (_Lock)
            {
                return _Db.Find<Account>(login)?.Password == password;
            }
        }

        /// <summary>
        /// One page of the tablet's journal after lastSequence. A first contact, or a Restore at offset 0, rebuilds the
        /// journal as a snapshot of the tablet's data; a request at offset 0 drops what the tablet has committed.
        /// </summary>
        public (int Total, List<JournalEntry> Page, string DmsVersion) GetLogs(string mfrUser, string deviceId, string appVersion, bool restore, int lastSequence, int offset, int limitSize)
        {
            lock (_Lock)
            {
                List<JournalEntry> page = null;
                int total = 0;
                _Db.RunInTransaction(() =>
                {
                    bool isNew = _Db.Find<Tablet>(mfrUser) == null;
                    _Db.InsertOrReplace(new Tablet { MfrUser = mfrUser, DeviceId = deviceId, ApplicationVersion = appVersion, LastSeen = DateTime.Now });
                    if (offset == 0)
                    {
                        SetSetting("seq", Math.Max(Sequence, lastSequence).ToString());
                        _Db.Execute("DELETE FROM JournalEntry WHERE MfrUser = ? AND Sequence <= ?", mfrUser, lastSequence);
                    }

                    if (isNew || (restore && offset == 0))
                    {
                        _Db.Execute("DELETE FROM JournalEntry WHERE MfrUser = ?", mfrUser);
                        foreach ((string table, _) in Tables.Where(t => !_ReferenceTables.Contains(t.Table)))
                        {
                            foreach (RowRecord record in RowsOf(table))
                            {
                                JObject row = ParseJson(record.Json);
                                if (IsVisible(table, row, mfrUser))
                                {
                                    Journal(mfrUser, table, record.Guid, "C", JournalJson(table, record.Guid, row));
                                }
                            }
                        }

                        JournalReferenceBlock(mfrUser);
                    }

                    int size = limitSize > 0 ? limitSize : 100;
                    int maxPageSize = int.TryParse(GetSetting("maxPageSize"), out int max) ? max : 0;
                    if (maxPageSize > 0)
                    {
                        size = Math.Min(size, maxPageSize);
                    }

                    total = _Db.ExecuteScalar<int>("SELECT COUNT(*) FROM JournalEntry WHERE MfrUser = ? AND Sequence > ?", mfrUser, lastSequence);
                    page = _Db.Query<JournalEntry>("SELECT * FROM JournalEntry WHERE MfrUser = ? AND Sequence > ? ORDER BY Sequence LIMIT ? OFFSET ?", mfrUser, lastSequence, size, offset);
                });
                return (total, page, GetSetting("dmsVersion") ?? "2500");
            }
        }

        /// <summary>
        /// Applies uploaded logs to the tables (a LogGuid already applied is skipped) and journals them for the other
        /// tablets. A multi-part upload is buffered and applied once its last part arrives. Returns null or an error text.
        /// </summary>
        public string SetLogs(string mfrUser, List<UploadedLog> logs, bool isMultiPart, bool multiPartFinish)
        {
            string error = null;
            Mutate(refs =>
            {
                if (isMultiPart)
                {
                    UploadedLog log = logs.Count == 1 ? logs[0] : null;
                    if (log == null)
                    {
                        error = "A multi-part upload carries exactly one log";
                        return;
                    }

                    if (_Db.Find<AppliedLog>(log.LogGuid) != null)
                    {
                        return;
                    }

                    PartBuffer buffer = _Db.Find<PartBuffer>(log.LogGuid);
                    if (log.OperationType == "C")
                    {
                        buffer = new PartBuffer { LogGuid = log.LogGuid, Text = "" };
                    }
                    else if (buffer == null)
                    {
                        error = "Continuation of a multi-part upload that was not started: " + log.LogGuid;
                        return;
                    }

                    buffer.Text += log.DataAfter;
                    _Db.InsertOrReplace(buffer);
                    if (multiPartFinish)
                    {
                        _Db.Delete<PartBuffer>(log.LogGuid);
                        Apply(new UploadedLog { LogGuid = log.LogGuid, DataGuid = log.DataGuid, DataType = log.DataType, OperationType = "C", DataAfter = buffer.Text }, mfrUser, refs);
                    }

                    return;
                }

                foreach (UploadedLog log in logs.Where(l => _Db.Find<AppliedLog>(l.LogGuid) == null))
                {
                    Apply(log, mfrUser, refs);
                }
            });
            return error;
        }

        public int Sequence => int.TryParse(GetSetting("seq"), out int seq) ? seq : 0;

        #endregion

        #region Changes and journal

        private void Mutate(Action<HashSet<string>> change)
        {
            lock (_Lock)
            {
                _Db.RunInTransaction(() =>
                {
                    HashSet<string> needReference = new HashSet<string>();
                    change(needReference);
                    foreach (string tablet in needReference)
                    {
                        JournalReferenceBlock(tablet);
                    }
                });
            }
        }

        /// <summary>An upload whose table or JSON the DMS can't use is recorded as such, never refused.</summary>
        private void Apply(UploadedLog log, string origin, HashSet<string> needReference)
        {
            string status = "applied";
            try
            {
                if (GuidColumn(log.DataType) == null || !System.Guid.TryParse(log.DataGuid, out _))
                {
                    status = "unknown table or GUID";
                }
                else if (log.OperationType == "D")
                {
                    Change(log.DataType, log.DataGuid, "D", null, origin, needReference);
                }
                else if (log.OperationType == "C" || log.OperationType == "U" || log.OperationType == "I")
                {
                    Change(log.DataType, log.DataGuid, log.OperationType, ParseJson(string.IsNullOrWhiteSpace(log.DataAfter) ? "{}" : log.DataAfter), origin, needReference);
                }
                else
                {
                    status = "unknown operation";
                }
            }
            catch (JsonException exception)
            {
                status = "unreadable DataAfter: " + exception.Message;
            }

            _Db.InsertOrReplace(new AppliedLog { LogGuid = log.LogGuid, MfrUser = origin, DataType = log.DataType, DataGuid = log.DataGuid, OperationType = log.OperationType, Status = status, At = DateTime.Now });
            Console.WriteLine($"SetLogs {origin}: {log.OperationType} {log.DataType} {log.DataGuid} {status}");
        }

        /// <summary>
        /// Writes a row change (fields merged, nulls ignored; for file the bytes go to the files folder) and journals it
        /// for every tablet but the origin that sees the row. Returns false when a deleted row did not exist.
        /// </summary>
        private bool Change(string table, string guid, string operation, JObject fields, string origin, HashSet<string> needReference)
        {
            guid = System.Guid.Parse(guid).ToString();
            RowRecord record = _Db.Find<RowRecord>(table + "/" + guid);
            JObject row = record == null ? new JObject() : ParseJson(record.Json);
            List<string> tablets = _Db.Table<Tablet>().ToList().Select(t => t.MfrUser).Where(t => t != origin).ToList();
            if (operation == "D")
            {
                if (record == null)
                {
                    return false;
                }

                _Db.Delete<RowRecord>(record.Key);
                File.Delete(Path.Combine(_FilesDir, guid));
                foreach (string tablet in tablets.Where(t => IsVisible(table, row, t)))
                {
                    if (table == "mat_chk" || table == "file")
                    {
                        Journal(tablet, table, guid, "D", null);
                    }
                    else if (_ReferenceTables.Contains(table))
                    {
                        needReference.Add(tablet);
                    }
                }

                return true;
            }

            JObject changed = new JObject();
            foreach (JProperty field in fields.Properties().Where(p => p.Value.Type != JTokenType.Null && p.Name != GuidColumn(table)))
            {
                if (table == "file" && field.Name == "f_data")
                {
                    File.WriteAllBytes(Path.Combine(_FilesDir, guid), Convert.FromBase64String((string)field.Value));
                    changed[field.Name] = true;
                }
                else if (!JToken.DeepEquals(row[field.Name], field.Value))
                {
                    row[field.Name] = field.Value;
                    changed[field.Name] = field.Value;
                }
            }

            if (table == "file" && record == null)
            {
                // Like the app, a new file replaces the one with the same owner, name, type and main flag.
                foreach (RowRecord same in RowsOf("file").Where(r => SameFile(ParseJson(r.Json), row)))
                {
                    Change("file", same.Guid, "D", null, origin, needReference);
                }
            }

            RowRecord saved = new RowRecord { Key = table + "/" + guid, TableName = table, Guid = guid, Json = row.ToString(Formatting.None) };
            if (record == null)
            {
                _Db.Insert(saved);
            }
            else
            {
                _Db.Update(saved);
            }
            if (changed.Count == 0)
            {
                return true;
            }

            foreach (string tablet in tablets.Where(t => IsVisible(table, row, t)))
            {
                if (record != null && table == "mat_chk")
                {
                    // A C of a known check would raise a "new check" notification on the tablet.
                    Journal(tablet, table, guid, "U", JournalJson(table, guid, changed));
                }
                else
                {
                    Journal(tablet, table, guid, "C", JournalJson(table, guid, row));
                }

                if ((record == null && table == "mat_chk") || _ReferenceTables.Contains(table))
                {
                    needReference.Add(tablet);
                }
            }

            return true;
        }

        private static bool SameFile(JObject a, JObject b)
        {
            return new[] { "f_fk_table", "f_fk_guid", "f_filename", "f_type", "f_main" }.All(k => JToken.DeepEquals(a[k], b[k]));
        }

        /// <summary>
        /// The app wipes agr_tab and sav_sal before applying deferred reference logs and drops those received before a
        /// check creation, so every reference row is sent after the checks.
        /// </summary>
        private void JournalReferenceBlock(string tablet)
        {
            foreach (string table in _ReferenceTables)
            {
                foreach (RowRecord record in RowsOf(table))
                {
                    Journal(tablet, table, record.Guid, "C", JournalJson(table, record.Guid, ParseJson(record.Json)));
                }
            }
        }

        private void Journal(string tablet, string table, string guid, string operation, string dataAfter)
        {
            int sequence = Sequence + 1;
            SetSetting("seq", sequence.ToString());
            _Db.Insert(new JournalEntry { Sequence = sequence, MfrUser = tablet, LogGuid = System.Guid.NewGuid().ToString(), DataType = table, DataGuid = guid, OperationType = operation, DataAfter = dataAfter, CreationDate = DateTime.Now });
        }

        /// <summary>The row as the app reads it: no GUID column, device UTC labels dropped from wall-clock dates, file bytes inline.</summary>
        private string JournalJson(string table, string guid, JObject fields)
        {
            JObject json = new JObject();
            foreach (JProperty field in fields.Properties().Where(p => p.Name != GuidColumn(table) && p.Name != "f_data"))
            {
                json[field.Name] = field.Value.Type == JTokenType.String && _UtcDate.IsMatch((string)field.Value) ? ((string)field.Value).TrimEnd('Z') : field.Value;
            }

            string path = Path.Combine(_FilesDir, guid);
            if (table == "file" && File.Exists(path))
            {
                json["f_data"] = Convert.ToBase64String(File.ReadAllBytes(path));
            }

            return json.ToString(Formatting.None);
        }

        private bool IsVisible(string table, JObject row, string tablet)
        {
            if (table == "mat_chk")
            {
                string device = (string)row["mchk_device"];
                return string.IsNullOrEmpty(device) || string.Equals(device, tablet, StringComparison.OrdinalIgnoreCase);
            }

            if (table == "file" && (string)row["f_fk_table"] == "mat_chk")
            {
                RowRecord parent = System.Guid.TryParse((string)row["f_fk_guid"], out Guid parentGuid) ? _Db.Find<RowRecord>("mat_chk/" + parentGuid) : null;
                return parent != null && IsVisible("mat_chk", ParseJson(parent.Json), tablet);
            }

            return true;
        }

        private List<RowRecord> RowsOf(string table) => _Db.Query<RowRecord>("SELECT * FROM RowRecord WHERE TableName = ? ORDER BY rowid", table);

        private string GetSetting(string key) => _Db.Find<Setting>(key)?.Value;

        private void SetSetting(string key, string value) => _Db.InsertOrReplace(new Setting { Key = key, Value = value });

        #endregion
    }
}
