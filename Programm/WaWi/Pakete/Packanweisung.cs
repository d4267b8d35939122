/*
 * Turns a quantity of an article variant and its packing-plan assignment into a list of
 * packing-instruction entries (PackanweisungPosition). Create converts the quantity, then emits
 * the whole multiples of the assignment's Gesamtmenge followed by the packing-plan levels for
 * them, then the leftover quantity with the packaging it needs. Every step appends to the same
 * lazily created Positionen list. The steps share the running Restmenge and factor through ref
 * parameters, so they must run in Create's order. Calling Create again appends further entries to
 * the existing list.
 */
using System;
using System.Collections.Generic;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Globalization;

namespace WaWi.Pakete
{
    public class Packanweisung
    {
        /// <summary>
        /// Stays null until the first read of Positionen creates it.
        /// </summary>
        private List<PackanweisungPosition> positionen;
        private readonly int nummer;
        private readonly string bezeichnung;

        /// <summary>
        /// Nummer and Bezeichnung are fixed here. Entries are added only by Create or by callers of
        /// Positionen.
        /// </summary>
        public Packanweisung(int Nummer, string Bezeichnung)
        {
            nummer = Nummer;
            bezeichnung = Bezeichnung;
            positionen = null;
            
        }

        /// <summary>
        /// Never returns null: the first read creates the list and later reads return the same
        /// instance, so a caller adding to it changes this instruction.
        /// </summary>
        public List<PackanweisungPosition> Positionen
        {
            get
            {
                if (positionen == null)
                {
                    positionen = new List<PackanweisungPosition>();
                }

                return positionen;
            }
        }

        /// <summary>
        /// Counts entries flagged as starting a new section. For example, a whole-block article
        /// entry plus a leftover entry gives 2.
        /// </summary>
        private int Abschnitte
        {
            get
            {
                int abschnitte = 0;

                foreach (PackanweisungPosition p in Positionen)
                {
                    if (p.Neuerabschnitt)
                    {
                        abschnitte++;
                    }
                }

                return abschnitte;
            }
        }

        public int Nummer
        {
            get
            {
                return nummer;
            }
        }

        public string Bezeichnung
        {
            get
            {
                return bezeichnung;
            }
        }

        /// <summary>
        /// A Menge of zero or less adds nothing. The quantity is converted by PpsEinheitZuVkEinheit
        /// before any step runs. Because of &amp;&amp;, the packing-plan step of each pair runs
        /// only when its article step returned true. Entries from the whole part get number 1.
        /// Leftover entries get 2 when the whole part produced entries, otherwise 1.
        /// </summary>
        public void Create(
            Variante Artikel,
            decimal Menge,
            Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung Ppzo)
        {
            if (Menge <= 0)
            {
                return;
            }

            decimal restmenge = Menge;
            decimal faktorgesamt = 1;
            Packplan packplan = Ppzo.Packplan;

            restmenge = Artikel.BasisArtikel.PpsEinheitZuVkEinheit(restmenge);

            int posnummer = 1;

            if (CreateGanzeArtikelPosition(ref restmenge, ref faktorgesamt, Artikel, Ppzo, posnummer) == true
                && CreateGanzePackpläne(faktorgesamt, Ppzo, posnummer) == true)
            {
                posnummer++;
            }
            // restmenge now holds less than one Gesamtmenge. CreateTeilArtikelPosition overwrites
            // faktorgesamt with restmenge / Ppzo.Menge, and CreateTeilPackplan rounds that value
            // up.
            if (CreateTeilArtikelPosition(ref restmenge, ref faktorgesamt, Artikel, Ppzo, posnummer) == true
                && CreateTeilPackplan(faktorgesamt, Ppzo, posnummer) == true)
            {
                posnummer++;
            }
        }

