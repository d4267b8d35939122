/*
 * Holds one row of a Konsignationsliste: an article position from a source document, with its
 * demand, the quantity already called off and the call-off quantity now requested. Setting a
 * nonzero call-off quantity asks for an edit lock on the underlying document, and setting it to
 * zero releases that lock. The owning list is the shared state: its CheckedPositions and
 * BetroffeneBelege make sure a document that several rows point to is locked and released only
 * once. The article position itself is loaded lazily from BelegID and ArtikelpositionID.
 * ÜberprüfeNegativbestand compares the call-off quantity with the largest quantity that may be
 * transferred and builds a '#'-delimited message.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;
using WaWi.Belege;
using WindowsControlLibrary.Belege;

namespace WaWi.Belege.Konsignation
{
	public class KonsignationslistenPosition
	{
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		private DatabaseLibrary.DbConnection dbConn;

		private Konsignationsliste konsignationsliste;
		private FolgeArtikelPosition artikelposition;
		private WindowsControlLibrary.Belege.BelegTyp belegTyp;
		private DatabaseLibrary.ZephirDate datum;
		public VerbrauchsobjektListe verbrauchsobjektliste;

		private bool einkaufkonsignation;
		private bool konsignationssperre;
		private bool verkaufkonsignation;

		private decimal abrufmenge;
		private decimal bedarf;
		private decimal bereitsAbgerufen;
		private decimal einzelpreis;

		private int artikelID;
		private int artikelpositionID;
		private int belegID;
		private int hauptbelegid;
		private int kundenID;
		private int kundenNr;
		private int lieferantID;
		private int lieferantNr;

		private string artikelBezeichnung;
		private string artikelNr;
		private string artikelNr2;
		private string belegnr2;
		private string belegNummer;
		private string einheit;
		private string firma;

		/// <summary>
		/// Takes the current user and database connection at construction time and starts as a
		/// Bestellung row with no ids, so Artikelposition stays null until ArtikelpositionID is
		/// set.
		/// </summary>
		public KonsignationslistenPosition()
		{
			this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			this.dbConn = DbConnection.Current;

			this.artikelpositionID = 0;
			this.belegID = 0;
			this.belegTyp = BelegTyp.Bestellung;
			this.artikelID = 0;
			this.kundenID = 0;
			this.lieferantID = 0;
			this.artikelNr = null;
			this.artikelNr2 = null;
			this.artikelBezeichnung = null;
			this.kundenNr = 0;
			this.lieferantNr = 0;
			this.firma = null;
			this.datum = null;
			this.bedarf = 0;
			this.bereitsAbgerufen = 0;
			this.abrufmenge = 0;
			this.belegNummer = null;
			this.belegnr2 = null;
		}

		public Konsignationsliste Konsignationsliste
		{
			get { return this.konsignationsliste; }
			set { this.konsignationsliste = value; }
		}

		/// <summary>
		/// Built on first read only when ArtikelpositionID &gt; 0: it creates the list's
		/// BelegController if none exists, loads document BelegID and wraps the position. While the
		/// id is 0 it returns null and caches nothing, so a later read tries again.
		/// Konsignationsliste must be set before the id is positive.
		/// </summary>
		public WaWi.Belege.Base.FolgeArtikelPosition Artikelposition
		{
			get
			{
				if( this.artikelposition == null )
				{
					if( this.artikelpositionID > 0 )
					{
						if( this.konsignationsliste.Belegcontroller == null )
						{
							this.konsignationsliste.Belegcontroller = BelegController.CreateBelegControllerStrong( true );
						}

						WaWi.Belege.Interfaces.IBeleg beleg = this.konsignationsliste.Belegcontroller.Lade_Beleg( this.BelegID, false );
						this.artikelposition = new FolgeArtikelPosition( beleg, this.artikelpositionID );
					}
					else
					{
						return null;
					}
				}

				return this.artikelposition;
			}
		}

		public WindowsControlLibrary.Belege.BelegTyp BelegTyp
		{
			get { return this.belegTyp; }
			set { this.belegTyp = value; }
		}

		public DatabaseLibrary.ZephirDate Datum
		{
			get { return this.datum; }
			set { this.datum = value; }
		}

		public bool EinkaufKonsignation
		{
			get { return this.einkaufkonsignation; }
			set { this.einkaufkonsignation = value; }
		}

		/// <summary>
		/// Only a strictly positive call-off quantity counts as checked, so zero and negative
		/// values leave the row unchecked.
		/// </summary>
		public Boolean IsChecked
		{
			get { return this.abrufmenge > 0; }
		}

		public bool Konsignationssperre
		{
			get { return this.konsignationssperre; }
			set { this.konsignationssperre = value; }
		}

		public bool VerkaufKonsignation
		{
			get { return this.verkaufkonsignation; }
			set { this.verkaufkonsignation = value; }
		}

		/// <summary>
		/// The value is capped at Restbedarf. For example, with Bedarf 10 and BereitsAbgerufen 4,
		/// setting 8 stores 6. A nonzero value requests the lock before the value is stored, and
		/// zero releases it after storing. Negative values are stored unchanged and still request
		/// the lock.
		/// </summary>
		public decimal Abrufmenge
		{
			get { return this.abrufmenge; }
			set
			{
				if( value != 0 )
				{
					this.QueryEditMode();
				}

				if( value > this.Restbedarf )
				{
					this.abrufmenge = this.Restbedarf;
				}
				else
				{
					this.abrufmenge = value;
				}

				if( value == 0 )
				{
					this.LeaveEditMode();
				}
			}
		}

		public decimal Bedarf
		{
			get { return this.bedarf; }
			set { this.bedarf = value; }
		}

		public decimal BereitsAbgerufen
		{
			get { return this.bereitsAbgerufen; }
			set { this.bereitsAbgerufen = value; }
		}

		public decimal Einzelpreis
		{
			get { return this.einzelpreis; }
			set { this.einzelpreis = value; }
		}

		/// <summary>
		/// Gives 10 - 4 = 6 for the example above. If more has been called off than is needed, this
		/// goes below zero, and every call-off value is then capped to that negative number.
		/// </summary>
		public decimal Restbedarf
		{
			get { return Bedarf - BereitsAbgerufen; }
		}

		public int ArtikelID
		{
			get
			{
				return this.artikelID;
			}
			set
			{
				this.artikelID = value;
			}
		}

		public int ArtikelpositionID
		{
			get { return this.artikelpositionID; }
			set { this.artikelpositionID = value; }
		}

		public int BelegID
		{
			get { return this.belegID; }
			set { this.belegID = value; }
		}

		/// <summary>
		/// Zero means "not loaded yet", so the value is read from Artikelposition.BestellungID
		/// until a nonzero value is found or one is set. Reading it requires a loaded position
		/// unless a value was set first.
		/// </summary>
		public int HauptbelegID
		{
			get
			{
				if( this.hauptbelegid == 0 )
				{
					this.hauptbelegid = this.Artikelposition.BestellungID;
				}

				return this.hauptbelegid;
			}
			set { this.hauptbelegid = value; }
		}

		public int KundenID
		{
			get { return this.kundenID; }
			set { this.kundenID = value; }
		}

		public int KundenNr
		{
			get { return this.kundenNr; }
			set { this.kundenNr = value; }
		}

		public int LieferantID
		{
			get { return this.lieferantID; }
			set { this.lieferantID = value; }
		}

		public int LieferantNr
		{
			get { return this.lieferantNr; }
			set { this.lieferantNr = value; }
		}

		public string ArtikelBezeichnung
		{
			get { return this.artikelBezeichnung; }
			set { this.artikelBezeichnung = value; }
		}

		public string ArtikelNr
		{
			get { return this.artikelNr; }
			set { this.artikelNr = value; }
		}

		public string ArtikelNr2
		{
			get { return this.artikelNr2; }
			set { this.artikelNr2 = value; }
		}

		public string BelegNr2
		{
			get { return this.belegnr2; }
			set { this.belegnr2 = value; }
		}

		public string BelegNummer
		{
			get { return this.belegNummer; }
			set { this.belegNummer = value; }
		}

		public string Einheit
		{
			get { return this.einheit; }
			set { this.einheit = value; }
		}

		public string Firma
		{
			get { return this.firma; }
			set { this.firma = value; }
		}

		/// <summary>
		/// Rows count as equal when their ArtikelpositionID matches, so two objects for the same
		/// position are treated as one key. Otherwise the check falls back to reference equality.
		/// </summary>
		public override bool Equals( object Obj )
		{
			if( !( Obj is KonsignationslistenPosition ) )
			{
				return false;
			}

			if( ( ( KonsignationslistenPosition ) Obj ).ArtikelpositionID == this.ArtikelpositionID )
			{
				return true;
			}

			return base.Equals( Obj );
		}

		/// <summary>
		/// Uses the same id as Equals, so equal rows hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ArtikelpositionID;
		}

		/// <summary>
		/// Releases the lock only when no other checked row still needs the same document. It then
		/// clears the lock flag, even if the list no longer tracks the document, ends edit mode on
		/// it and removes it from BetroffeneBelege, so a later QueryEditMode adds it again.
		/// </summary>
		public void LeaveEditMode()
		{
			if( this.Artikelposition == null )
			{
				return;
			}

			if( this.Konsignationsliste.BelegpositionChecked( this.Artikelposition.BelegID ) )
			{
				// Dieser Beleg ist noch für andere Konsis ausgewählt
				return;
			}

			WaWi.Belege.Interfaces.IBeleg beleg = this.Konsignationsliste.GetBetroffenenBeleg( this.Artikelposition.BelegID );
			this.konsignationssperre = false;
			if( beleg == null )
				return;

			beleg.LeaveEditmode( true, beleg );

			this.Konsignationsliste.BetroffeneBelege.Remove( beleg );
		}

		/// <summary>
		/// Returns true only when this row itself requests the lock and the document accepts it. It
		/// returns false when there is no position, when the document is already in use by another
		/// checked row, or when a row with the same HauptbelegID already holds the lock.
		/// </summary>
		public bool QueryEditMode()
		{

			if( this.Artikelposition == null )
			{
				return false;
			}

			if( this.Konsignationsliste.BelegpositionChecked( this.Artikelposition.BelegID ) )
			{
				// Sperre/EditMode ist bereits für einen anderen Artikel, der mit diesem Beleg verknüpft ist aktiv
				return false;
			}

			// Anhand der anderen Positionen prüfen, ob der HauptBeleg bereits gesperrt wurde. Wenn ja dann muss er nicht noch mal gesperrt werden
			foreach( KonsignationslistenPosition p in this.Konsignationsliste.CheckedPositions.Values )
			{
				// Reading HauptbelegID here can load the article position of each checked row.
				if( this.HauptbelegID == p.HauptbelegID )
				{
					if( p.Konsignationssperre )
					{
						// Marks this row as locked as well, so that LeaveEditMode also clears its
						// flag, without sending a second lock request.
						this.Konsignationssperre = true;
						return false;
					}
				}
			}

			this.Konsignationssperre = true;

			WaWi.Belege.Interfaces.IBeleg beleg = this.Artikelposition.Beleg;

			// The document is added to the list before the lock attempt, so it is tracked even
			// when QueryEditmode fails.
			this.Konsignationsliste.BetroffeneBelege.Add( beleg );

			return beleg.QueryEditmode( true );
		}


		/// <summary>
		/// Returns false only when the quantity is short and the article does not allow negative
		/// stock. A warning alone just adds text to Message. Message is reset on every call, and a
		/// null Pos throws.
		/// </summary>
		public bool ÜberprüfeNegativbestand( WaWi.Belege.Interfaces.IArtikelPosition Pos, ref string Message )
		{
			if( Pos == null )
			{
				throw new ZephirIllegalOperationException( Sprachtools.Translate( "Es wurde keine Belegposition zur Überprüfung übergeben." ) );
			}

			Message = string.Empty;

			decimal sollmenge = this.abrufmenge;

			if( this.belegTyp == BelegTyp.Bestellung )
			{
				// For Bestellung, the target storage is set to the default place of the customer
				// consignment store before the maximum is computed.
				Pos.ZielLager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
			}

            // Computes the maximum transfer from this document type into a Bestellung for purchase
            // types, or into a Lieferschein otherwise.
            decimal maxAbruf =
	            BelegBase.MaxÜberführungsMenge(this.belegTyp, BelegTypen.IstEinkaufbeleg(this.belegTyp) ? BelegTyp.Bestellung : BelegTyp.Lieferschein, TypSchlüssel.AbNormal, Pos, false );
	        // No check is made without an article. Example: a target quantity of 5 and a maximum
	        // of 3, with the warning on and negative stock not allowed, gives both texts joined by
	        // '#' and returns false.
	        if ( maxAbruf < sollmenge && Pos.Artikel != null )
			{
				if( Pos.Artikel.BasisArtikel.Negativbestandwarnung == true )
				{
					if( !Message.Equals( string.Empty ) )
					{
						Message += "#";
					}

					// The text ends in '#', so the heading appended after it becomes its own
					// '#'-delimited part.
					Message += Sprachtools.Translate( "Es droht ein negativer Lagerbestand für den Artikel {0}\r\nSollmenge: {1}\r\nMax. Abrufmenge: {2}#",
						Pos.Artikel.Bezeichnung + " (" + Pos.Artikel.Artikelnummer + ")", Format.Menge( sollmenge ), Format.Menge( maxAbruf ) );
					Message += Sprachtools.Translate( "Warnung: Negativer Lagerbestand" );

					// Warnung anzeigen. Prozess soll aber fortfahren.
				}

				if( Pos.Artikel.BasisArtikel.NegativbestandZulassen == false )
				{

					if( !Message.Equals( string.Empty ) )
					{
						Message += "#";
					}

					Message += Sprachtools.Translate( "Es droht ein negativer Lagerbestand für den Artikel {0}\r\nSollmenge: {1}\r\nMax. Abrufmenge: {2}#",
						Pos.Artikel.Bezeichnung + " (" + Pos.Artikel.Artikelnummer + ")", Format.Menge( sollmenge ), Format.Menge( maxAbruf ) );
					Message += Sprachtools.Translate( "Sperre: Negativer Lagerbestand" );

					return false;
				}
			}

			return true;
		}
	}
}
