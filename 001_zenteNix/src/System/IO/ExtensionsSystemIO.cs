using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace System.IO
{
    public static class ExtensionsSystemIO
    {

        /// <summary>
        /// A MemoryStream is returned whole. Other streams are rewound to 0 when they can seek, and
        /// read from their current position when they cannot.
        /// </summary>
        public static byte[] ToBytes(this Stream s)
        {
            if (s == null)
            {
                return null;
            }
            if (s is MemoryStream)
            {
                return ((MemoryStream)s).ToArray();
            }
            // A stream that cannot seek has no position to read: it is read from where it stands.
            if (s.CanSeek && s.Position > 0)
            {
                s.Seek(0L, SeekOrigin.Begin);
            }
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
