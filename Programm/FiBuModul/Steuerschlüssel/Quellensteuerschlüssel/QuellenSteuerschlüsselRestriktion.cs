/*
 * Stores one row of the steuerrestriktionen table, which ties a key kind, a customer tax rule and
 * a supplier tax rule to an exemption flag and an optional withholding tax key. It also offers
 * static helpers that compute withholding tax bases and amounts and choose the withholding tax key
 * for a sale or purchase. Instances come from the key-kind constructor, which marks them new, or
 * from the ID constructor, which loads at once. Speichern then inserts the first time and updates
 * after that, and Löschen deletes by ID. QuellensteuerschlüsselAusgabe needs a matching non-exempt
 * restriction row before it returns any key, whether from the article, the restriction or the FiBu
 * defaults.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Belege;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Interfaces;
using System.Data;
using Daten;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;

namespace FiBuModul.Steuerschlüssel.Quellensteuerschlüssel
{
	/// <summary>
	/// Zusammenfassung für QuellenSteuerschlüsselRestriktion
	/// </summary>
	public class QuellenSteuerschlüsselRestriktion
	{
		/// <summary>
		/// Taken from DbConnection.Current at construction; every instance read, insert, update and
		/// delete goes through it.
		/// </summary>
		private DatabaseLibrary.DbConnection dbConn;

		/// <summary>
		/// Set only by the key-kind constructor; Speichern uses it to choose insert or update and
		/// clears it after a successful insert. Being public, callers can also change it.
		/// </summary>
		public bool isnew;
		private bool qStBefreitLieferant;
		/// <summary>
		/// Cached key object; qstschlüsselID is what gets saved and what the getter reloads from.
		/// </summary>
		private Steuerschlüssel qstschlüssel;
		/// <summary>
		/// Zero means no key: the setter maps null to 0, and Laden maps a null column to 0.
		/// </summary>
		private int qstschlüsselID;
		private int steuerrestriktionID;
		private Steuerregelung steuerregelungKunde;
		private Steuerregelung steuerregelungLieferant;
		/// <summary>
		/// Insert and update pass this object directly as the parameter, while the queries in this
		/// class use its ID.
		/// </summary>
		private SchlüsselArt schlüsselart;

		/// <summary>
		/// Konstruktor für Neuanlage
		/// </summary>
		public QuellenSteuerschlüsselRestriktion( SchlüsselArt Art )
		{
			dbConn = DbConnection.Current;
			schlüsselart = Art;
			isnew = true;
		}

		/// <summary>
		/// Konstruktor für und Laden und Bearbeitung
		/// </summary>
		public QuellenSteuerschlüsselRestriktion( int id )
		{
			dbConn = DbConnection.Current;
			steuerrestriktionID = id;
			// Laden throws an ApplicationException if no row has this ID, so construction with an
			// unknown ID fails.
			Laden();
		}

		/// <summary>
		/// Liefert oder setzt die Quellenbesteuerungsbefreiung für Lieferant
		/// </summary>
		public bool QStBefreitLieferant
		{
			get { return qStBefreitLieferant; }
			set { qStBefreitLieferant = value; }
		}

		/// <summary>
		/// Liefert oder setzt den Quellensteuerschlüssel
		/// </summary>
		public Steuerschlüssel Qstschlüssel
		{
			get
			{
				// With a valid ID the key is loaded again on every read, so an object assigned
				// through the setter is replaced by a freshly loaded one. With an invalid ID the
				// stored object is returned, which is null after setting null.
				if( qstschlüsselID.IsValidID() )
				{
					qstschlüssel = Steuerschlüssel.LoadSpeicherobjekt( qstschlüsselID );
				}

				return qstschlüssel;
			}
			set
			{
				qstschlüsselID = value == null ? 0 : value.ID;
				qstschlüssel = value;
			}
		}

		/// <summary>
		/// Liefert oder setzt die ID
		/// </summary>
		public int ID
		{
			get { return steuerrestriktionID; }
			// Changing the ID redirects later Laden, Löschen and update calls to another row.
			set { steuerrestriktionID = value; }
		}

		/// <summary>
		/// Liefert die ID des Quellensteuerschlüssels
		/// </summary>
		public int QstschlüsselID
		{
			get { return qstschlüsselID; }
		}

		/// <summary>
		/// Liefert oder setzt die Art der Steuerregelung für Kunde
		/// </summary>
		public Steuerregelung SteuerregelungKunde
		{
			get { return steuerregelungKunde; }
			set { steuerregelungKunde = value; }
		}

		/// <summary>
		/// Liefert oder setzt die Art der Steuerregelung für Lieferant
		/// </summary>
		public Steuerregelung SteuerregelungLieferant
		{
			get { return steuerregelungLieferant; }
			set { steuerregelungLieferant = value; }
		}

		/// <summary>
		/// Liefert oder setzt die Schlüsselart
		/// </summary>
		public SchlüsselArt Schlüsselart
		{
			get { return schlüsselart; }
			set { schlüsselart = value; }
		}

		/// <summary>
		/// Bedient anlegen
		/// </summary>
		private void Einfügen()
		{
			try
			{
				// Beginn Transaktion
				dbConn.BeginTransaction_OBSOLETE();

				// The ID returned by InsertValues_ID overwrites steuerrestriktionID. Both tax
				// rules must be set, because reading .ID on a null rule throws inside the try.
				steuerrestriktionID = dbConn.InsertValues_ID( "steuerrestriktionen", new DatabaseLibrary.Parameter( "SteuerrestriktionenID", steuerrestriktionID ), 
					new DatabaseLibrary.Parameter( "bQStBefreitLieferant", qStBefreitLieferant ),
					new DatabaseLibrary.Parameter( "QStSchlID", DatabaseLibrary.DbConnection.NullsafeInt( qstschlüsselID ) ),
					new DatabaseLibrary.Parameter( "eSteuerregelungKunde", steuerregelungKunde.ID ),
					new DatabaseLibrary.Parameter( "eSteuerregelungLieferant", steuerregelungLieferant.ID ),
					new DatabaseLibrary.Parameter( "eSchluesselart", schlüsselart ) );

				// Transaktion abschließen
				dbConn.Commit_OBSOLETE();
			}
			catch( Exception )
			{
				// Any failure rolls back and is replaced by a translated ApplicationException; the
				// original exception is not attached.
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException( Sprachtools.Translate( "Fehler beim Einfügen in die Tabelle Steuerrestriktion aufgetreten." ) );
			}
		}

		/// <summary>
		/// Prüft ob die SteuerDateiParameterKombination schon vorhanden ist
		/// </summary>
		/// <param name="SteuerregelungLieferant">SteuerregelungLieferant</param>
		/// <param name="SteuerregelungKunde">SteuerregelungKunde</param>
		public bool ExistiertDuplikat( Steuerregelung SteuerregelungLieferant, Steuerregelung SteuerregelungKunde )
		{
			// Matches on key kind, customer rule and supplier rule only, ignoring the row ID and
			// the exemption flag, so a saved record checked against its own values finds itself.
			// The supplier rule is the first parameter.
			string sql = "SELECT * FROM steuerrestriktionen WHERE eSchluesselart = " + schlüsselart.ID.ToString() + " AND eSteuerregelungKunde = " +
				SteuerregelungKunde.ID.ToString() + " AND eSteuerregelungLieferant = " + SteuerregelungLieferant.ID.ToString();

			// A non-null scalar means at least one matching row exists.
			return dbConn.getScalar( sql ) != null;
		}

		/// <summary>
		/// Implementiert das LAden bzw. den Reload des Steuerrestriktioncontainers
		/// </summary>
		public void Laden()
		{
			// Einlesen aus Tabelle
			try
			{
				using( DatabaseLibrary.IDataReaderEx dr =
						 dbConn.getResultReaderEx( "select * from steuerrestriktionen where SteuerrestriktionenID=" + steuerrestriktionID.ToString() ) )
				{
					// No row for this ID; the catch below rethrows with the same message.
					if( !dr.Read() ) // Wenn nix gefunden wird 
					{
						throw new ApplicationException( Sprachtools.Translate( "Fehler beim Laden der Steuerrestriktion #{0} aufgetreten.", steuerrestriktionID ) );
					}

					qStBefreitLieferant = dr.GetBoolean( "bQStBefreitLieferant" );
					// A null key column becomes 0, which the Qstschlüssel getter treats as no key.
					qstschlüsselID = dr.GetNullsafeInt( "QStSchlID", 0 );
					steuerregelungKunde = Steuerregelung.GetByID( dr.GetInt32( "eSteuerregelungKunde" ) );
					steuerregelungLieferant = Steuerregelung.GetByID( dr.GetInt32( "eSteuerregelungLieferant" ) );
					schlüsselart = SchlüsselArt.GetByID( dr.GetInt32( "eSchluesselart" ) );
				}
			}
			catch( Exception )
			{
				// Every failure, including reading or converting a column, reaches the caller as
				// this one message.
				throw new ApplicationException( Sprachtools.Translate( "Fehler beim Laden der Steuerrestriktion #{0} aufgetreten.", steuerrestriktionID ) );
			}
		}

		/// <summary>
		/// Bedient Löschen
		/// </summary>
		public void Löschen()
		{
			// Deletes by the current ID only; isnew and the ID are left unchanged on the object.
			try
			{
				// Starten Transaktion
				dbConn.BeginTransaction_OBSOLETE();

				// löschen
				dbConn.nonquery( "delete from steuerrestriktionen where SteuerrestriktionenID=" + steuerrestriktionID.ToString() );

				// Transaktion abschließen
				dbConn.Commit_OBSOLETE();
			}
			catch( Exception )
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException( Sprachtools.Translate( "Fehler beim Löschen der Steuerrestriktion #{0} aufgetreten.", steuerrestriktionID ) );
			}
		}

		/// <summary>
		/// Implementiert das rückschreiben des Containers in die Datenbank
		/// </summary>
		public void Speichern()
		{
			// An insert failure is also caught here, so it reaches the caller with the update
			// message after a second rollback.
			try
			{
				// wenn die zugehörige Funktionseingabe neu anzulegen ist
				// neuerstellen
				if( isnew )
				{
					// Insert durchführen
					Einfügen();
					// Cleared only after a successful insert, so a failed insert can be retried
					// with another Speichern.
					isnew = false;
					return;
				}

				// vorhandenen mit Update ändern
				// Beginn Transaktion
				dbConn.BeginTransaction_OBSOLETE();

				// Update der Steuerrestriktionsdaten
				dbConn.UpdateValues( "steuerrestriktionen", "SteuerrestriktionenID = " + steuerrestriktionID.ToString(),
					new DatabaseLibrary.Parameter( "bQStBefreitLieferant", qStBefreitLieferant ),
					new DatabaseLibrary.Parameter( "QStSchlID", DbConnection.NullsafeInt( qstschlüsselID ) ),
					new DatabaseLibrary.Parameter( "eSteuerregelungKunde", steuerregelungKunde.ID ),
					new DatabaseLibrary.Parameter( "eSteuerregelungLieferant", steuerregelungLieferant.ID ),
					new DatabaseLibrary.Parameter( "eSchluesselart", schlüsselart ) );

				// Transaktion abschließen
				dbConn.Commit_OBSOLETE();
			}
			catch( Exception )
			{
				// im Fehlerfall Rollback auf Beginn Transaktion
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException( Sprachtools.Translate( "Fehler beim Update der Steuerrestriktion #{0} aufgetreten.", steuerrestriktionID ) );
			}
		}

		/// <summary>
		/// Returns 0 without a key. Rabatt and Zuschlag are percentages applied to Grundbetrag. The
		/// result is then read as net or gross, the other side is derived, and the key's
		/// Berechnungsbasis picks net, gross or tax portion. Only the derived side is rounded to
		/// NKS. If the basis matches none of the three cases, the discounted and surcharged amount
		/// is returned unrounded.
		/// </summary>
		public static decimal BasisbetragAusgeben( Steuerschlüssel Quellensteuerschlüssel, decimal Grundbetrag,
			BruttoNetto BruttoNetto, decimal Rabatt, decimal Zuschlag, decimal steuersatz, int NKS )
		{
			if( Quellensteuerschlüssel == null )
			{
				return 0;
			}

			decimal mwstgrundbetrag, steuerstanduanteil, mwbasisbetrag;

			mwstgrundbetrag = steuerstanduanteil = mwbasisbetrag = 0;

			// Example: Grundbetrag 1000, Rabatt 10, Zuschlag 5 gives 1000 × 0.9 × 1.05 = 945.
			mwstgrundbetrag = Grundbetrag * ( 1 - ( Rabatt / 100 ) ) * ( 1 + ( Zuschlag / 100 ) ); // Auf Nettobasis

			// For Netto the adjusted amount is the net part and the gross is derived from it;
			// otherwise it is the gross and the net is derived.
			if( BruttoNetto == BruttoNetto.Netto )
			{
				steuerstanduanteil = mwstgrundbetrag;
				mwbasisbetrag = FMath.Round( FMath.NettoSteuernAufschlagen( mwstgrundbetrag, steuersatz ), NKS );
			}
			else
			{
				mwbasisbetrag = mwstgrundbetrag;
				steuerstanduanteil = FMath.Round( FMath.BruttoSteuernAbschlagen( mwstgrundbetrag, steuersatz ), NKS );
			}

			if( Quellensteuerschlüssel.Berechnungsbasis == Berechnungsbasis.Nettobetrag )
			{
				mwstgrundbetrag = steuerstanduanteil;
			}
			else if( Quellensteuerschlüssel.Berechnungsbasis == Berechnungsbasis.Bruttobetrag )
			{
				mwstgrundbetrag = mwbasisbetrag;
			}
			else if( Quellensteuerschlüssel.Berechnungsbasis == Berechnungsbasis.Steuerbetrag )
			{
				// The tax portion is the gross minus the net, for example 1190 − 1000 = 190.
				mwstgrundbetrag = mwbasisbetrag - steuerstanduanteil;
			}
			return mwstgrundbetrag;
		}

		/// <summary>
		/// Treats Grundbetrag as gross and returns the rounded net. This matches the gross,
		/// Nettobetrag case above, but with no discount, surcharge or key.
		/// </summary>
		public static decimal BasisbetragAusgebenManuell( decimal Grundbetrag, decimal steuersatz, int NKS )
		{
			return FMath.Round( FMath.BruttoSteuernAbschlagen( Grundbetrag, steuersatz ), NKS );
		}


		/// <summary>
		/// Returns 0 without a key, or when Basisbetrag × MinBetragsFaktor is below MinBetrag.
		/// Otherwise it applies the key's percentage rate, rounds, and then caps at MaxBetrag.
		/// Example: base 1000 at 2.5 % gives 25.00; with MaxBetrag 20 the result is 20.
		/// </summary>
		public static decimal Steuerbetragausgeben( decimal Basisbetrag, Steuerschlüssel QStSchlüssel )
		{
			if( QStSchlüssel == null )
			{
				return 0;
			}
			decimal ergebnis = 0;

			if( Basisbetrag * QStSchlüssel.MinBetragsFaktor < QStSchlüssel.MinBetrag )
			{
				return ergebnis;
			}

			// Decimal places come from the FiBu parameters, not from the caller.
			FiBuEinrichtung.FiBuParameter fibuParameter = FiBuEinrichtung.FiBuParameter.GetFibuParameter();
			ergebnis = FMath.Round( Basisbetrag * ( QStSchlüssel.Steuersatz / 100 ), fibuParameter.NachkommaStelle );
			if( ergebnis > QStSchlüssel.MaxBetrag )
			{
				ergebnis = QStSchlüssel.MaxBetrag;
			}
			return ergebnis;
		}

		/// <summary>
		/// Same rounding as Steuerbetragausgeben but with a caller-given rate and no null check,
		/// minimum or cap.
		/// </summary>
		public static decimal SteuerbetragausgebenManuell( decimal Basisbetrag, decimal steuersatz )
		{
			FiBuEinrichtung.FiBuParameter fibuParameter = FiBuEinrichtung.FiBuParameter.GetFibuParameter();
			return FMath.Round( Basisbetrag * ( steuersatz / 100 ), fibuParameter.NachkommaStelle );
		}

		/// <summary>
		/// Reads only the IDs for the key kind, then each constructor runs its own Laden query. A
		/// failure on any row aborts the whole list with one general message.
		/// </summary>
		public static List<QuellenSteuerschlüsselRestriktion> SteuerrestriktionenLaden( SchlüsselArt Schlüsselart )
		{
			DatabaseLibrary.DbConnection dbConn = DatabaseLibrary.DbConnection.Current;
			List<QuellenSteuerschlüsselRestriktion> m_SteuerrestriktionenListe = new List<QuellenSteuerschlüsselRestriktion>();
			// Einlesen aus Tabelle
			try
			{
				using( DatabaseLibrary.IDataReaderEx dr = dbConn.getResultReaderEx( "SELECT SteuerrestriktionenID FROM steuerrestriktionen WHERE eSchluesselart =" +
							Schlüsselart.ID.ToString() ) )
				{
					while( dr.Read() )
					{
						QuellenSteuerschlüsselRestriktion QuellenSteuerschlüsselRestriktion = new QuellenSteuerschlüsselRestriktion( dr.GetInt32( "SteuerrestriktionenID" ) );
						m_SteuerrestriktionenListe.Add( QuellenSteuerschlüsselRestriktion );
					}
				}
			}
			catch( Exception )
			{
				throw new ApplicationException( Sprachtools.Translate( "Fehler beim Laden der Steuerrestriktion ist aufgetreten." ) );
			}
			return m_SteuerrestriktionenListe;
		}

		/// <summary>
		/// Returns null when no key applies. It first checks exemptions and payer types, then
		/// requires a non-exempt restriction row. After that it tries article-specific keys for
		/// GwSt or Gewinn, then the restriction's key, and finally the FiBu defaults.
		/// </summary>
		public static Steuerschlüssel QuellensteuerschlüsselAusgabe( SchlüsselArt SchlüsselArt, IGeschäftspartner Geschäftspartner, IBasisArtikel BasisArtikel, bool Verkauf, FiBuModul.FiBuEinrichtung.FiBuParameter fibuParameter,
			string OrtsnameGP = "", string OrtsnameNiederlassung = "", string OrtsnameMaster = "" )
		{
			Steuerschlüssel Ergebnis = null;
			// Uses the current user's connection rather than DbConnection.Current.
			User user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			DatabaseLibrary.DbConnection dbConn = user.Datenbankverbindung;
			WindowsControlLibrary.Mandanten.Mandant mandant = WindowsControlLibrary.Mandanten.Mandant.Current;
			// Eigentlicher Verkäufer, Käufer, Rechnungsempfänger etc                        
			Steuerregelung Steuerregelung;
			Steuerregelung Steuerregelung_GP;
			SteuerzahlerTyp GP_SteuerZahlerTyp;

			Steuerschlüssel endQStSchlüsselGewinnNatPerson = null;
			Steuerschlüssel endQStSchlüsselGewinnJurPerson = null;
			bool SchlüsselgefundenInTabelle = false;
			int QStSchlRestriktionID = 0;
			string sOrtsname = "";

			// Exemptions are looked up in QStBefreiungsliste at the key-kind ID minus
			// Quellensteuerindex, and they only apply to purchases, where Verkauf is false.
			if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerGewinn.ID )
			{
				// Beginn QuellenBrancheantensteuerGewinn----------------------------------
				if( Geschäftspartner.QStBefreiungsliste[SchlüsselArt.QuellensteuerGewinn.ID - SchlüsselArt.Quellensteuerindex] && Verkauf == false )
				{
					// abbrechen
					return Ergebnis;
				}
				if( BasisArtikel != null )
				{
					// Article-level Gewinn keys are kept aside; they are used only if a
					// restriction row is found later.
					endQStSchlüsselGewinnNatPerson = BasisArtikel.QStGewinnNatPerson;
					endQStSchlüsselGewinnJurPerson = BasisArtikel.QStGewinnJurPerson;
				}
				// Ende QuellenBrancheantensteuerGewinn
			}

			// Beginn QuellenSteuerschlüsselMwST-------------------------------------
			if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerMwSt.ID )
			{
				if( Geschäftspartner.QStBefreiungsliste[SchlüsselArt.QuellensteuerMwSt.ID - SchlüsselArt.Quellensteuerindex] && Verkauf == false )
				{
					return Ergebnis;
				}
				// Ende QuellensteuerschlüsselMwST
			}

			// Beginn QuellenSteuerschlüsselGwST-------------------------------------
			if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerGwSt.ID )
			{
				if( Geschäftspartner.QStBefreiungsliste[SchlüsselArt.QuellensteuerGwSt.ID - SchlüsselArt.Quellensteuerindex] && Verkauf == false )
				{
					return Ergebnis;
				}
				// Ende QuellensteuerschlüsselGWST
			}

			// If either the client or the partner has payer type Sonstige, no key is returned and
			// no query runs.
			if( mandant.SteuerzahlerTyp == SteuerzahlerTyp.Sonstige ||
				Geschäftspartner.SteuerzahlerTyp == SteuerzahlerTyp.Sonstige )
			{
				return Ergebnis;
			}


			// Steuerregelung von Mandant und Geschäftspartner holen.
			if( Verkauf )
			{
				// Steuerregelung always holds the buyer's rule and Steuerregelung_GP the seller's.
				// On a sale the partner buys, and on a purchase the client buys;
				// GP_SteuerZahlerTyp is likewise always the buyer's payer type.
				Steuerregelung_GP = mandant.Steuerregelung;
				Steuerregelung = Geschäftspartner.Steuerregelung;

				GP_SteuerZahlerTyp = Geschäftspartner.SteuerzahlerTyp;
			}
			else
			{
				Steuerregelung_GP = Geschäftspartner.Steuerregelung;
				Steuerregelung = mandant.Steuerregelung;

				GP_SteuerZahlerTyp = mandant.SteuerzahlerTyp;
			}



			// Quellensteuerschlüssel wurde noch nicht ermittelt
			// Zuerst prüfen, ob für die entsprechende Schlüsselart eine Restriktion hinterlegt ist,
			// die die Quellenbesteuerung ausschalten.
			using( DatabaseLibrary.IDataReaderEx dr = dbConn.getResultReaderEx( "SELECT QStSchlID FROM steuerrestriktionen WHERE eSchluesselart = " +
				   SchlüsselArt.ID.ToString() +
				   " AND eSteuerregelungKunde = " + Steuerregelung.ID.ToString() +
				   " AND eSteuerregelungLieferant = " + Steuerregelung_GP.ID.ToString() +
				   " AND bQStBefreitLieferant =  0" ) )
			{
				// Only rows with the exemption flag 0 count. If several match, the last row read
				// supplies the key ID. A matching row with a null key still counts as found, with
				// ID 0.
				while( dr.Read() )
				{
					QStSchlRestriktionID = dr.GetNullsafeInt( "QStSchlID", 0 );
					SchlüsselgefundenInTabelle = true;
				}
			}


			// Without a matching non-exempt row, nothing is returned, not even the FiBu defaults.
			if( !SchlüsselgefundenInTabelle )
			{
				return Ergebnis;
			}


			// Chooses the place name. OrtsnameMaster wins when given. Otherwise, with an article,
			// services use the partner's place on sales and the branch's place on purchases, and
			// goods use the reverse. Without an article the name stays empty.
			if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerGwSt.ID )
			{
				if( string.IsNullOrEmpty( OrtsnameMaster ) )
				{
					if( BasisArtikel != null )
					{
						if( BasisArtikel.Dienstleistung )
						{
							if( Verkauf )
							{
								sOrtsname = OrtsnameGP;
							}
							else
							{
								sOrtsname = OrtsnameNiederlassung;
							}
						}
						else if( Verkauf )
						{
							sOrtsname = OrtsnameNiederlassung;
						}
						else
						{
							sOrtsname = OrtsnameGP;
						}
					}
				}
				else
				{
					// die Ortsbezeichnung wird vom Master gezogen
					sOrtsname = OrtsnameMaster;
				}

				string ortBarranquilla = "Barranquilla";
				string ortBogota = "Bogotá, D.C.";
				string ortCali = "Cali";

				// When both rules are AllgemeineRegelung, null is returned if the chosen place is
				// not one of the three listed names. It is also returned when no place was chosen,
				// there is no article, and both the partner and branch names are given and both
				// fall outside the list. All comparisons are exact string matches.
				if( Steuerregelung_GP == Steuerregelung.AllgemeineRegelung && Steuerregelung == Steuerregelung.AllgemeineRegelung )
				{
					if( ( !string.IsNullOrEmpty( sOrtsname ) && sOrtsname != ortBarranquilla && sOrtsname != ortBogota && sOrtsname != ortCali ) ||
						( string.IsNullOrEmpty( sOrtsname ) && !string.IsNullOrEmpty( OrtsnameNiederlassung ) && !string.IsNullOrEmpty( OrtsnameGP ) && BasisArtikel == null &&
						  OrtsnameGP != ortBarranquilla && OrtsnameGP != ortBogota && OrtsnameGP != ortCali &&
						  OrtsnameNiederlassung != ortBarranquilla && OrtsnameNiederlassung != ortBogota && OrtsnameNiederlassung != ortCali ) )
					{
						return null;
					}
				}

				// Looks for a key assigned to the article whose place has this name and whose SKR
				// number matches the FiBu parameters. A hit is returned at once, skipping the
				// restriction key and the master place check.
				if( !string.IsNullOrEmpty( sOrtsname ) && BasisArtikel != null )
				{
					//Die Suche im BasisArtikel starten
					string sqlGwSt = "SELECT DISTINCT qaz.QStID " +
						" FROM qstartikelzuordnung qaz " +
						" JOIN steuerschluessel ss ON  qaz.QStID = ss.SteuerschluesselID " +
						" WHERE qaz.BasisArtikelID = " + BasisArtikel.ID.ToString() + 
						" AND ss.OrtID IN (SELECT OrtID FROM ort WHERE aOrt = @aOrt) " +
						"AND ss.SKRNummer =" + fibuParameter.SKR.ID.ToString();

					object result = dbConn.getScalar( sqlGwSt, new DatabaseLibrary.Parameter( "aOrt", sOrtsname ) );

					if( result != null )
					{
						// The scalar is cast directly to int to build the key.
						Ergebnis = new Steuerschlüssel( user, (int)result );
						return Ergebnis;
					}
					else
					{
						// Not found: the user is told, and the search goes on with the restriction
						// key or the FiBu defaults.
						Daten.VerweisManager.SendMessage(Sprachtools.Translate( "Dem Artikel ist kein QuellensteuerschlüsselGwSt für den Ort {0} zugeordnet. Es wird " +
																"in der Restriktion oder in der FiBu-Einrichtung nach dem " +
																"passenden Quellensteuerschlüssel gesucht.", sOrtsname ), Sprachtools.S_Hinweis );
					}
				}
				else if( BasisArtikel != null )
				{
					// An article without a place name only produces a notice and falls through the
					// same way.
					Daten.VerweisManager.SendMessage(Sprachtools.Translate( "Im Belegkopf, in der Belegposition oder in der Niederlassung " +
						"des Bearbeiters fehlt die Ortsbezeichnung. Es wird in der Restriktion oder in der " +
						"FiBu-Einrichtung nach dem passenden Quellensteuerschlüssel GwSt gesucht." ), Sprachtools.S_Hinweis );
				}

			}
			else if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerGewinn.ID &&
				( endQStSchlüsselGewinnJurPerson != null || endQStSchlüsselGewinnNatPerson != null ) )
			{
				// The key is chosen by the buyer's payer type, natural or legal person. On
				// purchases mandant.SteuerzahlerTyp is the same value as GP_SteuerZahlerTyp. If no
				// matching key is set, the search falls through to the restriction key.
				if( Verkauf )
				{
					if( GP_SteuerZahlerTyp.ID == SteuerzahlerTyp.NatürlichePerson.ID &&
						endQStSchlüsselGewinnNatPerson != null )
					{
						Ergebnis = endQStSchlüsselGewinnNatPerson;
					}
					else if( GP_SteuerZahlerTyp.ID == SteuerzahlerTyp.JuristischePerson.ID &&
						endQStSchlüsselGewinnJurPerson != null )
					{
						Ergebnis = endQStSchlüsselGewinnJurPerson;
					}

					if( Ergebnis != null )
					{
						return Ergebnis;
					}


				}
				else
				{
					if( mandant.SteuerzahlerTyp.ID == SteuerzahlerTyp.NatürlichePerson.ID && endQStSchlüsselGewinnNatPerson != null )
					{
						Ergebnis = endQStSchlüsselGewinnNatPerson;
					}
					else if( mandant.SteuerzahlerTyp.ID == SteuerzahlerTyp.JuristischePerson.ID && endQStSchlüsselGewinnJurPerson != null )
					{
						Ergebnis = endQStSchlüsselGewinnJurPerson;
					}

					if( Ergebnis != null )
					{
						return Ergebnis;
					}
				}

			}

			// es liegt eine Restriktion vor
			if( DatabaseLibrary.Base.DatensatzToolkit.IsValidID( QStSchlRestriktionID ) )
			{
				// For GwSt with a master place name, the restriction key's Ortsbezeichnung must
				// equal it. Otherwise null is returned, without trying the FiBu defaults.
				Ergebnis = new Steuerschlüssel( user, QStSchlRestriktionID );

				if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerGwSt.ID &&
					!string.IsNullOrEmpty( OrtsnameMaster) && OrtsnameMaster != Ergebnis.Ortsbezeichnung)
				{
					Ergebnis = null;
					return Ergebnis;
				}
				return Ergebnis;
			}

			// Wenn der Quellensteuerschlüssel nicht bestimmt werden konnte,
			// hier aus der Fibu-Einrichtung holen
			if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerGewinn.ID )
			{
				// Reached only when a restriction row matched but held no valid key.
				Ergebnis = fibuParameter.QStschlüsselGewinn;
			}
			else if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerMwSt.ID )
			{
				Ergebnis = fibuParameter.QStschlüsselMwSt;
			}
			else if( SchlüsselArt.ID == SchlüsselArt.QuellensteuerGwSt.ID )
			{
				// The GwSt default is used only when no master place name is given or when it
				// equals the default key's Ortsbezeichnung.
				if( string.IsNullOrEmpty(OrtsnameMaster) || OrtsnameMaster == fibuParameter.QStschlüsselGwSt.Ortsbezeichnung )
				{
					Ergebnis = fibuParameter.QStschlüsselGwSt;
				}
			}

			// Null here means a key kind other than the three handled, or a GwSt default whose
			// place did not match.
			return Ergebnis;
		}
	}
}
