/*
 * Represents one external-service article attached to a technology position and stored through the
 * Datensatz base in the table given by TableDefinition. LoadFieldsRaw loads the article number,
 * texts, technology position, Beistellwert and discount flag, and GetSaveParameter writes them
 * back. The drawing number is derived from the article number on load and is never saved. The
 * variant ID and lead time are read lazily: variantenIDLaden caches the variant's order offset,
 * and the Vorlaufzeit getter prefers a lead time from the position's graduated prices or supplier
 * catalog over that offset.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Base;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Base.Helper;
using WaWi.Artikel.Rabatte;

#pragma warning disable 1591

namespace PPS.Planung.Technologien.PositionenUndCollections
{
	/// <summary>
	/// Eine Fremdleistungsposition an einer technologischen Position.
	/// </summary>
	public class FremdleistungTechPos : Datensatz
	{
		string	artikelNummer			= null;
		string	artikelBezeichnung		= null;
		string	artikelBezeichnung2		= null;
		string	artikelZeichnungsnummer = null;
		string  artikelBemerkung		= null;
		int		techPosID				= 0;
		/// <summary>
		/// vorlaufzeit holds the variant's order offset or, once found, the catalog lead time.
		/// vorlaufzeitLieferantenkatalog caches the catalog lookup for the life of the instance,
		/// and no setter clears it.
		/// </summary>
		WertEinheit vorlaufzeit			= null;
		WertEinheit vorlaufzeitLieferantenkatalog = null;
		decimal	beistellwert			= 0M;
		bool	technologierabatte		= false;

		public int VariantenID
		{
			get
			{
				variantenIDLaden();

				return variantenID;
			}
			// Any value other than -1 stops the lazy query, while -1 makes the next read query the
			// varianten table again.
			set
			{
				variantenID = value;
			}
		}

		public WertEinheit Vorlaufzeit
		{
			get
			{
				variantenIDLaden();

				if( vorlaufzeitLieferantenkatalog == null )
				{
					// A zero result is not null, so the catalog lookup runs at most once per
					// instance.
					vorlaufzeitLieferantenkatalog = new WertEinheit( EinheitenTabelle.GetEinheitByID( 14 ) );

					var alleLieferanten		= new System.Collections.Hashtable();
					var alleLieferantenartikel	= new System.Collections.Hashtable();

					// A positive lead time from a single graduated price wins; when there are
					// several prices, none of them is taken directly.
					var rr = RabattCollection.TechnologiePositionStaffelpreise( techPosID, technologierabatte ).Rabatte;

					if( rr.Length == 1 && rr[0].Lieferzeit != null && rr[0].Lieferzeit.Wert > Decimal.Zero )
						vorlaufzeitLieferantenkatalog = rr[0].Lieferzeit;

					if( vorlaufzeitLieferantenkatalog.Wert == Decimal.Zero )
					{
						// Otherwise distinct supplier-article and supplier IDs are collected over
						// all prices. An empty price list leaves both sets empty and skips the
						// query.
						foreach( var rb in rr )
						{
							if( rb.lieferantenartikelID > 0 )
							{
								if( ! alleLieferantenartikel.ContainsKey( rb.lieferantenartikelID ) )
									alleLieferantenartikel.Add( rb.lieferantenartikelID, rb.lieferantenartikelID );
							}

							if( rb.LieferantID > 0 )
							{
								if( ! alleLieferanten.ContainsKey( rb.LieferantID ) )
									alleLieferanten.Add( rb.LieferantID, rb.LieferantID );
							}
						}

						//Vorlaufzeit aus dem Lieferanten-Katalog ermitteln...
						if( alleLieferanten.Count == 1 || alleLieferantenartikel.Count > 0 )
						{
							// The leading 0 keeps the IN list valid when exactly one supplier but
							// no supplier article was found; in that case the list holds just 0.
							string sql = "SELECT DISTINCT fpLieferzeit, fpLieferzeitWE"
									  + " FROM lieferantenartikelstamm"
									  + " WHERE  lieferantenartikelstammid IN (0";

							foreach( DictionaryEntry id in alleLieferantenartikel )
								sql += "," + id.Key;

							using( IDataReaderEx rd = DbConnection.Current.getResultReaderEx( sql + ")" ) )
							{
								if( rd.Read() )
								{
									WertEinheit vz = WindowsControlLibrary.Misc.WE.GetWertEinheit( rd, "fpLieferzeit" );

									// The value is taken only when the query yields exactly one
									// distinct lead time. Two supplier articles with 5 and 10 in
									// the same unit give two rows and leave the value at zero.
									if( vz != null && ! rd.Read() )
										vorlaufzeitLieferantenkatalog = vz;
								}
							}
						}
					}
				}

				// A positive catalog value replaces the variant offset loaded by variantenIDLaden.
				if( vorlaufzeitLieferantenkatalog.Wert > Decimal.Zero )
					vorlaufzeit = vorlaufzeitLieferantenkatalog;

				// Without either value, a new zero value in unit 14 is returned and is not stored.
				if( vorlaufzeit == null )
					return new WertEinheit( EinheitenTabelle.GetEinheitByID( 14 ) );
				else
					return vorlaufzeit;
			}
		}

		public int TechPosID
		{
			set{ techPosID = value; }
			get{ return techPosID;}
		}

		public string ArtikelNummer
		{
			// Changing the article clears the cached variant ID and variant offset but leaves the
			// catalog cache as it is.
			set{ artikelNummer = value; variantenID = -1; vorlaufzeit = null; }
			get{ return artikelNummer;}
		}

		public string ArtikelBezeichnung
		{
			set{ artikelBezeichnung = value; }
			get{ return artikelBezeichnung;}
		}

		public string ArtikelBezeichnung2
		{
			set{ artikelBezeichnung2 = value; }
			get{ return artikelBezeichnung2;}
		}

		public string ArtikelZeichnungsnummer
		{
			set{ artikelZeichnungsnummer = value; }
			get{ return artikelZeichnungsnummer;}
		}

		public string ArtikelBemerkung
		{
			set{ artikelBemerkung = value; }
			get{ return artikelBemerkung;}
		}

		public decimal Beistellwert
		{
			set{ beistellwert = value; }
			get{ return beistellwert;}
		}

		public bool TechnologieRabatte
		{
			set{ technologierabatte = value; }
			get{ return technologierabatte;}
		}

		public override TableDefinition TableDefinition { get; } = new TableDefinition( Fenvito.Dal.Schema.Tables.Fremdleistungtechposzuo, "FremdleistungTechPosZuordnung" );

		/// <summary>
		/// Legt eine neue FremdleistungTechPos in einem Technologie-Objekt an.
		/// </summary>
		/// <param name="parent"></param>
		public FremdleistungTechPos( Technologie parent ) : base(parent)
		{}
        
		/// <summary>
		/// Lädt eine FremdleistungTechPos in einem Technologie-Objekt.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="ID"></param>
		public FremdleistungTechPos( Technologie parent, int ID ) : base(ID, true, parent)
		{}

		/// <summary>
		/// ArtikelZeichnungsnummer and the lead times are not among the saved columns.
		/// </summary>
		protected override Parameter[] GetSaveParameter()
		{
			return new[] {
				    new Parameter("aArtikelNummer",	artikelNummer),
					new Parameter("aArtikelBezeichnung", artikelBezeichnung),
					new Parameter("aArtikelBezeichnung2", artikelBezeichnung2),
					new Parameter("aArtikelBemerkung", artikelBemerkung),
					new Parameter("techPosID", techPosID),
					new Parameter("Beistellwert", Beistellwert),
					new Parameter("bTechnologieRabatte", TechnologieRabatte)
					};
		}

		protected override void LoadFieldsRaw( IDataReaderEx rd )
		{
			ArtikelNummer = rd.GetNullsafeString("aArtikelNummer");
			ArtikelBezeichnung = rd.GetNullsafeString("aArtikelBezeichnung");
			ArtikelBezeichnung2 = rd.GetNullsafeString("aArtikelBezeichnung2");
			ArtikelBemerkung = rd.GetNullsafeString("aArtikelBemerkung");
			TechPosID = rd.GetInt32("techPosID");
			// Derived from the article number just set rather than read from the row. Setting
			// ArtikelNummer above also resets the variant cache.
			ArtikelZeichnungsnummer = WaWi.Artikel.Artikelstamm.Variante.GetZeichnungsnummer( ArtikelNummer );
			beistellwert = rd.GetDecimal("Beistellwert");
			technologierabatte = rd.GetBoolean("bTechnologieRabatte");
		}

		/// <summary>
		/// -1 means not yet loaded; 0 means no variant row exists for the article number.
		/// </summary>
		private int variantenID = -1;

		private void variantenIDLaden()
		{
			if( variantenID == -1 )
			{
				// Only the first returned row is read. The article number is escaped before it is
				// quoted into the SQL.
				using( IDataReaderEx rd = DbConnection.Current.getResultReaderEx("SELECT MIN(VariantenID) AS VarID, fpOffsetBestell, fpOffsetBestellWE FROM varianten WHERE aArtikelNummer = '"+DbTools.Escape(artikelNummer)+"' GROUP BY VariantenID") )
				{
					if( ! rd.Read() )
					{
						// vorlaufzeit is left as it is when no variant exists.
						variantenID = 0;
						return;
					}
			
					variantenID = rd.GetNullsafeInt("VarID",0);

					vorlaufzeit = WindowsControlLibrary.Misc.WE.GetWertEinheit( rd, "fpOffsetBestell" );
				}
			}
		}
	}
}
