/*
 * Reads and writes the version row kept in the app database, and reports the program's built-in
 * version string.
 */
using System.Linq;
using zenteNix.Controllers;
using SQLite.Net.Attributes;
using Xamarin.Essentials;

namespace zenteNix.Models
{
    public class VersionInfo
    {
        public string Number { get; set; }

        [Ignore]
        public static VersionInfo DatabaseVersion
        {
            get { return MainController.Instance.DBConnection.Table<VersionInfo>().FirstOrDefault(); }
            // Clearing first leaves only the last value set, and the getter yields null on an
            // empty table.
            set
            {
                MainController.Instance.DBConnection.DeleteAll<VersionInfo>();
                MainController.Instance.DBConnection.Insert(value);
            }
        }

        [Ignore]
        public static string ProgramVersion
        {
            get { return "2.95.11695"; }
        }
    }
}
