/*
 * Reads and maintains price requests for external services, where each row of
 * fremdleistungpreisanfrage links a purchase order position (bapid) to a technology position
 * (techposid). The private Load method builds one SELECT that joins the link table with the
 * purchase position, purchase document, supplier, purchase factor, unit and payment terms. It
 * appends a caller-supplied tail to that SELECT and turns each result row into a read-only
 * FremdleistungPreisanfrage. The public lookups differ only in the tail they pass to Load, while
 * GetPreisanfragen runs its own query for purchase positions that have no link yet.
 * CreateFremdleistungPreisanfrage, CopyTechposition and Delete write to the link table directly
 * through DbConnection.Current.
 */
using System;
using System.Collections;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary.JSON;

namespace PPS.Planung.Technologien.PositionenUndCollections
{
	/// <summary>
	/// Zusammenfassung für FremdleistungPreisanfrage.
	/// </summary>
	public class FremdleistungPreisanfrage
	{
		/// <summary>
		/// These fields are set only inside Load or GetPreisanfragen, through the private
		/// constructor. The properties expose them read-only, so an instance is a snapshot of one
		/// query row.
		/// </summary>
		private int				id = 0;
		private int				belegID = 0;
		private int				belegPositionID = 0;
		private int				techPositionID = 0;
		private int				artikelID = 0;
		private string			bezeichnung = null;
		private long			belegNummer = 0;
        private int				lieferantID = 0;
        private string			lieferantBezeichnung = null;
        private decimal			menge = decimal.Zero;
		private string			einheit = null;
		private decimal			einzelpreis = decimal.Zero;
		private decimal			rabatt = decimal.Zero;
		private decimal			gesamtpreis = decimal.Zero;
		private DateTime		liefertermin = DateTime.MinValue;
		private int				zahlungsbedingungenID = 0;
		private string			zahlungsbedingungen = null;
		private string			angebot = null;
		/// <summary>
		/// Set while loading when the delivery deadline lies strictly before the database's current
		/// time.
		/// </summary>
		private bool			ungültig = false;

		public int ID
		{
			get{ return id; }
		}

		public int BelegID
		{
			get{ return belegID; }
		}

		public int BelegPositionID
		{
			get{ return belegPositionID; }
		}

		public int TechPositionID
		{
			get{ return techPositionID; }
		}
		
		public int ArtikelID
		{
			get{ return artikelID; }
		}

		public string Bezeichnung
		{
			get{ return bezeichnung; }
		}

		public long BelegNummer
		{
			get{ return belegNummer; }
		}

		public int LieferantID
		{
			get{ return lieferantID; }
		}

		public string LieferantBezeichnung
		{
			get{ return lieferantBezeichnung; }
		}

		public decimal Menge
		{
			get{ return menge; }
		}

		public string Einheit
		{
			get{ return einheit; }
		}

		public decimal Einzelpreis
		{
			get{ return einzelpreis; }
		}

		public decimal Rabatt
		{
			get{ return rabatt; }
		}

		public decimal Gesamtpreis
		{
			get{ return gesamtpreis; }
		}

		public DateTime Liefertermin
		{
			get{ return liefertermin; }
		}

		public int ZahlungsbedingungenID
		{
			get{ return zahlungsbedingungenID; }
		}

		public string Zahlungsbedingungen
		{
			get{ return zahlungsbedingungen; }
		}

		public string Angebot
		{
			get{ return angebot; }
		}

		public bool Ungültig
		{
			get{ return ungültig; }
		}

		/// <summary>
		/// Private so that instances come only from the query methods in this class.
		/// </summary>
		private FremdleistungPreisanfrage()
		{}
	
		/// <summary>
		/// Erstellt eine Fremdleistungsanfrage.
		/// </summary>
		/// <param name="belegPositionID"></param>
		/// <param name="techPosID"></param>
		public static void CreateFremdleistungPreisanfrage( int belegPositionID , int techPosID )
		{
			//Wenn die Anfrage schon vorhanden ist, nichts machen.
			if( Load( "WHERE f.techposid = "+techPosID.ToString()+" AND f.bapid = "+belegPositionID.ToString() ).Count > 0 )
				return;

			// The duplicate check above goes through Load, whose inner joins only count links
			// whose purchase position, document, factor and unit rows exist. Any exception from
			// the insert is caught and ignored, so the method returns normally whether or not a
			// row was written.
			try
			{
				DbConnection.Current.nonquery("INSERT INTO fremdleistungpreisanfrage (bapid, techposid) VALUES ("+belegPositionID.ToString()+","+techPosID.ToString()+")");
			}  
			catch
			{
                //Gibt es die Anfrage schon, ignorieren, ist wohl OK
			}
		}

