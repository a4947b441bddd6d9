/*
 * SettingListViewModel loads settings ordered by SettingOrder and raises each loaded setting's
 * property changes on itself. SettingViewModel persists a setting's value as JSON in ValueJson,
 * while Value lives in the model field named by a lazily built InputAttribute and is accessed
 * through GetInputValue2 and SetInputValue2. Setting Value rewrites ValueJson as a one-entry
 * CriteriumValue list. EndInit, also run after RejectChanges, turns that JSON back into Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.Models;
using System.Collections;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using SQLite.Net.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace zenteNix.ViewModels
{
    public class SettingListViewModel : BaseListViewModel<SettingViewModel>
    {
        public SettingListViewModel()
        {
            IsEditable = true;
            NbItemToLoad = 0;
            Title = Translate["IS_settings"];
            // Settings are listed by their SettingOrder value.
            SortFields.AddParams(new SortFieldViewModel { Field = nameof(SettingViewModel.SettingOrder) });
        }

        public override IList ReadNextData()
        {
            // Each setting returned by this read gets subscribed, so its edits surface as change
            // notifications on the list.
            var results = base.ReadNextData();
            foreach (var setting in results)
            {
                ((SettingViewModel)setting).PropertyChanged += Setting_PropertyChanged;
            }
            return results;
        }

        public void Setting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }

    [GuidColumn(GuidColumnAccessor = "Setting_Guid")]
    [IsDeletableColumn(IsDeletableColumnName = "Setting_is_deletable")]
    [DisableLog]
    public class SettingViewModel : BaseViewModel
    {

        #region InputAttFieldName

        /// <summary>
        /// Cache behind InputAttFieldName, created on first read.
        /// </summary>
        InputAttribute _InputAttFieldName;
        #endregion InputAttFieldName



        public SettingViewModel()
        {
            IsEditable = true;
        }

        public override void OnSaved()
        {
            base.OnSaved();
            // Saving the BusinessCategory setting notifies the view controller that ImgEqu
            // changed.
            if (Key == "BusinessCategory")
                MainController.Instance.ViewController.RaisePropertyChanged("ImgEqu");
        }


        #region Properties

        [PrimaryKey]
        public Guid Setting_Guid
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [NotNull, Default(0), JsonIgnore]
        public bool Setting_is_deletable
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        [NotNull]
        public Guid Setup_Guid
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Clé du paramètre
        /// </summary>
        [NotNull]
        public string Key
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [Ignore]
        public object Value
        {
            get { return GetInputValue2(); }
            set
            {
                List<CriteriumValue> listCrt;
                if (value != null)
                {
                    var crt = new CriteriumValue();
                    if (value is BaseViewModel)
                    {
                        crt.Key = ((BaseViewModel)value).GUID;
                        crt.ViewModelTypeName = value.GetType().Name;
                    }
                    else
                    {
                        crt.Value = value;
                        crt.ValueType = value.GetType().FullName;
                    }
                    listCrt = new List<CriteriumValue> { crt };
                }
                else
                    listCrt = null;
                // ValueJson is written before the field, so the persisted text always follows the
                // last assigned Value.
                ValueJson = NorsarixJsonConvert.SerializeObject(listCrt);
                SetInputValue2(value);
            }
        }


        public string ValueJson
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [NotNull]
        public bool IsModifiable
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Si défini, le tableau depuis lequel on selectionnera la valeur
        /// </summary>
        public string CheckingTableID
        {
            get { return GetInputValue(); }
            set
            {
                SetInputValue(value);
                // When a checking table is named, the editor's input is pointed at that table,
                // showing Description and storing Code.
                if (value != null)
                {
                    // Description des entête de colonne de la modale
                    InputAttFieldName.CheckingTableID = value;
                    InputAttFieldName.DisplayMember = "Description";
                    InputAttFieldName.ValueMember = "Code";
                }
            }
        }

        public int SettingOrder
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Ignore]
        public InputAttribute InputAttFieldName
        {
            get
            {
                // The title is translated from "IS_" + Key at first access, so Key must already be
                // set, and later Key changes do not update it.
                if (_InputAttFieldName == null)
                {
                    _InputAttFieldName = new InputAttribute();
                    _InputAttFieldName.Title = Translate["IS_" + Key];
                    _InputAttFieldName.ModelName = nameof(SettingViewModel);
                    // Points Value at the "Value" field of the SettingViewModel model, which
                    // GetInputValue2 and SetInputValue2 read and write.
                    _InputAttFieldName.FieldName = nameof(Value);
                }
                return _InputAttFieldName;
            }
        }

        #endregion Properties
        #region LikeSetInputValueM
        /// <summary>
        /// CallerMemberName makes memberName "Value" when called from the Value setter. The field
        /// is written, and a change raised, only when object.Equals finds the new value different.
        /// </summary>
        void SetInputValue2(object value, [CallerMemberName] string memberName = "")
        {
            var fieldName = InputAttFieldName.FieldName;
            var model = GetModel(InputAttFieldName.ModelName, memberName);
            if (object.Equals(model[fieldName], value) == false)
            {
                model[fieldName] = value;
                RaisePropertyChanged(memberName);
            }
        }
        #region E_GetInputValue
        object GetInputValue2([CallerMemberName] string memberName = "")
        {
            var fieldName = InputAttFieldName.FieldName;
            var model = GetModel(InputAttFieldName.ModelName, memberName);
            return model[fieldName];
        }


        #endregion E_GetInputValue

        #endregion LikeSetInputValueM

        /// <summary>
        /// Value is held only among the changes, so once they are dropped it is read back from
        /// the stored ValueJson.
        /// </summary>
        public override void RejectChanges()
        {
            base.RejectChanges();
            EndInit();
        }

        public override bool EndInit()
        {
            // Every branch returns the base result; only Value is set differently, and each
            // assignment passes back through the setter, which rewrites ValueJson.
            var endInit = base.EndInit();
            List<CriteriumValue> listCrt = null;
            if (ValueJson != null)
            {
                listCrt = NorsarixJsonConvert.DeserializeObject<List<CriteriumValue>>(ValueJson);
                if (listCrt != null && listCrt.Count > 0)
                {
                    var crt = listCrt.First();
                    if (CheckingTableID != null)
                    {
                        // For a checking-table setting the stored key is read as a Guid and
                        // resolved to the CheckingValueViewModel with that key.
                        Value = MainController.Instance.GetViewModelByKey(typeof(CheckingValueViewModel), (Guid)crt.Key);
                        return endInit;
                    }
                    else
                   if (crt != null && crt.Value != null)
                    {
                        if (crt.ValueType != null)
                        {
                            // The recorded full type name is resolved and the deserialized value
                            // is converted to it; for example, ValueType "System.Int32" makes
                            // Value an int and sets PropertyTypeName to "Int32".
                            var tp = Type.GetType(crt.ValueType);
                            Value = System.Convert.ChangeType(crt.Value, tp); // Car véritablement caster
                            InputAttFieldName.PropertyTypeName = tp.Name;
                            return endInit;
                        }
                        else
                        {
                            // With no recorded type the deserialized value is used as it is.
                            Value = crt.Value;
                            return endInit;
                        }
                    }
                    else
                    {
                        Value = null;
                        return endInit;
                    }
                }
                else
                {
                    // A null or empty list from the JSON clears Value.
                    Value = null;
                    return endInit;
                }
            }
            else
            {
                Value = null;
                return endInit;
            }
        }
    }
}
