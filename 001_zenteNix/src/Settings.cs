using System.Collections.Generic;
using System.IO;
using System.Text;
using solbeRel.DependencyServices;
using zenteNix.Helpers;

namespace zenteNix
{
    /// <summary>
    /// User choices kept across starts in Settings.json of the data directory (outside the
    /// database, which resets and restores replace). In namespace zenteNix, not zenteNix.Helpers,
    /// where it would clash with Android.Provider.Settings in the Android head.
    /// </summary>
    public static class Settings
    {
        #region Properties

        /// <summary>
        /// True until the user has answered the privacy-policy consent.
        /// </summary>
        public static bool AskPrivacyPolicy
        {
            get { return !Values.ContainsKey(nameof(CanExecuteInsights)); }
        }

        /// <summary>
        /// The consent to collect and send error information.
        /// </summary>
        public static bool CanExecuteInsights
        {
            get { return Values.TryGetValue(nameof(CanExecuteInsights), out bool value) && value; }
            set
            {
                Dictionary<string, bool> values = Values;
                values[nameof(CanExecuteInsights)] = value;
                PlatformServices.Get<IDS_FileIO>().WriteAllBytes(FilePath, Encoding.UTF8.GetBytes(NorsarixJsonConvert.SerializeObject(values)));
            }
        }

        private static string FilePath => Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), "Settings.json");

        private static Dictionary<string, bool> Values
        {
            get
            {
                IDS_FileIO fileIO = PlatformServices.Get<IDS_FileIO>();
                if (!fileIO.FileExists(FilePath))
                {
                    return new Dictionary<string, bool>();
                }
                return NorsarixJsonConvert.DeserializeObject<Dictionary<string, bool>>(Encoding.UTF8.GetString(fileIO.ReadAllBytes(FilePath)));
            }
        }

        #endregion
    }
}
