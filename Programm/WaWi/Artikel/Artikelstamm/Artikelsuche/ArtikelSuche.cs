/*
 * Builds SQL SELECT text for article searches from a set of filter properties and stored range
 * bounds. Callers set properties such as the search field, search text, category and type filters.
 * They may call VorauswahlTreffen to store article number, matchcode and date ranges, then ask
 * GetQueryString or GetQueryStringFremdleistungsartikel for the statement; LoadBasisArtikelIDs
 * runs the first builder itself to collect IDs. Range bounds, custom column text and the search
 * text stay in the instance between calls, so later queries reuse them. A licence count read once
 * per process decides whether search conditions run over a join of all variants or over the
 * default variant only.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;
using CallaTia;
using CallaTia.Basis;

namespace WaWi.Artikel.Artikelstamm.Artikelsuche
{
    /// <summary>
    /// Instances keep state: the fields written by VorauswahlTreffen and by the string overloads
    /// stay set until they are overwritten, and both query builders read them.
    /// </summary>
    public class ArtikelSuche
    {
        /// <summary>
        /// With nurMaterial or nurTechnologie this filter takes the place of the ArtikelTyp filter;
        /// ArtikelTyp is applied only when this has another value, such as the default Alle.
        /// </summary>
        public SuchePPSinWaWi PpsSuchfilter { get; set; } = SuchePPSinWaWi.Alle;
        /// <summary>
        /// Columns for the SELECT list when NurIDs is false; set once by the constructor and never
        /// null.
        /// </summary>
        private readonly TableColumn[] resultColumns;
        /// <summary>
        /// Date bounds are kept as the objects passed to VorauswahlTreffen; a bound is ignored when
        /// it is null or when its Datum is not above DateTime.MinValue, and it is inclusive
        /// otherwise.
        /// </summary>
        private ZephirDate _dateAngelegtBis;
        private ZephirDate _dateAngelegtVon;
        private ZephirDate _dateGeändertBis;
        private ZephirDate _dateGeändertVon;
        /// <summary>
        /// Shared by all instances. When false, article numbers are compared as '(0 + column)',
        /// which MySQL evaluates as a number, so '0100' and '100' compare equal; when true, the raw
        /// text column is used.
        /// </summary>
        public static bool alpahnumerischeArtikelnummer;
        /// <summary>
        /// Read only by VorauswahlTreffen to build variantenVonBisAbfrage; empty input is stored as
        /// null.
        /// </summary>
        private string _artNr2Bis;
        private string _artNr2Von;
        private string _artNrBis;
        private string _artNrVon;
        private string _matchcodeBis;
        

        private string _matchcodeVon;
        /// <summary>
        /// Set once by the static constructor. When true, search conditions use alias v, a join
        /// over every variant of the base article, instead of the default variant defv.
        /// </summary>
        private static readonly bool variantenMngmnt;
        private static readonly string variantenAlias;
        /// <summary>
        /// Inserted directly between the generated column list and ' FROM'. It is set by the string
        /// overloads and kept for later calls, so non-empty text must bring its own leading
        /// separator.
        /// </summary>
        private string _customColumns = "";
        /// <summary>
        /// Starts as '*', which the builders treat as having no text filter.
        /// </summary>
        private string suchtext = "*";
        /// <summary>
        /// Range conditions built by VorauswahlTreffen, each ending in ' AND'; empty until that
        /// method receives a bound.
        /// </summary>
        private string variantenVonBisAbfrage = "";

        /// <summary>
        /// Runs once per process, so the licence result is fixed for the lifetime of the process.
        /// </summary>
        static ArtikelSuche()
        {
            variantenMngmnt = Lizenzen.GetLicenseCount(LizenzTyp.VarianterZum_Artiklesuche_Bedienen_Bietet) > 0;
            variantenAlias = variantenMngmnt ? "defv" : "v";
        }

        /// <summary>
        /// Because of params, a call with no arguments gives an empty array, which is accepted and
        /// yields a SELECT list made only of _customColumns; only an explicit null array throws.
        /// </summary>
        public ArtikelSuche(params TableColumn[] ResultColumns)
        {
            if (ResultColumns == null)
            {
                throw new ArgumentNullException(Sprachtools.Translate("resultColumns"));
            }

            resultColumns = ResultColumns;
        }

        /// <summary>
        /// Chooses which columns the search text is matched against; a value the builders do not
        /// handle raises ZephirIllegalOperationException.
        /// </summary>
        public ArtikelSuchfelder ArtikelSuchfelder { get; set; }
        /// <summary>
        /// Adds the customer article number to the AlleFelder column set, which also causes
        /// kundenartikelstamm to be joined as kka.
        /// </summary>
        public bool KundenArtikelSuchOption { get; set; }

        public Kategorie Kategorie { get; set; }

        public ArtikelTyp ArtikelTyp { get; set; }
        public bool EinmalartikelAnzeigen { get; set; }

        public bool NurArtikelMitLöschmarkierung { get; set; }

        public bool NurLieferbareAnzeigen { get; set; }
        public bool ProduktionsartikelAusblenden { get; set; }
        /// <summary>
        /// 0 keeps only rows with a.bArchiv=0 and 1 only rows with bArchiv=1; 2 or more adds no
        /// archive filter.
        /// </summary>
        public int ArchivierteAnzeigen { get; set; }

        /// <summary>
        /// Null is rejected by the setter. An empty string is replaced with '*' by the builders,
        /// which write it back to this property.
        /// </summary>
        public string Suchtext
        {
            get => suchtext;
            set => suchtext = value ?? throw new ArgumentNullException(Sprachtools.Translate("suchText"));
        }

        /// <summary>
        /// Builds the condition for one field through SucheToolkit.GetSuchString and, for text
        /// without a leading or trailing '*', may turn an equality into LIKE. With a '*' at either
        /// end, the text goes straight to GetSuchString, prefixed with '+' unless it starts with
        /// '*'. Otherwise, if the returned text begins like '(defv.aArtikelnummer=' with its first
        /// '=' right after '(' plus the field name, everything after that '=' is joined to
        /// '(defv.aArtikelnummer LIKE '.
        /// </summary>
        private static string Suchtext_Optimierung_1(string Suchtext, string Feld)
        {
            string result = Suchtext;
            if (result.StartsWith("*") || result.EndsWith("*"))
            {
                return SucheToolkit.GetSuchString(new[] { Feld }, (result.StartsWith("*")
                    ? ""
                    : "+") + result);
            }
            result = SucheToolkit.GetSuchString(new[] { Feld }, (result));
            Feld = "(" + Feld;
            int i = result.IndexOf("=");
            i += 1;
            // i is one past the first '=', and it equals the length of '(' + field + '=' only when
            // the result starts with that prefix. If there is no '=', IndexOf gives -1, i becomes
            // 0, and the result is returned unchanged.
            if (i != (Feld + "=").Length)
            {
                return result;
            }
            return Feld + " LIKE " + result.Substring(i);
        }

        /// <summary>
        /// Stores CustomColumns for this call and every later one, then builds the full column
        /// query rather than the ID-only form.
        /// </summary>
        public string GetQueryString(string CustomColumns, bool Hersteller, bool Lieferant)
        {
            _customColumns = CustomColumns;
            return GetQueryString(false, Hersteller, Lieferant);
        }

        /// <summary>
        /// Builds the FROM/JOIN/WHERE part in query and the SELECT list in result, then joins them
        /// at the end. A join is added only when a search condition or a requested result column
        /// refers to its alias. Each WHERE fragment ends in ' AND' so the next one can follow, and
        /// the chain is closed either by the search condition or by trimming the last 'AND'. The
        /// placeholders {0} and {1} are filled after the range filters but before the search
        /// condition.
        /// </summary>
        public string GetQueryString(bool NurIDs, bool Hersteller, bool Lieferant)
        {
            bool joinKategorienzuordnung = false;
            bool alleDateien = false;
            bool kundenArtikelSuche = false;
            // Assigns through the property, so an empty text stays '*' after this call.
            if (Suchtext == "")
            {
                Suchtext = "*";
            }

            bool archive = false;
            DbConnection dbCon = DbConnection.Current;
            // Queried on every call: true when fewer base articles have bArchiv=0 than bArchiv=1.
            bool infoLagerdateienSindInArchiv =
                Convert.ToBoolean(dbCon.getScalar(
                    "SELECT " + dbCon.Functions.SQL_Cache.ExpressionString +
                    " (SELECT COUNT(*) FROM basisartikel WHERE bArchiv=0)<(SELECT COUNT(*) FROM basisartikel WHERE bArchiv=1)",
                    new Parameter[] { }));
            // True for any text other than '' or '*'. Text such as '**' still counts as set here,
            // even though alleDateien below treats it as no filter, so the v join and GROUP BY are
            // still added.
            bool suchtextGesetzt = Suchtext != "" && Suchtext != "*";
            // archive is true when the requested archive state is the smaller group. With 100
            // active and 900 archived rows, 0 gives true; with 900 active and 100 archived, 0
            // gives false and 1 gives true. A value of 2 behaves like 1 here. When archive is
            // false, the FROM clause forces the primary index.
            if (ArchivierteAnzeigen == 0 && infoLagerdateienSindInArchiv ||
                ArchivierteAnzeigen >= 1 && !infoLagerdateienSindInArchiv)
            {
                archive = true;
            }

            // Text made only of spaces, '*' and '?' means no search condition at all; for example,
            // '*?*' sets alleDateien.
            if (Suchtext.Trim(new[] { ' ', '*', '?' }) == "")
            {
                alleDateien = true;
            }

            // {0} sits inside the defv join condition so the category joins are spliced in there,
            // and {1} becomes the first WHERE term. defv is limited to the variant with an empty
            // aAddon.
            string query = _customColumns + " FROM basisartikel a" + (archive ? "" : " USE INDEX (PRIMARY)") +
                           " JOIN varianten defv ON defv.BasisArtikelID=a.BasisArtikelID{0} AND defv.aAddon=''";
            // v adds one row per variant of the article so that any variant can match the text;
            // the GROUP BY defv.VariantenID at the end folds these rows back to one per default
            // variant.
            if (suchtextGesetzt && variantenMngmnt)
            {
                query += " JOIN varianten v ON a.BasisArtikelID=v.BasisArtikelID";
            }

            // Decides both the kka join and whether kka result columns are real or a placeholder.
            if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.AlleFelder && KundenArtikelSuchOption || ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.KundenartikelNr)
            {
                kundenArtikelSuche = true;
            }

            // Supplier alias l is joined when the caller wants supplier columns, or when a search
            // text will be matched with the Lieferant or AlleFelder field.
            query += (!Lieferant && (alleDateien || ArtikelSuchfelder != Artikelsuche.ArtikelSuchfelder.Lieferant && ArtikelSuchfelder != Artikelsuche.ArtikelSuchfelder.AlleFelder)
                ? ""
                : " LEFT JOIN kunden l ON a.DefaultLieferantID=l.KundenID");
            // Same rule for manufacturer alias h, with the Hersteller flag and the Hersteller or
            // AlleFelder field.
            query += (!Hersteller && (alleDateien || ArtikelSuchfelder != Artikelsuche.ArtikelSuchfelder.Hersteller && ArtikelSuchfelder != Artikelsuche.ArtikelSuchfelder.AlleFelder)
                ? ""
                : " LEFT JOIN kunden h ON a.DefaultHerstellerID=h.KundenID");
            // kka is joined only when a customer article condition will actually be emitted.
            query += alleDateien || !kundenArtikelSuche ? "" : " LEFT JOIN kundenartikelstamm kka ON kka.VariantenID=defv.VariantenID";
            
            if (!alleDateien)
            {
                // Only one of these two can apply, so alias t is never joined twice, and t is used
                // only in the Kurztext and Langtext branches below.
                query += ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Kurztext ? " LEFT JOIN sprachtext t ON a.kurzBeschrID = t.TexteID" : "";
                query += ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Langtext ? " LEFT JOIN sprachtext t ON a.langBeschrID = t.TexteID" : "";
            }

            // The category term from {1} always comes first, so the fragments that follow can each
            // start with a column test.
            query += " WHERE {1} AND";

            query += variantenVonBisAbfrage;
            if (!string.IsNullOrEmpty(_matchcodeVon))
            {
                // Text comparison against the escaped bound; both ends of the matchcode range are
                // inclusive.
                query += " a.aMatchcode>='" + DbTools.Escape(_matchcodeVon) + "' AND";
            }

            if (!string.IsNullOrEmpty(_matchcodeBis))
            {
                query += " a.aMatchcode<='" + DbTools.Escape(_matchcodeBis) + "' AND";
            }

            // A ZephirDate whose Datum is DateTime.MinValue counts as unset.
            if (_dateAngelegtVon != null && _dateAngelegtVon.Datum > DateTime.MinValue)
            {
                query += " a.dateAngelegt>=" + DbTools.DateTimeToDBValueApostr(_dateAngelegtVon.Datum) + " AND";
            }

            if (_dateAngelegtBis != null && _dateAngelegtBis.Datum > DateTime.MinValue)
            {
                query += " a.dateAngelegt<=" + DbTools.DateTimeToDBValueApostr(_dateAngelegtBis.Datum) + " AND";
            }

            if (_dateGeändertVon != null && _dateGeändertVon.Datum > DateTime.MinValue)
            {
                query += " a.dateGeaendert>=" + DbTools.DateTimeToDBValueApostr(_dateGeändertVon.Datum) + " AND";
            }

            if (_dateGeändertBis != null && _dateGeändertBis.Datum > DateTime.MinValue)
            {
                query += " a.dateGeaendert<=" + DbTools.DateTimeToDBValueApostr(_dateGeändertBis.Datum) + " AND";
            }

            // Uses the category's nested-set bounds: categories whose lft/rgt lie inside the
            // chosen one and share its root match, so the whole subtree is included. A root
            // category adds no filter. Formatting happens before the search text is appended, so
            // braces in that text are never read as placeholders.
            if (Kategorie != null && !Kategorie.IsRoot)
            {
                query = string.Format(query,
                    " JOIN artikelkategorienzuordnung agz ON a.BasisArtikelID=agz.BasisArtikelID JOIN kategorien k ON agz.KategorienID=k.KategorienID",
                    "k.lft>=" + Kategorie.Left + " AND k.rgt<=" + Kategorie.Right + " AND k.root =" +
                    Kategorie.KategorieTyp.ID);

                // An article with several matching category rows would appear more than once; this
                // flag adds DISTINCT to the SELECT.
                joinKategorienzuordnung = true;
            }
            else
            {
                // '1=1' keeps the 'WHERE {1} AND' chain valid when no category filter applies.
                query = string.Format(query, "", "1=1");
            }

            if (!alleDateien) 
            {
                if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.AlleFelder)
                {
                    // The same fields in two forms: this list refers to v and is used with variant
                    // management, and the next one refers to defv. The article number entry
                    // follows alpahnumerischeArtikelnummer in both.
                    var keyworkStrings = new List<string>
                    {
                        "IFNULL(l.aFirm1,'')",
                        "IFNULL(h.aFirm1,'')",
                        "v.aHerstellernummer",
                        ((alpahnumerischeArtikelnummer
                                ? "v.aArtikelnummer"
                                : "(0 + v.aArtikelNummer)")),
                        "v.aArtikelnummer2",
                        "v.aBEZ",
                        "v.aBeschr",
                        "v.aAddon",
                        "a.aMatchcode",
                        "a.aZeichnungsnummer",
                        "a.aVersion",
                        "a.aBauform",
                        "v.aBarcode"
                    };

                    var keyworkStringsOhneMultiJoin = new List<string>
                    {
                        "IFNULL(l.aFirm1,'')",
                        "IFNULL(h.aFirm1,'')",
                        "defv.aHerstellernummer",
                        ((alpahnumerischeArtikelnummer
                                ? "defv.aArtikelnummer"
                                : "(0 + defv.aArtikelNummer)")),
                        (
                            "defv.aArtikelnummer2"),
                        ("defv.aBEZ"),
                        ("defv.aBeschr"),
                        (
                            "defv.aAddon"),
                        (
                            "a.aMatchcode"),
                        ("a.aZeichnungsnummer"),
                        ("a.aVersion"),
                        ( "a.aBauform"),
                        ( "defv.aBarcode")
                    };

                    // Added to both lists; kka is joined in this case because kundenArtikelSuche
                    // is true whenever AlleFelder and this option are both set.
                    if (KundenArtikelSuchOption)
                    {
                        keyworkStrings.Add("IFNULL(kka.aNummer,'')");
                        keyworkStringsOhneMultiJoin.Add("IFNULL(kka.aNummer,'')");
                    }

                    if (variantenMngmnt)
                    {
                        query += SucheToolkit.GetSuchString(keyworkStrings.ToArray(), Suchtext);
                    }
                    else
                    {
                        query += SucheToolkit.GetSuchString(keyworkStringsOhneMultiJoin.ToArray(), Suchtext);
                    }
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.HerstellerNummer)
                {
                    query += SucheToolkit.GetSuchString(
                        new[] { variantenMngmnt ? "v.aHerstellernummer" : "defv.aHerstellernummer" },
                        Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Hersteller)
                {
                    query += SucheToolkit.GetSuchString(new[] { "IFNULL(h.aFirm1,'')" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.ArtikelNummer)
                {
                    // Article number fields go through Suchtext_Optimierung_1, so plain text
                    // without '*' may become a LIKE condition instead of an equality.
                    query += Suchtext_Optimierung_1(Suchtext,
                        alpahnumerischeArtikelnummer
                            ? (variantenMngmnt ? "v.aArtikelnummer" : "defv.aArtikelnummer")
                            : (variantenMngmnt
                                ? "(0 + v.aArtikelNummer)"
                                : "(0 + defv.aArtikelNummer)"));
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.ArtikelNummer2)
                {
                    query += Suchtext_Optimierung_1(Suchtext,
                        variantenMngmnt ? "v.aArtikelNummer2" : "defv.aArtikelNummer2");
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Bezeichnung)
                {
                    query += SucheToolkit.GetSuchString(new[] { variantenMngmnt ? "v.aBez" : "defv.aBez" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Bezeichnung2)
                {
                    query += SucheToolkit.GetSuchString(new[] { variantenMngmnt ? "v.aBeschr" : "defv.aBeschr" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.ArtNr_Zeichnungsnr_Vers)
                {
                    // Either the article number or the drawing number/version may match; the outer
                    // parentheses keep the OR inside the surrounding AND chain.
                    string q1 = Suchtext_Optimierung_1(Suchtext,
                        alpahnumerischeArtikelnummer
                            ? (variantenMngmnt ? "v.aArtikelnummer" : "defv.aArtikelnummer")
                            : (variantenMngmnt
                                ? "(0 + v.aArtikelNummer)"
                                : "(0 + defv.aArtikelNummer)"));
                    string q2 = SucheToolkit.GetSuchString(new[] { "a.aZeichnungsnummer", "a.aVersion" },
                        Suchtext);
                    query += "(" + q1 + " OR " + q2 + ")";
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Zeichnungsnr_Vers)
                {
                    query += SucheToolkit.GetSuchString(new[] { "a.aZeichnungsnummer", "a.aVersion" },
                        Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.VariantenNummer)
                {
                    query += SucheToolkit.GetSuchString(new[] { variantenMngmnt ? "v.aAddon" : "defv.aAddon" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Matchcode)
                {
                    query += SucheToolkit.GetSuchString(new[] { "a.aMatchcode" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.BarCode)
                {
                    query += SucheToolkit.GetSuchString(new[] { variantenMngmnt ? "v.aBarcode" : "defv.aBarcode" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Lieferant)
                {
                    query += SucheToolkit.GetSuchString(new[] { "IFNULL(l.aFirm1,'')" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.KundenartikelNr)
                {
                    query += SucheToolkit.GetSuchString(new[] { "IFNULL(kka.aNummer,'')" }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Kurztext)
                {
                    // t.aText is searched as stored and again after replacing one or two escape
                    // sequences with the German characters written here. A typed 'ä' or 'ß' can
                    // then match text stored in escaped form; the two-level entries cover each
                    // umlaut combined with ß.
                    query += SucheToolkit.GetSuchString(new[]
                    {
                        "IFNULL(t.aText,'')",
                        "REPLACE(t.aText, \"\\\\\\'df\", \"ß\")",
                        "REPLACE(t.aText, \"\\\\\\'e4\", \"ä\")",
                        "REPLACE(t.aText, \"\\\\\\'f6\", \"ö\")",
                        "REPLACE(t.aText, \"\\\\\\'fc\", \"ü\")",
                        "REPLACE(t.aText, \"\\\\\\'c4\", \"Ä\")",
                        "REPLACE(t.aText, \"\\\\\\'d6\", \"Ö\")",
                        "REPLACE(t.aText, \"\\\\\\'dc\", \"Ü\")",

                        "REPLACE(REPLACE(t.aText, \"\\\\\\'c4\", \"Ä\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'e4\", \"ä\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'d6\", \"Ö\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'f6\", \"ö\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'dc\", \"Ü\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'fc\", \"ü\"), \"\\\\\\'df\", \"ß\")"
                    }, Suchtext);
                }
                else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Langtext)
                {
                    // Same expressions as the Kurztext branch, applied to the long description
                    // joined as t.
                    query += SucheToolkit.GetSuchString(new[]
                    {
                        "IFNULL(t.aText,'')",
                        "REPLACE(t.aText, \"\\\\\\'df\", \"ß\")",
                        "REPLACE(t.aText, \"\\\\\\'e4\", \"ä\")",
                        "REPLACE(t.aText, \"\\\\\\'f6\", \"ö\")",
                        "REPLACE(t.aText, \"\\\\\\'fc\", \"ü\")",
                        "REPLACE(t.aText, \"\\\\\\'c4\", \"Ä\")",
                        "REPLACE(t.aText, \"\\\\\\'d6\", \"Ö\")",
                        "REPLACE(t.aText, \"\\\\\\'dc\", \"Ü\")",

                        "REPLACE(REPLACE(t.aText, \"\\\\\\'c4\", \"Ä\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'e4\", \"ä\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'d6\", \"Ö\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'f6\", \"ö\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'dc\", \"Ü\"), \"\\\\\\'df\", \"ß\")",
                        "REPLACE(REPLACE(t.aText, \"\\\\\\'fc\", \"ü\"), \"\\\\\\'df\", \"ß\")"
                    }, Suchtext);
                }
                else
                {
                    // Reached for any enum value not handled above, including values added to the
                    // enum later.
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Unbekanntes Suchfeld: {0}",
                        ArtikelSuchfelder));
                }
            }
            else
            {
                // No search condition: drop the trailing 'AND', so ' WHERE 1=1 AND' becomes '
                // WHERE 1=1 ', and the ' AND ...' filters below attach to it.
                query = query.Substring(0, query.Length - 3);
            }

            // 0 and 1 become 'AND a.bArchiv=0' or '=1'; 2 adds nothing, so both states are listed.
            if (ArchivierteAnzeigen < 2)
            {
                query += " AND a.bArchiv=" + ArchivierteAnzeigen;
            }

            if (NurArtikelMitLöschmarkierung)
            {
                query += " AND a.bLoeschmarke<>0";
            }

            if (NurLieferbareAnzeigen)
            {
                // Keeps base articles whose variants' fpBestand values add up to more than zero
                // across all variants, not per variant row.
                query += " AND defv.BasisArtikelID IN (SELECT BasisArtikelID FROM varianten GROUP BY BasisArtikelID HAVING SUM(fpBestand) > 0)";
            }

            if (ProduktionsartikelAusblenden)
            {
                // The exclusions here apply regardless of the type filters below, so ArtikelTyp
                // set to the production type together with ProduktionsartikelAusblenden returns no
                // rows.
                query += " AND a.eArtikelTyp<>" + ArtikelTyp.Produktionsartikel.ID;
            }

            // Since the flag defaults to false, one-off articles are hidden unless the caller
            // enables them.
            if (!EinmalartikelAnzeigen)
            {
                query += " AND a.eArtikelTyp<>" + ArtikelTyp.EinmalArtikel.ID;
            }
            
            // Only one of these three type filters is applied; nurMaterial removes both the
            // production and the service type.
            if (PpsSuchfilter == SuchePPSinWaWi.nurMaterial)
            {
                query += " AND (a.eArtikelTyp<>" + ArtikelTyp.Produktionsartikel.ID + " AND a.eArtikelTyp<>" + ArtikelTyp.Dienstleistung.ID + ") ";
            }
            else if (PpsSuchfilter == SuchePPSinWaWi.nurTechnologie)
            {
                query += " AND (a.eArtikelTyp=" + ArtikelTyp.Produktionsartikel.ID + ") ";
            }
            else if (ArtikelTyp!=null)
            {
                query += " AND a.eArtikelTyp=" + ArtikelTyp.ID;
            }

            string result = "SELECT ";
            // Removes duplicates caused by several matching category assignments of one article.
            if (joinKategorienzuordnung)
            {
                result += "DISTINCT ";
            }

            // ID-only form used by LoadBasisArtikelIDs; resultColumns is ignored here.
            if (NurIDs)
            {
                result += "a.BasisartikelID";
            }
            else
            {
                foreach (TableColumn rc in resultColumns)
                {
                    string quali = rc.QualifiedName;
                    // kka columns become the literal '× × ×' when kka was not joined, so the
                    // statement never refers to a missing alias.
                    if ((alleDateien || !kundenArtikelSuche) && rc.Table.Alias == "kka")
                    {
                        result += "'× × ×' AS " + rc.Alias + ",";
                    }
                    else if (quali == ResultColumns.Bezeichnung1.QualifiedName)
                    {
                        // Base article ID 1 shows the translated text 'Artikel Voreinstellungen'
                        // instead of its stored name; single quotes in the translation are
                        // backslash-escaped so they stay inside the SQL literal.
                        result += String.Format("CASE WHEN {0} = {1} ", ResultColumns.BasisArtikelID.QualifiedName, 1)
                                  + "THEN '" + Sprachtools.Translate("Artikel Voreinstellungen").Replace("'","\\'")
                                  + "' ELSE " + quali + " END AS " + rc.Alias + ",";
                    }
                    else if ((Lieferant || quali != ResultColumns.Lieferant.QualifiedName)
                        && (Hersteller || quali != ResultColumns.Hersteller.QualifiedName))
                    {
                        // Supplier and manufacturer columns are real only when their flag is true;
                        // otherwise they come out as NULL below, even if the join was added for
                        // the search.
                        result += (quali + " AS " + rc.Alias + ",");
                    }
                    else
                    {
                        result += ("NULL AS " + rc.Alias + ",");
                    }
                }
            }

            // Removes the comma after the last column; with an empty column list, nothing is
            // removed.
            if (result.EndsWith(","))
            {
                result = result.Substring(0, result.Length - 1);
            }

            // The GROUP BY is added under the same condition as the v join, so it is present
            // exactly when that join multiplies rows.
            return result
                + query
                + (suchtextGesetzt && variantenMngmnt ? " GROUP BY defv.VariantenID" : "");
        }

        /// <summary>
        /// Stores CustomColumns for this and later calls, then builds the full column form.
        /// </summary>
        public string GetQueryStringFremdleistungsartikel(string CustomColumns)
        {
            _customColumns = CustomColumns;
            return GetQueryStringFremdleistungsartikel(false);
        }

        /// <summary>
        /// Builds two queries with identical filters and combines them with UNION. queryBasis finds
        /// articles whose variant number appears in fremdleistungtechposzuo; queryBestellung finds
        /// articles whose variant was ordered in a position linked to a fremdleistung row. Unlike
        /// GetQueryString, all conditions use defv, which here is not limited to the empty aAddon
        /// variant, and l and h are always joined. The fields Kurztext, Langtext and
        /// ArtNr_Zeichnungsnr_Vers are not handled and reach the exception.
        /// </summary>
        public string GetQueryStringFremdleistungsartikel(bool NurIDs)
        {
            bool joinKategorienzuordnung = false;
            bool kundenArtikelSuche = (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.AlleFelder && KundenArtikelSuchOption) ||
                ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.KundenartikelNr;
            if (Suchtext == "")
            { Suchtext = "*"; }
            // Here {0} follows the base table, so the category joins come before the variant join.
            string queryBasis = _customColumns + " FROM basisartikel a {0} JOIN varianten defv ON defv.BasisArtikelID=a.BasisArtikelID JOIN fremdleistungtechposzuo fltp ON fltp.aArtikelnummer=defv.aArtikelnummer";
            string queryBestellung = _customColumns + " FROM basisartikel a {0} JOIN varianten defv ON defv.BasisArtikelID=a.BasisArtikelID JOIN bestellungartikelpositionen bap ON bap.ArtikelID=defv.VariantenID JOIN fremdleistung fl ON fl.BAPID=bap.BestellungArtikelPositionenID";
            queryBasis += " LEFT JOIN kunden l ON a.DefaultLieferantID=l.KundenID LEFT JOIN kunden h ON a.DefaultHerstellerID=h.KundenID";
            // kka is joined only when the text is not exactly '*' and a customer article search
            // applies; the same test decides the placeholder columns below.
            if (Suchtext != "*" & kundenArtikelSuche)
            {
                queryBasis += " LEFT JOIN kundenartikelstamm kka ON kka.VariantenID=defv.VariantenID";
            }

            queryBasis += " WHERE {1} AND";

            queryBestellung += " LEFT JOIN kunden l ON a.DefaultLieferantID=l.KundenID LEFT JOIN kunden h ON a.DefaultHerstellerID=h.KundenID";
            if (Suchtext != "*" & kundenArtikelSuche)
            {
                queryBestellung += " LEFT JOIN kundenartikelstamm kka ON kka.VariantenID=defv.VariantenID";
            }

            queryBestellung += " WHERE {1} AND";

            queryBasis += variantenVonBisAbfrage;
            queryBestellung += variantenVonBisAbfrage;

            // One fragment appended to both queries, so the two halves keep the same filters.
            string weiter;
            if (!string.IsNullOrEmpty(_matchcodeVon))
            {
                weiter = (" a.aMatchCode>='" + DbTools.Escape(_matchcodeVon) + "' AND");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (!string.IsNullOrEmpty(_matchcodeBis))
            {
                weiter = (" a.aMatchCode<='" + DbTools.Escape(_matchcodeBis) + "' AND");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (_dateAngelegtVon != null && _dateAngelegtVon.Datum > DateTime.MinValue)
            {
                weiter = (" a.dateAngelegt>=" + DbTools.DateTimeToDBValueApostr(_dateAngelegtVon.Datum) + " AND");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (_dateAngelegtBis != null && _dateAngelegtBis.Datum > DateTime.MinValue)
            {
                weiter = (" a.dateAngelegt<=" + DbTools.DateTimeToDBValueApostr(_dateAngelegtBis.Datum) + " AND");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (_dateGeändertVon != null && _dateGeändertVon.Datum > DateTime.MinValue)
            {
                weiter = (" a.dateGeaendert>=" + DbTools.DateTimeToDBValueApostr(_dateGeändertVon.Datum) + " AND");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (_dateGeändertBis != null && _dateGeändertBis.Datum > DateTime.MinValue)
            {
                weiter = (" a.dateGeaendert<=" + DbTools.DateTimeToDBValueApostr(_dateGeändertBis.Datum) + " AND");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            // Same nested-set subtree filter as in GetQueryString, applied to both halves.
            if (Kategorie != null && !Kategorie.IsRoot)
            {
                queryBasis = string.Format(queryBasis,
                    "JOIN artikelkategorienzuordnung agz ON a.BasisArtikelID=agz.BasisArtikelID JOIN kategorien k ON agz.KategorienID=k.KategorienID",
                    " k.lft>=" + Kategorie.Left + " AND k.rgt<=" + Kategorie.Right + " AND k.root =" + Kategorie.KategorieTyp.ID);
                queryBestellung = string.Format(queryBestellung,
                    "JOIN artikelkategorienzuordnung agz ON a.BasisArtikelID=agz.BasisArtikelID JOIN kategorien k ON agz.KategorienID=k.KategorienID",
                    " k.lft>=" + Kategorie.Left + " AND k.rgt<=" + Kategorie.Right + " AND k.root =" + Kategorie.KategorieTyp.ID);
                joinKategorienzuordnung = true;
            }
            else
            {
                queryBasis = string.Format(queryBasis, "", "1=1");
                queryBestellung = string.Format(queryBestellung, "", "1=1");
            }

            // queryBasis takes the first list and queryBestellung the second; both refer only to
            // defv, l, h and a columns.
            if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.AlleFelder)
            {
                List<string> keyworkStrings = new List<string>
                {
                    "IFNULL(l.aFirm1,'')",
                    "IFNULL(h.aFirm1,'')",
                    "defv.aHerstellernummer",
                    (alpahnumerischeArtikelnummer
                        ? "defv.aArtikelnummer"
                        : "(0 + defv.aArtikelNummer)"),
                    (
                            "defv.aArtikelnummer2"),
                    ("defv.aBez"),
                    ("defv.aBeschr"),
                    (
                            "defv.aAddon"),
                    (
                            "a.aMatchcode"),
                    ("a.aZeichnungsnummer"),
                    ("a.aVersion"),
                    ("a.aBauform"),
                    ("defv.aBarcode")
                };

                List<string> keyworkStringsOhneMultiJoin = new List<string>
                {
                    "IFNULL(l.aFirm1,'')",
                    "IFNULL(h.aFirm1,'')",
                    "defv.aHerstellernummer",
                    ((alpahnumerischeArtikelnummer
                        ? "defv.aArtikelnummer"
                        : "(0 + defv.aArtikelNummer)")),
                    ("defv.aARTIKELNUMMER2"),
                    ("defv.aBez"),
                    ("defv.aBeschr"),
                    (
                            "defv.aAddon"),
                    (
                            "a.aMatchcode"),
                    (
                            "a.aZeichnungsnummer"),
                    (
                            "a.aVersion"),
                    ("a.aBauform"),
                    ("defv.aBarcode")
                };

                if (KundenArtikelSuchOption)
                {
                    keyworkStrings.Add("IFNULL(kka.aNummer,'')");
                    keyworkStringsOhneMultiJoin.Add("IFNULL(kka.aNummer,'')");
                }

                queryBasis += SucheToolkit.GetSuchString(keyworkStrings.ToArray(),
                    Suchtext);
                queryBestellung += SucheToolkit.GetSuchString(
                    keyworkStringsOhneMultiJoin.ToArray(), Suchtext);
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.HerstellerNummer)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "defv.aHerstellernummer" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Hersteller)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "IFNULL(h.aFirm1,'')" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.ArtikelNummer)
            {
                weiter = Suchtext_Optimierung_1(Suchtext,
                    alpahnumerischeArtikelnummer ? "defv.aArtikelnummer" : "(0 + defv.aArtikelNummer)");
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.ArtikelNummer2)
            {
                weiter = Suchtext_Optimierung_1(Suchtext,
                    "defv.aArtikelNummer2");
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Bezeichnung)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "defv.aBez" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Bezeichnung2)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "defv.aBeschr" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Zeichnungsnr_Vers)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "a.aZeichnungsnummer", "a.aVersion" },
                    Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.VariantenNummer)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "defv.aAddon" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Matchcode)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "a.aMatchcode" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.BarCode)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "defv.aBarcode" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.Lieferant)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "IFNULL(l.aFirm1,'')" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelSuchfelder == Artikelsuche.ArtikelSuchfelder.KundenartikelNr)
            {
                weiter = SucheToolkit.GetSuchString(new[] { "IFNULL(kka.aNummer,'')" }, Suchtext);
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Unbekanntes Suchfeld: {0}",
                    ArtikelSuchfelder));
            }

            // 0 and 1 filter on a.bArchiv; 2 keeps both states.
            if (ArchivierteAnzeigen < 2)
            {
                weiter = (" AND a.bArchiv=" + ArchivierteAnzeigen);
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (NurArtikelMitLöschmarkierung)
            {
                weiter = (" AND a.bLoeschmarke<>0");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (NurLieferbareAnzeigen)
            {
                // Here availability is tested per variant row with defv.fpBestand, not summed
                // across variants as in GetQueryString.
                weiter = (" AND defv.fpBestand>0");
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (ProduktionsartikelAusblenden)
            {
                weiter = (" AND a.eArtikelTyp<>" + ArtikelTyp.Produktionsartikel.ID);
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            if (!EinmalartikelAnzeigen)
            {
                weiter = (" AND a.eArtikelTyp<>" + ArtikelTyp.EinmalArtikel.ID);
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            // Only one of these type filters applies, with the same precedence as in
            // GetQueryString.
            if (PpsSuchfilter == SuchePPSinWaWi.nurMaterial)
            {
                weiter = (" AND (a.eArtikelTyp<>" + ArtikelTyp.Produktionsartikel.ID + " AND a.eArtikelTyp<>" + ArtikelTyp.Dienstleistung.ID + ") ");
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (PpsSuchfilter == SuchePPSinWaWi.nurTechnologie)
            {
                weiter = (" AND (a.eArtikelTyp=" + ArtikelTyp.Produktionsartikel.ID + ") ");
                queryBasis += weiter;
                queryBestellung += weiter;
            }
            else if (ArtikelTyp!=null)
            {
                weiter = (" AND a.eArtikelTyp=" + ArtikelTyp.ID);
                queryBasis += weiter;
                queryBestellung += weiter;
            }

            string result = "SELECT ";
            if (joinKategorienzuordnung)
            {
                result += "DISTINCT ";
            }

            if (NurIDs)
            {
                result += "a.BasisartikelID";
            }
            else
            {
                foreach (TableColumn rc in resultColumns)
                {
                    // The '*' test matches only the exact text '*', unlike the trimming test in
                    // GetQueryString.
                    if ((Suchtext == "*" || !kundenArtikelSuche) && rc.Table.Alias == "kka")
                    {
                        result += "'× × ×' AS " + rc.Alias + ",";
                    }
                    else
                    {
                        result += (rc.QualifiedName + " AS " + rc.Alias + ",");
                    }
                }
            }

            if (result.EndsWith(","))
            {
                result = result.Substring(0, result.Length - 1);
            }

            // Both halves share one SELECT list so their columns line up for UNION, which also
            // drops rows that both halves return.
            return result + queryBasis + " UNION " + result + queryBestellung;
        }

        /// <summary>
        /// Runs GetQueryString in ID-only form with supplier and manufacturer joins forced, sorted
        /// by ID, and collects the IDs. The using block disposes the reader even if reading throws;
        /// the capacity of 1000 only presizes the list.
        /// </summary>
        internal List<int> LoadBasisArtikelIDs()
        {
            List<int> result = new List<int>(1000);
            using (DataReaderEx r = DbConnection.Current.getResultReaderEx(GetQueryString(true, true, true) + " ORDER BY a.BasisartikelID", new Parameter[] { }))
            { 
                while (r.Read())
                {
                    result.Add(r.GetInt32("BasisartikelID"));
                }
            }
            return result;
        }

        /// <summary>
        /// Stores the range bounds for later builds and rebuilds variantenVonBisAbfrage from
        /// scratch, so each call replaces all earlier bounds. Empty strings become null and count
        /// as no bound; dates are kept as passed and checked only when a query is built. It has to
        /// run before a builder call for the ranges to take effect.
        /// </summary>
        public void VorauswahlTreffen(String ArtNrVon, String ArtNrBis, String ArtNr2Von,
            String ArtNr2Bis, String MatchcodeVon, String MatchcodeBis,
            ZephirDate DateAngelegtVon, ZephirDate DateAngelegtBis, ZephirDate DateGeändertVon,
            ZephirDate DateBearbeitetBis)
        {
            _artNrVon = string.IsNullOrEmpty(ArtNrVon) ? null : ArtNrVon;
            _artNrBis = string.IsNullOrEmpty(ArtNrBis) ? null : ArtNrBis;
            _artNr2Von = string.IsNullOrEmpty(ArtNr2Von) ? null : ArtNr2Von;
            _artNr2Bis = string.IsNullOrEmpty(ArtNr2Bis) ? null : ArtNr2Bis;
            _matchcodeVon = string.IsNullOrEmpty(MatchcodeVon) ? null : MatchcodeVon;
            _matchcodeBis = string.IsNullOrEmpty(MatchcodeBis) ? null : MatchcodeBis;
            _dateAngelegtVon = DateAngelegtVon;
            _dateAngelegtBis = DateAngelegtBis;
            _dateGeändertVon = DateGeändertVon;
            _dateGeändertBis = DateBearbeitetBis;

            variantenVonBisAbfrage = "";


            // A pair of bounds gives BETWEEN and a single bound gives >= or <=. For example,
            // ArtNrVon '100' alone in numeric mode yields ' (0 + defv.aArtikelNummer) >= '100'
            // AND'. Ranges always test defv, even when the search itself runs over v.
            if (_artNrVon != null || _artNrBis != null)
            {
                if (_artNrVon != null && _artNrBis != null)
                {
                    variantenVonBisAbfrage += " "+ (alpahnumerischeArtikelnummer
                                                    ? "defv.aArtikelnummer"
                                                    : "(0 + defv.aArtikelNummer)") + " BETWEEN '" + DbTools.Escape(_artNrVon) + "' AND '" +
                                              DbTools.Escape(_artNrBis) + "' AND";
                }
                else if (_artNrVon != null)
                {
                    variantenVonBisAbfrage += " "+ (alpahnumerischeArtikelnummer
                                                    ? "defv.aArtikelnummer"
                                                    : "(0 + defv.aArtikelNummer)") + " >= '" + DbTools.Escape(_artNrVon) + "' AND";
                }
                else if (_artNrBis != null)
                {
                    variantenVonBisAbfrage += " "+ (alpahnumerischeArtikelnummer
                                                    ? "defv.aArtikelnummer"
                                                    : "(0 + defv.aArtikelNummer)") + " <= '" + DbTools.Escape(_artNrBis) + "' AND";
                }
            }
            // Same pattern for aArtikelnummer2, which is always compared as text on defv.
            if (_artNr2Von != null || _artNr2Bis != null)
            {
                if (_artNr2Von != null && _artNr2Bis != null)
                {
                    variantenVonBisAbfrage += " defv.aArtikelnummer2 BETWEEN '" + DbTools.Escape(_artNr2Von) + "' AND '" + DbTools.Escape(_artNr2Bis) + "' AND";
                }
                else if (_artNr2Von != null)
                {
                    variantenVonBisAbfrage += " defv.aArtikelnummer2 >= '" + DbTools.Escape(_artNr2Von) + "' AND";
                }
                else if (_artNr2Bis != null)
                {
                    variantenVonBisAbfrage += " defv.aArtikelnummer2 <= '" + DbTools.Escape(_artNr2Bis) + "' AND";
                }
            }
        }
    }

}
