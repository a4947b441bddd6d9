/*
 * Presents two related records, one of type mat_mat and one of type mat_fvn, as a single flat
 * object with one property per column. Each accessor forwards to the base class's GetSubModelValue
 * or SetSubModelValue, and the generic argument picks which of the two records is read or written.
 * The class keeps no fields or logic of its own, so reads and writes go straight to whichever
 * records the base class holds. Properties before mfvn_guid go to mat_mat, and those from
 * mfvn_guid on go to mat_fvn.
 */
using System;
using Xamarin.Forms;
using ICSharpCode.SharpZipLib.Zip;
using zenteNix.Models;
using Xamarin.Essentials;
using Newtonsoft.Json;
using zenteNix.Helpers;

namespace zenteNix.ModelGroups
{
    /// <summary>
    /// Marks mmat_guid, taken from the mat_mat table, as the group's GUID column, so the mat_mat
    /// record supplies the group's identifier rather than mat_fvn.
    /// </summary>
    [GuidColumn("mmat_guid", sourceTable: "mat_mat")]
    public class StockEqu : BaseModelGroup<mat_mat, mat_fvn>
    {

        /// <summary>
        /// Identifier of the mat_mat record and the column named in the class attribute. Setting it
        /// changes the key that the attribute points at, not just an ordinary field.
        /// </summary>
        public Guid mmat_guid
        {
            get
            {
                return GetSubModelValue<mat_mat>();
            }
            set
            {
                SetSubModelValue<mat_mat>(value);
            }
        }
        /// <summary>
        /// The getter and setter pass only the type argument and no column name. That pattern
        /// repeats for every property below, so the property's own name is the only thing telling
        /// the accessors apart.
        /// </summary>
        public int mmat_nummat
        {
            get
            {
                return GetSubModelValue<mat_mat>();
            }
            set
            {
                SetSubModelValue<mat_mat>(value);
            }
        }
        /// <summary>
        /// Despite the mcrm_ prefix, this property and the two price properties after it are read
        /// from and written to the mat_mat record, because each passes mat_mat as its type
        /// argument.
        /// </summary>
        public string mcrm_nomdepot
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		/// <summary>
		/// Prices here and in mcrm_pxprepn and mmat_pxstd are typed decimal, so callers get exact
		/// decimal arithmetic rather than floating point.
		/// </summary>
		public decimal mcrm_pxachat
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public decimal mcrm_pxprepn
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_affect
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_comment1
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_comment2
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_comment3
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public int mmat_compteur
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public int mmat_cumcomp
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		/// <summary>
		/// Dates in this group are non-nullable DateTime, so a read always yields a DateTime value.
		/// An absent date cannot come back as null through these properties.
		/// </summary>
		public DateTime mmat_datefgar
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public DateTime mmat_datemser
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public DateTime mmat_datentr
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_desi
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_etstock
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_marqmat
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_natmat
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_nouo
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_numserie
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		/// <summary>
		/// One of only two short properties, with mmat_puis. A value assigned from an int needs an
		/// explicit cast at the call site, and any conversion to short happens before
		/// SetSubModelValue sees it.
		/// </summary>
		public short mmat_numver
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public short mmat_puis
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public decimal mmat_pxstd
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_recalph
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_reffou
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_soc
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		/// <summary>
		/// This GUID and mmat_asucc_guid sit beside the string codes mmat_soc and mmat_succ. The
		/// class does not keep each GUID in step with its code, so a caller that changes one must
		/// set the other itself.
		/// </summary>
		public Guid mmat_asoc_guid
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_succ
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public Guid mmat_asucc_guid
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_tva
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
		public string mmat_typmat
		{
			get
			{
				return GetSubModelValue<mat_mat>();
			}
			set
			{
				SetSubModelValue<mat_mat>(value);
			}
		}
        /// <summary>
        /// Last property mapped to mat_mat. Everything from mfvn_guid onward targets the mat_fvn
        /// record instead.
        /// </summary>
        public string mmat_numparc
        {
            get
            {
                return GetSubModelValue<mat_mat>();
            }
            set
            {
                SetSubModelValue<mat_mat>(value);
            }
        }
        /// <summary>
        /// Identifier of the mat_fvn record, held separately from mmat_guid. Only mmat_guid is
        /// named as the group's GUID column in the class attribute.
        /// </summary>
        public Guid mfvn_guid
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        /// <summary>
        /// Both records expose a number column, here and in mmat_nummat. Writing one leaves the
        /// other unchanged, because each setter targets its own record.
        /// </summary>
        public int mfvn_nummat
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        /// <summary>
        /// The only nullable property in the group, so it can report that no mat_mat GUID is set.
        /// Nothing in this class copies mmat_guid into it or checks that the two match.
        /// </summary>
        public Guid? mfvn_mmat_guid
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_soc
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        /// <summary>
        /// Like the mat_mat dates, the mat_fvn dates through mfvn_dateexp are plain DateTime and
        /// cannot be null when read.
        /// </summary>
        public DateTime mfvn_datemin
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public DateTime mfvn_datectr
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_nogar
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public DateTime mfvn_dategar
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public DateTime mfvn_datexgar
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_nocer
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public DateTime mfvn_datexcer
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_noaccm
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public DateTime mfvn_dateaccm
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_cdcamp
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_codegar
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_nocarte
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        public string mfvn_typecarte
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        /// <summary>
        /// Goes to mat_fvn, like the card number and card type properties just above it, not to
        /// mat_mat.
        /// </summary>
        public DateTime mfvn_dateexp
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
        /// <summary>
        /// Last property of the group, read from and written to mat_fvn through the same generic
        /// helpers as every other mfvn_ property.
        /// </summary>
        public string mfvn_modele
        {
            get
            {
                return GetSubModelValue<mat_fvn>();
            }
            set
            {
                SetSubModelValue<mat_fvn>(value);
            }
        }
    }
}
