/*
 * Plain record of a directory: its name, full path and whether it is empty.
 */
namespace solbeRel.Models
{
    public class DirInfo
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsEmpty { get; set; }
    }
}
