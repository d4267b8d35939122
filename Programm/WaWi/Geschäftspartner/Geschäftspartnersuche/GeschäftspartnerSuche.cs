/*
 * Builds the SQL text that searches the Kunden table for business partners. A caller creates
 * GeschäftspartnerSuche with the result columns, sets the search field, search text and filter
 * properties, and then calls GetQueryString. That method combines everything into one query. The
 * WHERE part holds the adviser filter, the search condition, the filters for partner type, status
 * and archive, and sometimes a GROUP BY. The SELECT part holds the requested columns and joins for
 * the main address and country, and, when needed, for contacts, credit rating and categories.
 * GeschäftspartnerSuchfelder is the fixed set of searchable field groups, each with a translated
 * label.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;

namespace WaWi.Geschäftspartner.Geschäftspartnersuche
{
    /// <summary>
    /// Holds the search settings and builds the SQL from them. It only returns a string; running
    /// the query is up to the caller.
    /// </summary>
    public class GeschäftspartnerSuche
    {
        private GeschäftspartnerSuchfelder geschäftspartnerSuchfelder;
        /// <summary>
        /// Beides is the default supplier type. In the supplier branch of GetQueryString it adds no
        /// extra supplier-type condition.
        /// </summary>
        private FiBuModul.Base.LieferantenTyp lieferantenTyp = FiBuModul.Base.LieferantenTyp.Beides;
        /// <summary>
        /// Kein is the default partner type. Any value other than Lieferant sends GetQueryString
        /// into the branch that uses the Kunden, Lieferanten and Interessenten flags.
        /// </summary>
        private FiBuModul.Base.GeschäftspartnerTyp geschäftspartnerTyp = FiBuModul.Base.GeschäftspartnerTyp.Kein;
        private Kategorie kategorie;
        private TableColumn[] resultColumns;
        /// <summary>
        /// The "*" default, or an empty text (which GetQueryString turns into "*"), leaves out the
        /// contact joins unless a non-root category is set.
        /// </summary>
        private string suchtext = "*";
        private bool archivEinbeziehen;
        private bool interessenten;
        private bool kunden;
        private bool lieferanten;
        private int betreuerID;
		/// <summary>
		/// Country-name column used in the search conditions. The constructor picks it from the
		/// current user's language, so one instance keeps that choice for its whole life.
		/// </summary>
		string fieldLandname = "l.aLandname";
        /// <summary>
        /// The result columns become the SELECT list, in the order given. A null array is rejected
        /// here, while an empty params array is accepted.
        /// </summary>
        public GeschäftspartnerSuche(params TableColumn[] resultColumns)
        {
            if (resultColumns == null)
            {
                throw new ArgumentNullException("resultColumns");
            }
			try
			{
			   // Maps the user's ISO code to a language-specific country-name column: "spa", "eng"
			   // and "fre" have their own column, and any other code uses the base column.
			   switch (User.Current.IsoCode.ToString())
			   {
				   case "spa":
					   fieldLandname = "l.aLandnameSPA";
					   break;
				   case "eng":
					   fieldLandname = "l.aLandnameENG";
					   break;
				   case "fre":
					   fieldLandname = "l.aLandnameFRE";
					   break;
				   default:
					   fieldLandname = "l.aLandname";
					   break;
			   }
			}
			catch
			{
				// Any exception while reading the current user or the code falls back to the base
				// column, so building the search object never fails for that reason.
				fieldLandname="l.aLandname";
			}
            this.resultColumns = resultColumns;
        }        
        /// <summary>
        /// The type filter checked first in GetQueryString. Null is rejected, because the method
        /// compares against this value without a null check.
        /// </summary>
        public FiBuModul.Base.GeschäftspartnerTyp GeschäftspartnerTyp
        {
            get
            {
                return geschäftspartnerTyp;
            }
            set
            {
                // Null is rejected so that the comparisons in GetQueryString always have a value
                // to test.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                geschäftspartnerTyp = value;
            }
        }
        public FiBuModul.Base.LieferantenTyp LieferantenTyp
        {
            get { return lieferantenTyp; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(Sprachtools.Translate("value"));
                }
                lieferantenTyp = value;
            }
        }
        /// <summary>
        /// Chooses which columns the search text is matched against. It has no default value, so it
        /// must be set before GetQueryString is called, or that method throws.
        /// </summary>
        public GeschäftspartnerSuchfelder GeschäftspartnerSuchfelder
        {
            get
            {
                return geschäftspartnerSuchfelder;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(Sprachtools.Translate("value"));
                }
                geschäftspartnerSuchfelder = value;
            }
        }
        /// <summary>
        /// A null category or the root category means no category filter. Any other category
        /// switches GetQueryString to a UNION of two queries and forces the contact join.
        /// </summary>
        public Kategorie Kategorie
        {
            get { return kategorie; }
            set { kategorie = value; }
        }
        public bool ArchivEinbeziehen
        {
            get { return archivEinbeziehen; }
            set { archivEinbeziehen = value; }
        }
        public bool Interessenten
        {
            get { return interessenten; }
            set { interessenten = value; }
        }
        public bool Kunden
        {
            get { return kunden; }
            set { kunden = value; }
        }
        public bool Lieferanten
        {
            get { return lieferanten; }
            set { lieferanten = value; }
        }
        /// <summary>
        /// Negative values are rejected here. Whether a value actually filters is decided later by
        /// DatensatzToolkit.IsValidID in GetQueryString.
        /// </summary>
        public int BetreuerID
        {
            get { return betreuerID; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(Sprachtools.Translate("value"));
                }
                betreuerID = value;
            }
        }
        /// <summary>
        /// Null is rejected; an empty string is allowed and later replaced by "*".
        /// </summary>
        public string Suchtext
        {
            get { return suchtext; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(Sprachtools.Translate("suchText"));
                }
                suchtext = value;
            }
        }
        /// <summary>
        /// Liefert den Queryview der die Geschäftspartner (Kunden, Lieferanten, Interessenten) liefert
        /// </summary>
        public string GetQueryString()
        {
            // Conditions are added to this string in a fixed order: adviser, search condition,
            // type and status, archive, and last the optional GROUP BY. Each piece after the
            // search condition starts with " and", so the search condition must always be present.
            string whereString = "WHERE ";
            // The adviser condition ends with " AND " so the search condition can follow right
            // after it. For example, BetreuerID 5 gives "WHERE BetreuerID=5 AND " followed by the
            // search condition.
            if (DatensatzToolkit.IsValidID(BetreuerID))
            {
                whereString += @"BetreuerID=" + BetreuerID + @" AND " ;
            }
            // This goes through the property setter, so an empty search text is stored as "*" for
            // later calls too, not just for this one.
            if (Suchtext == "")
            {
                Suchtext = "*";
            }
            if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.AlleFelder)
            {
                // Matches every searchable column at once. This covers company, address columns
                // from the main address (a) and the contact address (aa), the country column,
                // phone numbers both as parts and joined with their prefix, contact fields, VAT
                // and tax numbers, and the notes.
                whereString += SucheToolkit.GetSuchString(new[] { "CONCAT(k.aFirm1,' ',k.aFirm2)",
																  "k.Nummer", 
																  "k.aMatchCode", 
																  "k.aEmail", 
																  "a.aOrt",
																  "a.aPLZ",
																  "a.aStrasse",
																  "a.aBundesland",
																  fieldLandname,
																  "REPLACE(k.aNotizen, \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(ap.aNotizen, \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(k.aNotizen, \"\\\\\\'e4\", \"ä\")",
                                                                "REPLACE(ap.aNotizen, \"\\\\\\'e4\", \"ä\")",
                                                                "REPLACE(k.aNotizen, \"\\\\\\'f6\", \"ö\")",
                                                                "REPLACE(ap.aNotizen,  \"\\\\\\'f6\", \"ö\")",
                                                                "REPLACE(k.aNotizen, \"\\\\\\'fc\", \"ü\")",
                                                                "REPLACE(ap.aNotizen,  \"\\\\\\'fc\", \"ü\")",
                                                                "REPLACE(k.aNotizen, \"\\\\\\'c4\", \"Ä\")",
                                                                "REPLACE(ap.aNotizen,  \"\\\\\\'c4\", \"Ä\")",
                                                                "REPLACE(k.aNotizen, \"\\\\\\'d6\", \"Ö\")",
                                                                "REPLACE(ap.aNotizen,  \"\\\\\\'d6\", \"Ö\")",
                                                                "REPLACE(k.aNotizen, \"\\\\\\'dc\", \"Ü\")",
                                                                "REPLACE(ap.aNotizen,  \"\\\\\\'dc\", \"Ü\")", 
                                                                "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'c4\", \"Ä\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'c4\", \"Ä\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'e4\", \"ä\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'e4\", \"ä\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'d6\", \"Ö\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'d6\", \"Ö\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'f6\", \"ö\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'f6\", \"ö\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'dc\", \"Ü\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'dc\", \"Ü\"), \"\\\\\\'df\", \"ß\")", 
                                                                "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'fc\", \"ü\"), \"\\\\\\'df\", \"ß\")",
                                                                "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'fc\", \"ü\"), \"\\\\\\'df\", \"ß\")",
																"k.aMobil",
																"k.aMobilVorw",
                                                                 "concat(k.aMobilVorw,k.aMobil)",
																"k.aTelefonVorw",
																"k.aTelefon",
                                                                "concat(k.aTelefonVorw,k.aTelefon)",
																"k.aFaxVorw",
																"k.aFax",
                                                                "concat(k.aFaxVorw,k.aFax)",                                                                
																"ap.aVorw",
																"ap.aTelefon",
                                                                "concat(ap.aVorw,ap.aTelefon)", 
																"ap.aFaxVorw",
																"ap.aFax",
                                                                "concat(ap.aFaxVorw,ap.aFax)", 
																"ap.aHandyVorw",
																"ap.aHandy",
                                                                "concat(ap.aHandyVorw,ap.aHandy)", 
																"ap.aFirmbez1",
																"ap.aFirmbez2",
																"ap.aname",
																"ap.avname",
																"ap.aEmail",
																"aa.aOrt",
																"aa.aPLZ",
																"aa.aStrasse",
																"aa.aBundesland",
                                                                "k.UST",
                                                                "k.aSteuernr"},
                                                                Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Nummer)
            {
                // Each later branch passes only its own group of columns to
                // SucheToolkit.GetSuchString, together with the same search text.
                whereString += SucheToolkit.GetSuchString(new[] { "k.Nummer" }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Firma)
            {
                whereString += SucheToolkit.GetSuchString(new[] {	"k.aFirm1",
																	"k.aFirm2",																	
																	"ap.aFirmbez1",
																	"ap.aFirmbez2"}, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Ort)
            {
                whereString += SucheToolkit.GetSuchString(new[] {	"a.aOrt",
																	"aa.aOrt" }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.PLZ)
            {
                whereString += SucheToolkit.GetSuchString(new[] {	"a.aPLZ",
																	"aa.aPLZ" }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Straße)
            {
                whereString += SucheToolkit.GetSuchString(new[] {	"a.aStrasse",
																	"aa.aStrasse" }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Bundesland)
            {
                whereString += SucheToolkit.GetSuchString(new[] {	"a.aBundesland",
																	"aa.aBundesland" }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Land)
            {
                // Uses the language-dependent country column chosen in the constructor.
                whereString += SucheToolkit.GetSuchString(new[] { fieldLandname }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Ansprechpartner)
            {
                whereString += SucheToolkit.GetSuchString(new[] { "ap.aname" , "ap.avname"}, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Telefonnummer)
            {
                whereString += SucheToolkit.GetSuchString(new[] {	"k.aMobil",
																	"k.aMobilVorw",
																	"concat(k.aMobilVorw,k.aMobil)",
																	"k.aTelefonVorw",
																	"k.aTelefon",
																	"concat(k.aTelefonVorw,k.aTelefon)",
																	"k.aFaxVorw",
																	"k.aFax",
																	"concat(k.aFaxVorw,k.aFax)",
																	"ap.aVorw",
																	"ap.aTelefon",
																	"concat(ap.aVorw,ap.aTelefon)", 
																	"ap.aFaxVorw",
																	"ap.aFax",
																	"concat(ap.aFaxVorw,ap.aFax)", 
																	"ap.aHandyVorw",
																	"ap.aHandy",
																	"concat(ap.aHandyVorw,ap.aHandy)"}, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Email)
            {
                whereString += SucheToolkit.GetSuchString(new[] { "k.aEmail" , "ap.aEMail" }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Text)
            {
                // Searches the company (k) and contact (ap) notes. Each REPLACE turns an escaped
                // sequence into the letter shown. The nested forms also replace the escaped ß, so
                // a note with both an umlaut and ß can still match.
                whereString += SucheToolkit.GetSuchString(new[] {	"REPLACE(k.aNotizen, \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(ap.aNotizen, \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(k.aNotizen, \"\\\\\\'e4\", \"ä\")",
                                                                    "REPLACE(ap.aNotizen, \"\\\\\\'e4\", \"ä\")",
                                                                    "REPLACE(k.aNotizen, \"\\\\\\'f6\", \"ö\")",
                                                                    "REPLACE(ap.aNotizen,  \"\\\\\\'f6\", \"ö\")",
                                                                    "REPLACE(k.aNotizen, \"\\\\\\'fc\", \"ü\")",
                                                                    "REPLACE(ap.aNotizen,  \"\\\\\\'fc\", \"ü\")",
                                                                    "REPLACE(k.aNotizen, \"\\\\\\'c4\", \"Ä\")",
                                                                    "REPLACE(ap.aNotizen,  \"\\\\\\'c4\", \"Ä\")",
                                                                    "REPLACE(k.aNotizen, \"\\\\\\'d6\", \"Ö\")",
                                                                    "REPLACE(ap.aNotizen,  \"\\\\\\'d6\", \"Ö\")",
                                                                    "REPLACE(k.aNotizen, \"\\\\\\'dc\", \"Ü\")",
                                                                    "REPLACE(ap.aNotizen,  \"\\\\\\'dc\", \"Ü\")", 
                                                                    "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'c4\", \"Ä\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'c4\", \"Ä\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'e4\", \"ä\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'e4\", \"ä\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'d6\", \"Ö\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'d6\", \"Ö\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'f6\", \"ö\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'f6\", \"ö\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'dc\", \"Ü\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'dc\", \"Ü\"), \"\\\\\\'df\", \"ß\")", 
                                                                    "REPLACE(REPLACE(k.aNotizen, \"\\\\\\'fc\", \"ü\"), \"\\\\\\'df\", \"ß\")",
                                                                    "REPLACE(REPLACE(ap.aNotizen, \"\\\\\\'fc\", \"ü\"), \"\\\\\\'df\", \"ß\")"}, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.IDNummer)
            {
                whereString += SucheToolkit.GetSuchString(new[] { "k.UST" }, Suchtext);
            }
            else if (GeschäftspartnerSuchfelder == GeschäftspartnerSuchfelder.Steuernummer)
            {
                whereString += SucheToolkit.GetSuchString(new[] { "k.aSteuernr" }, Suchtext);
            }
            else
            {
                // A search field that matches none of the branches ends here, and no query is
                // built.
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Wählen Sie ein Suchfeld aus."));
            }
            // With partner type Lieferant, only suppliers are searched, and the Kunden,
            // Lieferanten and Interessenten flags are ignored.
            if (GeschäftspartnerTyp == FiBuModul.Base.GeschäftspartnerTyp.Lieferant) //suche nach Lieferanten
            {
                whereString += " and eTyp=" + FiBuModul.Base.GeschäftspartnerTyp.Lieferant.ID;
                // Hersteller and Lieferant each also match partners marked Beides. For example,
                // Hersteller gives " and(k.eLieferantenTyp=<Hersteller> or
                // k.eLieferantenTyp=<Beides>)". With Beides itself, no condition is added.
                if (LieferantenTyp == FiBuModul.Base.LieferantenTyp.Hersteller)
                {
                    whereString += " and(k.eLieferantenTyp=" + FiBuModul.Base.LieferantenTyp.Hersteller.ID + " or k.eLieferantenTyp=" + FiBuModul.Base.LieferantenTyp.Beides.ID + ")";
                }
                else if (LieferantenTyp == FiBuModul.Base.LieferantenTyp.Lieferant)
                {
                    whereString += " and(k.eLieferantenTyp=" + FiBuModul.Base.LieferantenTyp.Lieferant.ID + " or k.eLieferantenTyp=" + FiBuModul.Base.LieferantenTyp.Beides.ID + ")";
                }
                else if (LieferantenTyp == FiBuModul.Base.LieferantenTyp.Kunde)
                {
                    whereString += " and(k.eLieferantenTyp=" + FiBuModul.Base.LieferantenTyp.Lieferant.ID + " or k.eLieferantenTyp=" + FiBuModul.Base.LieferantenTyp.Kunde.ID + ")";
                }
            }
            else
            {
                // Builds an OR group of the chosen types, for example " and(eTyp=<Kunde> or
                // eTyp=<Lieferant>)" when both flags are set. With neither flag set, no type
                // condition is added.
                if (Kunden || Lieferanten)
                {
                    whereString += " and(";
                    if (Kunden)
                    {
                        whereString += "eTyp=" + FiBuModul.Base.GeschäftspartnerTyp.Kunde.ID;
                    }
                    if (Lieferanten)
                    {
                        if (Kunden)
                        {
                            whereString += " or ";
                        }
                        whereString += "eTyp=" + FiBuModul.Base.GeschäftspartnerTyp.Lieferant.ID;
                    }
                    whereString += ")";
                }
                // Interessenten alone restricts the search to prospects. With Kunden or
                // Lieferanten also set, prospects are kept, and without Interessenten they are
                // excluded. With all three flags off, there is no type or status filter at all.
                if (!Kunden && !Lieferanten && Interessenten) //wenn einw, dann war Interessenten egal
                {
                    whereString += " and eStatus=" + FiBuModul.Base.GeschäftspartnerStatus.Interessent.ID;
                }
                else if (Kunden || Lieferanten)
                {
                    if (!Interessenten)
                    {
                        whereString += " and eStatus!=" + FiBuModul.Base.GeschäftspartnerStatus.Interessent.ID;
                    }
                }
            }
            // By default, archived partners are left out.
            if (!ArchivEinbeziehen)
            {
                whereString += " and k.bArchiv=0 ";
            }
            // Builds "select col as alias,..." from the result columns in their given order and
            // then trims the trailing comma.
            string selectString = @"select ";
            foreach (TableColumn tableColumn in resultColumns)
            {
                selectString += tableColumn.QualifiedName + " as " + tableColumn.Alias + ",";
            }
            if (selectString.EndsWith(","))
            {
                selectString = selectString.Substring(0, (selectString.Length - 1));
            }
            selectString += " from Kunden k ";
            //bonitaet nur dazufügen wenn es angefragt wird.
            foreach (TableColumn res in resultColumns)
            {
                // The credit-rating table is joined only if a column named fpKreditLimit was
                // requested. The break keeps it from being joined twice.
                if (res.ColumnName == "fpKreditLimit"){
                    selectString += " left join bonitaet bo on bo.BoniID=k.BoniID "; break;
                }
            }
            // Contacts and their addresses are joined only when the search text can match contact
            // columns, or when the category part needs ap.AnspID. The category join below relies
            // on this alias being present.
            if ((Suchtext != "*") || ((Kategorie != null) && (!Kategorie.IsRoot)))
            {
                selectString += " left join Ansprechpartner ap on ap.kundenID=k.kundenID ";
                if (!ArchivEinbeziehen)
                {
                    // This sits in the ON clause of the LEFT JOIN. Archived contacts are excluded
                    // from matching, but their company row stays.
                    selectString += " AND ap.barchiviert = 0 ";
                }
                // Joins the contact's own address, which the search conditions on aa.* refer to.
                selectString += " left join Anschrift aa on ap.anschriftID=aa.anschriftID ";
                // Added after every other condition because GROUP BY must end the clause. Any
                // condition appended to whereString later would land behind it and break the SQL.
                whereString += " group by k.KundenID ";//sonst erscheint für jeden Ansprechpartner ein eigener Datensatz
            }
            // Always joined, because the search conditions on a.* and on the country column refer
            // to these aliases.
            string zipCode = @"
				left join Anschrift a on k.AnschriftID=a.AnschriftID 
				left join land l on l.landID=a.landID "; ;//die Anschrift und der Ort kommt von der Hauptanschrift des Kunden.
            // Uses a nested-set range: categories whose lft and rgt lie inside the chosen
            // category's bounds, in the same tree, that is the category and all its descendants.
            // This part finds partners through contacts assigned to those categories.
            string categoryZipCodeQuery = @"
				join kategorien kat on  kat.lft>={0} and kat.rgt<={1} and kat.root={2} 				
				join Ansprechpartnerkategorienzuordnung apkz on apkz.AnspID=ap.AnspID and apkz.KategorienID=kat.KategorienID ";
            // Uses the same category range, but finds partners assigned to those categories
            // directly.
            string categoryCompanyQuery = @"
				join kategorien kat on  kat.lft>={0} and kat.rgt<={1} and kat.root={2}				
				join KundenKategorienzuordnung agz on agz.KategorienID=kat.KategorienID and k.KundenID=agz.KundenID ";
            string queryString;
            if ((Kategorie != null) && (!Kategorie.IsRoot))
            {
                // Both halves share the same SELECT, address joins and WHERE text, so their column
                // lists line up. UNION merges the rows and removes duplicates, so a partner found
                // both through a contact and directly appears only once.
                queryString = "(" + selectString + string.Format(categoryZipCodeQuery, Kategorie.Left, Kategorie.Right, Kategorie.KategorieTyp.ID) + zipCode + whereString + ")union(" + selectString + string.Format(categoryCompanyQuery, Kategorie.Left, Kategorie.Right, Kategorie.KategorieTyp.ID) + zipCode + whereString + ")";
            }
            else
            {
                // Without a category filter, a single SELECT is returned.
                queryString = selectString + zipCode + whereString;
            }
            return queryString;
        }       
    }
    /// <summary>
    /// Fixed search-field choices with ids 0 to 13. GetQueryString compares against these instances
    /// to pick the columns to search.
    /// </summary>
    public class GeschäftspartnerSuchfelder : WindowsControlLibrary.Base.EnumWrapper
    {
        /// <summary>
        /// Labels are translated once, when the static fields are first initialized, so they keep
        /// the language that is active at that moment.
        /// </summary>
        public static readonly GeschäftspartnerSuchfelder AlleFelder = new GeschäftspartnerSuchfelder(0, Sprachtools.Translate("Alle Felder"));
        public static readonly GeschäftspartnerSuchfelder Nummer = new GeschäftspartnerSuchfelder(1, Sprachtools.Translate("Nummer"));
        public static readonly GeschäftspartnerSuchfelder Firma = new GeschäftspartnerSuchfelder(2, Sprachtools.Translate("Firma"));
        public static readonly GeschäftspartnerSuchfelder Ort = new GeschäftspartnerSuchfelder(3, Sprachtools.Translate("Ort"));
        public static readonly GeschäftspartnerSuchfelder PLZ = new GeschäftspartnerSuchfelder(4, Sprachtools.Translate("PLZ"));
        public static readonly GeschäftspartnerSuchfelder Straße = new GeschäftspartnerSuchfelder(5, Sprachtools.Translate("Straße"));
        public static readonly GeschäftspartnerSuchfelder Bundesland = new GeschäftspartnerSuchfelder(6, Sprachtools.Translate("Bundesland"));
        public static readonly GeschäftspartnerSuchfelder Ansprechpartner = new GeschäftspartnerSuchfelder(7, Sprachtools.Translate("Ansprechpartner"));
        public static readonly GeschäftspartnerSuchfelder Telefonnummer = new GeschäftspartnerSuchfelder(8, Sprachtools.Translate("Telefonnummer"));
        public static readonly GeschäftspartnerSuchfelder Text = new GeschäftspartnerSuchfelder(9, Sprachtools.Translate("Text"));
        public static readonly GeschäftspartnerSuchfelder Land = new GeschäftspartnerSuchfelder(10, Sprachtools.Translate("Land"));
        public static readonly GeschäftspartnerSuchfelder Email = new GeschäftspartnerSuchfelder(11, Sprachtools.Translate("E-Mail"));
        public static readonly GeschäftspartnerSuchfelder IDNummer = new GeschäftspartnerSuchfelder(12, Sprachtools.Translate("Identnummer"));
        public static readonly GeschäftspartnerSuchfelder Steuernummer = new GeschäftspartnerSuchfelder(13, Sprachtools.Translate("Steuernummer"));
        /// <summary>
        /// The constructor is private, so the static fields are the only instances.
        /// </summary>
        private GeschäftspartnerSuchfelder(int id, string bez) : base(id,bez,null)
        {
        } public static GeschäftspartnerSuchfelder  GetByID(int val)
        { return (GeschäftspartnerSuchfelder)GetByID(typeof(GeschäftspartnerSuchfelder),val);}

        /// <summary>
        /// GetByID and GetValues cast the base class lookup results to this type.
        /// </summary>
        public static GeschäftspartnerSuchfelder [] GetValues()
        { return (GeschäftspartnerSuchfelder [])GetValues(typeof(GeschäftspartnerSuchfelder));}
    }
}
