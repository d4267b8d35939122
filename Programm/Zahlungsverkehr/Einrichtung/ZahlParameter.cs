using System;
using System.Data;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.Benutzerverwaltung;
using FiBuModul.Base;

namespace Zahlungsverkehr.Einrichtung
{
	/// <summary>
	/// This is the class, which performs the task of configuring the payment transactions
	/// </summary>
	public class ZahlParameter: ILockableDatensatz
	{
		private User user;
		private DbConnection dbConn;

		private DataRowLocker rowVersionInfo;
		private Währung währung;
		public static Decimal Kurs;
		public static ZahlParameter aktParameter;

		private Int32 bundeslandnummer, firmennummer, vorlaufTage, währungID, zahlrhythmus;
		private Boolean bAWVMeldung, immerSkontoAbzug,
						modified, opZusammenfassen,
						vZwBelegNr, vZwBelegdatum, vZwBetrag, vZweckAutomatisch, vZwKundenNr, vZwSkonto;
		private Decimal awvMeldegrenze, SkontoAbzug, ZahlungsBetrag;
		private string VerwZweck1 = "", VerwZweck2 = "", VerwZweck3 = "", VerwZweck4 = "";
		private Zahlvorschlag zahlvorschlag;

		/// <summary>
		/// The constructor for the parameters
		/// </summary>
		/// <param name="User">The user, who performs the task of data processing.</param>
		public ZahlParameter(User User)
		{
			user		= User;
			dbConn		= User.Datenbankverbindung;
			Load();
		}

		#region Properties
		/// <summary>
		/// Das Währungs-Objekt des Parametersatzes
		/// </summary>
		public Währung Währung
		{
			// Loads the currency lazily from the ID and caches it. An invalid ID returns null.
			get
			{
				if (DatensatzToolkit.IsValidID(währungID) && währung == null)
				{
					währung = Währung.GetByID(währungID);
				}
				return währung;
			}
			set
			{
				// Keeps the ID and the object in step. A null value stores the null-safe ID.
				währungID	= DatensatzToolkit.GetNullSafeID(value);
				währung		= value;
			}
		}

