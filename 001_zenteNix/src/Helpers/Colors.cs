/*
 * Holds the app's shared button colours behind one lazily created instance. Each property builds a
 * new Color from its hex string on every read.
 */
using Xamarin.Forms;

namespace zenteNix.Helpers
{
    /// <summary>
    /// general purpose colour scheme for the app
    /// </summary>
    public class Colors
    {


        static Colors _Instance;

        /// <summary>
        /// Tools uses this colour to highlight a tapped view while its action runs.
        /// </summary>
        public Color Button_Background_Selected => Color.FromHex("30b3e7");
        public Color Button_Background_Selecting => Color.FromHex("D8D8D8");
        public Color Button_Background => Color.FromHex("293948");

        public static Colors Instance
        {
            get
            {
                if (_Instance == null) { _Instance = new Colors(); }
                return _Instance;
            }

        }
    }
}
