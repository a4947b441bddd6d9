/*
 * Pairs a field name with the direction to sort it by.
 */
namespace zenteNix.Models
{
    public class SortField
    {
        public string Field { get; set; }

        public eSort SortWay { get; set; }
    }
}
