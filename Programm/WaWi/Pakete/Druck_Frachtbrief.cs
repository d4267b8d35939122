/*
 * Turns a shipment (Sendung3) into freight-bill print data and renders a list of such bills as one
 * print preview. The constructor picks the sender data through three fallbacks. It then flattens
 * the shipment's position tree so that nested positions come before the position that holds them.
 * From that list it builds print positions, sums weights, counts and volume, fills in missing
 * delivery-note data from neighbouring entries, and merges adjacent positions. The static Drucken
 * method reads the finished objects and lays each bill out as DataTable rows, eight positions per
 * page, then hands the DataSet to a PreviewForm.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace WaWi.Pakete
{
    /// <summary>
    /// Each instance is a fully computed freight bill. Every calculation happens in the
    /// constructor, so Positionen and the public fields are ready as soon as construction returns.
    /// Callers may still overwrite public fields such as Vermerk or Eintreffzeit before passing the
    /// instance to Drucken.
    /// </summary>
    public class Druck_Frachtbrief
    {
        public string VersenderStraße;
        /// <summary>
        /// Holds only the postal code when taken from a Versenderadresse. Holds country code,
        /// postal code and town when taken from the current Mandant's Anschrift.
        /// </summary>
        public string VersenderOrt;
        /// <summary>
        /// Kept after construction because Drucken reads the shipment's Verladung, article
        /// positions and number directly.
        /// </summary>
        Sendung3 sendung;
        public DateTime DatumAusdruck;
        public DateTime DatumEintreff;
        public string Vermerk;
        public DateTime DatumSpedAuftrag;
        public string SpedAuftrag;
        public string VersenderNrSped;
        public decimal GewichtBrutto;
        public decimal GewichtLM;
        /// <summary>
        /// Total of the Anzahl values of all print positions. It is summed before adjacent
        /// positions are merged, and merging moves counts between positions without changing their
        /// total. Printed only on the last page.
        /// </summary>
        int anzahl;
        public string Beladestelle;
        public string Rauminhalt;
        public string Frankatur;
        public string Warenwert;
        public string Deckung;
        public string Nachnahme;
        public string VersenderTel;
        /// <summary>
        /// When true, Drucken also prints the arrival time next to the arrival date. The
        /// constructor sets it to false.
        /// </summary>
        public bool Eintreffzeit;

        /// <summary>
        /// Print positions in flattened-tree order, so nested entries come before their containers.
        /// Exposed through Positionen and shortened by the merge step at the end of the
        /// constructor.
        /// </summary>
        List<Druck_FrachtbriefPosition> fbPosList = new List<Druck_FrachtbriefPosition>();

        /// <summary>
        /// Fallback order for sender data: the shipment's own sender address if its ID is non-zero,
        /// then the database's standard sender address, then the current Mandant's address. If none
        /// applies, VersenderTel and Beladestelle stay null and street and town stay empty.
        /// </summary>
        public Druck_Frachtbrief(Sendung3 Sendung)
        {
            sendung = Sendung;

            VersenderStraße = "";
            VersenderOrt = "";

            decimal summenVolumen = 0;

            if (sendung.VersenderAdresseID != 0)
            {
                VersenderStraße = sendung.Versenderadresse.Strasse;
                // Only the postal code goes into VersenderOrt here, unlike the Mandant branch
                // below, which adds country code and town.
                VersenderOrt = sendung.Versenderadresse.PLZ;
                VersenderTel = sendung.Versenderadresse.Nummer;
                Beladestelle = sendung.Versenderadresse.Beladestelle;
            }
            else if (GetStandardVersenderadresse() is not null)
            {
                // Runs the standard-address query a second time to get the object that the
                // condition above only tested for null.
                Versenderadresse v = GetStandardVersenderadresse();
                VersenderStraße = v.Strasse;
                VersenderOrt = v.PLZ;
                VersenderTel = v.Nummer;
                Beladestelle = v.Beladestelle;
            }
            else if (WindowsControlLibrary.Mandanten.Mandant.Current.Anschrift is not null)
            {
                WindowsControlLibrary.AnschriftControls.Anschrift a = WindowsControlLibrary.Mandanten.Mandant.Current.Anschrift;
                VersenderStraße = a.Straße;
                // The country code prefix is added only when LandID is positive. The result is
                // "<Ländercode> <Plz> <Ort>", and Trim removes the stray spaces when parts are
                // empty.
                VersenderOrt = a.LandID > 0 ? a.Ländercode + " " : "";
                VersenderOrt += a.Plz + " " + a.Ort;
                VersenderOrt = VersenderOrt.Trim();
                VersenderTel = WindowsControlLibrary.Benutzerverwaltung.User.Current.VorwahlFestnetz + "/" + WindowsControlLibrary.Benutzerverwaltung.User.Current.Telefon;
                // Trim('/') drops the separator when one part is empty. For example, an empty area
                // code gives "/123", which becomes "123", and two empty parts give "".
                VersenderTel = VersenderTel.Trim('/');
                Beladestelle = "001";
            }

            Vermerk = "";
            SpedAuftrag = sendung.ColNummer;
            VersenderNrSped = "";
            // The print timestamp comes from the database connection rather than the local clock.
            // DatumSpedAuftrag keeps only its date part.
            DatumAusdruck = DatabaseLibrary.DbConnection.Current.GetDateTime(false);
            DatumSpedAuftrag = DatumAusdruck.Date;
            DatumEintreff = sendung.EintreffSoll;
            Eintreffzeit = false;
            Rauminhalt = "0";
            // No franking key gives an empty field. Otherwise the key's Bezeichnung is printed.
            Frankatur = sendung.Frankaturschlüssel == Belege.Interfaces.VDAfrankaturschlüssel.Kein ? "" : sendung.Frankaturschlüssel.Bezeichnung;
            Warenwert = "";
            Deckung = "";
            Nachnahme = "";

            // In this flattened list, every position is preceded by the positions nested inside
            // it, for example C, B, A for A containing B containing C. The backward scans below
            // rely on this order.
            List<Sendung3Position> posUmgekehrt = PositionenFürDruckUmkehren(sendung);

            // Erstellung der Druckpositionen
            for (int i = 0; i < posUmgekehrt.Count; ++i)
            {
                Sendung3Position s3p = posUmgekehrt[i];

                // Only packaging and packing-aid positions, plus articles at Level 1, become print
                // positions. All other entries are used only as content of the packaging that
                // follows them.
                if (s3p.PositionTyp == Sendung3PositionTyp.Verpackung || s3p.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
                {
                    Druck_FrachtbriefPosition fbp = new();
                    fbPosList.Add(fbp);

                    // A null here marks "not yet known". The second pass below replaces null
                    // values with data from nested positions or with empty strings.
                    fbp.Lieferschein = null; // wird ggf. später aufgfüllt
                    fbp.Abladestelle = null;
                    // The cast truncates. Adding 0.0001 keeps quantities just under a whole number
                    // from losing a unit: 4.99996 gives 5, while 4.5 still gives 4.
                    fbp.Anzahl = (int)(s3p.MengeInSendungPosition + 0.0001M);
                    fbp.Verpackung = s3p.Sachnummer;
                    fbp.Inhalt = "";
                    // The packaging's own weight, for example 25 kg × 2 = 50. Gross weight starts
                    // from this value, and article weights are added to it only for S-labelled
                    // packaging.
                    fbp.GewichtLM = s3p.Masse_kg * s3p.MengeInSendungPosition;
                    fbp.GewichtBrutto = fbp.GewichtLM;
                    // s3pIndex points into posUmgekehrt. s3pLevel is compared later when searching
                    // nested positions for delivery-note data.
                    fbp.s3pIndex = i;
                    fbp.s3pLevel = s3p.Level;

                    int B = 0;
                    int T = 0;
                    int H = 0;
                    int THST = 0;

                    // GetMaße fills width, depth, height and the stacking value through ref
                    // parameters. Only the stacking value is stored directly.
                    s3p.GetMaße(ref B, ref T, ref H, ref THST);
                    fbp.Stapelfaktor = THST;

                    // Casting B first makes every multiplication use decimal, so large dimensions
                    // cannot overflow int. Example: 1200 × 800 × 1000 × 2 × 0.000001 gives 1920.
                    fbp.summenVolumen = (decimal)B * T * H * s3p.MengeInSendungPosition * 0.000001M;

                    Belege.Interfaces.EnumLabelkennung lk = s3p.GetEnumLabelkennung(s3p.EnumLabelkennungAuto);

                    // An M label is kept only if at least one direct child is a Verpackung.
                    // Otherwise the position is handled like an S label and collects its article
                    // contents.
                    if (lk == Belege.Interfaces.EnumLabelkennung.M)
                    {
                        bool vorhandeneVerpackungen = false;
                        foreach (Sendung3Position ui in s3p.Positionen)
                        {
                            if (ui.PositionTyp == Sendung3PositionTyp.Verpackung)
                            {
                                vorhandeneVerpackungen = true;
                                break;
                            }
                        }
                        if (!vorhandeneVerpackungen)
                        {
                            lk = Belege.Interfaces.EnumLabelkennung.S;
                        }
                    }
                    if (lk == Belege.Interfaces.EnumLabelkennung.S)
                    {
                        // Walks backwards over the entries just before position i while their
                        // Level is higher than its own, which in this list order means its nested
                        // entries. Example with [Artikel L3, Karton L2, Palette L1]: for the
                        // pallet, u=1 is skipped as non-article and u=0 adds the article's weight.
                        for (int u = i - 1; u >= 0 && posUmgekehrt[u].Level > posUmgekehrt[i].Level; --u)
                        {
                            bool erlaubt = posUmgekehrt[u].PositionTyp == Sendung3PositionTyp.Artikel;
                            if (erlaubt)
                            {
                                Sendung3Lieferschein s3l = posUmgekehrt[u].Lieferschein;
                                if (s3l is not null)
                                {
                                    // If several articles match, the scan runs backwards, so the
                                    // earliest article in the list is written last and its
                                    // delivery note, unloading point and description remain.
                                    fbp.Lieferschein = s3l.LieferscheinNr;
                                    fbp.Abladestelle = s3l.VDAabladestelle;
                                }
                                fbp.Inhalt = posUmgekehrt[u].ColBezeichnung;
                                // Article weight is added to gross weight only. GewichtLM keeps
                                // the packaging weight alone.
                                fbp.GewichtBrutto += posUmgekehrt[u].Masse_kg * posUmgekehrt[u].MengeInSendungPosition;
                            }
                        }
                    }
                }
                else if (s3p.PositionTyp == Sendung3PositionTyp.Artikel && s3p.Level == 1)
                {
                    // Direkt auf dem LKW geladener Artikel aus ursprünglicher Lieferposition (ohne Sendungspositionsebene)
                    Druck_FrachtbriefPosition fbp = new();
                    fbPosList.Add(fbp);

                    // A level-1 article has no enclosing packaging, so it takes its delivery-note
                    // data directly from its own Lieferschein. If that is null, the fields stay
                    // null for the second pass.
                    Sendung3Lieferschein s3l = s3p.Lieferschein;
                    if (s3l is not null)
                    {
                        fbp.Lieferschein = s3l.LieferscheinNr;
                        fbp.Abladestelle = s3l.VDAabladestelle;
                    }

                    fbp.Anzahl = (int)(s3p.MengeInSendungPosition + 0.0001M);
                    fbp.Verpackung = "";
                    fbp.Stapelfaktor = (s3p.Stapelfaktor);
                    fbp.Inhalt = s3p.ColBezeichnung;
                    // There is no packaging, so no packaging weight. The whole article weight
                    // counts as gross weight.
                    fbp.GewichtLM = 0;
                    fbp.GewichtBrutto = s3p.Masse_kg * s3p.MengeInSendungPosition;
                    fbp.s3pIndex = i;
                    fbp.s3pLevel = s3p.Level;
                    fbp.summenVolumen = 0; // Beim Artikel nicht gesetzt, da vorher die Verpackungen addiert werden
                }
            }

            // Totals are reset here and summed over all print positions before merging, so they
            // count every position exactly once.
            GewichtLM = 0;
            GewichtBrutto = 0;

            // Erstellung der Summen und Ergänzungen in jeder Druckposition
            for (int i = fbPosList.Count - 1; i >= 0; --i)
            {
                Druck_FrachtbriefPosition fbp = fbPosList[i];

                GewichtLM += fbp.GewichtLM;
                GewichtBrutto += fbp.GewichtBrutto;
                anzahl += fbp.Anzahl;
                summenVolumen += fbp.summenVolumen;

                // For a position still missing delivery-note data, earlier list entries, which are
                // its nested positions, are scanned backwards. The first one with both values set
                // supplies them. Reaching an entry whose level is not deeper ends the search with
                // empty strings. Running off the start of the list leaves both null.
                if (fbp.Lieferschein is null || fbp.Abladestelle is null)
                {
                    // Wenn kundenspezifische Infos fehlen, müssen sie von oben geholt werden
                    for (int u = i - 1; u >= 0; --u)
                    {
                        Druck_FrachtbriefPosition fbpo = fbPosList[u];
                        if (fbpo.s3pLevel <= fbp.s3pLevel)
                        {
                            fbp.Lieferschein = "";
                            fbp.Abladestelle = "";
                            break;
                        }
                        if (fbpo.Lieferschein is not null && fbpo.Abladestelle is not null)
                        {
                            fbp.Lieferschein = fbpo.Lieferschein;
                            fbp.Abladestelle = fbpo.Abladestelle;
                            break;
                        }
                    }
                }
            }

            // Zusammenfassung benachbarter Positionen
            for (int i = fbPosList.Count - 1; i > 0; --i)
            {
                if (fbPosList[i].KannZusammengefasstWerden(fbPosList[i - 1]))
                {
                    fbPosList[i - 1].Anzahl += fbPosList[i].Anzahl;
                    fbPosList[i - 1].GewichtLM += fbPosList[i].GewichtLM;
                    fbPosList[i - 1].GewichtBrutto += fbPosList[i].GewichtBrutto;
                    fbPosList.RemoveAt(i);
                }
            }

            // "n0" formats with group separators and no decimals, following the current culture,
            // for example 1920 as "1,920" or "1.920".
            Rauminhalt = summenVolumen.ToString("n0");
        }
        /// <summary>
        /// Returns the internal list itself, so changes made by a caller are visible to Drucken.
        /// </summary>
        public List<Druck_FrachtbriefPosition> Positionen
        {
            get
            {
                return fbPosList;
            }
        }

        /// <summary>
        /// Returns null when the query yields no row. int.Parse throws if the returned text is not
        /// an integer.
        /// </summary>
        Versenderadresse GetStandardVersenderadresse()
        {
            string resultstring = DatabaseLibrary.DbConnection.Current.gettext("SELECT VersenderadresseID FROM Versenderadresse WHERE bStandard =1");

            if (resultstring is not null)
            {
                return new Versenderadresse(int.Parse(resultstring));
            }
            return null;
        }

        /// <summary>
        /// Builds a post-order list: for each top-level position, all of its nested positions
        /// (recursively, deepest first) and then the position itself. The Count check only skips
        /// the recursive call for leaves.
        /// </summary>
        List<Sendung3Position> PositionenFürDruckUmkehren(Sendung3 Sendung)
        {
            List<Sendung3Position> poslist = new();

            // hier alelrdings umkehren
            foreach (Sendung3Position s3p in Sendung.Positionen)
            {
                if (s3p.Positionen.Count > 0)
                {
                    poslist = PositionenFürDruckUmkehrenRekursiv(s3p, poslist);
                }
                poslist.Add(s3p);
            }
            return poslist;
        }
        /// <summary>
        /// Same post-order rule one level down. It appends to the list passed in and returns that
        /// same list.
        /// </summary>
        List<Sendung3Position> PositionenFürDruckUmkehrenRekursiv(Sendung3Position Position, List<Sendung3Position> Poslist)
        {
            foreach (Sendung3Position s3p in Position.Positionen)
            {
                if (s3p.Positionen.Count > 0)
                {
                    Poslist = PositionenFürDruckUmkehrenRekursiv(s3p, Poslist);
                }
                Poslist.Add(s3p);
            }
            return Poslist;
        }

        /// <summary>
        /// Builds one table named "Frachtbrief" with one string column per form field. Each freight
        /// bill adds one row per printed page, and the rows are shown in a PreviewForm for the
        /// Frachtbrief form mask.
        /// </summary>
        public static FormularModul.PreviewForm Drucken(List<Druck_Frachtbrief> ListFB)
        {
            DataTable format = new("Frachtbrief");
            DataColumn dc1Versender = format.Columns.Add("dc1Versender", typeof(string));
            DataColumn dc1A1 = format.Columns.Add("dc1A1", typeof(string));
            DataColumn dc1A2 = format.Columns.Add("dc1A2", typeof(string));
            DataColumn dc1A3 = format.Columns.Add("dc1A3", typeof(string));
            DataColumn dc2LfrndNr = format.Columns.Add("dc2LfrndNr", typeof(string));
            DataColumn dc3SpedAuftrNr = format.Columns.Add("dc3SpedAuftrNr", typeof(string));
            DataColumn dc4NrVersBeiSped = format.Columns.Add("dc4NrVersBeiSped", typeof(string));
            DataColumn dc5Beladestelle = format.Columns.Add("dc5Beladestelle", typeof(string));
            DataColumn dc6Datum = format.Columns.Add("dc6Datum", typeof(string));
            DataColumn dc7RelationsNr = format.Columns.Add("dc7RelationsNr", typeof(string));
            DataColumn dc8SndLadBezNr = format.Columns.Add("dc8SndLadBezNr", typeof(string));
            DataColumn dc9VersSped = format.Columns.Add("dc9VersSped", typeof(string));
            DataColumn dc9Strasse = format.Columns.Add("dc9Strasse", typeof(string));
            DataColumn dc9Ort = format.Columns.Add("dc9Ort", typeof(string));
            DataColumn dc9Tel = format.Columns.Add("dc9Tel", typeof(string));
            DataColumn dc9Fax = format.Columns.Add("dc9Fax", typeof(string));
            DataColumn dc10SpedNr = format.Columns.Add("dc10SpedNr", typeof(string));
            DataColumn dc11Empf = format.Columns.Add("dc11Empf", typeof(string));
            DataColumn dc11Strasse = format.Columns.Add("dc11Strasse", typeof(string));
            DataColumn dc11Ort = format.Columns.Add("dc11Ort", typeof(string));
            DataColumn dc12KndNr = format.Columns.Add("dc12KndNr", typeof(string));
            DataColumn dc13Bordero = format.Columns.Add("dc13Bordero", typeof(string));
            DataColumn dc14Anliefer = format.Columns.Add("dc14Anliefer", typeof(string));
            DataColumn dc14Werk = format.Columns.Add("dc14Werk", typeof(string));
            DataColumn dc14AblSt = format.Columns.Add("dc14AblSt", typeof(string));
            DataColumn dc15Vermerk = format.Columns.Add("dc15Vermerk", typeof(string));
            DataColumn dc16EintreffDatum = format.Columns.Add("dc16EintreffDatum", typeof(string));
            DataColumn dc17EintreffZeit = format.Columns.Add("dc17EintreffZeit", typeof(string));
            // Columns 18 to 24 repeat eight times, one set per position slot on a page. This is
            // why pages hold eight positions.
            DataColumn dc18lfNr1 = format.Columns.Add("dc18lfNr1", typeof(string));
            DataColumn dc18lfNr2 = format.Columns.Add("dc18lfNr2", typeof(string));
            DataColumn dc18lfNr3 = format.Columns.Add("dc18lfNr3", typeof(string));
            DataColumn dc18lfNr4 = format.Columns.Add("dc18lfNr4", typeof(string));
            DataColumn dc18lfNr5 = format.Columns.Add("dc18lfNr5", typeof(string));
            DataColumn dc18lfNr6 = format.Columns.Add("dc18lfNr6", typeof(string));
            DataColumn dc18lfNr7 = format.Columns.Add("dc18lfNr7", typeof(string));
            DataColumn dc18lfNr8 = format.Columns.Add("dc18lfNr8", typeof(string));
            DataColumn dc18AblSt1 = format.Columns.Add("dc18AblSt1", typeof(string));
            DataColumn dc18AblSt2 = format.Columns.Add("dc18AblSt2", typeof(string));
            DataColumn dc18AblSt3 = format.Columns.Add("dc18AblSt3", typeof(string));
            DataColumn dc18AblSt4 = format.Columns.Add("dc18AblSt4", typeof(string));
            DataColumn dc18AblSt5 = format.Columns.Add("dc18AblSt5", typeof(string));
            DataColumn dc18AblSt6 = format.Columns.Add("dc18AblSt6", typeof(string));
            DataColumn dc18AblSt7 = format.Columns.Add("dc18AblSt7", typeof(string));
            DataColumn dc18AblSt8 = format.Columns.Add("dc18AblSt8", typeof(string));
            DataColumn dc19Anzahl1 = format.Columns.Add("dc19Anzahl1", typeof(string));
            DataColumn dc19Anzahl2 = format.Columns.Add("dc19Anzahl2", typeof(string));
            DataColumn dc19Anzahl3 = format.Columns.Add("dc19Anzahl3", typeof(string));
            DataColumn dc19Anzahl4 = format.Columns.Add("dc19Anzahl4", typeof(string));
            DataColumn dc19Anzahl5 = format.Columns.Add("dc19Anzahl5", typeof(string));
            DataColumn dc19Anzahl6 = format.Columns.Add("dc19Anzahl6", typeof(string));
            DataColumn dc19Anzahl7 = format.Columns.Add("dc19Anzahl7", typeof(string));
            DataColumn dc19Anzahl8 = format.Columns.Add("dc19Anzahl8", typeof(string));
            DataColumn dc20Verp1 = format.Columns.Add("dc20Verp1", typeof(string));
            DataColumn dc20Verp2 = format.Columns.Add("dc20Verp2", typeof(string));
            DataColumn dc20Verp3 = format.Columns.Add("dc20Verp3", typeof(string));
            DataColumn dc20Verp4 = format.Columns.Add("dc20Verp4", typeof(string));
            DataColumn dc20Verp5 = format.Columns.Add("dc20Verp5", typeof(string));
            DataColumn dc20Verp6 = format.Columns.Add("dc20Verp6", typeof(string));
            DataColumn dc20Verp7 = format.Columns.Add("dc20Verp7", typeof(string));
            DataColumn dc20Verp8 = format.Columns.Add("dc20Verp8", typeof(string));
            DataColumn dc21SF1 = format.Columns.Add("dc21SF1", typeof(string));
            DataColumn dc21SF2 = format.Columns.Add("dc21SF2", typeof(string));
            DataColumn dc21SF3 = format.Columns.Add("dc21SF3", typeof(string));
            DataColumn dc21SF4 = format.Columns.Add("dc21SF4", typeof(string));
            DataColumn dc21SF5 = format.Columns.Add("dc21SF5", typeof(string));
            DataColumn dc21SF6 = format.Columns.Add("dc21SF6", typeof(string));
            DataColumn dc21SF7 = format.Columns.Add("dc21SF7", typeof(string));
            DataColumn dc21SF8 = format.Columns.Add("dc21SF8", typeof(string));
            DataColumn dc22Inhalt1 = format.Columns.Add("dc22Inhalt1", typeof(string));
            DataColumn dc22Inhalt2 = format.Columns.Add("dc22Inhalt2", typeof(string));
            DataColumn dc22Inhalt3 = format.Columns.Add("dc22Inhalt3", typeof(string));
            DataColumn dc22Inhalt4 = format.Columns.Add("dc22Inhalt4", typeof(string));
            DataColumn dc22Inhalt5 = format.Columns.Add("dc22Inhalt5", typeof(string));
            DataColumn dc22Inhalt6 = format.Columns.Add("dc22Inhalt6", typeof(string));
            DataColumn dc22Inhalt7 = format.Columns.Add("dc22Inhalt7", typeof(string));
            DataColumn dc22Inhalt8 = format.Columns.Add("dc22Inhalt8", typeof(string));
            DataColumn dc23lmGewicht1 = format.Columns.Add("dc23lmGewicht1", typeof(string));
            DataColumn dc23lmGewicht2 = format.Columns.Add("dc23lmGewicht2", typeof(string));
            DataColumn dc23lmGewicht3 = format.Columns.Add("dc23lmGewicht3", typeof(string));
            DataColumn dc23lmGewicht4 = format.Columns.Add("dc23lmGewicht4", typeof(string));
            DataColumn dc23lmGewicht5 = format.Columns.Add("dc23lmGewicht5", typeof(string));
            DataColumn dc23lmGewicht6 = format.Columns.Add("dc23lmGewicht6", typeof(string));
            DataColumn dc23lmGewicht7 = format.Columns.Add("dc23lmGewicht7", typeof(string));
            DataColumn dc23lmGewicht8 = format.Columns.Add("dc23lmGewicht8", typeof(string));
            DataColumn dc24bruttoGew1 = format.Columns.Add("dc24bruttoGew1", typeof(string));
            DataColumn dc24bruttoGew2 = format.Columns.Add("dc24bruttoGew2", typeof(string));
            DataColumn dc24bruttoGew3 = format.Columns.Add("dc24bruttoGew3", typeof(string));
            DataColumn dc24bruttoGew4 = format.Columns.Add("dc24bruttoGew4", typeof(string));
            DataColumn dc24bruttoGew5 = format.Columns.Add("dc24bruttoGew5", typeof(string));
            DataColumn dc24bruttoGew6 = format.Columns.Add("dc24bruttoGew6", typeof(string));
            DataColumn dc24bruttoGew7 = format.Columns.Add("dc24bruttoGew7", typeof(string));
            DataColumn dc24bruttoGew8 = format.Columns.Add("dc24bruttoGew8", typeof(string));
            DataColumn dc25summe = format.Columns.Add("dc25summe", typeof(string));
            DataColumn dc26raum = format.Columns.Add("dc26raum", typeof(string));
            DataColumn dc27lmGewicht = format.Columns.Add("dc27lmGewicht", typeof(string));
            DataColumn dc28bruttoGew = format.Columns.Add("dc28bruttoGew", typeof(string));
            DataColumn dc29gefahr = format.Columns.Add("dc29gefahr", typeof(string));
            DataColumn dc30gefahr = format.Columns.Add("dc30gefahr", typeof(string));
            DataColumn dc31frankatur = format.Columns.Add("dc31frankatur", typeof(string));
            DataColumn dc32warenwert = format.Columns.Add("dc32warenwert", typeof(string));
            DataColumn dc33versichert = format.Columns.Add("dc33versichert", typeof(string));
            DataColumn dc34nachnahme = format.Columns.Add("dc34nachnahme", typeof(string));
            DataColumn dc35anlagen = format.Columns.Add("dc35anlagen", typeof(string));
            DataColumn dc36auftrKunde = format.Columns.Add("dc36auftrKunde", typeof(string));
            DataColumn dc37kontier = format.Columns.Add("dc37kontier", typeof(string));
            DataColumn dc38transpMtlNr = format.Columns.Add("dc38transpMtlNr", typeof(string));
            DataColumn dc39lkwCode = format.Columns.Add("dc39lkwCode", typeof(string));
            DataColumn dc40versandart = format.Columns.Add("dc40versandart", typeof(string));
            DataColumn dc41abrechn = format.Columns.Add("dc41abrechn", typeof(string));
            DataColumn dc44enthF = format.Columns.Add("dc44enthF", typeof(string));
            DataColumn dc44getauschtF = format.Columns.Add("dc44getauschtF", typeof(string));
            DataColumn dc44enthG = format.Columns.Add("dc44enthG", typeof(string));
            DataColumn dc44getauschtG = format.Columns.Add("dc44getauschtG", typeof(string));
            DataColumn dc46Seite = format.Columns.Add("dc46Seite", typeof(string));
            DataColumn dc47Datum = format.Columns.Add("dc47Datum", typeof(string));
            DataColumn dc47Zeit = format.Columns.Add("dc47Zeit", typeof(string));
            DataColumn dc48Ziel = format.Columns.Add("dc48Ziel", typeof(string));

            foreach (Druck_Frachtbrief f in ListFB)
            {
                // Number of pages is ceiling(positions / 8), with at least one page: 0 or 8
                // positions give 1 page, and 9 give 2 pages.
                int AnzahlSeiten = Math.Max(1, (f.Positionen.Count + 7) / 8);
                string k1 = "";
                string k2 = "";
                string k3 = "";
                string k4 = "";
                string k5 = "";
                string k6 = "";
                // Recipient data comes only from the first article position because the loop
                // breaks after one pass. If there are no article positions, k1 to k6 stay empty
                // and the fallbacks below apply.
                foreach (Sendung3Position s3p in f.sendung.ArtikelPositionen)
                {
                    k5 = s3p.Lieferschein?.VDAwerk ?? "";
                    k6 = s3p.Lieferschein?.VDAabladestelle ?? "";
                    // The returned text is split at CRLF. The first line goes to the
                    // customer-number column and the second to the recipient columns, so at least
                    // two lines are expected.
                    string[] kk = Sendung3Lieferschein.KundenNrBezAusLieferschein(s3p.HauptbelegPositionID).Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    k1 = kk[0];
                    k2 = kk[1];
                    k3 = s3p.Lieferschein?.Straße ?? "";
                    k4 = s3p.Lieferschein is null ? "" : s3p.Lieferschein.PLZ + " " + s3p.Lieferschein.Ort;
                    break;
                }
                // Header fields are repeated on every page. Only the position slots, totals and
                // page number differ between pages.
                for (int i = 0; i < AnzahlSeiten; ++i)
                {

                    DataRow dr = format.NewRow();

                    dr[dc1Versender] = WindowsControlLibrary.Mandanten.Mandant.Current.Firma1;
                    dr[dc1A1] = f.VersenderStraße;
                    dr[dc1A2] = f.VersenderOrt;
                    dr[dc1A3] = f.VersenderTel;
                    dr[dc2LfrndNr] = f.sendung.Verladung.Sendernummer;
                    dr[dc3SpedAuftrNr] = f.SpedAuftrag;
                    dr[dc4NrVersBeiSped] = f.VersenderNrSped;
                    dr[dc5Beladestelle] = f.Beladestelle;
                    dr[dc6Datum] = f.DatumSpedAuftrag == DateTime.MinValue ? "" : f.DatumSpedAuftrag.ToShortDateString();
                    dr[dc7RelationsNr] = "";
                    dr[dc8SndLadBezNr] = f.sendung.ColNummer;
                    dr[dc9VersSped] = "";
                    dr[dc9Strasse] = "";
                    dr[dc9Ort] = "";
                    dr[dc9Tel] = "";
                    dr[dc9Fax] = "";
                    // The carrier block stays empty unless the Verladung has a Transportdienst.
                    // Address and phone fields also need its Anschrift.
                    if (f.sendung.Verladung.Transportdienst is not null)
                    {
                        Logistik.Transportdienste.Transportdienst td = f.sendung.Verladung.Transportdienst;
                        dr[dc9VersSped] = td.Bezeichnung;
                        if (td.Anschrift is not null)
                        {
                            WindowsControlLibrary.AnschriftControls.Anschrift a = td.Anschrift;
                            dr[dc9Strasse] = a.Straße;
                            string span = a.LandID > 0 ? a.Ländercode + " " : "";
                            span += a.Plz + " " + a.Ort;
                            dr[dc9Ort] = span.Trim();
                            // Same slash trimming as the sender phone, so a missing area code or
                            // number leaves no lone "/".
                            dr[dc9Tel] = (td.Vorw + "/" + td.Tel).Trim('/');
                            dr[dc9Fax] = (td.FaxVorw + "/" + td.Fax).Trim('/');
                        }
                    }
                    dr[dc10SpedNr] = "";
                    // An empty or blank second line from the delivery-note text falls back to the
                    // shipment's customer name. The town field falls back to the Verladung's
                    // Empfängernummer in the same way.
                    dr[dc11Empf] = k2.Trim() != string.Empty ? k2.Trim() : f.sendung.SendungKundeBez;
                    dr[dc11Strasse] = k3.Trim();
                    dr[dc11Ort] = k4.Trim() != string.Empty ? k4.Trim() : f.sendung.Verladung.Empfängernummer;
                    dr[dc12KndNr] = k1;
                    dr[dc13Bordero] = "";
                    dr[dc14Anliefer] = k2.Trim() != string.Empty ? k2.Trim() : f.sendung.SendungKundeBez;
                    dr[dc14Werk] = k5;
                    dr[dc14AblSt] = k6;
                    dr[dc15Vermerk] = f.Vermerk;
                    dr[dc16EintreffDatum] = f.DatumEintreff == DateTime.MinValue ? "" : f.DatumEintreff.ToShortDateString();
                    // The time is printed only when Eintreffzeit is true and a date is set.
                    // Otherwise the field is empty.
                    dr[dc17EintreffZeit] = f.Eintreffzeit ? f.DatumEintreff == DateTime.MinValue ? "" : f.DatumEintreff.ToShortTimeString() : "";
                    int o;

                    // Page i shows positions 8·i to 8·i+7. On page 2 of a 10-position bill, only
                    // slots 1 and 2 are filled, and the remaining slot columns keep the new row's
                    // default values.
                    o = 8 * i;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr1] = fbp.Lieferschein;
                        dr[dc18AblSt1] = fbp.Abladestelle;
                        dr[dc19Anzahl1] = fbp.Anzahl.ToString();
                        dr[dc20Verp1] = fbp.Verpackung;
                        dr[dc21SF1] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt1] = fbp.Inhalt;
                        dr[dc23lmGewicht1] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew1] = fbp.GewichtBrutto.ToString("n3");
                    }

                    o = 8 * i + 1;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr2] = fbp.Lieferschein;
                        dr[dc18AblSt2] = fbp.Abladestelle;
                        dr[dc19Anzahl2] = fbp.Anzahl.ToString();
                        dr[dc20Verp2] = fbp.Verpackung;
                        dr[dc21SF2] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt2] = fbp.Inhalt;
                        dr[dc23lmGewicht2] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew2] = fbp.GewichtBrutto.ToString("n3");
                    }

                    o = 8 * i + 2;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr3] = fbp.Lieferschein;
                        dr[dc18AblSt3] = fbp.Abladestelle;
                        dr[dc19Anzahl3] = fbp.Anzahl.ToString();
                        dr[dc20Verp3] = fbp.Verpackung;
                        dr[dc21SF3] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt3] = fbp.Inhalt;
                        dr[dc23lmGewicht3] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew3] = fbp.GewichtBrutto.ToString("n3");
                    }

                    o = 8 * i + 3;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr4] = fbp.Lieferschein;
                        dr[dc18AblSt4] = fbp.Abladestelle;
                        dr[dc19Anzahl4] = fbp.Anzahl.ToString();
                        dr[dc20Verp4] = fbp.Verpackung;
                        dr[dc21SF4] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt4] = fbp.Inhalt;
                        dr[dc23lmGewicht4] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew4] = fbp.GewichtBrutto.ToString("n3");
                    }

                    o = 8 * i + 4;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr5] = fbp.Lieferschein;
                        dr[dc18AblSt5] = fbp.Abladestelle;
                        dr[dc19Anzahl5] = fbp.Anzahl.ToString();
                        dr[dc20Verp5] = fbp.Verpackung;
                        dr[dc21SF5] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt5] = fbp.Inhalt;
                        dr[dc23lmGewicht5] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew5] = fbp.GewichtBrutto.ToString("n3");
                    }

                    o = 8 * i + 5;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr6] = fbp.Lieferschein;
                        dr[dc18AblSt6] = fbp.Abladestelle;
                        dr[dc19Anzahl6] = fbp.Anzahl.ToString();
                        dr[dc20Verp6] = fbp.Verpackung;
                        dr[dc21SF6] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt6] = fbp.Inhalt;
                        dr[dc23lmGewicht6] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew6] = fbp.GewichtBrutto.ToString("n3");
                    }

                    o = 8 * i + 6;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr7] = fbp.Lieferschein;
                        dr[dc18AblSt7] = fbp.Abladestelle;
                        dr[dc19Anzahl7] = fbp.Anzahl.ToString();
                        dr[dc20Verp7] = fbp.Verpackung;
                        dr[dc21SF7] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt7] = fbp.Inhalt;
                        dr[dc23lmGewicht7] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew7] = fbp.GewichtBrutto.ToString("n3");
                    }

                    o = 8 * i + 7;
                    if (o < f.Positionen.Count)
                    {
                        Druck_FrachtbriefPosition fbp = f.Positionen[o];
                        dr[dc18lfNr8] = fbp.Lieferschein;
                        dr[dc18AblSt8] = fbp.Abladestelle;
                        dr[dc19Anzahl8] = fbp.Anzahl.ToString();
                        dr[dc20Verp8] = fbp.Verpackung;
                        dr[dc21SF8] = fbp.Stapelfaktor.ToString();
                        dr[dc22Inhalt8] = fbp.Inhalt;
                        dr[dc23lmGewicht8] = fbp.GewichtLM.ToString("n3");
                        dr[dc24bruttoGew8] = fbp.GewichtBrutto.ToString("n3");
                    }

                    // All pages but the last show "FOLGEBLATT" instead of totals. Only the last
                    // page carries count, volume and weight sums.
                    if (i < AnzahlSeiten - 1)
                    {
                        dr[dc25summe] = "";
                        dr[dc26raum] = "";
                        dr[dc27lmGewicht] = "";
                        dr[dc28bruttoGew] = "FOLGEBLATT";
                    }
                    else
                    {
                        dr[dc25summe] = f.anzahl.ToString();
                        dr[dc26raum] = f.Rauminhalt;
                        dr[dc27lmGewicht] = f.GewichtLM.ToString("n3");
                        dr[dc28bruttoGew] = f.GewichtBrutto.ToString("n3");
                    }
                    dr[dc29gefahr] = "";
                    dr[dc30gefahr] = "";
                    dr[dc31frankatur] = f.Frankatur;
                    dr[dc32warenwert] = f.Warenwert;
                    dr[dc33versichert] = f.Deckung;
                    dr[dc34nachnahme] = f.Nachnahme;
                    dr[dc35anlagen] = "";
                    dr[dc36auftrKunde] = "";
                    dr[dc37kontier] = "";
                    dr[dc38transpMtlNr] = "";
                    dr[dc39lkwCode] = "";
                    dr[dc40versandart] = "";
                    dr[dc41abrechn] = "";
                    dr[dc44enthF] = "";
                    dr[dc44getauschtF] = "";
                    dr[dc44enthG] = "";
                    dr[dc44getauschtG] = "";
                    // Page number as "current / total", for example "1 / 2".
                    dr[dc46Seite] = (i + 1).ToString() + " / " + AnzahlSeiten.ToString();
                    dr[dc47Datum] = f.DatumAusdruck == DateTime.MinValue ? "" : f.DatumAusdruck.ToShortDateString();
                    dr[dc47Zeit] = f.DatumAusdruck == DateTime.MinValue ? "" : f.DatumAusdruck.ToShortTimeString();
                    dr[dc48Ziel] = WindowsControlLibrary.Globalization.Sprachtools.Translate("für Waren-Empfänger");

                    format.Rows.Add(dr);
                }
            }

            // The table is wrapped in a DataSet, the form the PreviewForm takes for its data.
            DataSet format2 = new();
            format2.Tables.Add(format);

            return new FormularModul.PreviewForm(WindowsControlLibrary.Benutzerverwaltung.User.Current, FormularModul.ModulNummer.LogistikModul, FormularModul.Formularmasken.Maske.Wawi, FormularModul.Formularmasken.SubMaske.Frachtbrief, 0, true, null, -1, format2, 0, false, true);
        }
    }
}
