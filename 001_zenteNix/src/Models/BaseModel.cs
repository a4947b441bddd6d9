/*
 * Gives data models change tracking over two name-to-value dictionaries, along with helpers that
 * replay logged changes into the local SQLite store. Property getters and setters call GetValue
 * and SetValue with their own name. While the pending-change set is the very same dictionary
 * instance as the initial set, the model is loading, so every write becomes initial state. EndInit
 * or AcceptChanges splits the two; after that, SetValue records only differences from the initial
 * values, and GetDataBefore and GetDataAfter report them. GUID and IsDeletable can be redirected
 * to a real property named by a class attribute.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Schema;
using System.Xml.Serialization;

using Column = SQLite.Net.Attributes.ColumnAttribute;
using Index = SQLite.Net.Attributes.IndexedAttribute;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using Xamarin.Forms;

namespace zenteNix.Models
{
    /// <summary>
    /// The debugger shows each model as its type name, '#', and GUID through ToDebug.
    /// </summary>
    [DebuggerDisplay("{ToDebug()}")]
    public abstract class BaseModel : BindableObject
    {
        #region Fields

        /// <summary>
        /// Committed values by property name; GetValue falls back to these when no pending change
        /// exists.
        /// </summary>
        private Dictionary<string, object> _InitialValues;
        /// <summary>
        /// Pending changes; the same instance as _InitialValues while loading, which is the state
        /// every identity check below tests for.
        /// </summary>
        private Dictionary<string, object> _Changes;
        private bool _IsDeleted;
        /// <summary>
        /// Cached property named by GuidColumnAttribute; when the attribute or property is missing
        /// it stays null, so the lookup is repeated on every access.
        /// </summary>
        private PropertyInfo _GuidColumn;
        private PropertyInfo _IsDeletableColumn;
        /// <summary>
        /// Backing value for IsDeletable, used only when no IsDeletableColumnAttribute maps it to a
        /// real property.
        /// </summary>
        private bool _IsDeletable;
        /// <summary>
        /// Starts true and is cleared by EndInit without raising PropertyChanged.
        /// </summary>
        private bool _IsNew = true;

        #endregion Fields

        #region Constructors

        public BaseModel()
        {
            ClearValues();
        }

        #endregion Constructors

        #region Properties

        [Ignore, XmlIgnore, JsonIgnore]
        public virtual bool IsNew
        {
            get
            {
                return this._IsNew;
            }
            set
            {
                if (_IsNew != value)
                {
                    _IsNew = value;
                    OnPropertyChanged(nameof(IsNew));
                }
            }
        }

        [Ignore, XmlIgnore, JsonIgnore]
        public bool IsDeleted
        {
            get
            {
                return this._IsDeleted;
            }
            set
            {
                if (this._IsDeleted != value)
                {
                    this._IsDeleted = value;
                    OnPropertyChanged(nameof(IsDeleted));
                    // Setting the flag to true discards pending changes unless the type carries
                    // DisableLogAttribute; setting it back to false does not restore them.
                    var DisableLogAttribute = this.GetType().GetTypeInfo().GetCustomAttribute<DisableLogAttribute>();
                    if (this._IsDeleted && DisableLogAttribute == null)
                        this.RejectChanges();
                }
            }
        }

        [Ignore, XmlIgnore, JsonIgnore, XmlElement(Form = XmlSchemaForm.Unqualified)]
        public Guid GUID
        {
            get
            {
                if (GuidColumn != null)
                {
                    var GUID = GuidColumn.GetValue(this);
                    // The mapped column must hold a Guid, and a null or other type raises
                    // NorsarixException rather than returning Guid.Empty.
                    if (!(GUID is Guid))
                        throw new NorsarixException($"Property {GuidColumn.Name} on Model {this.GetType().Name} is not Guid.");
                    return (Guid)GUID;
                }
                else
                    return (dynamic)GetValue("GUID");
            }
            set
            {
                if (GuidColumn != null)
                {
                    GuidColumn.SetValue(this, value);
                }
                else
                    SetValue(value, "GUID");
            }
        }

        private PropertyInfo GuidColumn
        {
            get
            {
                if (this._GuidColumn == null)
                {
                    // If FieldName names no property, GetRuntimeProperty returns null, and GUID
                    // falls back to the dictionary storage.
                    var GuidColumnAttribute = this.GetType().GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>();
                    if (GuidColumnAttribute != null)
                    {
                        this._GuidColumn = this.GetType().GetRuntimeProperty(GuidColumnAttribute.FieldName);
                    }
                }
                return this._GuidColumn;
            }
        }

        [Ignore, XmlIgnore, JsonIgnore, XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool IsDeletable
        {
            get
            {
                if (IsDeletableColumn != null)
                {
                    var IsDeletable = IsDeletableColumn.GetValue(this);
                    // A mapped property that is not bool, including bool? holding null, raises
                    // NorsarixException.
                    if (!(IsDeletable is bool))
                        throw new NorsarixException($"Property {IsDeletableColumn.Name} on Model {this.GetType().Name} is not bool.");
                    return (bool)IsDeletable;
                }
                else
                    return _IsDeletable;
            }
            set
            {
                if (IsDeletableColumn != null)
                {
                    IsDeletableColumn.SetValue(this, value);
                }
                else
                    _IsDeletable = value;
            }
        }

        private PropertyInfo IsDeletableColumn
        {
            get
            {
                if (this._IsDeletableColumn == null)
                {
                    var IsDeletableColumnAttribute = this.GetType().GetTypeInfo().GetCustomAttribute<IsDeletableColumnAttribute>();
                    if (IsDeletableColumnAttribute != null)
                    {
                        this._IsDeletableColumn = this.GetType().GetRuntimeProperty(IsDeletableColumnAttribute.FieldName);
                    }
                }
                return this._IsDeletableColumn;
            }
        }


        /// <summary>
        /// Returns the base dispatcher unchanged; the attributes keep the SQLite mapping, XML and
        /// JSON serialization from treating it as data.
        /// </summary>
        [Ignore, XmlIgnore, JsonIgnore]
        public override IDispatcher Dispatcher
        {
            get
            {
                return base.Dispatcher;
            }
        }

        #endregion

        #region Methods

        public virtual bool EndInit()
        {
            // While _Changes is the same instance as _InitialValues, every SetValue wrote straight
            // into the initial values, so ending init just splits them into a fresh, empty change
            // set.
            if (_Changes == _InitialValues)
            {
                _Changes = new Dictionary<string, object>();
            }
            _IsNew = false;
            return true;
        }

        public void AcceptChanges()
        {
            if (_Changes == _InitialValues)
            {
                // In loading mode, accepting is just EndInit, which also sets IsNew to false; the
                // split-mode path below leaves IsNew untouched.
                this.EndInit();
                return;
            }

            if (_Changes != null)
            {
                // Merges pending changes into the initial values, so initial {A:1} with changes
                // {A:2, B:3} becomes initial {A:2, B:3} with no changes.
                foreach (var item in _Changes)
                {
                    _InitialValues[item.Key] = item.Value;
                }
                _Changes.Clear();
            }
            else
            {
                _Changes = new Dictionary<string, object>();
            }
        }

        [Ignore, JsonIgnore]
        public bool IsModified
        {
            get
            {
                // Always false while loading, however many values were written, because those
                // writes count as initial state.
                return _Changes != _InitialValues && _Changes.Any();
            }
        }

        [JsonIgnore]
        public bool IsNewOrModified
        {
            get
            {
                // A deleted model never counts, even if new.
                return (this.IsNew || this.IsModified) && !this._IsDeleted;
            }
        }
        public virtual void RejectChanges()
        {
            // While loading, _Changes is the initial values themselves, which must stay.
            if (_Changes != _InitialValues)
                _Changes.Clear();
        }

        [Ignore]
        public object this[string field]
        {
            // Reading needs a declared property of that name, or GetValue throws; writing does not
            // check the name.
            get
            {
                return this.GetValue(field);
            }
            set
            {
                SetValue(value, field);
            }
        }

        public Dictionary<string, object> GetInitValues()
        {
            return _InitialValues;
        }

        public Dictionary<string, object> GetChanges()
        {
            return _Changes;
        }

        /// <summary>
        /// CallerMemberName lets a property getter call GetValue() with no argument and have its
        /// own name used as the key.
        /// </summary>
        public dynamic GetValue([CallerMemberName]string field = null)
        {
            var property = this.GetType().GetRuntimeProperty(field);
            if (property == null)
                throw new NorsarixException($"Property {field} not found on the model {this.GetType().Name}");

            object value;
            if (!_Changes.TryGetValue(field, out value))
            {
                // Lookup order is pending change, then initial value, then the declared default.
                // No default is stored, so repeated reads recompute it.
                if (!_InitialValues.TryGetValue(field, out value))
                {
                    var DefaultAttribute = property.GetCustomAttribute<SQLite.Net.Attributes.DefaultAttribute>();
                    if (DefaultAttribute == null)
                    {
                        // Reference types default to null; value types use their parameterless
                        // instance, for example 0 for int and false for bool.
                        if (property.PropertyType.GetTypeInfo().IsClass)
                            value = null;
                        else value = Activator.CreateInstance(property.PropertyType);
                    }
                    else
                    {
                        // The attribute's value is converted to the property type, so a default of
                        // "5" on an int property reads as 5.
                        value = Convert.ChangeType(DefaultAttribute.Value, property.PropertyType);
                    }
                }

            }

            return value;
        }

        /// <summary>
        /// Starting from initial {Name:"A"} after EndInit: SetValue("B") stores Name:"B" as a
        /// change, and a later SetValue("A") removes that change again.
        /// </summary>
        public void SetValue(object value, [CallerMemberName]string field = null)
        {
            object initValue;
            _InitialValues.TryGetValue(field, out initValue);
            // This comparison uses the raw value, before blank strings are nulled and DateTime
            // kinds are set, so a second comparison follows the normalisation.
            if (!Equals(initValue, value))
            {
                // Blank or whitespace-only strings are stored as null, so "" and "  " on a null
                // initial value remove the pending change too.
                if (value is string && string.IsNullOrWhiteSpace((string)value))
                    value = null;
                else if (value is DateTime || (value != null && Nullable.GetUnderlyingType(value.GetType()) == typeof(DateTime)))
                    value = DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc);
                if (_InitialValues != _Changes && Equals(initValue, value))
                    _Changes.Remove(field);
                else
                    _Changes[field] = value;
            }
            else if (_InitialValues != _Changes)
            {
                _Changes.Remove(field);
            }
        }
        public TProperty GetSpecificValue<TProperty>([CallerMemberName]string propertyName = null)
        {
            // The stored object is cast directly, so a boxed value must already be exactly
            // TProperty or the cast throws.
            return (TProperty)this[propertyName];
        }

        public void SetSpecificValue(object value, [CallerMemberName]string propertyName = null)
        {
            this[propertyName] = value;
        }

        public virtual Dictionary<string, object> GetDataBefore()
        {
            // While loading there are no pending changes, so nothing has a before value.
            if (_InitialValues == _Changes)
                return new Dictionary<string, object>();

            // For initial {Name:"A"} and changes {Name:"B", Age:3}, this yields {Name:"A",
            // Age:null}; fields never set before map to null.
            var dictionary = new Dictionary<string, object>();
            foreach (string field in this._Changes.Keys)
            {
                object value;
                if (!this._InitialValues.TryGetValue(field, out value))
                {
                    value = null;
                }
                dictionary.Add(field, value);
            }
            return dictionary;
        }

        public virtual Dictionary<string, object> GetDataAfter()
        {
            // Returns a copy; while loading, _Changes is the initial set, so the copy holds every
            // value written so far.
            return _Changes.ToDictionary(i => i.Key, i => i.Value);
        }

        public void ClearValues()
        {
            // Returns the model to loading mode with empty state; the constructor relies on this
            // so that new models start loading.
            _InitialValues = new Dictionary<string, object>();
            _Changes = _InitialValues;
        }
        internal void SetInitValues(Dictionary<string, object> initialValues)
        {
            // _Changes keeps pointing at its current dictionary, so a model still loading stops
            // being in loading mode and later writes are recorded as changes against these values.
            _InitialValues = initialValues;
        }

        [Ignore]
        public object BindingContext
        {
            get
            {
                return base.BindingContext;
            }
            set
            {
                base.BindingContext = value;
            }
        }

        public virtual string ToDebug()
        {
            // A mapped GUID column holding a non-Guid makes this throw NorsarixException.
            return this.GetType().Name + '#' + this.GUID.ToString();
        }

        #endregion

        #region static Methods

        public virtual void CreateFromLog(Log log, CancellationToken token)
        {
            // Subclasses fill in their values in SetDefaultValue before the row is inserted or
            // replaced.
            this.SetDefaultValue();
            MainController.Instance.DBConnection.InsertOrReplace(this);
        }
        /// <summary>
        /// Hook for subclasses; the base does nothing.
        /// </summary>
        protected virtual void SetDefaultValue()
        {

        }

        public void UpdateFromLog(Log log, CancellationToken token)
        {
            // Collects this record's logs that are not yet uploaded; the second of them, when it
            // exists, decides which branch runs.
            var logs = BaseViewModel.GetLogs(log.DataGuid).Where(l => !l.Uploaded).ToList();
            Log nextLog = logs.Count > 1 ? logs[1] : null;
            // With at most one pending log, the given log's data is applied field by field.
            if (nextLog == null)
            {
                var changes = log.GetDataAfter();
                foreach (var change in changes)
                {
                    token.ThrowIfCancellationRequested();
                    var Property = this.GetType().GetRuntimeProperty(change.Key);
                    // Fields marked IsIDForI80Attribute are id values that other tables join on,
                    // so those tables are updated before the value changes here.
                    if (Property != null && Property.GetCustomAttribute<IsIDForI80Attribute>() != null)
                    {
                        foreach (var type in MainController.Instance.ModelTypesByName.Values)
                        {
                            var tableName = type.Name;
                            foreach (var property in type.GetTypeInfo().DeclaredProperties)
                            {
                                var attribute = property.GetCustomAttribute<ForeignKeyJoinAttribute>();
                                if (attribute != null)
                                {
                                    string sql = null;
                                    object[] param = null;

                                    foreach (var association in attribute.Associations)
                                    {
                                        // A match needs an association pointing at this model's
                                        // type and the changed field; each table gets at most one
                                        // UPDATE, since the loop stops at the first match.
                                        if (association.Value != null && association.Value.Table == this.GetType().Name && association.Value.Name == change.Key)
                                        {
                                            // Sets the joined column to the new id on every row
                                            // whose join property holds this model's GUID.
                                            sql = $"UPDATE {tableName} SET {association.Key.Name} = ?  WHERE {property.Name} = ? ";
                                            param = new object[] { change.Value, this.GUID };
                                            break;
                                        }
                                    }
                                    if (sql != null)
                                    {
                                        MainController.Instance.DBConnection.Execute(sql, param);
                                    }
                                }
                            }
                        }
                    }

                    // The local property is updated after the dependent rows in other tables, and
                    // the save at the end stores it.
                    this.SetPropertyValue(change.Key, change.Value);
                }
            }
            else
            {
                // With a later pending log, both logs' after-data are compared on their shared
                // fields instead of applying anything.
                var changesBefore = nextLog.GetDataAfter();
                var changesAfter = log.GetDataAfter();
                var keys = changesBefore.Keys.Intersect(changesAfter.Keys).ToList();
                if (keys.Count > 0)
                {
                    foreach (var key in keys)
                    {
                        // Shared fields whose values differ are dropped from the later log's data.
                        // For example, later {A:1, B:2} against {A:1, B:3} leaves {A:1}.
                        if (!Equals(changesBefore[key], changesAfter[key]))
                            changesBefore.Remove(key);
                    }
                    // When every field of the later log was dropped, that log row is deleted.
                    if (changesBefore.Count == 0)
                    {
                        MainController.Instance.DBConnection.Delete(nextLog);
                    }

                }
            }
            // Both branches end by writing the model's current state with InsertOrReplace.
            MainController.Instance.DBConnection.InsertOrReplace(this);
        }

        #endregion
    }
}
