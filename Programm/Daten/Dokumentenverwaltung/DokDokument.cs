/*
 * Holds the metadata of one document in the document management system. A DokDokument is built
 * either value by value or by copying every value from an IEcoDmsDokument, and in the second case
 * that source object is kept afterwards. The guarded string properties ignore null assignments.
 * The validity properties compare the optional from and until dates with today's date. Instances
 * sort by descending DmsID, and a revision is raised by incrementing its last dot-separated
 * number. PfadHelfer resolves a path to its full form, adds the Windows long-path prefix once the
 * path reaches 260 characters, and checks whether a file exists at a path.
 */
using System;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

namespace Daten.Dokumentenverwaltung
{
    /// <summary>
    /// Abstraktionsklasse für den Umgang mit DMS-eDokumenten.
    /// </summary>
    public class DokDokument : IComparable<DokDokument>
    {
        #region INTERFACE IDokEitrag

        public WindowsControlLibrary.Belege.BelegTyp BelegTyp { get; set; }
        /// <summary>
        /// Only the IEcoDmsDokument constructor sets this; the value-by-value constructor leaves it
        /// unset.
        /// </summary>
        public IEcoDmsDokument EcoDmsDokument { get; set; }
        #endregion

        #region Felder

        /// <summary>
        /// These string fields start as empty strings and their property setters drop null, so
        /// their getters never return null.
        /// </summary>
        private string ansprechpartnername = "";
        private string belegnummer = "";
        private string beschreibung = "";
        private string computername = "";
        private string dateiname = "";
        private string dateityp = "";
        private string firma = "";
        private string hauptbelegnummer = "";
        private string kundennummer = "";
        private string rechnungsnummer = "";
        private string revision = "";
        private bool anzeigeGesperrt;
        /// <summary>
        /// Unlike the fields above, these two have no default and no null guard, so Dokumentart and
        /// Dokumentstatus can be null.
        /// </summary>
        private string dokumentart;
        private string dokumentstatus;
        public DateTime ÄnderungsdatumAnzeige;

        public string TempPfad = "";
        #endregion Felder

        #region Properties

        public DateTime Änderungsdatum { get; set; }

        public DateTime DatumArchiv { get; set; }

        public DateTime? BelegDatum { get; set; }

        public DateTime? GültigAbDatum { get; set; }

        public DateTime? GültigBisDatum { get; set; }
        public DateTime? WiedervorlageDatum { get; set; }

        public bool AnzeigeGesperrt
        {
            get => anzeigeGesperrt;
            set => anzeigeGesperrt = value;
        }

        public bool ERechnung { get; set; }
        public bool Geladen { get; set; }

        public bool Gelöscht { get; set; }

