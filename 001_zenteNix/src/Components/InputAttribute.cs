/*
 * Marks a model property as an editable input and carries the metadata a form needs to build it: a
 * translated title, a converter, list members, and the model and field the input maps to. Both
 * constructors funnel into the full one, which translates the title and fills in list-member
 * defaults when a checking table is named. Alias properties expose the same values under
 * database-style names. FKAtt looks up a foreign-key attribute on the named model field once and
 * caches it. ToString prints the values that are set as named arguments.
 */
using zenteNix.Controllers;
using zenteNix.Models;
using System;
using System.Reflection;

namespace zenteNix.Components
{
    /// <summary>
    /// Only properties may carry it, and since AllowMultiple is left at its default, each property
    /// takes at most one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InputAttribute : Attribute
    {
        /// <summary>
        /// Declared-order form: every argument is given, in this order.
        /// </summary>
        public InputAttribute(string title, string titleFormat, string converterType, object converterParameter, string displayMember, string valueMember, string checkingTableID, string modelName, string fieldName, bool sortByCode, string listProperty, bool isComment, string propertyTypeName)
        {
            // A null or whitespace title leaves both Title and TitleTag null. Otherwise TitleTag
            // keeps the raw key for ToString, while Title holds its translation.
            if (!string.IsNullOrWhiteSpace(title))
            {
                TitleTag = title;
                Title = solbeRel.Translator.Instance[title];
                if (!string.IsNullOrWhiteSpace(titleFormat))
                {
                    // The translated title fills placeholder {0}; for example, format "{0}:" with
                    // a translation of "Name" gives "Name:".
                    Title = string.Format(titleFormat, Title);
                }
            }
            ConverterType = converterType;

            ListProperty = listProperty;

            DisplayMember = displayMember;
            ValueMember = valueMember;

            CheckingTableID = checkingTableID;
            // Any non-null table id, even an empty one, fills in "Description" and "Code" for
            // members left null, and explicitly given members are kept. The short-form constructor
            // always passes null here, so these defaults never apply through it.
            if (CheckingTableID != null)
            {
                if (DisplayMember == null)
                    DisplayMember = "Description";
                if (ValueMember == null)
                    ValueMember = "Code";
            }

            ModelName = modelName;
            FieldName = fieldName;

            SortByCode = sortByCode;
            ConverterParameter = converterParameter;

            IsComment = isComment;
            PropertyTypeName = propertyTypeName;
        }

        /// <summary>
        /// Short form: (title, table, column) or named arguments; description and inputSel are
        /// title keys, model/table and field/column name the model and its column, format is the
        /// converter parameter.
        /// </summary>
        public InputAttribute(string title = null, string table = null, string column = null, string description = null, string model = null, string field = null, string inputSel = null, string converter = null, string format = null, bool showLabel = false, string modelName = null, string fieldName = null)
            : this(title ?? description ?? inputSel, null, converter, format, null, null, null, modelName ?? model ?? table, fieldName ?? field ?? column, false, null, false, null)
        {
            // Set after chaining because the full constructor has no showLabel argument; the
            // chained call also fixes sortByCode and isComment at false.
            ShowLabel = showLabel;
        }

        public string Title { get; set; }
        public string TitleTag { get; private set; }
        public string ConverterType { get; set; }
        public object ConverterParameter { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public string CheckingTableID { get; set; }
        public string ModelName { get; set; }
        public string FieldName { get; set; }
        public string ListProperty { get; private set; }
        public bool SortByCode { get; private set; }
        public bool IsComment { get; private set; }
        public string PropertyTypeName { get; set; }
        public bool ShowLabel { get; private set; }

        /// <summary>
        /// These aliases read and write the same backing properties, so setting DataBaseTable
        /// changes ModelName and the reverse. Association and DataColumnList both map to
        /// ListProperty, and through them ListProperty can be set even though its own setter is
        /// private.
        /// </summary>
        public string DataBaseTable { get { return ModelName; } set { ModelName = value; } }
        public string DataBaseColumn { get { return FieldName; } set { FieldName = value; } }
        public string ColumnNameDisplay { get { return DisplayMember; } set { DisplayMember = value; } }
        public string ColumnNameValue { get { return ValueMember; } set { ValueMember = value; } }
        public string ReferenceType { get { return CheckingTableID; } set { CheckingTableID = value; } }
        public string DataColumnList { get { return ListProperty; } set { ListProperty = value; } }
        public string Association { get { return ListProperty; } set { ListProperty = value; } }

        /// <summary>
        /// The flag is kept apart from _FKAtt so that a null lookup result is cached too, and the
        /// reflection runs at most once per attribute instance.
        /// </summary>
        private ForeignKeyJoinAttribute _FKAtt;
        private bool _FKAttIsInit;
        public ForeignKeyJoinAttribute FKAtt
        {
            get
            {
                if (!_FKAttIsInit)
                {
                    // Resolves the model type by ModelName; when none comes back, FKAtt stays
                    // null. The result is fixed on first read, so later changes to ModelName or
                    // FieldName are not reflected.
                    var iObjectForEditType = MainController.Instance.ModelTypesByName[ModelName];

                    if (iObjectForEditType != null)
                        _FKAtt = iObjectForEditType.GetRuntimeProperty(FieldName).GetCustomAttribute<ForeignKeyJoinAttribute>();

                    _FKAttIsInit = true;
                }

                return _FKAtt;
            }
        }

        public override string ToString()
        {
            // Builds a named-argument style summary such as title: "Name", modelName: "Customer"
            // from whichever values are set; an attribute with none set returns an empty string.
            System.Collections.Generic.List<string> myTags = new System.Collections.Generic.List<string>();

            if (!string.IsNullOrWhiteSpace(TitleTag))
            {
                myTags.Add("title: \"" + TitleTag + "\"");
            }

            if (!string.IsNullOrWhiteSpace(ModelName))
            {
                myTags.Add("modelName: \"" + ModelName + "\"");
            }

            if (!string.IsNullOrWhiteSpace(FieldName))
            {
                myTags.Add("fieldName: \"" + FieldName + "\"");
            }

            // Unlike the string members, the parameter is only checked for null, so an empty
            // string still yields converterParameter: "".
            if (ConverterParameter != null)
            {
                myTags.Add("converterParameter: \"" + ConverterParameter.ToString() + "\"");
            }

            if (!string.IsNullOrWhiteSpace(DisplayMember))
            {
                myTags.Add("displayMember: \"" + DisplayMember + "\"");
            }

            if (!string.IsNullOrWhiteSpace(ValueMember))
            {
                myTags.Add("valueMember: \"" + ValueMember + "\"");
            }

            if (!string.IsNullOrWhiteSpace(CheckingTableID))
            {
                myTags.Add("checkingTableID: \"" + CheckingTableID + "\"");
            }

            if (SortByCode)
            {
                myTags.Add("sortByCode:true");
            }

            // ConverterType, ListProperty, IsComment, PropertyTypeName and ShowLabel never appear
            // in this summary.
            return string.Join(", ", myTags);
        }
    }
}
