/*
 * Wraps one sav_sal row and exposes an employee's Guid, number and name for binding. Each value is
 * stored under its property name through GetInputValue and SetInputValue.
 */
using System;
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// CheckerViewModel
    /// </summary>
    public class CheckerViewModel : BaseViewModel<sav_sal>
    {
        /// <summary>
        /// EmployeeGuid
        /// </summary>
        [InputAttribute(DataBaseTable="sav_sal", DataBaseColumn="ssal_guid")]
        public Guid EmployeeGuid
        {
            // The attribute ties this Guid to ssal_guid, and the getter and setter use the same
            // key string.
            get { return GetInputValue("EmployeeGuid"); }
            set { SetInputValue(value, "EmployeeGuid"); }
        }

        /// <summary>
        /// NumSal
        /// </summary>
        [InputAttribute(DataBaseTable="sav_sal", DataBaseColumn="ssal_numsal")]
        public int NumSal
        {
            get { return GetInputValue("NumSal"); }
            set { SetInputValue(value, "NumSal"); }
        }

        /// <summary>
        /// Name
        /// </summary>
        [InputAttribute(DataBaseTable="sav_sal", DataBaseColumn="ssal_nom")]
        public string Name
        {
            get { return GetInputValue("Name"); }
            set { SetInputValue(value, "Name"); }
        }


        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the name, so a control that displays items through ToString shows it. A null
            // name gives null.
            return Name;
        }

    }
}