        /// <summary>
        /// True when today lies inside the optional validity range, with both ends inclusive and
        /// compared by date only. A missing bound, or one set to DateTime.MinValue, counts as open.
        /// Example: GültigAb today and GültigBis yesterday gives false, while both null gives true.
        /// </summary>
        public bool Gültig
        {
            get
            {
                //Wenn Gültig bis nicht gesetzt oder Ablaufdatum größer als jetziges Startdatum und
                //Wenn Gültig Ab nicht gesetzt öder Startdatum kleiner jetziges Startdatum
                if ((GültigBisDatum ?? DateTime.MinValue).Date == DateTime.MinValue ||
                    (GültigBisDatum ?? DateTime.MinValue).Date >= DateTime.Now.Date)
                {
                    // Reached only when the upper bound is open or not yet passed; the lower bound
                    // must then be open or already reached.
                    if ((GültigAbDatum ?? DateTime.MinValue).Date == DateTime.MinValue ||
                        (GültigAbDatum ?? DateTime.MinValue).Date <= DateTime.Now.Date)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// gibt an, ob das Gültig ab Datum in der Zukunft liegt ( Vergleich mit dem jetzigen Datum)
        /// </summary>
        public bool GültigAbInZukunft
        {
            // A null GültigAbDatum maps to DateTime.MinValue and so gives false.
            get => (GültigAbDatum ?? DateTime.MinValue).Date > DateTime.Now.Date;
        }
        public bool Inkonsistent { get; set; }

        public bool Original { get; set; }

        /// <summary>
        /// Datensaetz-ID
        /// </summary>
        public int DatensatzID { get; set; }

        /// <summary>
        /// ID der zugehörigen Dokumentart aus tabDokumentarten.
        /// </summary>
        public int DokartID { get; set; }

        /// <summary>
        /// ID des zugehörigen Dokumentstatus aus tabDokumentstatus.
        /// </summary>
        public int DokstatusID { get; set; }

        /// <summary>
        /// ID des von uns genutzten DMS-Dokumentes.
        /// </summary>
        public int DmsID { get; set; }

        public int FolgeDmsID { get; set; }
        public int KlassifizierungsdokumentID { get; set; }

        public int StartDmsID { get; set; }

        public int UnterordnerID { get; set; }

        public int VorgängerDmsID { get; set; }

        public long DateigrößeBytes { get; set; }

        public string Ansprechpartnername
        {
            get => ansprechpartnername;
            // A null value is ignored and the previous value is kept; every guarded string setter
            // below follows the same rule.
            set
            {
                if (value != null)
                {
                    ansprechpartnername = value;
                }
            }
        }

        public string Belegnummer
        {
            get => belegnummer;
            set
            {
                if (value != null)
                {
                    belegnummer = value;
                }
            }
        }

        public string Beschreibung
        {
            get => beschreibung;
            set
            {
                if (value != null)
                {
                    beschreibung = value;
                }
            }
        }

        public string Computername
        {
            get => computername;
            set
            {
                if (value != null)
                {
                    computername = value;
                }
            }
        }

        public string Dateiname
        {
            get => dateiname;
            set
            {
                if (value != null)
                {
                    dateiname = value;
                }
            }
        }

        public string Dateityp
        {
            get => dateityp;
            set
            {
                if (value != null)
                {
                    dateityp = value;
                }
            }
        }

        /// <summary>
        /// Has no null guard and no default, so it can be null.
        /// </summary>
        public string DatensatzNummer { get; set; }
        public string Dokumentart
        {
            get => dokumentart;
            set => dokumentart = value;
        }

        public string Dokumentstatus
        {
            get => dokumentstatus;
            set => dokumentstatus = value;
        }

        public string Firma
        {
            get => firma;
            set
            {
                if (value != null)
                {
                    firma = value;
                }
            }
        }

        public string Hauptbelegnummer
        {
            get => hauptbelegnummer;
            set
            {
                if (value != null)
                {
                    hauptbelegnummer = value;
                }
            }
        }

        public string Kundennummer
        {
            get => kundennummer;
            set
            {
                if (value != null)
                {
                    kundennummer = value;
                }
            }
        }

        public string Rechnungsnummer
        {
            get => rechnungsnummer;
            set
            {
                if (value != null)
                {
                    rechnungsnummer = value;
                }
            }
        }

        public string Revision
        {
            get => revision;
            set
            {
                if (value != null)
                {
                    revision = value;
                }
            }
        }

        #endregion Properties

        #region Konstruktoren

        /// <summary>
        /// Passes every value of the given IEcoDmsDokument to the main constructor, then keeps the
        /// reference in EcoDmsDokument. A null argument throws NullReferenceException while the
        /// arguments are being read.
        /// </summary>
        public DokDokument(IEcoDmsDokument Ecodok)
            : this(Ecodok.DmsID, Ecodok.Dateiname, Ecodok.Änderungsdatum, Ecodok.GültigAbDatum,
                  Ecodok.GültigBisDatum, Ecodok.DateiTyp, Ecodok.Dateigröße, Ecodok.ComputerName,
                  Ecodok.DatumArchiv, Ecodok.DatensatzID, Ecodok.KlassifizierungsdokumentID,
                  Ecodok.WiedervorlageDatum, Ecodok.Beschreibung,
                  Ecodok.DokartID,
                  Ecodok.BelegDatum, Ecodok.Original,
                  Ecodok.DokstatusID, Ecodok.Belegnummer,
                  Ecodok.Firma, Ecodok.Kundennummer,
                  Ecodok.Ansprechpartnername,
                  Ecodok.Rechnungsnummer,
                  Ecodok.Revision, Ecodok.Hauptbelegnummer,
                  Ecodok.Dokumentart, Ecodok.Dokumentstatus,
                  Ecodok.UnterordnerID, Ecodok.DatensatzNummer,
                  Ecodok.FolgeDmsID,
                  Ecodok.ERechnung,Ecodok.Belegtyp)
        {
            EcoDmsDokument = Ecodok;
        }

        /// <summary>
        /// Assigns each value through its property, so null strings for the guarded properties
        /// leave them as empty strings. StartDmsID, VorgängerDmsID, Geladen, Gelöscht, Inkonsistent
        /// and AnzeigeGesperrt are not set here and keep their type defaults.
        /// </summary>
        public DokDokument(int DMSID, string Dateiname, DateTime GeändertAm, DateTime? GültigAb, DateTime? GültigBis,
            string Dateityp, long DateigrößeBytes, string Computername, DateTime Archivdatum, int DatensatzID,
            int KlassifizierungsdokumentID, DateTime? WiedervorlageDatum, string Beschreibung, int DokartID,
            DateTime? BelegDatum,
            bool Original, int DokstatusID,
            string Belegnummer, string Firma, string Kundennummer, string Name, string Rechnungsnummer,
            string Revision, string Hauptbelegnummer, string Dokart, string Dokstatus, int UnterordnerID,
            string DatensatzNummer, int FolgeDMSID, bool ERechnung, WindowsControlLibrary.Belege.BelegTyp Belegtyp, IEcoDmsDokument Ecodok = null)
        {
            DmsID = DMSID;
            this.Dateiname = Dateiname;
            Änderungsdatum = GeändertAm;
            GültigAbDatum = GültigAb;
            GültigBisDatum = GültigBis;
            this.Dateityp = Dateityp;
            this.DateigrößeBytes = DateigrößeBytes;
            this.Computername = Computername;
            this.Beschreibung = Beschreibung;
            DatumArchiv = Archivdatum;
            this.DatensatzID = DatensatzID;
            this.KlassifizierungsdokumentID = KlassifizierungsdokumentID;
            this.WiedervorlageDatum = WiedervorlageDatum;
            this.DokartID = DokartID;
            this.BelegDatum = BelegDatum;
            this.Original = Original;
            this.DokstatusID = DokstatusID;
            this.Belegnummer = Belegnummer;
            this.Firma = Firma;
            this.Kundennummer = Kundennummer;
            // The parameter Name is stored as the contact person's name.
            Ansprechpartnername = Name;
            this.Rechnungsnummer = Rechnungsnummer;
            this.Revision = Revision;
            this.Hauptbelegnummer = Hauptbelegnummer;

            Dokumentart = Dokart;
            Dokumentstatus = Dokstatus;

            this.UnterordnerID = UnterordnerID;
            this.DatensatzNummer = DatensatzNummer;
            FolgeDmsID = FolgeDMSID;
            this.ERechnung = ERechnung;
            BelegTyp = Belegtyp;
        }

        #endregion Konstruktoren

        #region Methoden

        /// <summary>
        /// Orders by descending DmsID: when this instance has the larger DmsID it returns -1, so
        /// sorting with this method puts DmsID 30 before DmsID 12. Equal DmsIDs give 0.
        /// </summary>
        public int CompareTo(DokDokument Anderes)
        {
            // A null argument returns -1.
            if (Anderes == null)
            {
                return -1;
            }

            // With no operator overload in this class, == compares references, so the same
            // instance gives 0 before the DmsIDs are looked at.
            if (Anderes == this)
            {
                return 0;
            }

            if (Anderes.DmsID < DmsID)
            {
                return -1;
            }

            if (Anderes.DmsID > DmsID)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Erhöht die Revisionsnummer eine Stufe
        /// </summary>
        public void RevisionErhöhen()
        {
            // Revision is never null through its setter. An empty revision or a non-numeric last
            // part still makes int.Parse throw FormatException.
            Revision = Revisionerhöhen(Revision);
        }


        #region STATICS

        /// <summary>
        /// erhöht die Revisionsstufe eines Dokumentes und gibt diese aus
        /// </summary>
        /// <param name="Revision"></param>
        /// <returns></returns>
        public static string Revisionerhöhen(string Revision)
        {
            string Hoch1 = "";
            // Splits on dots and rebuilds the string part by part, incrementing only the last
            // part: "3" becomes "4" and "1.2" becomes "1.3". Leading zeros are lost in the
            // increment, so "1.09" becomes "1.10". A null argument throws NullReferenceException
            // at Split.
            string[] Hoch2 = Revision.Split('.');
            for (int i = 0; i < Hoch2.Length; i++)
            {
                if (i == 0)
                {
                    if (Hoch2.Length == 1)
                    {
                        // With a single part, the whole revision is the number to increment.
                        Hoch1 = (int.Parse(Hoch2[i]) + 1).ToString();
                    }
                    else
                    {
                        // The dot is added after every part but the last.
                        Hoch1 = Hoch2[i] + ".";
                    }
                }
                else if (i == Hoch2.Length - 1)
                {
                    // The last of several parts is incremented and appended after the parts
                    // already collected with their dots.
                    Hoch1 = Hoch1 + (int.Parse(Hoch2[i]) + 1).ToString();
                }
                else
                {
                    // Middle parts keep their dot, so "1.2.3" becomes "1.2.4".
                    Hoch1 = Hoch1 + Hoch2[i] + ".";
                }
            }

            return Hoch1;
        }

        #endregion STATICS

        #endregion Methoden
    }

    /// <summary>
    /// Hilfsklasse für Dateipfade unter Windows: Umgeht MAX_PATH-Einschränkung (260 Zeichen)
    /// und bietet Methoden zur Prüfung der Dateiexistenz.
    /// </summary>
    public static class PfadHelfer
    {
        /// <summary>
        /// Prüft, ob eine Datei unter dem gegebenen Pfad existiert.
        /// </summary>
        /// <param name="SichererPfad"> ein sicherer Pfad, nicht überlaufend</param>
        /// <returns></returns>
        public static bool DateiExistiert(string SichererPfad)
        {
            // File.Exists returns false instead of throwing for null, invalid or inaccessible
            // paths, so false does not by itself mean the file is absent.
            return System.IO.File.Exists(SichererPfad);
        }

        /// <summary>
        /// Wandelt einen Pfad in einen unter Windows sicheren Pfad um, 
        /// inklusive Handling für lange Pfade (> 260 Zeichen).
        /// </summary>
        /// <param name="Pfad">Der ursprüngliche Pfad (kann relativ oder ohne \\?\\-Prefix sein).</param>
        /// <returns>Sicherer Pfad (mit langem Pfad-Prefix bei Bedarf).</returns>
        public static string SichererPfad(string Pfad)
        {
            // Null, empty and whitespace-only paths are rejected here, before FileInfo resolves a
            // relative path against the current directory.
            if (string.IsNullOrWhiteSpace(Pfad))
            {
                throw new ArgumentException("Pfad ist leer oder ungültig.");
            }

            // Vollständigen Pfad ermitteln
            var fullPath = new System.IO.FileInfo(Pfad).FullName;

            // Kein weiterer Prefix nötig wenn bereits einer vorhanden ist
            if (fullPath.StartsWith(@"\\?\"))
            {
                // An already prefixed path is returned unchanged. This check must come before the
                // UNC check, because such paths also start with two backslashes.
                return fullPath;
            }

            // Lange Pfade ab 260 Zeichen mit dem Prefix für lange Pfade versehen
            if (fullPath.Length >= 260)
            {
                // UNC paths take the form \\?\UNC\ followed by the path without its two leading
                // backslashes, e.g. \\server\share\x becomes \\?\UNC\server\share\x.
                if (fullPath.StartsWith(@"\\"))
                {
                    return @"\\?\UNC\" + fullPath.Substring(2);
                }
                // A local path such as C:\data\... just gets \\?\ in front.
                return @"\\?\" + fullPath;
            }

            // Ansonsten einfach den normalisierten Pfad zurückgeben
            return fullPath;
        }
    }
}