		/// <summary>
		/// Löscht einen Eintrag aus der Tabelle "Fremdleistungpreisanfrage"
		/// </summary>
		/// <param name="id"></param>
		public static void Delete( int id )
		{
			// The statement targets only the link table, selected by its own key, not by bapid or
			// techposid.
			DbConnection.Current.nonquery("DELETE FROM fremdleistungpreisanfrage WHERE fremdleistungpreisanfrageid = "+id.ToString() );
		}

		/// <summary>Alle Fremdleistungen zu einer technologieposition.</summary>
		public static ArrayList GetFremdleistungPreisanfragen( int techPosID )
		{
			// The tail starts directly with WHERE because no extra joins are needed; f is the
			// alias of the link table in Load's query.
			return Load( "WHERE f.techposid = "+techPosID.ToString() );
		}

        /// <summary>Alle Fremdleistungen für einen Artikel in allen Technologie-Positionen. Gesteuert wird ber ArtikelID, die in Variantenstammdaten nach der Eingabe von 
        /// Technologienummer ermittelt wird.</summary>
        public static ArrayList GetFremdleistungPreisanfragen( string technologieNummer , int flArtikelID )
		{
			// GetWhereClause supplies two extra joins followed by the WHERE, restricting the
			// result to technology positions of the given technology number and purchase positions
			// of the given article.
			return Load( GetWhereClause( technologieNummer, flArtikelID ) );
		}

        /// <summary>
        /// Alle Preisanfragen der Fremdltg. Alle Bestellvorschläge werden zu diesem Artikel und seine Werte angezeigt.
        /// </summary>
        /// <param name="flArtikelID"></param>
        /// <returns></returns>
        public static ArrayList GetPreisanfragen(int flArtikelID)
        {
            ArrayList fremdleistungPreisanfragen = new ArrayList();

            // Lists the article's purchase positions that no technology position has linked yet:
            // the LEFT JOIN with the IS NULL test keeps only positions without any
            // fremdleistungpreisanfrage row. ELT picks the unit text by eEinheitModus: 1 gives
            // aEinheitenzeichen, 2 aBez and 3 aBezeichnungMZ, while any other mode yields NULL and
            // IFNULL falls back to aEinheitenzeichen. Unlike Load, kunden is an inner join here,
            // so positions whose business partner has no kunden row are not returned.
            string sql = "SELECT bap.bestellungartikelpositionenid, eb.zahlungsbedid, "
                       + "IFNULL(ELT(bap.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEkEinheit, "
                       + "z.abezeichnung AS zahlungsbedingung, eb.belegid, eb.belegnummer, "
                       + "eb.geschaeftspartnerid, eb.Belegnummer2, l.afirm1, bap.fpeinzelpreis, "
                       + "bap.fpgesamtpreis, bap.fprabatt, bap.fpmenge, bap.datelieferfrist, bap.artikelid, bap.abez1 "
                       + "FROM bestellungartikelpositionen bap "
                       + "JOIN einkaufbeleg eb ON bap.bestellungid=eb.belegid AND eb.BelegTyp=" + (-1073741823).ToString() + " "
                       + "LEFT JOIN fremdleistungpreisanfrage flp ON flp.bapid=bap.bestellungartikelpositionenid "
                       + "JOIN kunden l ON l.kundenid = eb.geschaeftspartnerid "
                       + "JOIN einkauffaktor k ON k.EkFaktorID=bap.EkFaktorID "
                       + "JOIN ppseinheit eh ON eh.EinheitID=k.EkEinheitID "
                       + "LEFT JOIN zahlungsbedingungen z ON z.zbedid = eb.zahlungsbedid "
                       + "WHERE bap.artikelid=" + flArtikelID.ToString() + " "
                       + "AND flp.fremdleistungpreisanfrageid IS NULL";

            IsoCode ic = User.Current.IsoCode;

            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(sql))
            {
                while (rd.Read())
                {
                    FremdleistungPreisanfrage fl = new FremdleistungPreisanfrage();

                    // id and techPositionID stay 0 because the query returns only positions
                    // without a link row.
                    fl.id = 0;
                    fl.lieferantID = rd.GetNullsafeInt("geschaeftspartnerid", 0);
                    fl.artikelID = rd.GetNullsafeInt("artikelid", 0);
                    fl.menge = rd.GetDecimal("fpmenge");
                    fl.belegID = rd.GetInt32("belegid");
                    fl.belegPositionID = rd.GetInt32("bestellungartikelpositionenid");
                    fl.techPositionID = 0;
                    fl.bezeichnung = rd.GetString("abez1");
                    fl.belegNummer = rd.GetInt64("belegnummer");
                    fl.lieferantBezeichnung = rd.GetNullsafeString("afirm1");

                    // The unit text from the query is parsed by ZJson with the current user's
                    // IsoCode, and GetString's result is stored as the unit.
                    fl.einheit = new ZJson(ic,rd.GetString("aEkEinheit")).GetString();

                    fl.einzelpreis = rd.GetDecimal("fpeinzelpreis");
                    fl.rabatt = rd.GetDecimal("fprabatt");
                    fl.gesamtpreis = rd.GetDecimal("fpgesamtpreis");
                    fl.liefertermin = rd.GetDateTime("datelieferfrist");
                    // Example: a datelieferfrist one day before the time returned by
                    // DbConnection.Current.GetDateTime(false) makes Ungültig true, while the same
                    // moment or any later one leaves it false.
                    fl.ungültig = fl.Liefertermin < DbConnection.Current.GetDateTime(false);
                    fl.zahlungsbedingungenID = rd.GetNullsafeInt("zahlungsbedid", 0);
                    fl.zahlungsbedingungen = rd.GetNullsafeString("zahlungsbedingung");
                    fl.angebot = rd.GetString("Belegnummer2");
                    fremdleistungPreisanfragen.Add(fl);
                }
            }
            return fremdleistungPreisanfragen;
        }

