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
        /// throw when they cannot seek and the position is past 0.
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
            if (s.Position > 0)
            {
                if (!s.CanSeek)
                {
                    throw new Exception("not possible to convert Stream to byte because position not 0 and seek not possible");
                }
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
