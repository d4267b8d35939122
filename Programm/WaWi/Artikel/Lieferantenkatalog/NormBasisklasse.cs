/*
 * Holds a supplier catalog in memory as a list of article records, with one record selected at a
 * time and read through the nested Data view. Derived format classes fill the list through Add and
 * the protected header fields, and override the virtual hooks. In this class those hooks return
 * false, null or '\0' and ignore set values. SetCurrentIndex points the private struktur field at
 * a list entry, and every Data property reads from that entry, so callers select a record before
 * reading its values. Delete_All resets header fields, errors and the list, then hands over to the
 * derived delete_all.
 */
namespace WaWi.Artikel.Lieferantenkatalog
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public abstract class NormBasisklasse
    {
        /// <summary>
        /// View onto the selected record. It keeps a reference back to this instance, so it follows
        /// later SetCurrentIndex calls without being recreated.
        /// </summary>
        public Data Daten;
        /// <summary>
        /// Message list that Delete_All empties; nothing in this class adds to it.
        /// </summary>
        public ArrayList Error = new ArrayList();
        /// <summary>
        /// Records in the order Add received them. Add accepts only Klasse_Daten, which is why
        /// SetCurrentIndex can cast entries back without a type check.
        /// </summary>
        private IList DatenListe = new ArrayList();
        protected uint anzahlArtikel;
        protected string datum;
        protected string info;
        protected ProgressBar progressbar = new ProgressBar();
        protected string rabattdatum;
        /// <summary>
        /// Record that every Data property reads from; it is replaced only by SetCurrentIndex.
        /// </summary>
        private Klasse_Daten struktur;
        protected byte version;
        protected string währung;

        public NormBasisklasse()
        {
            // Starting with an empty record makes Data properties return null or zero, rather than
            // fail, before any record is selected.
            this.Daten = new Data(this);
            this.struktur = new Klasse_Daten();
        }

        protected void Add(Klasse_Daten Objekt)
        {
            this.DatenListe.Add(Objekt);
        }

        /// <summary>
        /// Returns false and leaves the list unchanged for an index outside 0..Count-1. On success
        /// later entries move down one place: with three records, deleting index 0 makes the former
        /// index 1 the new index 0. The selected record in struktur stays as it was.
        /// </summary>
        public bool Delete(int Index)
        {
            if ((Index < 0) || (Index >= this.DatenListe.Count))
            {
                return false;
            }
            this.DatenListe.RemoveAt(Index);
            return true;
        }

        /// <summary>
        /// Cleanup hook for derived classes; Delete_All calls it last, after the base state is
        /// already reset.
        /// </summary>
        protected abstract void delete_all();
        public virtual void Delete_S_Daten()
        {
        }

        /// <summary>
        /// Resets header values, errors and the record list. struktur is not reset, so Data keeps
        /// returning the last selected record until SetCurrentIndex is called again.
        /// </summary>
        public void Delete_All()
        {
            this.anzahlArtikel = 0;
            this.version = 0;
            this.datum = null;
            this.rabattdatum = null;
            this.währung = null;
            this.info = null;
            this.Error.Clear();
            this.DatenListe.Clear();
            this.delete_all();
        }

        /// <summary>
        /// Implemented by each format; no code in this class calls it.
        /// </summary>
        public abstract bool FileName(string FileName);
        /// <summary>
        /// Base versions do nothing or return false until a format overrides them.
        /// </summary>
        public virtual void get_S_Daten(ArrayList Alt, ArrayList Neu)
        {
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null.
        /// </summary>
        public virtual IList<KürzelStruct> getKürzelList()
        {
            return null;
        }

        public virtual bool laden_R_Daten(string FileName)
        {
            return false;
        }

        public virtual bool laden_S_Daten(string FileName)
        {
            return false;
        }

        /// <summary>
        /// Builds a small window centred on screen with a fixed tool border and no control box,
        /// holding one bar whose Maximum is Anzahl. A negative Anzahl makes the Maximum setter
        /// throw. The form is shown non-modally and is never closed here, so the caller works with
        /// the returned bar and can reach the window through its Parent. The form is 0xd5 by 0x2b
        /// pixels (213 by 43), and the bar is 207 by 20 at the top left.
        /// </summary>
        protected ProgressBar progress(string Fenstername, int Anzahl)
        {
            Form form;
            ProgressBar bar;
            (form = new Form()).Size = new System.Drawing.Size(0xd5, 0x2b);
            (bar = new ProgressBar()).Parent = form;
            bar.Width = 0xcf;
            bar.Height = 20;
            bar.Location = new System.Drawing.Point(0, 0);
            bar.Maximum = Anzahl;
            bar.Visible = true;
            form.Text = Fenstername;
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ControlBox = false;
            form.Show();
            return bar;
        }

        /// <summary>
        /// Selects which record Data reads. An index outside 0..Count-1, for example 5 with five
        /// records, returns false and keeps the previous selection.
        /// </summary>
        public bool SetCurrentIndex(int Index)
        {
            if ((Index >= this.DatenListe.Count) || (Index < 0))
            {
                return false;
            }
            // Stores a reference to the list entry, not a copy, so later changes to that entry
            // show up in Data at once.
            this.struktur = (Klasse_Daten) this.DatenListe[Index];
            return true;
        }

        /// <summary>
        /// Base versions of these format hooks do nothing or return false.
        /// </summary>
        public virtual void setAllListen(bool[] EinfachMehrfach, string[] Sätze, bool Preisformat, bool Rabattformat)
        {
        }

        protected abstract void TestAufZahl(ref string Text, byte Meldung);
        public virtual bool TestSatzdefinition(List<DatenSatz> Zeilen, RichTextBox RT, char Trennzeichen, bool Satztypenverwenden)
        {
            return false;
        }

        public virtual bool TestSatzdefinition(string Zeile, bool Vorkommen, RichTextBox RT, char Trennzeichen, bool Satztypenverwenden, bool Fehlermeldung)
        {
            return false;
        }

        public string Datum
        {
            get
            {
                return this.datum;
            }
        }

        /// <summary>
        /// These flags return false unless a format overrides them; the empty setters discard any
        /// value.
        /// </summary>
        public virtual bool R_Daten_vorhanden
        {
            get
            {
                return false;
            }
        }

        public virtual bool S_Daten_vorhanden
        {
            get
            {
                return false;
            }
        }

        public virtual bool SatztypenVerwenden
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual bool T_DatenWarnung
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public byte Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// These marker characters return '\0' unless a format overrides them, and the Trennzeichen
        /// setter here ignores its value.
        /// </summary>
        public virtual char KennungKürzel
        {
            get
            {
                return '\0';
            }
        }

        public virtual char KennungSatztyp
        {
            get
            {
                return '\0';
            }
        }

        public virtual char KennungVerweis
        {
            get
            {
                return '\0';
            }
        }

        public virtual char Trennzeichen
        {
            get
            {
                return '\0';
            }
            set
            {
            }
        }

        public string Info
        {
            get
            {
                return this.info;
            }
        }

        public string Rabattdatum
        {
            get
            {
                return this.rabattdatum;
            }
            set
            {
                this.rabattdatum = value;
            }
        }

        public string Währung
        {
            get
            {
                return this.währung;
            }
        }

        public uint AnzahlArtikel
        {
            get
            {
                return this.anzahlArtikel;
            }
        }

        /// <summary>
        /// Read-only view. Each property looks up the outer instance's current record at call time,
        /// so nothing is cached and values change after SetCurrentIndex.
        /// </summary>
        public class Data
        {
            private NormBasisklasse struktur;

            public Data(NormBasisklasse Normbasis)
            {
                this.struktur = Normbasis;
            }

            public string AArtikelnummer
            {
                get
                {
                    return this.struktur.struktur.aartikelnummer;
                }
            }

            public string Artikelnummer
            {
                get
                {
                    return this.struktur.struktur.artikelnummer;
                }
            }

            public string Baum
            {
                get
                {
                    return this.struktur.struktur.baum;
                }
            }

            public string EAN_Nummer
            {
                get
                {
                    return this.struktur.struktur.eanNummer;
                }
            }

            public string Einheit
            {
                get
                {
                    return this.struktur.struktur.einheit;
                }
            }

            public string Herstellernummer
            {
                get
                {
                    return this.struktur.struktur.herstellernummer;
                }
            }

            public string HerstellernummerZephir
            {
                get
                {
                    return this.struktur.struktur.herstellernummerZephir;
                }
            }

            public string Katalogseite
            {
                get
                {
                    return this.struktur.struktur.katalogseite;
                }
            }

            public int Kostenart
            {
                get
                {
                    return this.struktur.struktur.kostenart;
                }
            }

            public string Kürzel_Referenznummer
            {
                get
                {
                    return this.struktur.struktur.kürzel_referenznummer;
                }
            }

            public string Kurztext1
            {
                get
                {
                    return this.struktur.struktur.kurztext1;
                }
            }

            public string Kurztext2
            {
                get
                {
                    return this.struktur.struktur.kurztext2;
                }
            }

            public string Langtext
            {
                get
                {
                    return this.struktur.struktur.langtext;
                }
            }

            public string Matchcode
            {
                get
                {
                    return this.struktur.struktur.matchcode;
                }
            }

            public decimal Preis_Brutto
            {
                get
                {
                    return this.struktur.struktur.preis_brutto;
                }
            }

            public decimal Preis_Netto
            {
                get
                {
                    return this.struktur.struktur.preis_netto;
                }
            }

            public int Preiseinheit
            {
                get
                {
                    return this.struktur.struktur.preiseinheit;
                }
            }

            public string Preiskennzeichen
            {
                get
                {
                    return this.struktur.struktur.preiskennzeichen;
                }
            }

            public decimal Rabattfaktor
            {
                get
                {
                    return this.struktur.struktur.rabattfaktor;
                }
            }

            public string RabattInfotext
            {
                get
                {
                    return this.struktur.struktur.rabattInfotext;
                }
            }

            public string Referenznummer
            {
                get
                {
                    return this.struktur.struktur.referenznummer;
                }
            }

            public List<Staffelpreise> Staffelpreise
            {
                get
                {
                    return this.struktur.struktur.staffelpreise;
                }
            }

            public string TopBaum
            {
                get
                {
                    return this.struktur.struktur.topBaum;
                }
            }

            public int Verpackungsmenge
            {
                get
                {
                    return this.struktur.struktur.verpackungsmenge;
                }
            }
        }

        /// <summary>
        /// One article record. String fields start as null and numbers as zero. Each record gets
        /// its own empty staffelpreise list, so adding to it never affects other records.
        /// </summary>
        protected class Klasse_Daten
        {
            public string aartikelnummer = null;
            public string artikelnummer = null;
            public string baum;
            public string eanNummer = null;
            public string einheit = null;
            public string herstellernummer = null;
            public string herstellernummerZephir = null;
            public string katalogseite = null;
            public int kostenart;
            public string kürzel_referenznummer = null;
            public string kurztext1 = null;
            public string kurztext2 = null;
            public string langtext = null;
            public string matchcode = null;
            public decimal preis_brutto;
            public decimal preis_netto;
            public int preiseinheit;
            public string preiskennzeichen = null;
            public decimal rabattfaktor;
            public string rabattInfotext;
            public string referenznummer = null;
            public List<Staffelpreise> staffelpreise = new List<Staffelpreise>();
            public string topBaum;
            public int verpackungsmenge;
        }

        /// <summary>
        /// One tier of a graded price, kept in a record's staffelpreise list; its text fields start
        /// empty rather than null.
        /// </summary>
        public class Staffelpreise
        {
            public string anzeigezeile = "";
            public decimal menge;
            public Rabatte.RabattTyp rabatttyp;
            public string textzeile = "";
            public decimal wert;
        }
    }
}
