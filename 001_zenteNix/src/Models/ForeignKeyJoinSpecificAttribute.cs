using System;

namespace zenteNix.Models
{
    public class ForeignKeyJoinSpecificAttribute : ForeignKeyJoinAttribute
    {
        /// <summary>
        /// Same join attribute, with no alias and both delete flags left false.
        /// </summary>
        public ForeignKeyJoinSpecificAttribute(Type foreignType, string sqlJoin) :
            base(foreignType, sqlJoin)
        {
        }
    }
}
