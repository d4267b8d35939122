using System;
using System.Collections.Generic;
using System.Collections;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;
using System.Data.SqlClient;
using System.Data.Odbc;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.SpecialControls.Einheiten
    {
    /// <summary>
    /// Enthält für Gramm,Liter und andere Größen die Informationen, welche Einheiten existieren und wie diese umzurechnen sind
    /// Jede Einheit hat umzurechnende Einheiten als Liste. z.B.: Einheit = 16 Gramm/h, umzurechnend: t/h,kg/h, mg/h, mg/s , t/s etc.
    /// </summary>
    public class EinheitenTabelle:IEnumerable
        {
        /// <summary>
        /// Process-wide cache built on first use by LadeEinheiten and replaced wholesale by
        /// Neuladen or by the second pass of LadeKubikmeter; callers holding the old instance keep
        /// their stale units.
        /// </summary>
        private static EinheitenTabelle aktEinheitenliste = null;
        private readonly ZDictionary<int, Einheit> einheitenDictionary = new ZDictionary<int, Einheit>();
        /// <summary>
        /// Private so that all access goes through LadeEinheiten. If no user is logged in, no query
        /// runs and the table stays empty, and that empty table is cached until Neuladen is called.
        /// </summary>
        private EinheitenTabelle()
            {
            if (User.Current != null)
                {
                // The ORDER BY fixes the enumeration order. Every lookup that returns the first
                // match depends on it, as does LadeStandardEinheit.
                using (IDataReaderEx res = DbConnection.Current.getResultReaderEx("SELECT * FROM ppseinheit ORDER BY KategorieID,fpFaktor,aBez", new Parameter[] { }))
                    {
                    einheitenDictionary.Clear();
                    while (res.Read())
                        {
                        Einheit e = new Einheit(this, res);
                        // Add rather than the indexer, so a duplicate ID in the result set would
                        // throw instead of silently replacing a unit.
                        einheitenDictionary.Add(e.ID, e);
                        // Only the first system-owned unit with an empty name is kept. The static
                        // is never reset on reload, so it survives Neuladen.
                        if (leereEinheit == null)
                            {
                            if (e.SystemEigen && e.Bezeichnung == "")
                                {
                                leereEinheit = e;
                                }
                            }
                        }
                    }
                }
            }

    
        /// <summary>
        /// Falls back to a search by StandardEinheit when the constructor found no system-owned
        /// empty unit. The property may still return null if neither exists.
        /// </summary>
        public static Einheit LeereEinheit
            {
            get
                {
                if (leereEinheit == null)
                    {
                    List<Einheit> einh = LadeAlleEinheiten();
                    foreach (Einheit e in einh)
                        {
                        if (e.StandardEinheit && e.Bezeichnung == "")
                            {
                            leereEinheit = e;
                            break;
                            }
                        }
                    }

                return leereEinheit;
                }
            }
        private static Einheit leereEinheit = null;

        /// <summary>
        /// Resolved once and cached for the process lifetime. It throws through LadeEinheitDurchID
        /// if ID 32 is absent and valid.
        /// </summary>
        public static Einheit StückEinheit => stückEinheit ?? (stückEinheit = LadeEinheitDurchID(STÜCK));

        private static Einheit stückEinheit;

        #region Konstanten: ID's aller vorhandenen Einheiten

        /// <summary>
        /// These IDs must match the primary keys in ppseinheit; they are compared directly against
        /// the dictionary keys.
        /// </summary>
        public const int DEZIMETER = 5;
        public const int DUTZEND = 33;
        public const int GRAMM = 18;
        public const int HEKTAR = 24;
        public const int HEKTOLITER = 30;
        public const int JAHR = 15;
        public const int KILOGRAMM = 19;
        public const int KILOMETER = 7;
        public const int LITER = 29;
        public const int MEGALITER = 31;
        public const int METER = 6;
        public const int MIKROGRAMM = 16;
        public const int MIKROLITER = 27;
        public const int MIKROMETER = 2;
        public const int MIKROSEKUNDE = 9;
        public const int MILLIGRAMM = 17;
        public const int MILLILITER = 28;
        public const int MILLIMETER = 3;
        public const int MILLISEKUNDE = 10;
        public const int MINUTE = 12;
        public const int NANOLITER = 26;
        public const int NANOMETER = 1;
        public const int NANOSEKUNDE = 8;
        public const int QUADRATKILOMETER = 25;
        public const int QUADRATMETER = 23;
        public const int QUADRATMILLIMETER = 21;
        public const int QUADRATZENTIMETER = 22;
        public const int SEKUNDE = 11;
        public const int STÜCK = 32;
        public const int STUNDE = 13;
        public const int TAG = 14;
        public const int TONNE = 20;
        public const int ZENTIMETER = 4;

        #endregion

        /// <summary>
        /// The indexer replaces an existing entry with the same ID instead of throwing.
        /// </summary>
        public void FügeHinzuEinheit(Einheit Einheit)
            {
            einheitenDictionary[Einheit.ID] = Einheit;
            }
        public IEnumerator GetEnumerator()
            {
            return einheitenDictionary.Values.GetEnumerator();
            }
        public void RemoveEinheit(Einheit Einheit)
            {
            einheitenDictionary.Remove(Einheit.ID);
            }
        /// <summary>
        /// Returns a snapshot copy, so callers may modify the list without touching the cached
        /// table.
        /// </summary>
        public static List<Einheit> LadeAlleEinheiten()
            {
            List<Einheit> einh = new List<Einheit>();
            foreach (Einheit e in LadeEinheiten())
                {
                einh.Add(e);
                }
            return einh;
            }
        /// <summary>
        /// Lädt eine vorhandene Einheit anhand ihre Bezeichnung
        /// </summary>
        /// <param name="Bezeichnung">
        /// Die Bezeichnung der gesuchten Einheit.
        /// Vorzugsweise als Einheitenzeichen wie: "m", "cm³","%", "Stk", "St", "h", "kg"...
        /// </param>
        /// <returns>
        /// Wenn der gesuchte Artikel nicht gefunden wird, wird Null zurück gegeben.
        /// Wenn der übergebenen Bezeichnung leer ist (Void "" oder Star "") wird ebenfalls Null zurück geliefert
        /// </returns>
        public static Einheit LadeEinheitDurchBezeichnung(string Bezeichnung)
            {
            // The empty or "*" check sits inside the loop, so on an empty table a blank argument
            // reaches the final return null without the check running. A null argument throws on
            // Trim as soon as one unit exists.
            foreach (Einheit e in LadeEinheiten())
                {
                if ((Bezeichnung.Trim() == "") || (Bezeichnung == "*"))
                    {
                    return null;
                    }



                // Symbols are tested before singular and plural names for each unit, but units are
                // walked in table order. An earlier unit's plural therefore wins over a later
                // unit's symbol.
                foreach (string eZL in e.Einheitenzeichen_Liste)
                    {
                    if (eZL.ToLower() == Bezeichnung.ToLower())
                        {
                        return e;
                        }
                    }
                foreach (string eBL in e.Bezeichnung_Liste)
                    {
                    if (eBL.ToLower() == Bezeichnung.ToLower())
                        {
                        return e;
                        }
                    }
                foreach (string eBM in e.Bezeichnung_Mehrzahl_Liste)
                    {
                    if (eBM.ToLower() == Bezeichnung.ToLower())
                        {
                        return e;
                        }
                    }
                }
            return null;
            }
        /// <summary>
        /// Lädt eine Einheit anhand ihrer ID.
        /// Dieses ist der bevorzugte Weg eine bestimmte Einheit zu laden. Die ID wird persistent in MySQL gespeichert.
        /// </summary>
        /// <param name="ID">Die ID der zu ladenden Einheit</param>
        /// <returns></returns>
        /// <exception cref="">
        /// Wenn der gesuchte Artikel nicht gefunden wird, wird die ArgumentException geworfen.
        /// </exception>
        public static Einheit LadeEinheitDurchID(int ID)
            {
            // The ZDictionary indexer is relied on to yield null for a missing key rather than
            // throw. IDs that DatensatzToolkit rejects as invalid return null quietly.
            Einheit e = LadeEinheiten().einheitenDictionary[ID];
            if (e == null && DatensatzToolkit.IsValidID(ID))
                {
                throw new ArgumentException(Sprachtools.Translate("Einheit nicht gefunden.", null));
                }
            return e;
            }
        /// <summary>
        /// Lädt eine Einheit anhand ihrer ID.
        /// Dieses ist der bevorzugte Weg eine bestimmte Einheit zu laden. Die ID wird persistent in MySQL gespeichert.
        /// </summary>
        /// <param name="ID">Die ID der zu ladenden Einheit</param>
        /// <param name="NoException">Wenn die gesuchte Einheit nicht gefunden wird und dieser Parameter Wahr ist, dann wird Null geliefert und keine Exception geworfen (default = false)</param>
        /// <returns></returns>
        /// <exception cref="">
        /// Falls NoException = False und die ID nicht gefunden wurde, wird eine ArgumentException geworfen.
        /// </exception>
        public static Einheit LadeEinheitDurchID(int ID, bool NoException)
            {
            Einheit e = LadeEinheiten().einheitenDictionary[ID];
            // Identical to the single-argument overload except that NoException suppresses the
            // throw for a valid but unknown ID.
            if (e == null && !NoException && DatensatzToolkit.IsValidID(ID))
                {
                throw new ArgumentException(Sprachtools.Translate("Einheit nicht gefunden.", null));
                }
            return e;
            }
        /// <summary>
        /// Lädt eine vorhandene Einheit anhand ihre Abkürzung
        /// Diese Methode ist Deprecated! Bitte verwenden sie im Regelfall LadeEinheitDurchID oder LadeEinheitDurchBezeichnung.
        /// 
        /// </summary>
        /// <param name="Code">
        /// Die Abkürzung der gesuchten Einheit in Großbuchstaben oder ihre ausgeschriebene Bezeichnung
        /// Einheitenzeichen wie: "", "%", "Stk", "St", "h", "kg"...
        /// </param>
        /// <returns>
        /// Wenn der übergebenen Bezeichnung oder die Abkürzung gefunden wird, dann wird deren Einheit Objekt zurück gegeben. Ansonsten wird Null zurück geliefert
        /// </returns>
        public static Einheit LadeEinheitDurchMatchCode(string Code)
            {
            foreach (Einheit e in LadeEinheiten())
                {
                // The symbol is compared case-sensitively, so "L" and "l" differ, while the name
                // is compared case-insensitively.
                if (string.Compare(e.Einheitenzeichen, Code, false) == 0 || string.Compare(e.Bezeichnung, Code, true) == 0)
                    {
                    return e;
                    }
                }
            return null;
            }
        /// <summary>
        /// Lädt eine Einheit anhand ihres Bezeichnung, des Einheitenzeichens oder der Mehrzahl der Bezeichnung.
        /// Gibt zusätzlich zurück, als was die Einheit gesehen wurde, ob Einheitenzeichen, Bezeichung oder Mehrzahl
        /// ACTUNG: Diese Methode ist Deprecated! Bitte verwenden sie im Regelfall LadeEinheitDurchID oder LadeEinheitDurchBezeichnung.
        /// Wirft eine Exception, wenn die übergebene Bezeichnung nicht gefunden wird. Null wird nicht zurück gegeben!
        /// </summary>
        /// <param name="Code">
        /// Die Abkürzung, Bezeichnung oder Mehrzahl der gesuchten Einheit in Groß- und Kleinbuchstaben
        /// Einheitenzeichen wie: "L", "cm³", "Stk", "pcs", "m²", "mm", "h", "l", "g"...
        /// </param>
        /// <param name="Modus">Das Suchergebnis vom Typ WaWiEinheitModus wird als out parameter zurück gegeben. Das ist der Modus, in welchem das Suchergebnis gefunden wurde.</param>
        /// <returns>
        /// Wenn der übergebenen Bezeichnung oder die Abkürzung gefunden wird, dann wird deren Einheit Objekt zurück gegeben. Ansonsten wird eine Exception geworfen.
        /// outParameter WaWiEimheitenModus Modus gibt den Modus , in welchem die Einheit gefunden wurde an...
        /// </returns>
        public static Einheit LadeEinheitDurchMatchCode(string Code, out WaWiEinheitModus Modus)
            {
            foreach (Einheit e in LadeEinheiten())
                {
                // Symbol first, then singular, then plural, each per unit in table order. Modus
                // tells the caller which form matched so it can be displayed the same way.
                if (string.Compare(e.Einheitenzeichen, Code, false) == 0)
                    {
                    Modus = WaWiEinheitModus.Einheitenzeichen;
                    return e;
                    }
                else if (string.Compare(e.Bezeichnung, Code, true) == 0)
                    {
                    Modus = WaWiEinheitModus.Bezeichnung;
                    return e;
                    }
                else if(string.Compare(e.Bezeichnung_Mehrzahl, Code, true) == 0)
                    {
                    Modus = WaWiEinheitModus.Bezeichnung_MZ;
                    return e;
                    }
                }
            // Modus is assigned only because an out parameter must be set before throwing.
            Modus = WaWiEinheitModus.Bezeichnung;
            throw new ArgumentException(Sprachtools.Translate(" Einheit nicht gefunden: ",null) + Code);
            }





        /// <summary>
        /// Lädt eine Einheit anhand ihrer Abkürzung (case sensetive => use upper/lower case correctly!). Es muß exakt die gesamte Bezeichnung übergeben werden. 
        /// </summary>
        /// <param name="Code">Siehe Summary</param>
        /// <returns>Null wenn die gesuchte Einheit nicht existiert</returns>
        public static Einheit GetEinheitByMatchCodeAndNothingMore(string Code)
            {
            foreach (Einheit e in LadeEinheiten())
                {
                if (string.Compare(e.Einheitenzeichen, Code, false) == 0)
                    {
                    return e;
                    }
                }
            return null;
            }
        /// <summary>
        /// Liste aller Einheiten, 
        /// </summary>
        /// <returns></returns>
        public static EinheitenTabelle LadeEinheiten()
            {
            // Lazy, without locking. Concurrent first calls can each build and run the query, and
            // the last assignment wins.
            return aktEinheitenliste ?? (aktEinheitenliste = new EinheitenTabelle());
            }
        /// <summary>
        /// Alle Einheiten einer bestimmten Einheitenkategorie. Wenn E null ist, dann wird eine Liste aller Einheiten zurückgegeben.
        /// </summary>
        /// <param name="E"></param>
        /// <returns></returns>
        public static List<Einheit> LadeEinheitenDurchKategorie(EinheitKategorie E)
            {
            // A null category returns all units, matching the documented contract.
            if (E == null)
                {
                return LadeAlleEinheiten();
                }
            List<Einheit> einheiten = new List<Einheit>();
            foreach (Einheit e in LadeEinheiten())
                {
                if (e.Kategorie.Equals(E))
                    {
                    einheiten.Add(e);
                    }
                }
            return einheiten;
            }
        /// <summary>
        ///  Alle Einheiten einer bestimmten Einheitenkategorie.
        /// </summary>
        /// <param name="EhTabelle"></param>
        /// <param name="E"></param>
        /// <returns></returns>
        public static List<Einheit> LadeEinheitenDurchKategorie(EinheitenTabelle EhTabelle, EinheitKategorie E)
            {
            // With a null category this falls back to the global cache, not to EhTabelle.
            if (E == null)
                {
                return LadeAlleEinheiten();
                }
            List<Einheit> einheiten = new List<Einheit>();
            foreach (Einheit e in EhTabelle)
                {
                if (e.Kategorie.Equals(E))
                    {
                    einheiten.Add(e);
                    }
                }
            return einheiten;
            }
        /// <summary>
        /// Lädt die Einheit Kubikmeter (m³). Diese wird automatisch angelegt, wenn sie in MySQL nicht vorhanden ist.
        /// </summary>
        /// <returns></returns>
        public static Einheit LadeKubikmeter()
            {
            // Two passes: the first searches the cache, the second searches a freshly reloaded
            // table in case another client created the unit meanwhile. Only after both fail is a
            // new unit created.
            for (int i = 0; i < 2; i++)
                {
                foreach (Einheit e in LadeEinheiten().einheitenDictionary.Values)
                    {
                    if (e.Einheitenzeichen == "m³")
                        {
                        return e;
                        }
                    }
                foreach (Einheit e in LadeEinheiten().einheitenDictionary.Values)
                    {
                    // A volume unit with symbol "kl" is accepted as equivalent, since 1 kl equals
                    // 1000 l, which is 1 m³.
                    if (e.Einheitenzeichen == "kl" && e.Kategorie == EinheitKategorie.Volumen)
                        {
                        return e;
                        }
                    }
                if (i == 0)
                    {
                    // Reloading replaces the global cache, so Einheit objects held from before
                    // belong to the old table.
                    aktEinheitenliste = new EinheitenTabelle();
                    }
                }
            //wenn diese nicht vorhanden ist, dann wird sie angelegt.
            Einheit Kilometer = new Einheit(aktEinheitenliste);
            // Factors are relative to a shared base. A cubic meter holds 1000 liters, so its
            // factor is 1000 times the liter factor.
            Kilometer.Faktor = (1000 * LadeEinheitDurchID(LITER).Faktor);
            Kilometer.Bezeichnung = Sprachtools.Translate("Kubikmeter", null);
            Kilometer.Einheitenzeichen = "m³";
            Kilometer.Kategorie = EinheitKategorie.Volumen;
            // The new unit is persisted, but this code does not add it to aktEinheitenliste's
            // dictionary.
            Kilometer.Save();
            return Kilometer;
            }
        /// <summary>
        /// Liefert die Standardeinheit für jede Einheitenkategorie z.B.: Kg für Gewicht / Meter für die Einheitenkategorie Länger
        /// </summary>
        /// <param name="E"></param>
        /// <returns>Liefert eine Einheit, abhängig von der angegebenen Einheitenkategorie</returns>
        public static Einheit LadeStandardEinheit(EinheitKategorie E)
            {
            // Returns the first unit flagged as standard in table order. It returns null when the
            // category has none, or when the table is empty because no user is logged in.
            foreach (Einheit e in LadeEinheitenDurchKategorie(E))
                {
                if (e.StandardEinheit)
                    {
                    return e;
                    }
                }
            return null;
            }
        /// <summary>
        /// Needed after units change in the database, since all lookups read only the cache.
        /// </summary>
        public static void Neuladen()
            {
            aktEinheitenliste = new EinheitenTabelle();
            }

        #region Get*-Namen der Lade*-Methoden (die Aufrufer in PPS und WaWi nutzen beide)

        /// <summary>Wie <see cref="LadeEinheitDurchID(int)"/>.</summary>
        public static Einheit GetEinheitByID(int ID) => LadeEinheitDurchID(ID);

        /// <summary>Wie <see cref="LadeEinheitDurchMatchCode(string)"/>.</summary>
        public static Einheit GetEinheitByMatchCode(string Code) => LadeEinheitDurchMatchCode(Code);

        /// <summary>Wie <see cref="LadeStandardEinheit(EinheitKategorie)"/>.</summary>
        public static Einheit GetStandardEinheit(EinheitKategorie E) => LadeStandardEinheit(E);

        /// <summary>Wie <see cref="LadeKubikmeter"/>.</summary>
        public static Einheit GetKubikmeter() => LadeKubikmeter();

        #endregion
        }
    }
