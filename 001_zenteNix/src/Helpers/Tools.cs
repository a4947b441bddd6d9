/*
 * Groups static helpers for coordinate conversion, turning a parameterised SQL command into
 * literal text, reading a whole stream into bytes, collection conversion, tap handling on views,
 * loose value conversion and thumbnail creation. Every SetOnTapped variant funnels into one
 * private method. That method installs a single TapGestureRecognizer, counts multi-taps and can
 * highlight the view with the shared Colors scheme while the action runs. GetSQL fills its
 * placeholders one at a time through ReplaceFirst. File writes and image resizing go through
 * platform services resolved on each call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Linq;
using solbeRel.DependencyServices;
using Xamarin.Forms;
using System.Reflection;
using System.Net.Http.Headers;
using zenteNix.Converters;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Security;

namespace zenteNix.Helpers
{
    public static class Tools
    {
        /// <summary>
        /// Takes degrees, minutes and seconds in that order and uses only the first three elements.
        /// For example, 48, 30 and 36 give 48 + 0.5 + 0.01 = 48.51.
        /// </summary>
        public static double ConvertDegreeAngleToDouble(params double[] degrees)
        {
            return degrees[0] + (degrees[1] / 60) + (degrees[2] / 3600);
        }

        /// <summary>
        /// Builds readable SQL by putting each parameter, in order, in place of the next remaining
        /// '?'. For example, "WHERE a = ? AND b = ?" with "O'Neil" and null becomes "WHERE a =
        /// 'O''Neil' AND b = NULL".
        /// </summary>
        public static string GetSQL(string commandText, object[] parameters)
        {
            var sqlText = commandText;
            foreach (var p in parameters)
            {
                string parameterText;
                // A null parameter has no runtime type, so the null-conditional yields null and
                // the switch takes the first case.
                switch (p?.GetType().Name)
                {
                    case null:
                        parameterText = "NULL";
                        break;
                    case "String":
                        // Doubling each single quote keeps the value one SQL string literal.
                        parameterText = "'" + p.ToString().Replace("'", "''") + "'";
                        break;
                    case "DateTime":
                        // Dates are written as their raw tick count, not as formatted text.
                        parameterText = ((DateTime)p).Ticks.ToString();
                        break;
                    default:
                        // Numbers, booleans and other types use ToString, which follows the
                        // current culture.
                        parameterText = p.ToString();
                        break;
                }

                // A parameter beyond the last placeholder changes nothing, because ReplaceFirst
                // returns the text unchanged when no '?' is left.
                sqlText = ReplaceFirst(sqlText, "?", parameterText);
            }
            return sqlText;
        }
        /// <summary>
        /// replaces only the first occurrence in text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="search"></param>
        /// <param name="replace"></param>
        /// <returns></returns>
        public static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            // If the search string is absent, the text comes back unchanged. Otherwise the text is
            // rebuilt around the first hit only, so ("a?b?", "?", "1") gives "a1b?".
            return pos < 0 ? text : text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
        /// <summary>
        /// Reads the bytes from the stream until it ends.
        /// </summary>
        /// <param name="stream">The stream to read the bytes from.</param>
        /// <returns>An array containing the bytes of the stream.</returns>
        public static byte[] ReadToEnd(System.IO.Stream stream)
        {
            // A seekable stream is read from its start whatever its current position, and the
            // finally block puts that position back. A non-seekable stream is read from wherever
            // it stands.
            long originalPosition = 0;

            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                // Each Read fills the free tail of the buffer, and a return of 0 marks the end.
                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // A full buffer is checked with one probe byte. If more data exists, the
                    // buffer doubles and keeps the probe byte. If not, the next Read asks for 0
                    // bytes and the loop ends. For a 5000-byte stream, 4096 bytes fill the first
                    // buffer, byte 4097 is the probe, the buffer grows to 8192 and reading goes on
                    // to 5000.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                // Cuts the working buffer down to the bytes actually read. A stream of exactly
                // 4096 or 8192 bytes returns the working buffer itself, with no copy.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            // Rejects null at once instead of passing it on to the collection constructor.
            if (source == null) throw new ArgumentNullException(nameof(source));

            return new ObservableCollection<T>(source);
        }

        public static IrObservableCollection<T> ToIrObservableCollection<T>(this IEnumerable<T> source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            return new IrObservableCollection<T>(source);
        }

        /// <summary>
        /// Every public SetOnTapped variant forwards to the private method below. Each call
        /// replaces any gesture recognizers already on the view.
        /// </summary>
        public static void SetOnTapped(this View view, Action action, int numberOfTapsRequired = 1)
        {
            SetOnTappedWithBackColorAsync(view, null, action, false, null, numberOfTapsRequired);
        }

        /// <summary>
        /// Highlights the view while the awaited action runs. The condition always returns true, so
        /// every tap counts.
        /// </summary>
        public static void SetOnTappedBackColorAsync(this View view, Func<Task> action)
        {
            SetOnTappedWithBackColorAsync(view, action, null, true, conditionToRun: () => { return true; });
        }

        /// <summary>
        /// conditionToRun is checked on each tap before it is counted, so a false result ignores
        /// that tap completely.
        /// </summary>
        public static void SetOnTappedBackColorAsync(this View view, Func<Task> action, Func<bool> conditionToRun)
        {
            SetOnTappedWithBackColorAsync(view, action, null, true, conditionToRun);
        }

        public static void SetOnTappedAsync(this View view, Func<Task> action, int numberOfTapsRequired = 1)
        {
            SetOnTappedWithBackColorAsync(view, action, null, false, null, numberOfTapsRequired);
        }

        /// <summary>
        /// tapCount, isTimerSet and originColor are locals captured by the handler, so each
        /// registration keeps its own tap state.
        /// </summary>
        static void SetOnTappedWithBackColorAsync(this View view, Func<Task> asyncAction, Action action, bool withBackColor, Func<bool> conditionToRun = null, int numberOfTapsRequired = 1)
        {
            int tapCount = 0;
            bool isTimerSet = false;
            Color originColor = view.BackgroundColor;

            TapGestureRecognizer tap = new TapGestureRecognizer();
            // Clearing removes every existing recognizer, including ones added elsewhere. When
            // both actions are null, nothing is added back and the view is left with no tap
            // handling.
            view.GestureRecognizers.Clear();

            if (asyncAction != null || action != null)
            {
                tap.Tapped += (object sender, EventArgs args) =>
                {
                    if (conditionToRun == null || conditionToRun())
                    {
                        // Captured before the highlight is applied, and not while a running action
                        // keeps it shown, so the finally block below can restore it.
                        if (view.BackgroundColor != Colors.Instance.Button_Background_Selected)
                        {
                            originColor = view.BackgroundColor;
                        }

                        tapCount++;

                        // With the default of one tap, every tap gets here. With two taps, the
                        // first tap sets tapCount to 1 and starts a 600 ms timer, and a second tap
                        // before the timer fires runs the action.
                        if (tapCount >= numberOfTapsRequired)
                        {
                            tapCount = 0;
                            bool isEnabled = true;
                            // The sender is the tapped view. A disabled view still counts its taps
                            // but runs nothing.
                            if (sender != null)
                            {
                                isEnabled = ((View)sender).IsEnabled;
                            }
                            if (isEnabled)
                            {
                                if (withBackColor)
                                {
                                    view.BackgroundColor = Colors.Instance.Button_Background_Selected;
                                }

                                // The handler does not wait for this. Inside it, asyncAction is awaited
                                // before action runs, and the colour is restored even if either throws.
                                ToolsUI.RunOnUiThreadAsync(async () =>
                                {
                                    try
                                    {
                                        if (asyncAction != null)
                                        {
                                            await asyncAction.Invoke();
                                        }
                                        if (action != null)
                                        {
                                            action.Invoke();
                                        }
                                    }
                                    finally
                                    {
                                        if (withBackColor)
                                        {
                                            view.BackgroundColor = originColor;
                                        }
                                    }
                                });

                            }
                        }
                        else
                        {
                            // Only one reset timer runs at a time. Its window is 300 ms for each
                            // required tap, counted from the tap that started it.
                            if (!isTimerSet)
                            {
                                isTimerSet = true;
                                Device.StartTimer(new TimeSpan(0, 0, 0, 0, numberOfTapsRequired * 300), () =>
                                {
                                    isTimerSet = false;
                                    tapCount = 0;
                                    // Returning false makes Device.StartTimer fire once instead of
                                    // repeating.
                                    return false;
                                });
                            }
                        }
                    }

                };
                view.GestureRecognizers.Add(tap);
            }
        }

        /// <summary>
        /// Synchronous counterpart of SetOnTappedBackColorAsync, with no condition and a single
        /// tap.
        /// </summary>
        public static void SetOnTappedBackColor(this View view, Action action)
        {
            SetOnTappedWithBackColorAsync(view, null, action, true);
        }
        /// <summary>
        /// Converts a loosely typed value, often a string, to the requested type. A Nullable target
        /// is unwrapped to its underlying type after null or blank input has been turned into null.
        /// For example, "42" for int? gives the int 42, and " " gives null.
        /// </summary>
        public static object ChangeType(object value, Type conversion)
        {
            var t = conversion;

            // Only Nullable targets get these null checks. A non-nullable target reaches the
            // switch below with the value as given, so it must not be null for the Guid and
            // numeric branches, which call ToString on it.
            if (t.GetTypeInfo().IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                t = Nullable.GetUnderlyingType(t);
                switch (t.Name)
                {
                    case "String":
                        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                            return null;
                        break;

                    // These types have no blank-string check, so an empty string goes on to the
                    // parsing below.
                    case "DateTime":
                    case "TimeSpan":
                    case "Guid":
                        if (value == null)
                            return null;
                        break;

                    case "Int32":
                    case "Int16":
                    case "Int64":
                    case "Decimal":
                        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                            return null;
                        break;
                }
            }
            switch (t.Name)
            {
                case "Guid":
                    return Guid.Parse(value.ToString());
                case "TimeSpan":
                    // TimeSpan conversion is handed to the app's TimeConverter, through its
                    // ConvertBack direction with the current culture.
                    TimeConverter tc = new TimeConverter();


                    return tc.ConvertBack(value, typeof(TimeSpan), null, System.Globalization.CultureInfo.CurrentCulture);
                case "Int16":
                    {
                        // Parsing follows the current culture. Text that doesn't parse is returned
                        // unchanged rather than raising, so the caller may get back the original
                        // object instead of the target type.
                        if (short.TryParse(value.ToString(), out short i))
                        {
                            return Convert.ChangeType(i, t);
                        }
                        else
                        {
                            return value;
                        }
                    }

                case "Int32":
                    {
                        if (int.TryParse(value.ToString(), out int i))
                        {

                            return Convert.ChangeType(i, t);
                        }
                        else
                        {
                            return value;
                        }
                    }
                case "Int64":
                    {
                        if (long.TryParse(value.ToString(), out long i))
                        {
                            return Convert.ChangeType(i, t);
                        }
                        else
                        {
                            return value;
                        }
                    }
                case "Decimal":
                    {
                        // Decimal parsing also follows the current culture, so "1,5" and "1.5"
                        // read differently depending on the device's settings.
                        if (decimal.TryParse(value.ToString(), out decimal i))
                        {
                            return Convert.ChangeType(i, t);
                        }
                        else
                        {
                            return value;
                        }
                    }
                default:
                    // Every other type, including the underlying type of nullables such as bool?,
                    // goes through Convert.ChangeType, which throws when the value can't be
                    // converted.
                    return Convert.ChangeType(value, t);
            }


        }

        /// <summary>
        /// genere une vignette pour l'image en paramètre
        /// le fichier sera écrit dans le même dossier en ajoutant ".thumb" à la fin du chemin
        /// </summary>
        /// <param name="path"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GenerateThumbnail(string path, byte[] data)
        {
            // Asks the platform image service for a 200 by 200 JPEG. Only the thumbnail is
            // written, next to the given path, and the same bytes are returned to the caller.
            var thumbData = PlatformServices.Get<IDS_ImageService>().ResizeImage(data, 200, 200, ImageFormat.Jpeg);
            PlatformServices.Get<IDS_FileIO>().WriteAllBytes(path + ".thumb", thumbData);
            return thumbData;
        }
    }
}