        /// <summary>
        /// Emits one article entry for as many whole Gesamtmenge blocks as fit into Restmenge and
        /// subtracts them. Example: Restmenge 25 and Gesamtmenge 12 give Faktor 2, an entry of 24
        /// and Restmenge 1. Returns false with Restmenge unchanged when Restmenge is zero or less
        /// (Faktor untouched) or smaller than one block (Faktor set to 0). A Gesamtmenge of zero
        /// makes the decimal division throw DivideByZeroException.
        /// </summary>
        private bool CreateGanzeArtikelPosition(
            ref decimal Restmenge,
            ref decimal Faktor,
            Artikel.Artikelstamm.Variante Artikel,
            Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung Ppzo,
            int Posnummer
        )
        {
            if (Restmenge <= 0)
            {
                return false;
            }

            Packplan packplan = Ppzo.Packplan;
            decimal rest_ver_menge = Restmenge / Ppzo.Gesamtmenge;

            // Floor keeps only complete blocks; the fraction stays in Restmenge for the partial
            // steps.
            Faktor = Math.Floor(rest_ver_menge);

            if (Faktor <= 0)
            {
                return false;
            }

            bool neuer_abschnitt = true;
            PackanweisungPosition pos = new PackanweisungPosition();
            decimal verpackung_menge = Faktor * Ppzo.Gesamtmenge;
            string verpackung_einheit = Artikel.BasisArtikel.VKEinheit.ToString();

            pos.Nummer = Posnummer;
            pos.Verpackungmenge = verpackung_menge;
            pos.Verpackungeinheit = verpackung_einheit;
            pos.Sachnummer = Artikel.Artikelnummer;
            pos.Bezeichnung = Artikel.Bezeichnung;

            pos.Verpackungstyp = Sprachtools.Translate("Artikel");
            // The content per block is Ppzo.Menge, while the entry's quantity is counted in
            // Gesamtmenge blocks.
            pos.Inhaltmenge = Ppzo.Menge;
            pos.Inhalteinheit = verpackung_einheit;
            pos.Neuerabschnitt = neuer_abschnitt;
            pos.Anweisungstext = Sprachtools.Translate("Zu verpacken sind");
            
            Positionen.Add(pos);

            Restmenge = Restmenge - verpackung_menge;

            return true;
        }

