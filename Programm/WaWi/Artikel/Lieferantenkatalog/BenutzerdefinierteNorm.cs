/*
 * Imports a supplier catalogue from a delimited text file whose layout comes from user-written
 * record definitions, and checks such definitions before they are used. A definition is a
 * separator-delimited list of tokens: '&' plus an alias names a data field, '$' marks the column
 * that holds the record type ('$$' marks the origin type, each of whose lines becomes one
 * article), and '#' links a main record (upper-case name) to lines of another type (the same name
 * in lower case). The alias list has to be filled by getKürzelList and the definitions passed
 * through setAllListen before loading, because GetKürzel and Laden read both. Laden groups the
 * file's lines by record type into the parallel lists sätze and sätzeVerwendet. AnalysiereSätze
 * then builds one Klasse_Daten per origin line by merging matching lines of other main types and
 * referenced lines through Hsätze, VerweisSätze and SetWerte, and bad data is mostly written to
 * Error and replaced by defaults instead of stopping the import.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WindowsControlLibrary.Globalization;
using SatzTyp = Daten.Wawi.Artikel.Lieferantenkatalog.SatzTyp;

namespace WaWi.Artikel.Lieferantenkatalog
{
    /// <summary>
    /// Keeps all state of a load in instance fields: Laden appends to the record lists and main
    /// indices without clearing them, and delete_all empties them again.
    /// </summary>
    public class BenutzerdefinierteNorm : NormBasisklasse
    {
        #region EigeneVariablen

        /// <summary>
        /// Prefix of a field token in a definition, followed by an alias from kürzelList, for
        /// example "&amp;A" for the article number.
        /// </summary>
        private const char KürzelKennung = '&';
        /// <summary>
        /// Prefix of the record-type token; a doubled prefix such as "$$10" marks the origin record
        /// type.
        /// </summary>
        private const char SatztypKennung = '$';
        /// <summary>
        /// Prefix of a link token; main records use an upper-case name ("#ART") and the linked
        /// record type uses the same name in lower case ("#art").
        /// </summary>
        private const char VerweisKennung = '#';

        /// <summary>
        /// Single/multiple flag per definition, read by the same index as Satzdefinition; it
        /// becomes the Vorkommen flag of each record type created in Laden.
        /// </summary>
        private bool[] EinfachMehrfach;
        /// <summary>
        /// Chooses the divisor for gross prices in GetPreisfaktor.
        /// </summary>
        private bool Preisformat;
        /// <summary>
        /// Chooses the divisor for discounts in GetRabattfaktor.
        /// </summary>
        private bool Rabattformat;
        /// <summary>
        /// Definitions handed over by setAllListen; AnalysiereSätze sets it back to null, so
        /// setAllListen is needed again before each further Laden.
        /// </summary>
        private string[] Satzdefinition;
        /// <summary>
        /// Indices into sätze and sätzeVerwendet of the record types whose definition contains the
        /// article number or barcode token.
        /// </summary>
        private IList<int> hauptSätzeIndices = new List<int>();
        /// <summary>
        /// Alias table filled only by getKürzelList; while it is empty, GetKürzel returns null and
        /// no definition counts as a main record.
        /// </summary>
        private IList<KürzelStruct> kürzelList = new List<KürzelStruct>();
        /// <summary>
        /// Raw lines grouped by record type; entry i holds the lines of the type sätzeVerwendet[i],
        /// and both lists always grow together in Laden.
        /// </summary>
        private List<List<string>> sätze = new List<List<string>>();
        /// <summary>
        /// Record types found in the file, each with its type value, definition text and multiple
        /// flag; indices match those of sätze.
        /// </summary>
        private List<SatzTyp> sätzeVerwendet = new List<SatzTyp>();
        /// <summary>
        /// When false, the file has one layout only, taken from the first definition, and no type
        /// column is read.
        /// </summary>
        private bool satztypenVerwenden = true;
        /// <summary>
        /// Field separator used for file lines and definitions alike; both TestSatzdefinition
        /// overloads overwrite it.
        /// </summary>
        private char trennzeichen = ';';
        #endregion

        #region Konstruktoren

        public BenutzerdefinierteNorm()
        {
        }
        #endregion

        #region StandardSätzeEinlesen
        /// <summary>
        /// Divisor for gross prices: without the price format a value of 1999 is read as 19.99,
        /// with it the number is taken as it is.
        /// </summary>
        private byte GetPreisfaktor => Preisformat ? (byte)1 : (byte)100;
        /// <summary>
        /// Divisor for discount fields when a discount is read: without the fractional format, discounts are taken
        /// as whole hundredths of a percent, so 1000 becomes 10 %.
        /// </summary>
        private byte GetRabattfaktor => Rabattformat ? (byte)1 : (byte)100;

        #endregion

        #region Entwender-Innen-Funktionen

        /// <summary>
        /// Also overwritten by both TestSatzdefinition overloads, so a validation run changes how
        /// the next Laden reads the file.
        /// </summary>
        public override bool SatztypenVerwenden
        {
            get => satztypenVerwenden;
            set => satztypenVerwenden = value;
        }
        public override char KennungVerweis => VerweisKennung;

        public override char KennungKürzel => KürzelKennung;

        public override char KennungSatztyp => SatztypKennung;

        public override char Trennzeichen
        {
            set => trennzeichen = value;
            get => trennzeichen;
        }

        #endregion

        #region PrivateFunktionen

        /// <summary>
        /// Builds the articles: for each line of the origin type it fills a new Klasse_Daten from
        /// that line, merges in matching lines of every other main type, computes the net price and
        /// adds the result when it has an article number.
        /// </summary>
        private void AnalysiereSätze(short TotalHauptsatzIndex)
        {
            // musterIndex stays -1 when no file line matched a '$$' definition; nothing is
            // imported in that case.
            if (TotalHauptsatzIndex == -1)
                return;

            // The progress bar advances by one per origin line.
            progressbar = progress(Sprachtools.Translate("Daten werden verarbeitet...", Array.Empty<object>()), sätze[TotalHauptsatzIndex].Count);
            anzahlArtikel = 0;
            // Clearing the definitions here means a further Laden needs setAllListen again, since
            // Laden indexes Satzdefinition and EinfachMehrfach directly.
            Satzdefinition = null;
            EinfachMehrfach = null;
            for (var on = 0; on < sätze[TotalHauptsatzIndex].Count; on++)
            {
                progressbar.Increment(1);
                var neu = new Klasse_Daten();
                // Reads the origin line against its own definition; '#' tokens in it pull in the
                // referenced lines of other types as well.
                Hsätze(ref neu, sätze[TotalHauptsatzIndex][on], sätzeVerwendet[TotalHauptsatzIndex].SatzDefinition
                        .Split(trennzeichen), TotalHauptsatzIndex); //holt Daten aus dem Hauptsatz
                // Copy of the main-type indices in which the origin type itself is marked -1, so
                // it is never merged into its own article again.
                var andereHauptSätze = new int[hauptSätzeIndices.Count];
                int anzahl = 0;
                foreach (int abIndex in hauptSätzeIndices)
                    if (abIndex == TotalHauptsatzIndex)
                        andereHauptSätze[anzahl++] = -1;
                    else
                        andereHauptSätze[anzahl++] = abIndex;

                // Counts the entries already marked -1; every branch below marks its entry and
                // counts it, so the second pass of the while loop finds all of them done and ends.
                var available = 0;
                while (available != andereHauptSätze.Length)
                {
                    available = 0;
                    for (var n = 0; n < andereHauptSätze.Length; n++)
                        if (andereHauptSätze[n] == -1)
                            available++;
                        else
                        {
                            // Definition of the other main type, split into tokens to find its key
                            // columns.
                            var ähnlichesSatz = sätzeVerwendet[andereHauptSätze[n]].SatzDefinition
                                .Split(trennzeichen);

                            //sucht in allen anderen hauptSätzen nach dem vorhandenen dataset (articlenumber, ean)
                            int indexArticlenummer = -1;
                            int indexEan = -1;

                            // Finds the columns of "&A" and "&BC" in that definition; a column
                            // stays -1 when the token is missing, and the search stops as soon as
                            // the article number column is found.
                            for (var a = 0; a < ähnlichesSatz.Length; a++)
                                if (ähnlichesSatz[a] == KennungKürzel + GetKürzel(0))
                                {
                                    indexArticlenummer = a;
                                    break;
                                }
                                else if (ähnlichesSatz[a] == KennungKürzel + GetKürzel(1))
                                    indexEan = a;
                                else if (indexArticlenummer != -1 && indexEan != -1)
                                    break; //breche die Schleife ab, wenn beide Indizes gesetzt sind


                            // Start position for SucheSatzInListe, which moves it past each hit so
                            // that a multiple type yields each matching line once.
                            var am_weitersuchenvon = 0;
                            // The article number takes priority; the barcode is only used when the
                            // article has no number yet or the other type has no number column.
                            if (neu.artikelnummer != null && indexArticlenummer != -1)
                            {
                                string satz;
                                // For a single type the loop runs once, because the hit is removed
                                // and the condition fails; for a multiple type every matching line
                                // is merged, later lines overwriting non-text fields of the
                                // earlier ones.
                                do
                                {
                                    satz = SucheSatzInListe(andereHauptSätze[n], indexArticlenummer,
                                        neu.artikelnummer.Trim(), ref am_weitersuchenvon);

                                    if (satz != null)
                                        Hsätze(ref neu, satz, ähnlichesSatz, andereHauptSätze[n]);
                                } while (sätzeVerwendet[andereHauptSätze[n]].Vorkommen && satz != null);

                                andereHauptSätze[n] = -1; //index = leer markieren, doppeltes überarbeiten verhindern
                                available++;
                            }
                            else if (neu.eanNummer != null && indexEan != -1)
                            {
                                // Same search by barcode, with the same single/multiple rule as
                                // above.
                                string satz;
                                do
                                {
                                    satz = SucheSatzInListe(andereHauptSätze[n], indexEan,
                                        neu.eanNummer.Trim(), ref am_weitersuchenvon);

                                    if (satz != null)
                                        Hsätze(ref neu, satz, ähnlichesSatz, andereHauptSätze[n]);
                                } while (sätzeVerwendet[andereHauptSätze[n]].Vorkommen && satz != null);

                                andereHauptSätze[n] = -1; //index = leer markieren, doppeltes überarbeiten verhindern
                                available++;
                            }
                            else
                            {
                                andereHauptSätze[n] = -1; //keine passende Kennung vorhanden
                                available++;
                            }
                        }
                }

                //sucht alle anderen die gleiche articlenummer haben - und hängt sie an die zeile
                if (!string.IsNullOrEmpty(neu.artikelnummer))
                {
                    // Lines without an article number are dropped even if a barcode was found;
                    // otherwise the unit defaults to empty and the net price is gross minus the
                    // discount percentage, e.g. gross 20.00 with discount 10 gives 20.00 - 2.00 =
                    // 18.00, and a discount of 0 copies the gross price.
                    if (neu.einheit == null)
                        neu.einheit = "";

                    //berechnung für objekt pflegen
                    if (neu.rabattfaktor == 0)
                        neu.preis_netto = neu.preis_brutto;
                    else
                        neu.preis_netto = neu.preis_brutto - neu.preis_brutto * neu.rabattfaktor / 100;

                    Add(neu); //import ins objekt
                    anzahlArtikel++;
                }
            }

            // The progress bar is hidden and released through its parent container once all origin
            // lines are done.
            progressbar.Parent.Visible = false;
            progressbar.Parent.Dispose();
        }

        /// <summary>
        /// Empties the record lists, the main indices and the definitions; kürzelList and the
        /// format flags are kept.
        /// </summary>
        protected override void delete_all()
        {
            sätze.Clear();
            sätzeVerwendet.Clear();
            hauptSätzeIndices.Clear();
            Satzdefinition = null;
        }

        /// <summary>
        /// Loads and imports the given file; false comes back only for a null path.
        /// </summary>
        public override bool FileName(string FileName)
        {
            return Laden(FileName);
        }

        /// <summary>
        /// Linear search of kürzelList by index; the first matching entry wins and null is returned
        /// when the list is empty. With AusgabeKennung the '&amp;' prefix is added, so index 0
        /// gives "&amp;A" once the list is filled.
        /// </summary>
        private string GetKürzel(short Index, bool AusgabeKennung = false)
        {
            foreach (var elem in kürzelList)
                if (elem.Index == Index)
                {
                    if (AusgabeKennung)
                        return KennungKürzel + elem.Alias;

                    return elem.Alias;
                }

            return null;
        }

        /// <summary>
        /// Appends the 23 aliases with indices 0 to 22 that SetWerte switches on; each call appends
        /// them again, and lookups stop at the first match, so they return the same entries either
        /// way.
        /// </summary>
        public override IList<KürzelStruct> getKürzelList()
        {
            kürzelList.Add(new KürzelStruct("A", Sprachtools.Translate("Artikelnummer"), 0));
            kürzelList.Add(new KürzelStruct("BC", Sprachtools.Translate("Barcode"), 1));
            kürzelList.Add(new KürzelStruct("B", Sprachtools.Translate("Bruttopreis"), 2));
            kürzelList.Add(new KürzelStruct("DI", Sprachtools.Translate("Datei Infotext"), 3));
            kürzelList.Add(new KürzelStruct("D", Sprachtools.Translate("Datum"), 4));
            kürzelList.Add(new KürzelStruct("E", Sprachtools.Translate("Einheit"), 5));
            kürzelList.Add(new KürzelStruct("HW", Sprachtools.Translate("Hauptwarengruppe"), 6));
            kürzelList.Add(new KürzelStruct("N", Sprachtools.Translate("Nettopreis"), 7));
            kürzelList.Add(new KürzelStruct("K1", Sprachtools.Translate("Kurztext1"), 8));
            kürzelList.Add(new KürzelStruct("K2", Sprachtools.Translate("Kurztext2"), 9));
            kürzelList.Add(new KürzelStruct("L", Sprachtools.Translate("Langtext"), 10));
            kürzelList.Add(new KürzelStruct("MC", Sprachtools.Translate("Matchcode"), 11));
            kürzelList.Add(new KürzelStruct("P", Sprachtools.Translate("Preis pro Stück"), 12));
            kürzelList.Add(new KürzelStruct("R", Sprachtools.Translate("Rabatt"), 13));
            kürzelList.Add(new KürzelStruct("UW", Sprachtools.Translate("Unterwarengruppe"), 14));
            kürzelList.Add(new KürzelStruct("V", Sprachtools.Translate("Verpackungsmenge"), 15));
            kürzelList.Add(new KürzelStruct("W", Sprachtools.Translate("Währung"), 16));
            kürzelList.Add(new KürzelStruct("K", Sprachtools.Translate("Katalog Seite"), 17));
            kürzelList.Add(new KürzelStruct("PZ", Sprachtools.Translate("Preiskennzeichen"), 18));
            kürzelList.Add(new KürzelStruct("RI", Sprachtools.Translate("Rabatt Infotext"), 19));
            kürzelList.Add(new KürzelStruct("KA", Sprachtools.Translate("Kostenart"), 20));
            kürzelList.Add(new KürzelStruct("RN", Sprachtools.Translate("Referenznummer"), 21));
            kürzelList.Add(new KürzelStruct("AA", Sprachtools.Translate("alternative Artikelnummer"), 22));

            return kürzelList;
        }

        //für einen Datensatz aller Sätze
        private void Hsätze(ref Klasse_Daten Neu, string Zeile, string[] ListeSatzDefinition, int HauptsatzIndex)
        {
            //alle (Sätze ergeben mehrere Datensätze!)
            //geht die Satzdefinition Artikelbezogen durch                
            var ListeZeile = Zeile.Split(trennzeichen);
            // Walks the definition position by position against the same position in the line;
            // empty positions produced by doubled separators are skipped.
            for (var indexSatzdefinition = 0; indexSatzdefinition < ListeSatzDefinition.Length; indexSatzdefinition++)
                if (!string.IsNullOrEmpty(ListeSatzDefinition[indexSatzdefinition]))
                    switch (ListeSatzDefinition[indexSatzdefinition][0])
                    {
                        // A link token: the value in this column is looked up in every record type
                        // whose definition holds the same link name, compared after lower-casing
                        // this token, so "#ART" here matches "#art" there.
                        case VerweisKennung: //Verweis
                            // Lines shorter than the definition simply have no value for this
                            // link.
                            if (indexSatzdefinition < ListeZeile.Length)
                            {
                                bool sucheOK = false;
                                int indexSatz = -1;

                                // indexSatz counts along with the loop, so it is the position of
                                // this type in sätzeVerwendet and in sätze.
                                foreach (var satz in sätzeVerwendet)
                                {
                                    string[] ListeZeileSatzdefinition = satz.SatzDefinition.Split(trennzeichen);
                                    indexSatz++;

                                    for (int indexSatzdefinitionVerweis = 0; indexSatzdefinitionVerweis < ListeZeileSatzdefinition.Length; indexSatzdefinitionVerweis++)
                                        if (ListeZeileSatzdefinition[indexSatzdefinitionVerweis] != null && ListeZeileSatzdefinition[indexSatzdefinitionVerweis] != "" && ListeZeileSatzdefinition[indexSatzdefinitionVerweis][0] == KennungVerweis && ListeSatzDefinition[indexSatzdefinition].Remove(0, 1).ToLower() == ListeZeileSatzdefinition[indexSatzdefinitionVerweis].Remove(0, 1))
                                        {
                                            var vorhandenerVerweis = ListeZeile[indexSatzdefinition];
                                            // An empty link value stops the search through all
                                            // record types for this token, so nothing is merged
                                            // for it.
                                            if (vorhandenerVerweis == null || vorhandenerVerweis == "")
                                            {
                                                sucheOK = true;
                                                break;
                                            }

                                            // Every matching link token in the other definition is
                                            // followed with this line's value as the search key.
                                            VerweisSätze(ref Neu, ListeZeile[indexSatzdefinition],
                                                ListeZeileSatzdefinition, indexSatz,
                                                indexSatzdefinitionVerweis, satz.Vorkommen);
                                        }

                                    if (sucheOK) break; //bricht hier alle sätze ab, wenn der verweis leer ist
                                }
                            }

                            break;
                        case KürzelKennung:
                            // SetWerte receives the position, the field list and the line by
                            // reference, because a differing key value can make it switch to
                            // another line and restart the walk.
                            SetWerte(ref Neu, ref indexSatzdefinition,
                                ListeSatzDefinition[indexSatzdefinition].Remove(0, 1), ref ListeZeile, ref Zeile,
                                HauptsatzIndex);
                            break;
                    }
        }

        /// <summary>
        /// Reads the file line by line, sorts the lines into record types, marks the main types and
        /// then runs AnalysiereSätze on the origin type; it returns true once the file was read,
        /// even if no article was imported.
        /// </summary>
        private bool Laden(string FileName)
        {
            //datei zeilenweise einlesen    
            if (FileName == null)
                return false;

            Error.Clear();

            // The file is decoded with code page 850.
            StreamReader datei = new StreamReader(FileName, Encoding.GetEncoding(850));
            string zeile;
            // Type value of the current line; stays null when its field is empty.
            string satztyp = "";

            // Number of separators before the type column, found once from the first definition.
            short satztypindex = 0;
            var satztyp_ermittelt = false;
            // Index in sätze of the origin type; -1 until its first line is stored.
            short musterIndex = -1;
            // With record types it records that a line matched a '$$' definition; without them it
            // only marks that the first line has been stored.
            var ursprungssatz = false;
            // Starts at 0 so the type column is taken from the first definition; afterwards it
            // holds the definition matched by the current line.
            var index_satzdefinition = 0;
            while ((zeile = datei.ReadLine()) != null)
            {
                // Both quote characters are removed from the whole line, so no field keeps them.
                zeile = zeile.Replace(@"""", "");
                zeile = zeile.Replace("'", "");

                if (SatztypenVerwenden)
                {
                    // The type column is counted once from the first definition: for "&A;$10;&B"
                    // one separator comes before '$', so satztypindex is 1.
                    if (!satztyp_ermittelt)
                    {
                        //ermittelt Satztypindex
                        for (short abIndex = 0; abIndex < Satzdefinition[index_satzdefinition].Length; abIndex++)
                        {
                            if (Satzdefinition[index_satzdefinition][abIndex] == KennungSatztyp)
                                break;
                            if (Satzdefinition[index_satzdefinition][abIndex] == trennzeichen)
                                satztypindex++;
                        }

                        satztyp_ermittelt = true;
                    }

                    // Lines without any separator are reported and skipped.
                    var intTestTrennzeichen = zeile.IndexOf(trennzeichen);
                    if (intTestTrennzeichen == -1)
                        Error.Add(Sprachtools.Translate("Zeile ohne Trennzeichen gefunden ->", Array.Empty<object>()) +
                                  zeile +
                                  Sprachtools.Translate("\n - Zeile wird nicht verwendet!", Array.Empty<object>()));
                    else
                    {
                        // Column 0 is the text before the first separator; any other column is
                        // read with LeseAb, which gives null for an empty field.
                        if (satztypindex == 0)
                            satztyp = zeile.Substring(0, intTestTrennzeichen);
                        else
                            satztyp = LeseAb(satztypindex, zeile);

                        if (satztyp == null)
                            Error.Add(Sprachtools.Translate("Leeren Satztyp gefunden in Zeile ->",
                                          Array.Empty<object>()) + zeile +
                                      Sprachtools.Translate("\n - Zeile wird nicht verwendet!", Array.Empty<object>()));
                        else
                        {
                            string intTest;
                            var SatztypGefunden = false;
                            //index_satzdefinition=Satzposition
                            for (index_satzdefinition = 0;
                                 index_satzdefinition < Satzdefinition.Length;
                                 index_satzdefinition++)
                            {
                                // Takes the same column from each definition and drops the leading
                                // '$', so "$10" gives "10" to compare with the line's type.
                                if (satztypindex == 0)
                                    intTest = Satzdefinition[index_satzdefinition]
                                        .Substring(0, Satzdefinition[index_satzdefinition].IndexOf(trennzeichen))
                                        .Remove(0, 1);
                                else
                                    intTest = LeseAb(satztypindex, Satzdefinition[index_satzdefinition])
                                        .Remove(0, 1);

                                if (intTest == satztyp)
                                {
                                    SatztypGefunden = true;
                                    break;
                                }

                                //Definition enthält einen Ursprungssatztyp
                                if (satztyp == intTest.Remove(0, 1) && intTest[0] == KennungSatztyp)
                                {
                                    ursprungssatz = true;
                                    SatztypGefunden = true;
                                    intTest = intTest.Remove(0, 1);
                                    break;
                                }
                            }


                            if (!SatztypGefunden)
                                Error.Add(Sprachtools.Translate("Nicht definierten Satztyp gefunden in Zeile ->",
                                              Array.Empty<object>()) + zeile +
                                          Sprachtools.Translate("\n - Zeile wird nicht verwendet!", Array.Empty<object>()));
                            else
                            {
                                // satztypMerker ends as the index of the already known type, which
                                // is also its index in sätze.
                                int satztypMerker = 0;
                                var SatztypGefunden2 = false;
                                foreach (var elem in sätzeVerwendet)
                                    if (elem.Satztyp == satztyp)
                                    {
                                        SatztypGefunden2 = true;
                                        break;
                                    }
                                    else
                                        satztypMerker++;

                                if (!SatztypGefunden2)
                                {
                                    // A new type adds its first line in both parallel lists at
                                    // once, keeping their indices in step; its multiple flag comes
                                    // from the definition it matched.
                                    sätzeVerwendet.Add(new SatzTyp(satztyp, Satzdefinition[index_satzdefinition],
                                        EinfachMehrfach[index_satzdefinition]));
                                    var neueListe = new List<string> { zeile };
                                    sätze.Add(neueListe);
                                    // The origin type is the one created when the first matching
                                    // origin line arrives.
                                    if (ursprungssatz && musterIndex == -1)
                                        musterIndex = (short)(sätze.Count - 1);
                                }
                                else
                                    sätze[satztypMerker].Add(zeile);
                            }
                        }
                    }
                }
                else if (zeile.IndexOf(trennzeichen) == -1)
                    Error.Add(Sprachtools.Translate("Zeile ohne Trennzeichen gefunden ->", Array.Empty<object>()) +
                              zeile +
                              Sprachtools.Translate("\n - Zeile wird nicht verwendet!", Array.Empty<object>()));
                else if (!ursprungssatz)
                {
                    // Without record types the first line creates the only type from the first
                    // definition; every later line goes into that same list.
                    sätzeVerwendet.Add(new SatzTyp(null, Satzdefinition[0], false));
                    var neueListe = new List<string> { zeile };
                    sätze.Add(neueListe);
                    ursprungssatz = true; //legt nur einen Hauptsatz an
                }
                else
                    sätze[0].Add(zeile);
            }

            //Analyse Satztypen
            if (SatztypenVerwenden)
            {
                // Main types are those whose definition contains the article number or barcode
                // token; they are the ones merged by key in AnalysiereSätze.
                var Index = 0;
                foreach (var elem in sätzeVerwendet)
                {
                    if (TestAufHauptsatz(elem.SatzDefinition.Split(trennzeichen)))
                        hauptSätzeIndices.Add(Index);
                    Index++;
                }
            }
            else
            {
                // Without record types the single list is both origin and main type.
                musterIndex = 0;
                hauptSätzeIndices.Add(0);
            }

            AnalysiereSätze(musterIndex);
            return true;
        }

        //holt werte aus csv-semikolon-file
        private string LeseAb(int Semikolon, string Text)
        {
            // Returns the field after the n-th separator up to the next one, e.g. n = 2 on
            // "a;b;c;d" gives "c"; an empty field or too few separators give null, and n = 0 never
            // matches, which is why callers read column 0 with Substring.
            short Zähler = 0;
            var TotalLength = (short)Text.Length;

            for (var aufzeichen = 0; aufzeichen < TotalLength; aufzeichen++)
                if (Text[aufzeichen] == trennzeichen)
                    if ((Zähler = (short)(Zähler + 1)) == Semikolon)
                    {
                        string zurückgabe = null;
                        for (var hinteranderen = aufzeichen + 1; hinteranderen < TotalLength; hinteranderen++)
                        {
                            if (hinteranderen >= TotalLength)
                                return zurückgabe;

                            if (Text[hinteranderen] == trennzeichen)
                                return zurückgabe;
                            zurückgabe += Text[hinteranderen];
                        }

                        return zurückgabe;
                    }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive check that an alias exists in kürzelList.
        /// </summary>
        private bool PrüfeKürzel(string Kürzel)
        {
            foreach (var elem in kürzelList)
                if (elem.Alias == Kürzel)
                    return true;

            return false;
        }

        /// <summary>
        /// EinfachMehrfach[i] is the multiple flag of Sätze[i]; Laden reads both arrays with the
        /// same index, and the two format flags choose the price and discount divisors.
        /// </summary>
        public override void setAllListen(bool[] EinfachMehrfach, string[] Sätze, bool Preisformat,
            bool Rabattformat)
        {
            Satzdefinition = Sätze;
            this.EinfachMehrfach = EinfachMehrfach;
            this.Preisformat = Preisformat;
            this.Rabattformat = Rabattformat;
        }

        //definiert wie die daten gesetzt werden sollen
        private void SetWerte(ref Klasse_Daten Neu, ref int ListeSatzdefinitionIndex, string Kürzel,
            ref string[] ListeZeile, ref string Zeile, int HauptsatzIndex)
        {
            // Finds the alias in kürzelList and stops after the first match; unknown aliases
            // change nothing.
            foreach (var elem in kürzelList)
                if (Kürzel == elem.Alias)
                {
                    string vorhandenerWert = null;

                    // A line with fewer fields than the definition leaves this field unset.
                    if (ListeSatzdefinitionIndex >= ListeZeile.Length)
                        return;

                    // The value is trimmed for all fields except the long text, which takes the
                    // raw field.
                    if (ListeZeile[ListeSatzdefinitionIndex] != null)
                        vorhandenerWert = ListeZeile[ListeSatzdefinitionIndex].Trim();

                    // Aliases 7 (net price) and 16 (currency) have no case here, so such columns
                    // are read but not stored; the net price is computed in AnalysiereSätze.
                    switch (elem.Index)
                    {
                        // The first non-empty article number is kept; an equal value changes
                        // nothing.
                        case 0: //articlenummer
                            if (vorhandenerWert != null && vorhandenerWert != "")
                            {
                                if (Neu.artikelnummer == null || Neu.artikelnummer == "")
                                {
                                    Neu.artikelnummer = vorhandenerWert;
                                    break;
                                }

                                if (Neu.artikelnummer == vorhandenerWert)
                                    break;

                                //suche articlenummer in den anderen zeilen
                                if (!SucheZeile(Neu.artikelnummer, ref Zeile, ref ListeZeile,
                                        sätze[HauptsatzIndex], ref ListeSatzdefinitionIndex))
                                    break;
                            }

                            break;

                        case 1: //ean-barcode
                            if (vorhandenerWert != null && vorhandenerWert != "")
                            {
                                if (Neu.eanNummer == null || Neu.eanNummer == "")
                                {
                                    Neu.eanNummer = vorhandenerWert;
                                    break;
                                }

                                if (Neu.eanNummer == vorhandenerWert)
                                    break;

                                //suche ean in den anderen zeilen
                                if (!SucheZeile(Neu.eanNummer, ref Zeile, ref ListeZeile,
                                        sätze[HauptsatzIndex], ref ListeSatzdefinitionIndex))
                                    break;
                            }

                            break;

                        // Non-digit input becomes 0 with an error; otherwise the value is divided
                        // by GetPreisfaktor, so "1999" gives 19.99 without the price format.
                        case 2: //BruttoPreis
                            TestAufZahl(ref vorhandenerWert, 1);
                            Neu.preis_brutto = Convert.ToDecimal(vorhandenerWert) / GetPreisfaktor;
                            break;

                        // Info text and date go into the shared fields info and datum rather than
                        // into Neu, so the last value read wins.
                        case 3: //Info
                            info = vorhandenerWert;
                            break;

                        case 4: //Datum
                            datum = vorhandenerWert;
                            break;

                        // A missing value gives an empty unit rather than null.
                        case 5: //Einheit     

                            if (vorhandenerWert == null)
                            {
                                Neu.einheit = "";
                                break;
                            }

                            Neu.einheit = vorhandenerWert;

                            break;

                        case 6: //Hauptwarengruppe
                            // An empty main group also clears the sub group, so the order of these
                            // two tokens in a definition decides whether a sub group survives.
                            if (vorhandenerWert == null || vorhandenerWert.Length == 0)
                            {
                                Neu.topBaum = null;
                                Neu.baum = null;
                                break;
                            }

                            Neu.topBaum = vorhandenerWert;
                            break;

                        case 8: //kurztext1
                            Neu.kurztext1 = vorhandenerWert;
                            break;

                        case 9: //kurztext2
                            Neu.kurztext2 = vorhandenerWert;
                            break;

                        // The first long text is taken as it is; later non-empty ones, from
                        // repeated tokens or merged lines, are appended after a line break.
                        case 10: //langtext

                            if (Neu.langtext == null || Neu.langtext == "")
                            {
                                Neu.langtext = ListeZeile[ListeSatzdefinitionIndex];
                                break;
                            }

                            if (ListeZeile[ListeSatzdefinitionIndex] != null && ListeZeile[ListeSatzdefinitionIndex] != "")
                                Neu.langtext += "\n" + ListeZeile[ListeSatzdefinitionIndex];

                            break;

                        case 11: //matchkode
                            Neu.matchcode = vorhandenerWert;
                            break;

                        case 12: //Preiseinheit

                            // Values 0 to 4 are stored as they are; 10 to 99999 become the digit
                            // count minus one, so a "100" price unit gives 2 and 1000 gives 3; 5
                            // to 9 and larger values are reported and set to 0.
                            TestAufZahl(ref vorhandenerWert, 6);
                            int test_int_einh = Convert.ToInt32(vorhandenerWert);

                            if (test_int_einh >= 0 && test_int_einh < 5) //Einheitbei StückpreisEinheit (;12) 0-4 verwendet
                            {
                                Neu.preiseinheit = test_int_einh;
                                break;
                            }

                            if (test_int_einh >= 10 && test_int_einh < 100000) //Bsp. "100er Preis"
                            {
                                Neu.preiseinheit = Convert.ToInt16(test_int_einh.ToString().Length) - 1;
                                break;
                            }

                            Error.Add(Sprachtools.Translate(
                                "Für Artikelnummer {0} wurde eine falsche Preiseinheit '{1}' angegeben!",
                                Neu.artikelnummer,
                                test_int_einh));

                            Error.Add(Sprachtools.Translate(" -Wurde auf '0' geändert.", Array.Empty<object>()));

                            Neu.preiseinheit = 0; //sonst das selbe wie 'Stückpreis'

                            break;

                        case 13: //Rabattfaktor

                            // TestAufZahl never leaves the value null, so the division always
                            // runs; e.g. 1000 gives 10 without the discount format.
                            TestAufZahl(ref vorhandenerWert, 3);

                            if (vorhandenerWert != null)
                                Neu.rabattfaktor = Convert.ToDecimal(vorhandenerWert) / GetRabattfaktor;

                            break;

                        // An empty sub group is stored as null.
                        case 14: //Unterwarengruppe
                            if (vorhandenerWert.Length == 0)
                            {
                                Neu.baum = null;
                                break;
                            }

                            Neu.baum = vorhandenerWert;
                            break;

                        case 15: //Verpackungsmenge
                            // Non-digit input becomes 0 before the conversion to short.
                            TestAufZahl(ref vorhandenerWert, 4);
                            Neu.verpackungsmenge = Convert.ToInt16(vorhandenerWert);
                            break;

                        case 17: //KatalogSeite
                            Neu.katalogseite = vorhandenerWert;
                            break;

                        case 18: //Preiskennzeichen
                            Neu.preiskennzeichen = vorhandenerWert;
                            break;

                        case 19: //Rabatt Info
                            Neu.rabattInfotext = vorhandenerWert;
                            break;

                        case 20: //Kostenart
                            // Non-digit input becomes 0 before the conversion to short.
                            TestAufZahl(ref vorhandenerWert, 5);
                            Neu.kostenart = Convert.ToInt16(vorhandenerWert);
                            break;

                        case 21: //RefernenzNummer
                            Neu.referenznummer = vorhandenerWert;
                            break;

                        case 22: //ALternativeArtikelnummer
                            Neu.aartikelnummer = vorhandenerWert;
                            break;
                    }

                    // Leaves the alias search after the first match.
                    break;
                }
        }

        /// <summary>
        /// True when any token of any given definition equals the search text exactly; the
        /// validation passes the link name in lower or upper case to pair both ends of a link.
        /// </summary>
        private bool SucheInSätzen(ArrayList Sätze, string Suche)
        {
            foreach (SatzTyp einSatz in Sätze)
            {
                var zeile = einSatz.SatzDefinition.Split(Trennzeichen);
                for (byte satzdefinition = 0; satzdefinition < zeile.Length; satzdefinition++)
                    if (zeile[satzdefinition] == Suche)
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first line of the given type, at or after AbIndex, whose column equals the
        /// search value after trimming, or null.
        /// </summary>
        private string SucheSatzInListe(int HauptsatzIndex, int SatzdefinitionsIndex, string Search,
            ref int AbIndex)
        {
            int akt_index = -1;
            foreach (var elem in sätze[HauptsatzIndex])
            {
                akt_index++;
                // AbIndex -1 searches the whole list and is left unchanged; any other value skips
                // the lines before it.
                if (AbIndex == -1 || AbIndex <= akt_index)
                    if (elem.Split(trennzeichen)[SatzdefinitionsIndex].Trim() == Search)
                    {
                        // A line of a single type is removed on its hit so it is merged only once;
                        // the return right after it ends the enumeration of the changed list.
                        if (!sätzeVerwendet[HauptsatzIndex].Vorkommen)
                            sätze[HauptsatzIndex].RemoveAt(akt_index);

                        // The next search starts behind this hit, which lets the caller's loop
                        // walk through all matching lines of a multiple type.
                        if (AbIndex != -1)
                            AbIndex = akt_index + 1;
                        return elem;
                    }
            }

            return null;
        }

        /// <summary>
        /// Looks in the main list for a line whose field at the current position equals the known
        /// key; it compares the raw, untrimmed field.
        /// </summary>
        private bool SucheZeile(string VorhandenerString, ref string Zeile,
            ref string[] ListeZeile, List<string> HauptsatzListe, ref int ListeSatzdefinitionIndex)
        {
            var ok = false;
            foreach (var elem in HauptsatzListe)
            {
                // The caller's field list is overwritten for every line tried, so after a failed
                // search it holds the fields of the last line.
                ListeZeile = elem.Split(trennzeichen);
                if (ListeZeile[ListeSatzdefinitionIndex] == VorhandenerString)
                {
                    Zeile = elem;
                    // Position 0 makes the caller read the definition again against the found
                    // line.
                    ListeSatzdefinitionIndex = 0;
                    ok = true;
                    break;
                }
            }

            if (!ok)
            {
                Error.Add(Sprachtools.Translate("Satz nicht gefunden, der die Kennung: {0} aufweist!",
                    VorhandenerString));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts only the digits 0 to 9; empty or null input silently becomes "0", and any other
        /// character, such as a comma in "12,50" or a minus sign, becomes "0" with an error naming
        /// the field.
        /// </summary>
        protected override void TestAufZahl(ref string Text, byte Meldung)
        {
            if (Text == null || Text == "")
            {
                Text = "0";
                return;
            }

            for (ushort Zeichen = 0; Zeichen < Text.Length; Zeichen++)
                if (Text[Zeichen] < '0' || Text[Zeichen] > '9')
                {
                    var Fehlert = Sprachtools.Translate("Fehler im File ", Array.Empty<object>());
                    // Meldung selects the field name in the message: 1 gross price, 2 net price, 3
                    // discount, 4 packing quantity, 5 cost type, 6 price unit.
                    switch (Meldung)
                    {
                        case 1:
                            Fehlert += Sprachtools.Translate("Bruttopreis", Array.Empty<object>());
                            break;
                        case 2:
                            Fehlert += Sprachtools.Translate("Nettopreis", Array.Empty<object>());
                            break;
                        case 3:
                            Fehlert += Sprachtools.Translate("Rabattfaktor", Array.Empty<object>());
                            break;
                        case 4:
                            Fehlert += Sprachtools.Translate("Verpackungsmenge", Array.Empty<object>());
                            break;
                        case 5:
                            Fehlert += Sprachtools.Translate("Kostenart", Array.Empty<object>());
                            break;
                        case 6:
                            Fehlert += Sprachtools.Translate("Preiseinheit", Array.Empty<object>());
                            break;
                        default:
                            Fehlert += Sprachtools.Translate("Unbekannter Wert", Array.Empty<object>());
                            break;
                    }

                    Fehlert += Sprachtools.Translate(
                        " erwartet,'{0}' erhalten.\n -Wert wurde auf '0' geändert!", Text);

                    Error.Add(Fehlert);
                    Text = "0";
                    break;
                }
        }

        /// <summary>
        /// A definition is a main record when one of its tokens is exactly the article number or
        /// barcode token with its '&amp;' prefix.
        /// </summary>
        private bool TestAufHauptsatz(string[] Liste)
        {
            for (byte StringListe = 0; StringListe < Liste.Length; StringListe++)
                if (Liste[StringListe] != "")
                    if (Liste[StringListe] == GetKürzel(0, true) || Liste[StringListe] == GetKürzel(1, true))
                        return true;

            return false;
        }

        /// <summary>
        /// Checks the whole set of definitions: type column and origin type, duplicate types, at
        /// least one main type with an article number, and that every link has a partner; errors
        /// are collected and shown in RT.
        /// </summary>
        public override bool TestSatzdefinition(List<DatenSatz> datensätze, RichTextBox RT,
            char Trennzeichen, bool Satztypenverwenden)
        {
            trennzeichen = Trennzeichen;
            satztypenVerwenden = Satztypenverwenden;
            // Explanation of main records, appended to the error text when no main type is found.
            string ausgabe = Sprachtools.Translate("\n\n   Definition Hauptsätze:\n  - Satz muss entweder eine Artikelnummer oder\n     ein Barcode (EAN-Nummer) enthalten\n  - Satz kann entweder keine, oder nur\n     'Verweis auf' Verweise enthalten - also\n     Verweise in Großbuchstaben\n", Array.Empty<object>());


            bool ursprungssatztypVorhanden = false;
            byte TrennzeichenTest = 0;
            byte SatztypenKennungszähler = 0;

            string fehler = "";
            List<SatzTyp> sätze = new List<SatzTyp>();

            if (SatztypenVerwenden)
            {
                foreach (DatenSatz datensatz in datensätze)
                {
                    // Only the first definition sets TrennzeichenTest, by counting separators
                    // before its '$'; if it has no '$' at all, validation stops at once.
                    if (!ursprungssatztypVorhanden)
                    {
                        //ermittelt Satztypindex           
                        for (short abIndex = 0; abIndex < datensatz.Satzdefinition.Length; abIndex++)
                        {
                            if (datensatz.Satzdefinition[abIndex] == '$')
                            {
                                ursprungssatztypVorhanden = true;
                                break;
                            }

                            if (datensatz.Satzdefinition[abIndex] == trennzeichen)
                                TrennzeichenTest++;
                        }

                        if (!ursprungssatztypVorhanden)
                        {
                            fehler = Sprachtools.Translate("- keine Satztypkennung gefunden", Array.Empty<object>());
                            if (RT != null)
                            {
                                RT.Clear();
                                RT.Text = fehler;
                            }

                            return false;
                        }
                    }
                    else if (datensatz.Satzdefinition.Length < TrennzeichenTest)
                    {
                        fehler += Sprachtools.Translate(
                                      "\n- Satztypkennung an falscher Stelle oder keine vorhanden\n   ",
                                      Array.Empty<object>()) +
                                  datensatz.Satzdefinition;
                        continue;
                    }
                    else if (datensatz.Satzdefinition[TrennzeichenTest] != '$')
                    {
                        fehler += Sprachtools.Translate(
                                      "\n- Satztypkennung an falscher Stelle oder keine vorhanden\n   ",
                                      Array.Empty<object>()) +
                                  datensatz.Satzdefinition;
                        continue;
                    }

                    // The type value taken here keeps its '$' prefix, unlike in Laden.
                    var intTestTrennzeichen = datensatz.Satzdefinition.IndexOf(trennzeichen);
                    if (intTestTrennzeichen == -1)
                        fehler += Sprachtools.Translate("\n- Zeile ohne Trennzeichen gefunden\n  ",
                                      Array.Empty<object>()) +
                                  datensatz.Satzdefinition;
                    else
                    {
                        string intTest;
                        if (TrennzeichenTest == 0)
                            intTest = datensatz.Satzdefinition.Substring(0, intTestTrennzeichen);
                        else
                            intTest = LeseAb(TrennzeichenTest, datensatz.Satzdefinition);

                        var ListeZeileSatzdefinitionExistiertSchon = false;

                        // A type counts as duplicate when it is equal or equal after dropping one
                        // character, so "$10" and "$$10" are the same type.
                        foreach (SatzTyp elem in sätze)
                            if (elem.Satztyp == intTest || elem.Satztyp.Remove(0, 1) == intTest)
                            {
                                ListeZeileSatzdefinitionExistiertSchon = true;
                                fehler += Sprachtools.Translate("\n- Satztyp {0} wurde doppelt definiert",
                                    intTest);
                                break;
                            }

                        if (!ListeZeileSatzdefinitionExistiertSchon)
                        {
                            sätze.Add(new SatzTyp(intTest, datensatz.Satzdefinition, datensatz.Vorkommen));
                            // A second '$' in the type value marks an origin type, and more than
                            // one origin type is an error.
                            if (intTest[1] == '$')
                                if (++SatztypenKennungszähler > 1)
                                    fehler += Sprachtools.Translate(
                                        "\n- es darf nur ein Ursprungssatz per {0} definiert werden",
                                        KennungSatztyp.ToString() + KennungSatztyp);
                        }
                    }
                }

                // Without an origin type validation stops here, since Laden would import nothing.
                if (SatztypenKennungszähler == 0)
                {
                    fehler = fehler + Sprachtools.Translate(
                                 "\n- es muss per {0} ein Ursprungssatz definiert werden",
                                 KennungSatztyp.ToString() + KennungSatztyp);

                    if (RT != null)
                    {
                        RT.Clear();
                        RT.Text = fehler.TrimStart('\n');
                    }

                    return false;
                }
            }
            else
            {
                // Without record types only the first definition is checked with the single-line
                // overload, and its result is returned; extra definitions add a note to RT.
                foreach (DatenSatz datensatz in datensätze)
                {
                    bool b = TestSatzdefinition(datensatz.Satzdefinition, datensatz.Vorkommen, RT, trennzeichen,
          Satztypenverwenden, false);

                    if (datensätze.Count > 1)
                        RT.Text += Sprachtools.Translate("\n- es ist nur eine Satzdefinition zulässig",
                            Array.Empty<object>());
                    else if (datensätze.Count == 0)
                        RT.Text += Sprachtools.Translate("\n- es muss eine Satzdefinition vorhanden sein",
                            Array.Empty<object>());
                    
                    return b;
                }
            }


            // Splits the collected types into main types and the others, the two ends of every
            // link.
            ArrayList hauptListe = new ArrayList();
            ArrayList anderen_Sätze_Liste = new ArrayList();
            foreach (SatzTyp elem in sätze)
                if (TestAufHauptsatz(elem.SatzDefinition.Split(trennzeichen)))
                    hauptListe.Add(elem);
                else
                    anderen_Sätze_Liste.Add(elem);

            if (hauptListe.Count == 0)
                fehler = fehler + Sprachtools.Translate(
                             "\n- es konnten keine Hauptsätze gefunden werden", Array.Empty<object>()) +
                         ausgabe;

            if (!SatztypenVerwenden && datensätze.Count > 1)
                fehler += Sprachtools.Translate("\n- es ist nur eine Satzdefinition zulässig",
                    Array.Empty<object>());

            bool Hauptsatz_hat_ArtikelnummerKenner = false; //hat der Hauptsatz den Kenner
            // Each upper-case link in a main type needs the lower-case token in some other type,
            // and at least one main type must hold the article number.
            foreach (SatzTyp satztyp in hauptListe)
            foreach (string ges_feld in satztyp.SatzDefinition.Split(trennzeichen))
            {
                if (ges_feld == "")
                    continue;

                switch (ges_feld[0])
                {
                    case VerweisKennung: //Verweis
                        if (!SucheInSätzen(anderen_Sätze_Liste, ges_feld.ToLower()))
                            fehler += Sprachtools.Translate(
                                          "\n- Verweis von: {0}, kann nicht gefunden werden\n   ",
                                          ges_feld.ToLower()) +
                                      satztyp.SatzDefinition;
                        break;

                    case KürzelKennung: //Kürzel
                        if (GetKürzel(0, true) == ges_feld)
                            Hauptsatz_hat_ArtikelnummerKenner = true;
                        break;
                }
            }

            if (!Hauptsatz_hat_ArtikelnummerKenner)
                fehler += Sprachtools.Translate(
                    "\n- die Artikelnummer muss definiert werden", Array.Empty<object>());

            // Each link in another type needs the upper-case token in some main type.
            foreach (SatzTyp UrsprungsListe in anderen_Sätze_Liste)
            foreach (string feld in UrsprungsListe.SatzDefinition.Split(trennzeichen))
            {
                if (feld == string.Empty)
                    continue;

                if (feld[0] == '#' && !SucheInSätzen(hauptListe, feld.ToUpper()))
                    fehler += Sprachtools.Translate(
                        "\n- Verweis auf: {0}, kann nicht gefunden werden\n   {1}", feld.ToUpper(),
                        UrsprungsListe.SatzDefinition);
            }

            // The true result is returned only inside this block, so a call without RT ends with
            // false.
            if (RT != null)
            {
                RT.Clear();
                if (fehler == "")
                {
                    RT.Text = Sprachtools.Translate("Satzdefinition scheint OK zu sein.",
                        Array.Empty<object>());
                    return true;
                }

                RT.Text = fehler.TrimStart('\n');
            }

            return false;
        }

        /// <summary>
        /// Checks one definition line on its own: separator, type token, origin rules, link case
        /// and count, known and non-repeated aliases; Vorkommen is its multiple flag and
        /// Fehlermeldung adds a message box on failure.
        /// </summary>
        public override bool TestSatzdefinition(string Zeile, bool Vorkommen, RichTextBox RT,
            char Trennzeichen, bool Satztypenverwenden, bool Fehlermeldung)
        {
            trennzeichen = Trennzeichen;
            satztypenVerwenden = Satztypenverwenden;
            string fehler = "";
            string[] satzdefinition = Zeile.Split(trennzeichen);
            // A line that does not split at all points to a wrong separator.
            if (satzdefinition.Length == 1) //fals das Trennzeichen nicht richtig ist
                fehler += Sprachtools.Translate("\n- falsches oder kein Trennzeichen verwendet",
                    Array.Empty<object>());

            var Verweise = new ArrayList();
            byte SatztypenKennungszähler = 0;
            byte VerweisVonZähler = 0;
            byte HauptsatzBuchstabenvorhanden = 0;
            bool MehrfachVorhandenEinfachHinzugefügt_Vorhanden =
                false; // Test auf "Text-Kürzel"
            bool StringVorhandenAnalyse_Vorhanden = false;

            bool LetzteZeileTestVorhandenString_Vorhanden = false;

            bool TestHauptsatzDoppelt_Vorhanden = false; //Test ob verweisvon in Hauptsätzen vorkommt

            // Main or not decides which link case is allowed below.
            bool HauptsatzOK = TestAufHauptsatz(satzdefinition);
            bool NurEinmalWarnen = false;
            for (byte Anzahl = 0; Anzahl < satzdefinition.Length; Anzahl++)
            {
                if (satzdefinition[Anzahl] == string.Empty)
                    continue; //doppelte semikolons -> leerfelder

                switch (satzdefinition[Anzahl][0])
                {
                    // A type token counts toward the single-type-token rule; without record types
                    // it is reported only once.
                    case '$': //Satztypkennung
                        if (!satztypenVerwenden)
                        {
                            if (!NurEinmalWarnen)
                                fehler += Sprachtools.Translate(
                                    "\n- es dürfen keine Satztypen '{0}' verwendet werden", '$'.ToString());
                            NurEinmalWarnen = true;
                        }
                        else
                        {
                            SatztypenKennungszähler++;
                            if (satzdefinition[Anzahl].Length > 1)
                                if (satzdefinition[Anzahl][1] == '$') //Ursprungsverweiszeichen
                                {
                                    if (Vorkommen)
                                        fehler += Sprachtools.Translate(
                                            "\n- Ursprungssatz darf nur 'einfach' vorkommen");
                                    if (!TestAufHauptsatz(satzdefinition))
                                    {
                                        fehler += Sprachtools.Translate(
                                            "\n- Ursprungssatz muss Artikelnummer oder Barcode enthalten");
                                        if (RT != null)
                                        {
                                            RT.Clear();
                                            RT.Text = fehler.TrimStart('\n');
                                        }

                                        return false;
                                    }
                                }

                        }

                        break;

                    case '#': //Verweis
                        LetzteZeileTestVorhandenString_Vorhanden = true;
                        if (satztypenVerwenden)
                        {
                            if (!HauptsatzOK)
                            {
                                // Outside main records an upper-case link ("Verweis auf") is not
                                // allowed, reported once per line.
                                if (!StringVorhandenAnalyse_Vorhanden && satzdefinition[Anzahl].Length > 1)
                                    if (satzdefinition[Anzahl][1] >= 'A' && satzdefinition[Anzahl][1] <= 'Z') //Verweis auf
                                    {
                                        fehler += Sprachtools.Translate(
                                            "\n- in Sätzen die keine Hauptsätze sind, dürfen keine\n  'Verweis auf' -Verweise verwendet werden");
                                        StringVorhandenAnalyse_Vorhanden = true;
                                    }


                                // Only one lower-case link per line; the error is added once when
                                // the second one appears.
                                if (++VerweisVonZähler == 2)
                                    fehler += Sprachtools.Translate(
                                        "\n- nur ein 'Verweis von' pro Zeile ist gültig");
                            }
                            else
                            {
                                // Inside main records a lower-case link ("Verweis von") is not
                                // allowed, reported once per line.
                                if (!TestHauptsatzDoppelt_Vorhanden && satzdefinition[Anzahl].Length > 1)
                                    if (satzdefinition[Anzahl][1] >= 'a' && satzdefinition[Anzahl][1] <= 'z') //Verweis von
                                    {
                                        fehler += Sprachtools.Translate(
                                            "\n- in Hauptsätzen dürfen keine 'Verweis von' -Verweise\n  verwendet werden");
                                        TestHauptsatzDoppelt_Vorhanden = true;
                                    }

                                if (!satztypenVerwenden & Vorkommen)
                                    fehler += Sprachtools.Translate(
                                        "\n- Hauptsatz darf nur einfach vorkommen");
                            }

                            // Link names are kept without '#' for the character check after the
                            // loop.
                            Verweise.Add(
                                satzdefinition[Anzahl].ToString().Remove(0, 1)); //zwischenspeichern um später zu testen
                        }
                        else
                        {
                            // Without record types every link token adds this error.
                            fehler += Sprachtools.Translate("\n- es sind keine Verweise zugelassen");
                        }

                        break;

                    case '&': //Kürzel
                        // The alias after '&' must exist in kürzelList.
                        if (!PrüfeKürzel(satzdefinition[Anzahl].ToString().Remove(0, 1)))
                        {
                            fehler += Sprachtools.Translate("\n- Kürzel: {0} konnte nicht gefunden werden",
                                satzdefinition[Anzahl]);
                            break;
                        }

                        HauptsatzBuchstabenvorhanden++;
                        if (!MehrfachVorhandenEinfachHinzugefügt_Vorhanden)
                        {
                            // Text aliases (short texts, long text, discount info, file info) may
                            // repeat, so they skip the duplicate check.
                            if (satzdefinition[Anzahl] == GetKürzel(8, true) || //Kurztext1
                                satzdefinition[Anzahl] == GetKürzel(9, true) || //Kurztext2
                                satzdefinition[Anzahl] == GetKürzel(10, true) || //Langtext
                                satzdefinition[Anzahl] == GetKürzel(19, true) || //RabattInfoText
                                satzdefinition[Anzahl] == GetKürzel(3, true)
                            ) //Datei Infotext
                                break;
                            // Any later identical token is a duplicate; only the first duplicate
                            // found is reported.
                            for (var text = Anzahl;
                                 text < satzdefinition.Length;
                                 text++) //vergleicht alle aufgezählten Zeilen des Satztyps
                                if (text != Anzahl && satzdefinition[text] == satzdefinition[Anzahl])
                                {
                                    MehrfachVorhandenEinfachHinzugefügt_Vorhanden = true;
                                    fehler += Sprachtools.Translate(
                                        "\n- Kürzel: {0}, mehrfach verwendet\n  - nur Textkürzel sind mehrfach verwendbar",
                                        satzdefinition[Anzahl]);
                                    break;
                                }
                        }

                        break;

                    default:
                        // Any token not starting with '$', '#' or '&' is unknown.
                        fehler = fehler + Sprachtools.Translate("\n- unbekannte Zeichenfolge: ",
                                     Array.Empty<object>()) +
                                 satzdefinition[Anzahl];
                        break;
                }
            }

            //testet ob da sowas wie eine Artikelnummer vorharden ist
            if (satztypenVerwenden)
            {
                // With record types exactly one type token is allowed.
                if (SatztypenKennungszähler > 1)
                    fehler +=
                        Sprachtools.Translate("\n- mehr als eine Satztypkennung gefunden",
                            Array.Empty<object>());
                else if (SatztypenKennungszähler == 0)
                    fehler += Sprachtools.Translate(
                        "\n- es konnte keine Satztypkennung gefunden werden", Array.Empty<object>());

                // A line needs either a link or a key field, or it could never be matched to an
                // article.
                if (Verweise.Count == 0 && !HauptsatzOK)
                {
                    fehler +=
                        Sprachtools.Translate(
                            "\n- Verweisart oder Artikelnummer/Barcode muss\n   vorhanden sein",
                            Array.Empty<object>());
                }


                // A main record with no link and only its key field, such as "$10;&A", adds
                // nothing and is rejected.
                if (HauptsatzOK && !LetzteZeileTestVorhandenString_Vorhanden && HauptsatzBuchstabenvorhanden == 1)
                    fehler += Sprachtools.Translate("\n- Satz macht keinen Sinn");


                //Analysiert die Verweise
                foreach (string ges_feld in Verweise)
                {
                    // A link name must be ASCII letters of one case: "#Ab" mixes cases, "#a1" has
                    // another character, and a bare "#" is empty.
                    bool GroßUndKlein = false;
                    bool Großschreibung = false;
                    bool andereZeichenVorhanden = false;
                    foreach (var Zeichen in ges_feld)
                        if (Zeichen >= 'a' && Zeichen <= 'z')
                            Großschreibung = true;
                        else if (Zeichen >= 'A' && Zeichen <= 'Z')
                            GroßUndKlein = true;
                        else
                            andereZeichenVorhanden = true;

                    if (GroßUndKlein & Großschreibung || ges_feld.Length == 0)
                        fehler += Sprachtools.Translate("\n- Ungültiger Verweis: {0}{1}", KennungVerweis.ToString(), ges_feld);

                    if (andereZeichenVorhanden)
                        fehler += Sprachtools.Translate("\n- Ungültige Zeichen im Verweis: {0}{1}", KennungVerweis.ToString(), ges_feld);
                }
            }
            else
            {
                // Without record types the single definition must contain the article number and
                // must be single.
                HauptsatzOK = false;
                HauptsatzOK =
                    satzdefinition.Any(s =>
                        s == GetKürzel(0,
                                 true)); //prüft ob die Articlenummer vorhanden ist -> die alle anderen sätze können weglassen
                if (!HauptsatzOK)
                    fehler += Sprachtools.Translate("\n- die Artikelnummer muss vorhanden sein");

                if (Vorkommen)
                    fehler += Sprachtools.Translate(
                        "\n- Satzdefinition darf nur einfach vorkommen", Array.Empty<object>());
            }

            if (RT != null)
            {
                RT.Clear();
                if (fehler == "")
                    RT.Text = Sprachtools.Translate("Satzdefinitionszeile scheint OK zu sein.",
                        Array.Empty<object>());
                else
                    RT.Text = fehler.TrimStart('\n');
            }

            // An empty error text is the only success; otherwise false, with a message box when
            // Fehlermeldung is set.
            switch (fehler)
            {
                //kein Fehler vorhanden
                case "":
                    return true;
                default:
                    if (Fehlermeldung)
                        global::Daten.VerweisManager.SendMessage_OBSOLETE(
                            Sprachtools.Translate("Der Eintrag ist fehlerhaft und kann nicht hinzugefügt werden.",
                                Array.Empty<object>()), Sprachtools.S_Fehler, MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    return false;
            }
        }

        /// <summary>
        /// Applies every matching line of the referenced type: each line whose link column equals
        /// the value gets all '&amp;' fields of that type's definition written into Neu through
        /// SetWerte.
        /// </summary>
        private void VerweisSätze(ref Klasse_Daten Neu, string Verweis, string[] SatzdefinitionsListe,
            int Satzindex, int SatzdefinitionsIndex, bool Vorkommen)
        {
            for (var Zeile = 0; Zeile < sätze[Satzindex].Count; Zeile++)
            {
                //sucht diese kennung mit der zeile überein stimmt
                string[] ListeZeile = sätze[Satzindex][Zeile].ToString()
                    .Split(trennzeichen);
                if (ListeZeile[SatzdefinitionsIndex] == Verweis) //der Fund
                {
                    //im folgenden setzt er alle aus diesen 
                    for (int Verweise = 0; Verweise < SatzdefinitionsListe.Length; Verweise++)
                        if (SatzdefinitionsListe[Verweise] != null && SatzdefinitionsListe[Verweise] != "")
                            if (SatzdefinitionsListe[Verweise][0] == KennungKürzel)
                            {
                                var Vorhanden = "";
                                SetWerte(ref Neu, ref Verweise, SatzdefinitionsListe[Verweise].Remove(0, 1),
                                    ref ListeZeile, ref Vorhanden, SatzdefinitionsIndex);
                            }

                    // A single type gives up its matched line and stops; a multiple type keeps
                    // scanning, so all matching lines are merged in file order.
                    if (!Vorkommen)
                    {
                        sätze[Satzindex].RemoveAt(Zeile);
                        return;
                    }
                }
            }
        }

        #endregion
    }
}
