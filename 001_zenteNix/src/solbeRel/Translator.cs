/*
 * Loads a key-to-text dictionary once, from the first embedded resource whose name ends in
 * .Translator_en.json. Lookups then go through an indexer on a singleton created on first use.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace solbeRel
{
    /// <summary>
    /// Texts of the app by key, read from the embedded Translator_en.json. A key without an entry
    /// is returned as it is, so plain text passes through unchanged.
    /// </summary>
    public class Translator
    {
        #region Fields

        /// <summary>
        /// Created on the first access of Instance and kept for the life of the process.
        /// </summary>
        private static Translator _Instance;
        private readonly Dictionary<string, string> _Texts;

        #endregion

        #region Constructor

        private Translator()
        {
            Assembly assembly = typeof(Translator).GetTypeInfo().Assembly;
            // First throws when no such resource is embedded, so that failure shows up at the
            // first lookup.
            string resourceName = assembly.GetManifestResourceNames().First(name => name.EndsWith(".Translator_en.json"));
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                // The JSON must be a single flat object mapping strings to strings.
                _Texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
            }
        }

        #endregion

        #region Properties

        public static Translator Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new Translator();
                }
                return _Instance;
            }
        }

        public string this[string key]
        {
            get
            {
                // A null key returns null. An unknown key such as IS_foo comes back as IS_foo.
                if (key != null && _Texts.TryGetValue(key, out string text))
                {
                    return text;
                }
                return key;
            }
        }

        #endregion
    }
}
