/*
 * Extends the foreign key attribute with a raw SQL join condition, an optional alias and two
 * delete flags. On first read, Associations parses the join condition into pairs of Field objects,
 * one pair per condition term.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
	public class ForeignKeyJoinAttribute : ForeignKeyAttribute
	{
        private Dictionary<Field, Field> _Associations;

        public string SQLJoin { get; private set; }

        public bool DeleteIfForeignKeyNotFound { get; private set; }

        public bool DeleteOnCascade { get; private set; }

        public string Alias { get; private set; }



        public Dictionary<Field, Field> Associations
        {
            get
            {
                // The dictionary is built once and cached; SQLJoin has a private setter, so the
                // cache cannot fall out of step with it after construction.
                if (_Associations is null)
                {
                    _Associations = new Dictionary<Field, Field>();

                    var LeftTable = this.ForeignType.Name;

                    // The split is on the exact, case-sensitive text " AND ", so a lowercase "and"
                    // stays inside one term.
                    var queryTerms = this.SQLJoin.Split(new string[] { " AND " }, StringSplitOptions.None);

                    foreach (var queryTerm in queryTerms)
                    {
                        var foreignKeySqlTerms = queryTerm.Split('=');

                        Field left = null;
                        Field right = null;

                        left = new Field(foreignKeySqlTerms[0]);

                        if (foreignKeySqlTerms.Count() > 1)
                        {
                            right = new Field(foreignKeySqlTerms[1]);
                        }
                        // For a foreign type named client and the term "order.o_client =
                        // client.c_guid", the left table is order, so the pair is stored as
                        // order.o_client → client.c_guid; the term written the other way round
                        // gives the same pair. Field defines no equality of its own, so keys
                        // compare as instances.
                        if (left.Table == LeftTable)
                        {
                            this.Associations.Add(right, left);
                        }
                        else
                        {
                            this.Associations.Add(left, right);
                        }
                    }
                }
                return _Associations;
            }
        }



        public ForeignKeyJoinAttribute(
            Type foreignType,
            string sqlJoin,
            string alias = null,
            bool deleteIfForeignKeyNotFound = false,
            bool deleteOnCascade = false) : base(foreignType)
        {
            this.DeleteIfForeignKeyNotFound = deleteIfForeignKeyNotFound;
            this.DeleteOnCascade = deleteOnCascade;
            this.SQLJoin = sqlJoin;
            this.Alias = alias;
        }
    }
}