        /// <summary>
        /// Writes one entry per packing-plan position for Faktor whole blocks, walking the plan
        /// from its last position to its first. Faktor is passed by value, so the caller's
        /// faktorgesamt is not changed.
        /// </summary>
        private bool CreateGanzePackpläne(
            decimal Faktor,
            Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung Ppzo,
            int Posnummer
        )
        {
            Packplan packplan = Ppzo.Packplan;

            if (Faktor <= 0)
            {
                return false;
            }

            // invertiert
            for (int packpositionindex = packplan.Positionen.Count - 1; packpositionindex >= 0; packpositionindex--)
            {
                // In this first pass Faktor is multiplied by the Menge of every position that is
                // not a packing aid.
                PackplanPosition packposition = packplan.Positionen[packpositionindex];

                if (packposition.IstPackhilfsmittel == false)
                {
                    Faktor = Faktor * packposition.Menge;
                }
            }

            bool neuer_abschnitt = false;

            // In the second pass each position shows the current Faktor and then divides it by its
            // own Menge. Example: Faktor 3 with non-aid positions [0] Menge 4 and [1] Menge 2
            // becomes 24. Index 1 shows 24 and leaves 12, then index 0 shows 12 and leaves 3.
            for (int packpositionindex = packplan.Positionen.Count - 1; packpositionindex >= 0; packpositionindex--)
            {
                PackplanPosition packposition = packplan.Positionen[packpositionindex];

                PackanweisungPosition pos = new PackanweisungPosition();

                // Positions without an article show the unit Stück with an empty number and name.
                string verpackung_einheit = (packposition.Artikel == null ? "Stück" : packposition.Artikel.BasisArtikel.VKEinheit);

                pos.Nummer = Posnummer;
                // A packing aid leaves Faktor unchanged; its entry shows Faktor times its own
                // Menge.
                pos.Verpackungmenge = packposition.IstPackhilfsmittel ? Faktor * packposition.Menge : Faktor;
                pos.Verpackungeinheit = verpackung_einheit;
                pos.Sachnummer = (packposition.Artikel == null ? "" : packposition.Artikel.Artikelnummer);
                pos.Bezeichnung = (packposition.Artikel == null ? "" : packposition.Artikel.Bezeichnung);
                pos.Verpackungstyp = (packposition.IstPackhilfsmittel ? Sprachtools.Translate("Packhilfsmittel") : Sprachtools.Translate("Verpackung"));
                pos.Inhaltmenge = packposition.Menge;
                pos.Inhalteinheit = verpackung_einheit;
                // Packing-plan entries never start a section; the article entry before them
                // carries the flag.
                pos.Neuerabschnitt = neuer_abschnitt;
                pos.Anweisungstext = (packposition.IstPackhilfsmittel ? Sprachtools.Translate("Verpackt mit") : Sprachtools.Translate("Verpackt in"));

                Positionen.Add(pos);

                if (packposition.IstPackhilfsmittel == false)
                {
                    Faktor = Faktor / packposition.Menge;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles what remains after the whole blocks, in units of Ppzo.Menge. Complete Menge
        /// units go into one entry and any leftover into a separate entry, which leaves Restmenge
        /// at 0. Faktorgesamt receives the unrounded quotient. Example: Restmenge 7 and Menge 3
        /// give Faktorgesamt 2.33…, an entry of 6 and an entry of 1. Returns false only when
        /// Restmenge is zero or less. A Menge of zero makes the division throw.
        /// </summary>
        private bool CreateTeilArtikelPosition(
            ref decimal Restmenge,
            ref decimal Faktorgesamt,
            Artikel.Artikelstamm.Variante Artikel,
            Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung Ppzo,
            int Posnummer
        )
        {
            if (Restmenge <= 0)
            {
                return false;
            }

            Packplan packplan = Ppzo.Packplan;
            Faktorgesamt = Restmenge / Ppzo.Menge;
            decimal faktor = Math.Floor(Faktorgesamt);
            bool neuer_abschnitt = false;

            // Restegesamt-Teil
            if (faktor > 0)
            {
                PackanweisungPosition pos = new PackanweisungPosition();
                decimal verpackung_menge = faktor * Ppzo.Menge;

                // This entry starts a section only when it uses up the rest; otherwise the
                // following leftover entry carries the flag.
                Restmenge = Restmenge - verpackung_menge;

                string verpackung_einheit = Artikel.BasisArtikel.VKEinheit.ToString();

                // einmaliger Abschnitt
                neuer_abschnitt = (Restmenge <= 0);

                pos.Nummer = Posnummer;
                pos.Verpackungmenge = verpackung_menge;
                pos.Verpackungeinheit = verpackung_einheit;
                pos.Sachnummer = Artikel.Artikelnummer;
                pos.Bezeichnung = Artikel.Bezeichnung;
                pos.Verpackungstyp = Sprachtools.Translate("Artikel");
                pos.Inhaltmenge = Ppzo.Menge;
                pos.Inhalteinheit = verpackung_einheit;
                pos.Neuerabschnitt = neuer_abschnitt;
                pos.Anweisungstext = Sprachtools.Translate("Zu verpacken sind");
                
                Positionen.Add(pos);
            }

            // Restmenge

            if (Restmenge > 0)
            {
                // einmaliger Abschnitt
                neuer_abschnitt = true;

                PackanweisungPosition pos = new PackanweisungPosition();
                // The leftover entry packs exactly what remains, so its content equals its
                // quantity.
                decimal verpackung_menge = Restmenge;
                string verpackung_einheit = Artikel.BasisArtikel.VKEinheit.ToString();

                pos.Nummer = Posnummer;
                pos.Verpackungmenge = verpackung_menge;
                pos.Verpackungeinheit = verpackung_einheit;
                pos.Sachnummer = Artikel.Artikelnummer;
                pos.Bezeichnung = Artikel.Bezeichnung;
                pos.Verpackungstyp = Sprachtools.Translate("Artikel");
                pos.Inhaltmenge = verpackung_menge;
                pos.Inhalteinheit = verpackung_einheit;
                pos.Neuerabschnitt = neuer_abschnitt;
                pos.Anweisungstext = Sprachtools.Translate("Zusätzlich zu verpacken sind");

                Positionen.Add(pos);

                Restmenge = Restmenge - verpackung_menge;
            }
            
            return true;
        }

        /// <summary>
        /// Describes packaging for the partial part, walking the plan from last to first. Faktor is
        /// rounded up first, so a partial unit still gets packaging. At each non-aid position,
        /// Faktor / Menge splits into a whole part, which gives a "Verpackt in" entry, and a
        /// fraction, which gives an extra entry of ceiling(Menge × fraction). The rounded-up
        /// quotient becomes Faktor for the next position. Packing aids scale the count from the
        /// level before them instead.
        /// </summary>
        private bool CreateTeilPackplan(
            decimal Faktor,
            Artikel.Artikelstamm.Folgeverarbeitung.PackplanZuordnung Ppzo,
            int Posnummer
        )
        {
            Packplan packplan = Ppzo.Packplan;
            Faktor = Math.Ceiling(Faktor);

            // vorfaktor holds the Menge of the last non-aid position processed. menge_vorher holds
            // the Faktor that entered the previous pass. Both feed the packing-aid count.
            decimal vorfaktor = 1;
            decimal menge_vorher = Faktor;
            decimal vormenge = 1;

            if (Faktor <= 0)
            {
                return false;
            }

            bool neuer_abschnitt = false;

            for (int packpositionindex = packplan.Positionen.Count - 1; packpositionindex >= 0; packpositionindex--)
            {
                PackplanPosition packposition = packplan.Positionen[packpositionindex];
                decimal faktor = Faktor;
                decimal nachkomma = 0;

                if (packposition.IstPackhilfsmittel == true)
                {
                    // Example: incoming Faktor 3, no earlier non-aid position (vorfaktor 1) and
                    // aid Menge 2 give ceiling(2 × 3 / 1) = 6, used for both quantity and content.
                    vormenge = Math.Ceiling(packposition.Menge * menge_vorher / vorfaktor);
                }
                else
                {
                    // Example: Faktor 3 and Menge 2 give 1.5, so faktor is 1 and nachkomma is 0.5.
                    decimal vorkommafloat = (Faktor / packposition.Menge);
                    faktor = Math.Floor(vorkommafloat);
                    nachkomma = (vorkommafloat - faktor);
                }

                // Set after the aid computation, so an aid at the next index sees this pass's
                // incoming Faktor.
                menge_vorher = Faktor;

                // Positionen oben
                if (faktor > 0)
                {
                    // For an aid, faktor equals the incoming Faktor, so an aid gets this entry
                    // whenever that value is positive.
                    PackanweisungPosition pos = new PackanweisungPosition();

                    string verpackung_einheit = (packposition.Artikel == null ? "Stück" : packposition.Artikel.BasisArtikel.VKEinheit);

                    pos.Nummer = Posnummer;
                    pos.Verpackungmenge = (packposition.IstPackhilfsmittel ? vormenge : packposition.Menge * faktor);
                    pos.Verpackungeinheit = verpackung_einheit;
                    pos.Sachnummer = (packposition.Artikel == null ? "" : packposition.Artikel.Artikelnummer);
                    pos.Bezeichnung = (packposition.Artikel == null ? "" : packposition.Artikel.Bezeichnung);
                    pos.Verpackungstyp = (packposition.IstPackhilfsmittel ? Sprachtools.Translate("Packhilfsmittel") : Sprachtools.Translate("Verpackung"));
                    pos.Inhaltmenge = (packposition.IstPackhilfsmittel ? vormenge : packposition.Menge);
                    pos.Inhalteinheit = verpackung_einheit;
                    pos.Neuerabschnitt = neuer_abschnitt;
                    pos.Anweisungstext = (packposition.IstPackhilfsmittel ? Sprachtools.Translate("Verpackt mit") : Sprachtools.Translate("Verpackt in"));

                    Positionen.Add(pos);
                }

                // Positionen unten
                if (nachkomma > 0)
                {
                    // Only non-aid positions reach this point, because nachkomma stays 0 for aids.
                    // Example: Menge 2 and nachkomma 0.5 give 1 extra. The text reads "Zusätzlich
                    // verpackt in" when faktor is 1 and "Verpackt in" when faktor is 0.
                    decimal verpackung_menge = Math.Ceiling(packposition.Menge * nachkomma);
                    PackanweisungPosition pos = new PackanweisungPosition();
                    string verpackung_einheit = (packposition.Artikel == null ? "Stück" : packposition.Artikel.BasisArtikel.VKEinheit);

                    string einheit_anweisung_preumgruendung = (faktor > 0
                            ? Sprachtools.Translate("Zusätzlich verpackt ") : Sprachtools.Translate("Verpackt "));
                    string einheit_anweisung = (packposition.IstPackhilfsmittel == true
                            ? Sprachtools.Translate("mit") : Sprachtools.Translate("in"));

                    pos.Nummer = Posnummer;
                    pos.Verpackungmenge = (packposition.IstPackhilfsmittel == true ? vormenge : verpackung_menge);
                    pos.Verpackungeinheit = verpackung_einheit;
                    pos.Sachnummer = (packposition.Artikel == null ? "" : packposition.Artikel.Artikelnummer);
                    pos.Bezeichnung = (packposition.Artikel == null ? "" : packposition.Artikel.Bezeichnung);
                    pos.Verpackungstyp = (packposition.IstPackhilfsmittel ? Sprachtools.Translate("Packhilfsmittel") : Sprachtools.Translate("Verpackung"));
                    pos.Inhaltmenge = (packposition.IstPackhilfsmittel ? vormenge : verpackung_menge);
                    pos.Inhalteinheit = verpackung_einheit;
                    pos.Neuerabschnitt = neuer_abschnitt;
                    pos.Anweisungstext = einheit_anweisung_preumgruendung + einheit_anweisung;

                    Positionen.Add(pos);
                }

                if (packposition.IstPackhilfsmittel == false)
                {
                    // Rounds the quotient up for the next outer level. Continuing the example, 1.5
                    // becomes 2, and a next Menge of 4 splits into 0.5: no whole-part entry and an
                    // extra entry of ceiling(4 × 0.5) = 2.
                    Faktor = Math.Ceiling(faktor + nachkomma);
                    vorfaktor = packposition.Menge;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Data holder for one instruction entry. Each property stays 0, false or null until
    /// Packanweisung sets it.
    /// </summary>
    public class PackanweisungPosition
    {
        private bool neuerabschnitt;
        private decimal inhaltmenge;
        private decimal verpackungmenge;
        private int nummer;
        private string anweisungstext;
        private string bezeichnung;
        private string inhalteinheit;
        private string sachnummer;
        private string verpackungeinheit;
        private string verpackungstyp;

        public PackanweisungPosition()
        {
        }

        /// <summary>
        /// True on the first entry of a section; Abschnitte counts these.
        /// </summary>
        public bool Neuerabschnitt
        {
            get
            {
                return neuerabschnitt;
            }
            set
            {
                neuerabschnitt = value;
            }
        }

        public decimal Inhaltmenge
        {
            get
            {
                return inhaltmenge;
            }
            set
            {
                inhaltmenge = value;
            }
        }

        public decimal Verpackungmenge
        {
            get
            {
                return verpackungmenge;
            }
            set
            {
                verpackungmenge = value;
            }
        }

        public int Nummer
        {
            get
            {
                return nummer;
            }
            set
            {
                nummer = value;
            }
        }

        public string Anweisungstext
        {
            get
            {
                return anweisungstext;
            }
            set
            {
                anweisungstext = value;
            }
        }

        public string Bezeichnung
        {
            get
            {
                return bezeichnung;
            }
            set
            {
                bezeichnung = value;
            }
        }

        public string Inhalteinheit
        {
            get
            {
                return inhalteinheit;
            }
            set
            {
                inhalteinheit = value;
            }
        }

        public string Sachnummer
        {
            get
            {
                return sachnummer;
            }
            set
            {
                sachnummer = value;
            }
        }

        public string Verpackungeinheit
        {
            get
            {
                return verpackungeinheit;
            }
            set
            {
                verpackungeinheit = value;
            }
        }

        public string Verpackungstyp
        {
            get
            {
                return verpackungstyp;
            }
            set
            {
                verpackungstyp = value;
            }
        }
    }
}