        /// <summary>
        /// Eine TechPos wurde kopiert. Nun müssen die Fremdleistungen in der Datenbank kopiert werden.
        /// </summary>
        /// <param name="techPosSource"></param>
        /// <param name="techPosDest"></param>
        public static void CopyTechposition( int techPosSource, int techPosDest )
        {
            // DISTINCT makes one call per purchase position even if the source has several link
            // rows for it. CreateFremdleistungPreisanfrage then applies its own duplicate check
            // against the destination for each position.
            string sql = "SELECT DISTINCT bapid FROM fremdleistungpreisanfrage WHERE techposid = "+techPosSource.ToString();

            using ( IDataReaderEx rd = DbConnection.Current.getResultReaderEx(sql))
            {
                while( rd.Read() )
                {
                    CreateFremdleistungPreisanfrage( rd.GetInt32("bapid"), techPosDest );
                }
            }

        }

        /// <summary>Alle Fremdleistungen für einen Artikel im LT-Zeitraum. Gesteuert wird ber ArtikelID, die in Variantenstammdaten nach der Eingabe von 
        /// Technologienummer ermittelt wird.</summary>
        public static ArrayList GetFremdleistungPreisanfragen( string technologieNummer , int flArtikelID , DateTime lieferTerminVon, DateTime lieferTerminBis)
        {
            string where = GetWhereClause( technologieNummer, flArtikelID);

            // A year of 1900 or earlier, such as DateTime.MinValue, means no lower bound. Von is
            // cut to its date so the whole first day counts.
            if(  lieferTerminVon.Year > 1900 )
                where += " AND p.datelieferfrist >= "+DbTools.DateTimeToDBValueApostr( lieferTerminVon.Date );

            // The upper bound is used with its time of day as given, so a Bis value at midnight
            // compares against exactly that moment.
            if(  lieferTerminBis.Year > 1900 )
                where += " AND p.datelieferfrist <= "+DbTools.DateTimeToDBValueApostr( lieferTerminBis );

            return Load(where);
        }

