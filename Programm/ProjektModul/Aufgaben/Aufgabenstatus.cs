/*
 * Defines a configurable task status stored in aufgabenstatus and kept in a shared table cache.
 * Besides a localized name and description, it holds bitmasks of Zielgruppe bits. These say who is
 * notified on a status change or comment, and who may edit, view or set the status. Several
 * boolean options are packed into the single eOptionen column. A new status gets default masks and
 * a sort position after all existing ones, and LoadFieldsRaw and GetSaveParameter must agree on
 * the eOptionen bit values.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System.Linq;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Misc = WindowsControlLibrary.Misc;
using System.Windows.Forms;
using PersonalModul;

namespace ProjektModul.Aufgaben
{
    public class Aufgabenstatus : Datensatz
    {
        /// <summary>
        /// Definition must exist before the cache built on it is created; both are assigned only
        /// here.
        /// </summary>
        static Aufgabenstatus()
        {
            Definition = new TableDefinition<Aufgabenstatus>("aufgabenstatus", "AufgabenstatusID", (id, load) => new Aufgabenstatus(id, load), 
                                                             Sprachtools.Translate("Aufgabenstatus"));
            Cache = new TableCache<Aufgabenstatus>(Definition);
        }
        
        public Aufgabenstatus() : base(null)
        {
            // Places the new status after the highest existing position. With no statuses,
            // DefaultIfEmpty yields 0, so the first status gets 1; with positions 1, 2 and 5, the
            // new one gets 6.
            Sortierposition = Cache.LoadAll().Select(s => s.Sortierposition).DefaultIfEmpty().Max() + 1;
            // By default, only the task's responsible person is notified about status changes and
            // comments.
            StatusBenachrichtigungAn = Zielgruppe.Verantwortlicher.Bit;
            KommentarBenachrichtigungAn = Zielgruppe.Verantwortlicher.Bit;
            // Editing and setting the status default to the responsible person and all superiors;
            // viewing also includes the task's resources.
            BearbeitenVon = Zielgruppe.Verantwortlicher.Bit | Zielgruppe.OberaufgabeVerantwortlicher.Bit | Zielgruppe.ProjektVerantwortlicher.Bit | Zielgruppe.AlleÜbergeordneteVerantwortliche.Bit;
            EinsehenVon = Zielgruppe.Verantwortlicher.Bit | Zielgruppe.OberaufgabeVerantwortlicher.Bit | Zielgruppe.ProjektVerantwortlicher.Bit | Zielgruppe.AlleÜbergeordneteVerantwortliche.Bit | Zielgruppe.Ressourcen.Bit;
            StatusSetzenVon = Zielgruppe.Verantwortlicher.Bit | Zielgruppe.OberaufgabeVerantwortlicher.Bit | Zielgruppe.ProjektVerantwortlicher.Bit | Zielgruppe.AlleÜbergeordneteVerantwortliche.Bit;
            IsAktiv = true;
        }

        public Aufgabenstatus(int ID, bool Load = true)
            : base(ID, Load, null)
        {
            
        }

        /// <summary>
        /// Name and description are held as ZJson built for the current user's IsoCode. The
        /// properties read and write through it, and its JSON text is what gets stored.
        /// </summary>
        private ZJson jsonBezeichnung = new ZJson(User.Current.IsoCode);
        public string Bezeichnung { get => jsonBezeichnung.GetString(); set => jsonBezeichnung.SetString(value); }

        private ZJson jsonBeschreibung = new ZJson(User.Current.IsoCode);
        public string Beschreibung { get => jsonBeschreibung.GetString(); set => jsonBeschreibung.SetString(value); }

        /// <summary>
        /// Zielgruppe bitmasks tested with HasFlag; KommentarBenachrichtigungAn is copied into each
        /// new Aufgabenkommentar as its recipient mask.
        /// </summary>
        public int StatusBenachrichtigungAn { get; set; }
        public int KommentarBenachrichtigungAn { get; set; }
        public int BearbeitenVon { get; set; }
        public int EinsehenVon { get; set; }
        public int StatusSetzenVon { get; set; }
        public bool AufgabeGeschlossen { get; set; }
        /// <summary>
        /// These flags have no columns of their own and are stored only as bits of eOptionen.
        /// </summary>
        public bool StatusBenachrichtigungNurUnteraufgabenGeschlossen { get; set; }
        public bool StatusBenachrichtigungNurAbschlussÜberschritten { get; set; }
        public bool StatusBenachrichtigungNurStartzeitÜberschritten { get; set; }
        public bool StatusBenachrichtigungNurProjektstartÜberschritten { get; set; }
        public bool KommentarAnfordern { get; set; }
        public bool IsAktiv { get; set; }
        public int Sortierposition { get; set; }

        public static TableDefinition<Aufgabenstatus> Definition { get; }
        public static TableCache<Aufgabenstatus> Cache { get; }

        public override TableDefinition TableDefinition => Definition;

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // eOptionen bit layout: 1 closed, 2 only when subtasks are closed, 4 completion
            // exceeded, 8 request a comment, 16 active, 32 start time exceeded, 64 project start
            // exceeded.
            var optionen = rd.GetInt32("eOptionen");

            // The stored text replaces the ZJson instances created by the field initializers.
            jsonBezeichnung = new ZJson(user.IsoCode, rd.GetString("aBezeichnung"));
            jsonBeschreibung = new ZJson(user.IsoCode, rd.GetString("aBeschreibung"));
            Sortierposition = rd.GetInt32("Sortierposition");
            StatusBenachrichtigungAn = rd.GetInt32("eStatusBenachrichtigungAn");
            KommentarBenachrichtigungAn = rd.GetInt32("eKommentarBenachrichtigungAn");
            BearbeitenVon = rd.GetInt32("eBearbeitenVon");
            EinsehenVon = rd.GetInt32("eEinsehenVon");
            StatusSetzenVon = rd.GetInt32("eStatusSetzenVon");
            AufgabeGeschlossen = Misc.Util.HasFlag(optionen, 1);
            StatusBenachrichtigungNurUnteraufgabenGeschlossen = Misc.Util.HasFlag(optionen, 2);
            StatusBenachrichtigungNurAbschlussÜberschritten = Misc.Util.HasFlag(optionen, 4);
            StatusBenachrichtigungNurStartzeitÜberschritten = Misc.Util.HasFlag(optionen, 32);
            StatusBenachrichtigungNurProjektstartÜberschritten = Misc.Util.HasFlag(optionen, 64);
            KommentarAnfordern = Misc.Util.HasFlag(optionen, 8);
            IsAktiv = Misc.Util.HasFlag(optionen, 16);
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Packs the booleans back using the same bits read in LoadFieldsRaw; for example, a
            // closed, active status with no other option set stores 1 | 16 = 17.
            return new Parameter[]
            {
                new Parameter("aBezeichnung", jsonBezeichnung.JSON),
                new Parameter("aBeschreibung", jsonBeschreibung.JSON),
                new Parameter("Sortierposition", Sortierposition),
                new Parameter("eStatusBenachrichtigungAn", StatusBenachrichtigungAn),
                new Parameter("eKommentarBenachrichtigungAn", KommentarBenachrichtigungAn),
                new Parameter("eBearbeitenVon", BearbeitenVon),
                new Parameter("eEinsehenVon", EinsehenVon),
                new Parameter("eStatusSetzenVon", StatusSetzenVon),
                new Parameter("eOptionen", (AufgabeGeschlossen ? 1 : 0) | 
                                           (StatusBenachrichtigungNurUnteraufgabenGeschlossen ? 2 : 0) | 
                                           (StatusBenachrichtigungNurAbschlussÜberschritten ? 4 : 0) | 
                                           (StatusBenachrichtigungNurStartzeitÜberschritten ? 32 : 0) | 
                                           (StatusBenachrichtigungNurProjektstartÜberschritten ? 64 : 0) | 
                                           (KommentarAnfordern ? 8 : 0) | 
                                           (IsAktiv ? 16 : 0)),
            };
        }
    }
}