		/// <summary>
		/// Zahlvorschlag aus der Enumerationen
		/// </summary>
		public Zahlvorschlag Zahlvorschlag
		{
			get { return zahlvorschlag; }
			set { zahlvorschlag = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt for AWV-Message
		/// </summary>
		public Boolean AWVMeldung
		{
			get { return bAWVMeldung; }
			set { bAWVMeldung = value; }
		}

		/// <summary>
		/// Gibt an, ob der Datensatz gelöscht wurde.
		/// Der Parametersatz kann nicht gelöscht werden, daher immer false.
		/// </summary>
		public Boolean Deleted
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets whether the record is in edit mode
		/// </summary>
		public Boolean Editiermodus
		{
			get { return rowVersionInfo.Editiermodus; }
		}

		/// <summary>
		/// Gets or Sets the perform skonto
		/// </summary>
		public Boolean ImmerSkontoAbzug
		{
			get { return immerSkontoAbzug; }
			set { immerSkontoAbzug = value; }
		}

		/// <summary>
		/// Gets whether the record is new
		/// </summary>
		public Boolean IsNew
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether the data was changed
		/// </summary>
		public Boolean Modified
		{
			get { return modified; }
		}

		/// <summary>
		/// Gets or Sets the perform all op together
		/// </summary>
		public Boolean OPzusammenfassen
		{
			get { return opZusammenfassen; }
			set { opZusammenfassen = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt the payment date
		/// </summary>
		public Boolean VZwBelegdatum
		{
			get { return vZwBelegdatum; }
			set { vZwBelegdatum = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt booking number
		/// </summary>
		public Boolean VZwBelegNr
		{
			get { return vZwBelegNr; }
			set { vZwBelegNr = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt the amount
		/// </summary>
		public Boolean VZwBetrag
		{
			get { return vZwBetrag; }
			set { vZwBetrag = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt the auto purpose range
		/// </summary>
		public Boolean VZweckAutomatisch
		{
			get { return vZweckAutomatisch; }
			set { vZweckAutomatisch = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt the customerno.
		/// </summary>
		public Boolean VZwKundenNr
		{
			get { return vZwKundenNr; }
			set { vZwKundenNr = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt the skonto.
		/// </summary>
		public Boolean VZwSkonto
		{
			get { return vZwSkonto; }
			set { vZwSkonto = value; }
		}

		/// <summary>
		/// Gets or Sets the AWV reporting threshold
		/// </summary>
		public Decimal AWVMeldegrenze
		{
			get { return awvMeldegrenze; }
			set { awvMeldegrenze = value; }
		}

		/// <summary>
		/// Gets or Sets the federal state number
		/// </summary>
		public Int32 Bundeslandnummer
		{
			get { return bundeslandnummer; }
			set { bundeslandnummer = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt company number
		/// </summary>
		public Int32 Firmennummer
		{
			get { return firmennummer; }
			set { firmennummer = value; }
		}

		/// <summary>
		/// Gets the ID
		/// </summary>
		public Int32 ID
		{
			get { return 1; }
		}

		/// <summary>
		/// Gets or Sets the prompt days to advance
		/// </summary>
		public Int32 VorlaufTage
		{
			get { return vorlaufTage; }
			set { vorlaufTage = value; }
		}

		/// <summary>
		/// Gets or Sets the prompt the payment cycle
		/// </summary>
		public Int32 Zahlrhythmus
		{
			get { return zahlrhythmus; }
			set { zahlrhythmus = value; }
		}
		#endregion 

		/// <summary>
		/// This method is used to create the Row version info
		/// </summary>
		/// <returns></returns>
		private DataRowLocker CreateRowVersionInfo()
		{
			return new DataRowLocker(user, "ZahlVerkehrEinrichtung", "ZVEinrichtungID", ID);
		}

		/// <summary>
		/// This method is used to remove the object, but is not supported for ZahlParameter
		/// </summary>
		/// <exception cref="ZephirIllegalOperationException">ZephirIllegalOperationException</exception>
		public void Delete()
		{
			throw new ZephirIllegalOperationException();
		}

		/// <summary>
		/// This method leaves the edit mode
		/// </summary>
		public void LeaveEditmode()
		{
			rowVersionInfo.LeaveEditmode();
		}

		/// <summary>
		/// This method loads the payment parameters
		/// </summary>
		/// <seealso cref="Zahlungsverkehr.Einrichtung.ZahlParameter.GetZahlungsParameter">ZahlParameter.GetZahlungsParameter</seealso>
		private void Load()
		{
			using (IDataReaderEx dr = dbConn.getResultReaderEx("select * from ZahlVerkehrEinrichtung"))
			{
				if (dr.Read())
				{
					VorlaufTage					= (Int32)dr["VorlaufTage"];
					Zahlrhythmus				= (Int32)dr["Zahlrhythmus"];
					ImmerSkontoAbzug			= dr.GetBoolean("bSkontoAbzug");
					OPzusammenfassen			= dr.GetBoolean("bOPzusammenfassen");
					Zahlvorschlag				= (Zahlvorschlag)dr.GetInt32("eZahlvorschlag");
					VZweckAutomatisch			= dr.GetBoolean("bVZweckAutomatisch");
					VZwKundenNr					= dr.GetBoolean("bVZwKundenNr");
					VZwBelegNr					= dr.GetBoolean("bVZwBelegNr");
					VZwBelegdatum				= dr.GetBoolean("bVZwBelegdatum");
					VZwBetrag					= dr.GetBoolean("bVZwBetrag");
					VZwSkonto					= dr.GetBoolean("bVZwSkonto");
					währungID					= dr.GetInt32("waehrungID");
					währung						= null;
					AWVMeldegrenze				= dr.GetDecimal("fpAWVMeldegrenze");
					AWVMeldung					= dr.GetBoolean("bAWVMeldung");
					Firmennummer				= dr.GetInt32("Firmennummer");
					Bundeslandnummer			= dr.GetInt32("Bundeslandnummer");
				}
				else  // Kein Datensatz vorhanden, die Parameter werden einmalig neu angelegt
				{
					// On the first run, defaults are written once. AWV threshold, AWV flag, state
					// number and company number are not inserted and stay 0 or false until Save.
					VorlaufTage					= 0;
					Zahlrhythmus				= 0;
					ImmerSkontoAbzug			= false;
					OPzusammenfassen			= false;
					Zahlvorschlag				= Zahlungsverkehr.Einrichtung.Zahlvorschlag.Skonto;
					VZweckAutomatisch			= true;
					VZwKundenNr					= true;
					VZwBelegNr					= true;
					VZwBelegdatum				= true;
					VZwBetrag					= true;
					VZwSkonto					= true;
					// The default currency is the client's currency. The Währung getter below
					// loads the object from this ID for the insert.
					währungID					= Mandant.Current.WährungID;

					dbConn.InsertValues("ZahlVerkehrEinrichtung", 
					new Parameter("VorlaufTage", VorlaufTage), new Parameter("Zahlrhythmus", Zahlrhythmus), new Parameter("bSkontoAbzug", ImmerSkontoAbzug),
					new Parameter("bOPzusammenfassen", OPzusammenfassen), new Parameter("eZahlvorschlag", Zahlvorschlag),
					new Parameter("bVZweckAutomatisch", VZweckAutomatisch), new Parameter("bVZwKundenNr", VZwKundenNr), new Parameter("bVZwBelegNr", VZwBelegNr),
					new Parameter("bVZwBelegdatum", VZwBelegdatum), new Parameter("bVZwBetrag", VZwBetrag), new Parameter("bVZwSkonto", VZwSkonto), 
					new Parameter("waehrungID", Währung));
				}
			}

			if (rowVersionInfo == null)
				rowVersionInfo	= CreateRowVersionInfo();
			// Every load makes this instance the global current parameter set.
			aktParameter	= this;
		}

		/// <summary>
		/// This method queries of the edit mode
		/// </summary>
		/// <returns>If success <c>true</c>, otherwise <c>false</c>.</returns>
		/// <exception cref="EditmodeFailedException">EditmodeFailedException</exception>
		public Boolean QueryEditmode()
		{
			try
			{
				if (rowVersionInfo.QueryEditmode())
				{
					// The record is reloaded after the lock is taken, so editing starts from the
					// stored values rather than stale ones.
					Load();
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException e)
			{
				throw e;
			}
		}

		/// <summary>
		/// This method resets the modified flag
		/// </summary>
		public void Discard()
		{
			modified = false;
		}

		/// <summary>
		/// This method saves the changed or new data
		/// </summary>
		/// <exception cref="ApplicationException">ApplicationException</exception>
		public void Save()
		{
			try
			{
				// Every row of the settings table is updated. The class treats the table as
				// holding a single record.
				dbConn.UpdateValues("zahlverkehreinrichtung", "1=1", 
				new Parameter("VorlaufTage", VorlaufTage), new Parameter("Zahlrhythmus", Zahlrhythmus), new Parameter("bSkontoAbzug", ImmerSkontoAbzug), new Parameter("bOPzusammenfassen", OPzusammenfassen), new Parameter("eZahlvorschlag", Zahlvorschlag),
				new Parameter("bVZweckAutomatisch", VZweckAutomatisch), new Parameter("bVZwKundenNr", VZwKundenNr), new Parameter("bVZwBelegNr", VZwBelegNr), new Parameter("bVZwBelegdatum", VZwBelegdatum), new Parameter("bVZwBetrag", VZwBetrag), new Parameter("bVZwSkonto", VZwSkonto), 
				new Parameter("waehrungID", Währung), new Parameter("fpAWVMeldegrenze", AWVMeldegrenze), new Parameter("bAWVMeldung", AWVMeldung), new Parameter("Bundeslandnummer", Bundeslandnummer), new Parameter("Firmennummer", Firmennummer));
				// UpdateOP reads the settings through aktParameter, so it must point to this
				// instance before the open items are recalculated.
				aktParameter = this;
				UpdateOP();
			}
			catch (Exception e) 
			{
				throw new ApplicationException(e.Message);
			}
		}

		/// <summary>
		/// This method marks the data as modified
		/// </summary>
		public void SetModified()
		{
			// The property setters do not set this flag, so callers have to call SetModified
			// themselves.
			modified = true;
		}

		/// <summary>
		/// This method checks the OP and set the purpose of range
		/// </summary>
		/// <seealso cref="Zahlungsverkehr.Einrichtung.ZahlParameter.ImmerSkontoAbzug">ZahlParameter.ImmerSkontoAbzug</seealso>
		/// <exception cref="ApplicationException">ApplicationException</exception>
		private void UpdateOP()
		{
			String Sql;
			ZephirDataTable dt;
			DateTime DatNow;
			VerwZweck1 = "";
			VerwZweck2 = "";
			VerwZweck3 = "";
			VerwZweck4 = "";
			SkontoAbzug = 0;
			ZahlungsBetrag = 0;
			try
			{
				// The database date, not the local clock, decides whether a discount date has
				// passed.
				DatNow = user.Datenbankverbindung.GetDate();
				// Problem, dass alle OPs mit Währungsnr 0 gespeichert sind
				DatabaseLibrary.DbConnection.Current.nonquery("UPDATE offene_posten SET WaehrungID=(SELECT mandant.WaehrungID FROM mandant LIMIT 1), fpKurs=1 WHERE WaehrungID=0");
				// Selects only open items whose currency is the configured one, that are not in a
				// collective payment (bZVSammel=0), and whose status is not ohneS. The currency
				// update just above must run first, otherwise items stored with currency 0 would
				// be left out.
				Sql				= "SELECT OPID,k.Nummer,k.eTyp,aEigeneNummer,op.dateBelegDatum,dateFaelligmitSK1," +
									"dateFaelligmitSK2,fpSkontoBetrag1,fpSkontoBetrag2,fpRestbetragHaben,fpRestbetragSoll," +
									"fpKurs,dateFaelligOhneSK,aBelegNr1,aBelegNr2,fpUmsatzSoll, fpUmsatzHaben, op.eZahlungsart " +
									"FROM offene_posten op LEFT JOIN kunden k ON k.kundenID=op.kundenID " +
									"WHERE op.eStatus<>" + ((Int32)ReWeModul.Buchung.Data.Buchungsstatus.ohneS).ToString() + 
									" AND bZVSammel=0 AND op.WaehrungID=" + währungID.ToString(); 

				dt = new ZephirDataTable(user.Datenbankverbindung, Sql);
				if (dt.RowCount == 0)
					return;
				dt.First();
				while (!dt.EOF)
				{
					Decimal OffenerBetrag30, OffenerBetrag31, OffenerBetrag32, OffenerBetrag33, OffenerBetrag;
					OffenerBetrag30	= dt.GetDecimal("fpUmsatzSoll");
					OffenerBetrag31	= dt.GetDecimal("fpUmsatzHaben");
					OffenerBetrag32	= dt.GetDecimal("fpRestbetragSoll");
					OffenerBetrag33	= dt.GetDecimal("fpRestbetragHaben");
					// The open amount is remaining credit minus remaining debit. For example,
					// debit remainder 100 and credit remainder 0 give -100.
					OffenerBetrag = OffenerBetrag33 - OffenerBetrag32;
					// A discount is allowed only while both remainders still equal the original
					// turnovers. Any item with a partial posting gets no discount.
					if (OffenerBetrag33 == OffenerBetrag31 && OffenerBetrag32 == OffenerBetrag30)
					{ // alle Buchungen haben gleiche Bertragsseite -> offener Posten
						// Prüfen, ob Skonto noch gültig ist
						if (DatNow <= dt.GetDateTime("dateFaelligmitSK1") && dt.GetDecimal("fpSkontoBetrag1") > 0)
							SkontoAbzug = dt.GetDecimal("fpSkontoBetrag1");
						else if (DatNow <= dt.GetDateTime("dateFaelligmitSK2") && dt.GetDecimal("fpSkontoBetrag2") > 0)
							SkontoAbzug = dt.GetDecimal("fpSkontoBetrag2");
						else if (ZahlParameter.aktParameter.ImmerSkontoAbzug && dt.GetDecimal("fpSkontoBetrag2") > 0)
							SkontoAbzug = dt.GetDecimal("fpSkontoBetrag2");
						else if (ZahlParameter.aktParameter.ImmerSkontoAbzug && dt.GetDecimal("fpSkontoBetrag1") > 0)
							SkontoAbzug = dt.GetDecimal("fpSkontoBetrag1");
						else
							SkontoAbzug = 0;
					}
					else
						SkontoAbzug = 0;

					// The discount is subtracted from the absolute open amount, and only the sign
					// depends on the partner. For example, with -100 open and a discount of 2: a
					// customer gets 98. A supplier gets -98 because the amount is negative. A
					// customer with direct debit and an amount of 0 or more also gets a negative
					// value.
					ZahlungsArt za = ZahlungsArt.GetByID(dt.GetInt32("eZahlungsart"));

					if (GeschäftspartnerTyp.GetByID(dt.GetInt32("eTyp")) == GeschäftspartnerTyp.Kunde)
					{
						if (OffenerBetrag >= 0 && za == ZahlungsArt.Lastschrift)
							ZahlungsBetrag = -1 * (Math.Abs(OffenerBetrag) - SkontoAbzug);
						else
							ZahlungsBetrag = Math.Abs(OffenerBetrag) - SkontoAbzug;
					}
					else
					{
						if (OffenerBetrag < 0)
							ZahlungsBetrag = -1 * (Math.Abs(OffenerBetrag) - SkontoAbzug);
						else
							ZahlungsBetrag = Math.Abs(OffenerBetrag) - SkontoAbzug;
					}

					//Die VerwendungszwecKe speichern, die auf jeden Fall in den Variablen stehen sollen
					VerwZweck1 = "";
					VerwZweck2 = "";
					VerwZweck3 = "";
					VerwZweck4 = "";

					List<Parameter> lParameter = new List<Parameter>(new Parameter[] {
					new Parameter("bZusammenfassen",	aktParameter.OPzusammenfassen),
					new Parameter("bZahlungGesperrt",	false),
					new Parameter("fpSkontoAbzug",		SkontoAbzug),
					new Parameter("fpZahlungsBetrag",	ZahlungsBetrag),
					new Parameter("fpZahlungsKurs",		Kurs) });

					if (aktParameter.VZweckAutomatisch)
					{
						string[] sVzwecke = FiBuModul.FiBuEinrichtung.FiBuParameter.VerwendungszweckErstellen(aktParameter.VZwKundenNr,aktParameter.VZwBelegNr,aktParameter.VZwBelegdatum,aktParameter.VZwBetrag,aktParameter.VZwSkonto,
							GeschäftspartnerTyp.GetByID(dt.GetInt32("eTyp")),
							 dt.GetString("Nummer"),dt.GetString("aEigeneNummer"),dt.GetString("aBelegNr1"),dt.GetString("aBelegNr2"),dt.GetDateTime("dateBelegDatum"),
							 dt.GetDecimal("fpKurs"),ZahlungsBetrag, SkontoAbzug);
						VerwZweck1 = sVzwecke[0];
						VerwZweck2 = sVzwecke[1];
						VerwZweck3 = sVzwecke[2];
						VerwZweck4 = sVzwecke[3];
					}
                    lParameter.Add(new Parameter("aVerwZweck1", VerwZweck1));
                    lParameter.Add(new Parameter("aVerwZweck2", VerwZweck2));
                    lParameter.Add(new Parameter("aVerwZweck3", VerwZweck3));
                    lParameter.Add(new Parameter("aVerwZweck4", VerwZweck4));					

					// Each item is updated by its OPID. Cancelling partway leaves the earlier
					// items already written.
					user.Datenbankverbindung.UpdateValues("offene_posten", "OPID=" + dt.GetInt32("OPID").ToString(), lParameter.ToArray());
			
					dt.Next();
				}
			}
			catch (Exception e) 
			{
				// Only the message of the inner exception is passed on to callers.
				throw new ApplicationException(e.Message);
			}

		}

		/// <summary>
		/// This method formats the purpose lines for the payment
		/// </summary>
		/// <param name="Liste">The list of purpose texts.</param>
		/// <param name="MaxLänge">The max string length.</param>
		/// <returns>The formatted purpose lines</returns>
		public static String[] Formatiere_Verwendungszweck(List<String> Liste, Int32 MaxLänge)
		{
			// Packs the texts into at most four lines. Empty or blank entries are skipped, and
			// entries that no longer fit once line four is in use are dropped.
			String Zeile;
			Int32 Counter = 0, Zeilenlänge;
			String[] Zwecke = { "", "", "", "" };

			foreach (String Verwendungszweck in Liste)
			{
				Zeile = Verwendungszweck.Trim();
				if (Zeile == "")
					continue;
				Zeilenlänge = Zwecke[Counter].Length;
				// der Verwendungswert an den Zweck angehaengt muss zwischen 28 und 27 Zeichen haben
				if (Zeilenlänge == 0)
				{
					if (Zeile.Length <= MaxLänge)
					{ // "AR-Nummer 987cc" + wird der Verwendungswert richtig abgetrennt und aufgeteilt
						Zwecke[Counter] = Zeile;
						continue;
					}
					else
					{ // Hier wird die erste Zeile, wenn mehr als 27 aufgeteilt
						// An entry that is too long for an empty line is cut after 27 characters,
						// whatever MaxLänge is. The rest then goes through the join check below.
						Zwecke[Counter] = Zeile.Substring(0, 27);
						Zeile = Zeile.Remove(0, 27);
						Zeilenlänge = Zwecke[Counter].Length;
					}
				}
				// The joining space counts toward the length. For example, with MaxLänge 27, "AR
				// 1" (4) and "Beleg" (5) give "AR 1 Beleg" (10). A join is allowed only while the
				// sum without the space is below MaxLänge.
				if((Zeilenlänge + Zeile.Length) < MaxLänge)
				{ // Hier wird geprüft ob +1 Leerstelle passt 27Länge + 1Leer =  28
					Zwecke[Counter] += " " + Zeile;
				}
				else
				{
					if (Counter == 3)
						break; // Nach den 4 Verwendungszwecken muss gestoppt werden.
					Counter++;
					// A text that moves to the next line is placed unsplit.
					Zwecke[Counter] = Zeile;
				}
			}
			return Zwecke;
		}

		/// <summary>
		/// This method gets the payments values
		/// </summary>
		/// <param name="User">The user, who performs the task of data processing.</param>
		/// <returns>The payment parameters.</returns>
		public static ZahlParameter GetZahlungsParameter(User User)
		{
			// The constructor already sets aktParameter. This call assigns the same instance
			// again.
			aktParameter = new ZahlParameter(User);
			return aktParameter;
		}
	}

	/// <summary>
	/// Thrown when the payment settings are locked by another user
	/// </summary>
	public class FormFailedException : System.ApplicationException
	{
		/// <summary>
		/// The user holding the lock
		/// </summary>
		public readonly User User;

		/// <summary>
		/// Creates the exception for the locking user
		/// </summary>
		/// <param name="User"></param>
		public FormFailedException(User User)
			: base(Sprachtools.Translate("Der Zahlungsverkehr wird bereits vom Benutzer {0} ({1} {2}) bearbeitet und ist somit gesperrt.", 
			User.Username, User.Vorname, User.Nachname))
		{
			// The user who holds the lock, kept for the caller. The message names this user by
			// username and full name.
			this.User = User;
		}
	}
}
