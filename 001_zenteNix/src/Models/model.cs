using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System.Xml.Serialization;

namespace zenteNix.Models
{
    [GuidColumn("cres_guid", null)]
    [IsDeletableColumn("cres_is_deletable", null)]
    public class cli_res : BaseModel
    {
        [SQLite.Net.Attributes.PrimaryKey]
        [NotNull]
        public System.Guid cres_guid
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [NotNull]
        [Default(0)]
        public System.Boolean cres_is_deletable
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        [Indexed]
        [NotNull]
        [IsIDForI80]
        public System.Int32 cres_numcli
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        public System.Nullable<System.Guid> cres_cbse_guid
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [ForeignKeyJoin(typeof(cli_bse), "cli_bse.cbse_numcli = cli_res.cres_numcli", null, false, false)]
        public System.Nullable<System.Int32> cres_cbse_rowid
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [NotNull]
        [IsIDForI80]
        public System.Int32 cres_numresp
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [Indexed]
        [MaxLength(30)]
        public System.String cres_nomresp
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(30)]
        public System.String cres_prenom
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(6)]
        public System.String cres_fonction
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(30)]
        public System.String cres_adr1
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(30)]
        public System.String cres_adr2
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(30)]
        public System.String cres_nomcom
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(9)]
        public System.String cres_ptt
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(30)]
        public System.String cres_bureauptt
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(3)]
        public System.String cres_pays
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        public System.Double cres_longitude
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        public System.Double cres_latitude
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [Indexed]
        [MaxLength(18)]
        public System.String cres_tel
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [Indexed]
        [MaxLength(18)]
        public System.String cres_telvoit
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [Indexed]
        [MaxLength(18)]
        public System.String cres_teldom
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(18)]
        public System.String cres_fax
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(4)]
        public System.String cres_titre
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        public System.Int16 cres_actprev
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(4)]
        public System.String cres_activite
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(6)]
        public System.String cres_critere1
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(6)]
        public System.String cres_critere2
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        [MaxLength(500)]
        public System.String cres_notes
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        public System.String cres_adrem
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
    }
    [DisableLog()]
    [GuidColumn("LogGuid", null)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "https://norsarix/")]
    public class DefferedLog : Log
    {
    }
}