        private static string GetWhereClause(string technologieNummer, int flArtikelID)
        {
            // The returned text is appended after Load's last join, so it can add joins before its
            // WHERE. Here tpos and tech connect the link's technology position to its technology
            // and filter by the number, which is passed through DbTools.Escape before it is
            // quoted.
            return "JOIN techposition tpos ON tpos.positionid = f.techposid "
                 + "JOIN technologie tech ON tech.technologieid = tpos.technologieid AND tech.atechnologienummer = '"+DbTools.Escape(technologieNummer)+"'"
                 + " WHERE p.artikelid = "+flArtikelID.ToString();
        }

        private static ArrayList Load(string whereClause)
        {
            ArrayList fremdleistungPreisanfragen = new ArrayList();

            // whereClause is raw SQL appended after the FROM and join list, so it may contain
            // further joins and must end with its WHERE, using the aliases f, p, b, l, k, eh and
            // z. The remaining inner joins drop links without a matching purchase position,
            // document, factor or unit.
            string sql = "SELECT DISTINCT f.fremdleistungpreisanfrageid, f.bapid, f.techposid, b.zahlungsbedid, "
                      + "IFNULL(ELT(p.eEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aEkEinheit,"
                      + "z.abezeichnung AS zahlungsbedingung, b.belegid, b.belegnummer, b.geschaeftspartnerid, b.Belegnummer2, "
                      + "l.afirm1, p.fpeinzelpreis, p.fpgesamtpreis, p.fprabatt, p.fpmenge, p.datelieferfrist, p.artikelid, p.abez1 "
                      + "FROM fremdleistungpreisanfrage f "
                      + "JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid = f.bapid "
                      + "JOIN einkaufbeleg b ON b.belegid = p.bestellungid "
                      + "LEFT JOIN kunden l ON l.kundenid = b.geschaeftspartnerid "
                      + "JOIN einkauffaktor k ON k.EkFaktorID=p.EkFaktorID "
                      + "JOIN ppseinheit eh ON eh.EinheitID=k.EkEinheitID "
                      + "LEFT JOIN zahlungsbedingungen z ON z.zbedid = b.zahlungsbedid "
                      + whereClause;

            IsoCode ic = User.Current.IsoCode;

            using ( IDataReaderEx rd = DbConnection.Current.getResultReaderEx(sql))
            {
                while( rd.Read() )
                {
                    FremdleistungPreisanfrage fl = new FremdleistungPreisanfrage();

                    fl.id = rd.GetInt32("fremdleistungpreisanfrageid");
                    fl.lieferantID = rd.GetNullsafeInt("geschaeftspartnerid", 0);
                    fl.artikelID = rd.GetNullsafeInt("artikelid", 0);
                    fl.menge = rd.GetDecimal("fpmenge");
                    fl.belegID = rd.GetInt32("belegid");
                    fl.belegPositionID = rd.GetInt32("bapid");
                    fl.techPositionID = rd.GetInt32("techposid");
                    fl.bezeichnung = rd.GetString("abez1");
                    fl.belegNummer = rd.GetInt64("belegnummer");
                    // afirm1 and zahlungsbedingung come from left joins and may be null, hence the
                    // Nullsafe getters. geschaeftspartnerid and zahlungsbedid fall back to 0 when
                    // null.
                    fl.lieferantBezeichnung = rd.GetNullsafeString("afirm1");

                    fl.einheit = new ZJson(ic,rd.GetString("aEkEinheit")).GetString();

                    fl.einzelpreis = rd.GetDecimal("fpeinzelpreis");
                    fl.rabatt = rd.GetDecimal("fprabatt");
                    fl.gesamtpreis = rd.GetDecimal("fpgesamtpreis");
                    fl.liefertermin = rd.GetDateTime("datelieferfrist");
                    // Same expiry rule as in GetPreisanfragen: the deadline must be strictly
                    // earlier than the database time.
                    fl.ungültig = fl.liefertermin < DbConnection.Current.GetDateTime(false);
                    fl.zahlungsbedingungenID = rd.GetNullsafeInt("zahlungsbedid", 0);
                    fl.zahlungsbedingungen = rd.GetNullsafeString("zahlungsbedingung");
                    fl.angebot = rd.GetString("Belegnummer2");
                    fremdleistungPreisanfragen.Add(fl);
                }
            }

            // The result is an empty list, not null, when nothing matches.
            return fremdleistungPreisanfragen;
        }
	}
}
