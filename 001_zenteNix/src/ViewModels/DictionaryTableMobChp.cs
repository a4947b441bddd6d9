using System.Collections.Generic;
using System.Linq;
using zenteNix.Controllers;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// Mobile settings of fields (mob_chp rows) by column; an unknown column gives null.
    /// </summary>
    public class DictionaryFieldMobChp : Dictionary<string, mob_chp>
    {
        /// <summary>
        /// Every row, read anew so that rows received by a synchronisation are seen.
        /// </summary>
        public static DictionaryFieldMobChp Instance
        {
            get
            {
                DictionaryFieldMobChp fields = new DictionaryFieldMobChp();
                foreach (mob_chp row in ReadAll())
                {
                    fields[row.mchp_colonne ?? ""] = row;
                }
                return fields;
            }
        }

        public new mob_chp this[string column]
        {
            get { return column != null && TryGetValue(column, out mob_chp row) ? row : null; }
            set { base[column] = value; }
        }

        internal static List<mob_chp> ReadAll()
        {
            return MainController.Instance.DBConnection.Query<mob_chp>("SELECT * FROM mob_chp");
        }
    }

    /// <summary>
    /// Mobile settings of fields by table, then by column; an unknown table gives an empty set.
    /// </summary>
    public class DictionaryTableMobChp : Dictionary<string, DictionaryFieldMobChp>
    {
        public static DictionaryTableMobChp Instance
        {
            get
            {
                DictionaryTableMobChp tables = new DictionaryTableMobChp();
                foreach (var table in DictionaryFieldMobChp.ReadAll().GroupBy(row => row.mchp_table ?? ""))
                {
                    DictionaryFieldMobChp fields = new DictionaryFieldMobChp();
                    foreach (mob_chp row in table)
                    {
                        fields[row.mchp_colonne ?? ""] = row;
                    }
                    tables.Add(table.Key, fields);
                }
                return tables;
            }
        }

        public new DictionaryFieldMobChp this[string table]
        {
            get { return table != null && TryGetValue(table, out DictionaryFieldMobChp fields) ? fields : new DictionaryFieldMobChp(); }
        }
    }
}
