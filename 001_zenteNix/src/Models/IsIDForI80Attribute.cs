using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    /// <summary>
    /// Marker attribute adding nothing to SQLite.Net's indexed-column attribute.
    /// </summary>
    public class IsIDForI80Attribute : IndexedAttribute
    {
        public IsIDForI80Attribute()
        {
        }
    }
}
