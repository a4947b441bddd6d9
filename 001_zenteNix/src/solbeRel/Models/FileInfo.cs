/*
 * Plain record of a file with its modification time in UTC; distinct from System.IO.FileInfo.
 */
using System;

namespace solbeRel.Models
{
    public class FileInfo
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public DateTime DateModifiedUtc { get; set; }
    }
}
