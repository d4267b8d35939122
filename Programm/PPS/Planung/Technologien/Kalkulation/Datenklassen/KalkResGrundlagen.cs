/*
 * Holds one resource line of a work-step costing basis: its type, whether it sets up or processes,
 * and per-minute setup, processing and fixed costs. LoadFieldsRaw fills a record from a data
 * reader, and GetSaveParameter writes the same columns back. ToString renders one cost line,
 * either for setup or for processing. It converts the given time and turns the per-minute rates
 * into per-second ones, printed by print_currency_value, which adds decimal places for very small
 * rates.
 */
using System;
using System.Data.SqlClient;

using System.Xml.XPath;
using Table = DatabaseLibrary.Dal.Table;
using TableDefinition = WindowsControlLibrary.Base.Helper.TableDefinition;
using Fenvito.Dal;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using Schema = Fenvito.Dal.Schema;
namespace PPS.Planung.Technologien.Kalkulation.Datenklassen
{
    /// <summary>
    /// Resource costing basis row owned by a KalkAGGrundlagen parent.
    /// </summary>
    public class KalkResGrundlagen : Datensatz
    {
        #region Fields




        private string bezeichnung = "";
        private string nummer = "";


        #endregion Fields


        #region Properties
        /// <summary>
        /// KostenRüsten, KostenBearbeiten and AnzahlRessourcen are neither saved nor loaded here,
        /// so they only hold values set by callers.
        /// </summary>
        private decimal kostenRüsten;
        private decimal kostenBearbeiten;
        private FapTyp resTyp;
        private bool isRüster;
        private bool isBearbeiter;
        /// <summary>
        /// Rates per minute, as the column names fpKostenTaMin and fpKostenTsMin show; ToString
        /// divides them by 60 to get per-second rates.
        /// </summary>
        private decimal kostenTA;
        private decimal kostenTS;
        private decimal kostenFix;
        private int anzahlRessourcen;
        private int kalkAGGrundlagenID;
        public decimal KostenRüsten
        {
            get { return kostenRüsten; }
            set { kostenRüsten = value; }
        }

        public decimal KostenBearbeiten
        {
            get { return kostenBearbeiten; }
            set { kostenBearbeiten = value; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }


        public string Nummer
        {
            get { return nummer; }
            set { nummer = value; }
        }


        public FapTyp RessourcenTyp
        {
            get { return resTyp; }
            set { resTyp = value; }
        }

        public bool IsRüster
        {
            get { return isRüster; }
            set { isRüster = value; }
        }

        public bool IsBearbeiter
        {
            get { return isBearbeiter; }
            set { isBearbeiter = value; }
        }

        public decimal KostenTA
        {
            get { return kostenTA; }
            set { kostenTA = value; }
        }

        public decimal KostenTS
        {
            get { return kostenTS; }
            set { kostenTS = value; }
        }

        public decimal KostenFix
        {
            get { return kostenFix; }
            set { kostenFix = value; }
        }

        public int AnzahlRessourcen
        {
            get { return anzahlRessourcen; }
            set { anzahlRessourcen = value; }
        }

        public int KalkAGGrundlagenID
        {
            get { return kalkAGGrundlagenID; }
            set { kalkAGGrundlagenID = value; }
        }

        #endregion Properties

        #region Overrides

        public override TableDefinition TableDefinition { get; } = new TableDefinition(Schema.Tables.Kalkresgrundlagen, Sprachtools.Translate("Ressourcenkalkulationgrundlage"), null, null);

        #endregion

        /// <summary>
        /// Not among the saved or loaded columns.
        /// </summary>
        public bool Nachkalkuliert = false;


        #region Contructors
        private WindowsControlLibrary.Benutzerverwaltung.User user;
        /// <summary>
        /// Each constructor keeps the logged-in user when there is one; otherwise user stays null.
        /// </summary>
        public KalkResGrundlagen(KalkAGGrundlagen parent) : base(parent)
        {
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        }

        public KalkResGrundlagen(KalkAGGrundlagen parent, int ID) : base(ID, true, parent)
        {
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        }

        public KalkResGrundlagen(KalkAGGrundlagen parent, int id, IDataReaderEx rd) : base(rd, id, parent)
        {
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        }
        #endregion

        #region Database Interaction

        /// <summary>
        /// Names match the columns that LoadFieldsRaw reads; resTyp must be set, because its ID is
        /// read.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]{
                              new Parameter("aBezeichnung", bezeichnung),
                              new Parameter("aNummer", nummer),
                              new Parameter("eTyp", resTyp.ID),
                              new Parameter("bRuesten", isRüster),
                              new Parameter("bBearbeitung", isBearbeiter),
                              new Parameter("fpKostenTaMin", kostenTA),
                              new Parameter("fpKostenTsMin", kostenTS),
                              new Parameter("fpKostenFix", kostenFix),
                              new Parameter("kalkAGGrundlagenID", kalkAGGrundlagenID)
                        };
        }

