/*
 * Exception helpers that flatten an exception and its inner chain into one message, one message
 * with stack traces, or one merged Data dictionary. There are also small helpers for reflection,
 * observable-collection conversion, first-match string replacement and degree-minute-second
 * splitting. The exception helpers recurse through InnerException, so their output runs from the
 * outermost exception to the innermost.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using solbeRel.Helpers;
using Xamarin.Forms;
using System.Reflection;

namespace System
{
    public static class ExtensionsSystem
    {
        #region Exception

        /// <summary>
        /// E.g. an exception with message "A" wrapping one with message "B" gives "A", a newline,
        /// then "B".
        /// </summary>
        public static string GetFullMessageException(this Exception ex)
        {
            if (ex.InnerException != null)
            {
                return ex.Message + Environment.NewLine + ex.InnerException.GetFullMessageException();
            }
            return ex.Message;
        }

        /// <summary>
        /// Each level contributes "Type : message", the type name again and its stack trace. Levels
        /// are separated by a blank line.
        /// </summary>
        public static string GetFullMessageExceptionWithStacktrace(this Exception ex)
        {
            if (ex.InnerException != null)
            {
                return ex.GetType().Name + " : " + ex.Message + Environment.NewLine + ex.GetType().Name + Environment.NewLine + ex.StackTrace + Environment.NewLine + Environment.NewLine + ex.InnerException.GetFullMessageExceptionWithStacktrace();
            }
            return ex.GetType().Name + " : " + ex.Message + Environment.NewLine + ex.StackTrace;
        }

        /// <summary>
        /// Copies the outer exception's Data entries first, then adds each inner level's through
        /// AddRange. A key present at two levels makes the dictionary's Add throw.
        /// </summary>
        public static Dictionary<object, object> GetFullData(this Exception ex)
        {
            Dictionary<object, object> dictionary = new Dictionary<object, object>();
            if (ex.Data != null)
            {
                foreach (System.Collections.DictionaryEntry entry in ex.Data)
                {
                    dictionary.Add(entry.Key, entry.Value);
                }
            }
            if (ex.InnerException != null)
            {
                dictionary.AddRange(ex.InnerException.GetFullData());
            }
            return dictionary;
        }


        #endregion


        /// <summary>
        /// Properties with a public getter or setter; static properties are left out.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPublicInstanceProperties(this Type mappedType)
        {
            // GetRuntimeProperties also returns inherited and non-public properties. The filter
            // keeps those with at least one public accessor, then uses the getter, or the setter
            // when there is no getter, to drop static ones.
            return from p in mappedType.GetRuntimeProperties()
                   where (p.GetMethod != null && p.GetMethod.IsPublic || p.SetMethod != null && p.SetMethod.IsPublic) && !(p.GetMethod ?? p.SetMethod).IsStatic
                   select p;
        }

        /// <summary>
        /// Both conversions throw ArgumentNullException for a null source and otherwise pass it to
        /// the new collection's constructor.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return new ObservableCollection<T>(source);
        }

        public static IrObservableCollection<T> ToIrObservableCollection<T>(this IEnumerable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return new IrObservableCollection<T>(source);
        }

        #region Strings functions

        /// <summary>
        /// IndexOf(string) compares with the current culture. E.g. ReplaceFirst("a-b-c", "-", "+")
        /// gives "a+b-c", and text without search comes back unchanged. An empty search matches at
        /// index 0, so replace is put in front.
        /// </summary>
        public static string ReplaceFirst(string text, string search, string replace)
        {
            int index = text.IndexOf(search);
            if (index < 0)
            {
                return text;
            }
            return text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }

        #endregion


        /// <summary>
        /// Converts a DecimalDegrees to Deg°Min'Sec"
        /// </summary>
        /// <param name="decimalDegrees">angle in decimal degrees</param>
        /// <returns>double array with 3 elements</returns>
        public static double[] ConvertDecimalToDegreesMinutesSeconds(this double decimalDegrees)
        {
            //get absolute value by math abs function
            double value = Math.Abs(decimalDegrees);
            //get integer part 
            var d = Math.Truncate(value);
            //get min from decimal degrees 
            var m = Math.Truncate((value - d) * 60);
            //get the second from degrees minutes 
            var s = ((value - d) - (m / 60)) * 3600;
            // Only the degrees carry the sign; minutes and seconds come from the absolute value.
            // E.g. -12.5 gives d = 12, m = 30, s = 0, returned as {-12, 30, 0}.
            return new double[] { d * Math.Sign(decimalDegrees), m, s };
        }


    }
}
