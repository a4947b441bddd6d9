using System;
using SQLite.Net.Attributes;

namespace zenteNix.Models
{
    /// <summary>
    /// Model that stowe infos about app user
    /// </summary>
    [GuidColumn("User_guid", null)]
    [DisableLog]
    public class User : BaseModel
    {
        #region Properties

        /// <summary>
        /// Logging is off for users; the row key is User_guid, and UserID is a separate required
        /// string.
        /// </summary>
        [PrimaryKey, NotNull]
        public Guid User_guid
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// UID
        /// </summary>
        [NotNull]
        public string UserID
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// First name
        /// </summary>
        public string FirstName
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Last name
        /// </summary>
        public string LastName
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Comapny's UID
        /// </summary>
        public string CompanyID
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Branche's UID
        /// </summary>
        public string BranchID
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// User's email address
        /// </summary>
        public string Email
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Language UID
        /// </summary>
        public string LanguageID
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Phone number
        /// </summary>
        public string Phone
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// User's code
        /// </summary>
        public string UserCode
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        #endregion

        #region Transient Properties

        /// <summary>
        /// Not stored, since it only has a getter. A null part becomes empty, so a missing last
        /// name still leaves a trailing space, e.g. "Ann ".
        /// </summary>
        public string Name
        {
            get { return FirstName + " " + LastName; }
        }

        #endregion
    }
}