        /// <summary>
        /// Sets values through the properties, which store them unchanged; eTyp is turned back into
        /// a FapTyp.
        /// </summary>
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            this.Bezeichnung = rd.GetString("aBezeichnung");
            this.Nummer = rd.GetString("aNummer");
            this.RessourcenTyp = FapTyp.GetByID(rd.GetInt32("eTyp"));
            this.IsRüster = rd.GetBoolean("bRuesten");
            this.IsBearbeiter = rd.GetBoolean("bBearbeitung");
            this.KostenTA = rd.GetDecimal("fpKostenTaMin");
            this.KostenTS = rd.GetDecimal("fpKostenTsMin");
            this.KostenFix = rd.GetDecimal("fpKostenFix");
            this.KalkAGGrundlagenID = rd.GetInt32("kalkAGGrundlagenID");
        }
        #endregion Database Interaction

        private static string print_currency_value(decimal wert)
        {
            /* print a numeric value with at least four decimal places,
               but if the decimal places are greater than zero, add more decimal sign places as necessary */
            int p = 4;
            // Example: 0.00003 is below 0.0001, so p becomes 5 and div becomes 0.00001. The value
            // is not below that, so the loop stops and it prints with five decimals. Zero ends the
            // loop at once and keeps four.
            for (decimal div = 0.0001M; wert != 0 && (Math.Abs(wert) < div); div = div / 10)
                p++;

            return wert.ToString("n" + p.ToString());
        }

        /// <summary>
        /// Converts taORts to unit 11 and shows it with four decimals. With rüst, it multiplies by
        /// kostenTA / 60. Otherwise it multiplies by KostenTS / 60 and mengeAGSoll runs, then adds
        /// KostenFix, using the installation's PPS decimal places. The currency text is WKZ, or
        /// Kurzbez when WKZ is empty.
        /// </summary>
        public string ToString(WertEinheit taORts, bool rüst, decimal mengeAGSoll)
        {
            string tempName;
            if (rüst)
            {
                // Dividing the per-minute rate by 60 gives the per-second rate labelled "/s"; e.g.
                // 3 per minute prints as 0.0500.
                tempName = Sprachtools.Translate("Kosten TS: ") + (taORts.Convert(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(11))).ToString("n4") + " * "
                           + print_currency_value(this.kostenTA / 60)
                           + " " + (Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez)
                           + "/s";
            }
            else
            {
                tempName = Sprachtools.Translate("Kosten TP: ") + (taORts.Convert(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(11))).ToString("n4") + " * "
                    + print_currency_value(this.KostenTS / 60)
                    + " " + (Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez)
                    + "/s * "
                    + mengeAGSoll.ToString("n" + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString())
                    + Sprachtools.Translate(" Durchläufe + ")
                    + KostenFix.ToString("n" + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS.ToString())
                    + " "
                    + (Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez);
            }
            return tempName;
        }
    }


}
