/*
 * Loads and releases a document (Beleg) and its related data. Kunde_AP_ermitteln copies business
 * partner, contact person and address from a source document when both share the purchase or sales
 * side. LadeBelegkopf fills the header fields from one einkaufbeleg row, and LadePositionen
 * reloads the positions. The LeaveEditmode overloads all lead into the overload taking a
 * BelegController or into the full overload; these release this document's lock and, on request,
 * the locks of its main and intermediate documents. The delivery address methods rebuild the
 * address list, move the default flag and delete addresses no article position uses.
 */
using System;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Geschäftspartner;
using DatabaseLibrary.Base;
using System.Diagnostics;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Belege;
using System.Windows.Forms;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.AnschriftControls;
using System.Collections.Generic;
using System.Data;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WindowsControlLibrary.Base.Helper;
using WaWi.Artikel.Serials;
using FiBuModul.Zahlungsbedingungen;
using WaWi.Belege.GAEB;
using WaWi.Belege.Allgemein;

namespace WaWi.Belege.Base;

public abstract partial class BelegBase : BelegExt, IBeleg, IDatensatzExt, IDatensatz, IDatabaseRow, ILockableDatensatz2, ILockableDatensatz, ILagerbewegung, IDisposable
{
	/// <summary>
	/// Runs only when source and target are both purchase documents or both not; otherwise it only
	/// throws if no partner is set yet. The locals start from the current partner, contact and
	/// contact name, so every branch that sets nothing keeps today's values.
	/// </summary>
	public void Kunde_AP_ermitteln(IBeleg QuellBeleg, BelegAdressKopf BelegAdressKopf)
	{
		if (BelegTypen.IstEinkaufbeleg(QuellBeleg.BelegTyp) == BelegTypen.IstEinkaufbeleg(belegTyp))
		{
			WaWi.Geschäftspartner.Geschäftspartner kopfGeschäftspartner = ((BelegAdressKopf != null) ? BelegAdressKopf.Geschäftspartner : null);
			WaWi.Geschäftspartner.Geschäftspartner geschäftspartner = this.Geschäftspartner;
			Ansprechpartner ansprechpartner = this.Ansprechpartner;
			string apName = LieferantenAnsp;
			bool anschriftÜbernehmen = false;
			// Invoices and credit notes look for the billing partner in this order: the source's
			// invoice partner, the header partner's ZahlungAn, the source partner's RechnungAn
			// (when there is no header), and finally the header partner's RechnungAn.
			if (BelegTypen.IstRechnungsbeleg(belegTyp) || BelegTypen.IstGutschriftbeleg(belegTyp))
			{
				if (QuellBeleg.RechnungGeschäftspartner != null)
				{
					geschäftspartner = QuellBeleg.RechnungGeschäftspartner;
					ansprechpartner = ((QuellBeleg.RechnungAnsp != null) ? QuellBeleg.RechnungAnsp : QuellBeleg.Ansprechpartner);
					apName = QuellBeleg.RechnungAnspBezeichnung;
				}
				else if ((kopfGeschäftspartner?.ZahlungAn) != null)
				{
					anschriftÜbernehmen = false;
					geschäftspartner = kopfGeschäftspartner.ZahlungAn;
					ansprechpartner = AP_für_Belegtyp_ermitteln(geschäftspartner);
					if (ansprechpartner != null)
					{
						apName = ansprechpartner.VollName;
					}
				}
				else if (BelegAdressKopf == null)
				{
					// Without a header, a source with no positions or no partner falls to
					// kopfGeschäftspartner, which is null here because BelegAdressKopf is null.
					if (QuellBeleg.Positionen.Count > 0 && QuellBeleg.Geschäftspartner != null)
					{
						geschäftspartner = ((QuellBeleg.Geschäftspartner.RechnungAn != null) ? QuellBeleg.Geschäftspartner.RechnungAn : QuellBeleg.Geschäftspartner);
						ansprechpartner = AP_für_Belegtyp_ermitteln(geschäftspartner);
						if (ansprechpartner != null)
						{
							apName = ansprechpartner.VollName;
						}
					}
					else
					{
						geschäftspartner = kopfGeschäftspartner;
					}
				}
				else
				{
					if (BelegAdressKopf.Geschäftspartner != null)
					{
						geschäftspartner = ((BelegAdressKopf.Geschäftspartner.RechnungAn != null) ? BelegAdressKopf.Geschäftspartner.RechnungAn : BelegAdressKopf.Geschäftspartner);
					}
					// If no contact is configured for this type, the header's contact and name are
					// taken, and only this case marks the header address for copying.
					ansprechpartner = AP_für_Belegtyp_ermitteln(geschäftspartner);
					if (ansprechpartner == null)
					{
						ansprechpartner = BelegAdressKopf.Ansprechpartner;
						apName = BelegAdressKopf.ApName;
						anschriftÜbernehmen = true;
					}
					else
					{
						apName = ansprechpartner.VollName;
					}
				}
			}
			else if (this.Geschäftspartner == null && geschäftspartner == null)
			{
				geschäftspartner = QuellBeleg.Geschäftspartner;
				anschriftÜbernehmen = true;
			}
			// Fallback contact lookup for every type except invoices, so credit notes still reach
			// it. A Solllieferschein source makes the lookup use that type instead of this
			// document's type.
			if (ansprechpartner == null && geschäftspartner != null && !BelegTypen.IstRechnungsbeleg(belegTyp))
			{
				Ansprechpartner belegtypAnsprechpartner = AP_für_Belegtyp_ermitteln((QuellBeleg.BelegTyp == BelegTyp.Solllieferschein) ? BelegTyp.Solllieferschein : belegTyp, geschäftspartner);
				if (belegtypAnsprechpartner == null)
				{
					// Existing documents with a partner keep their contact. New ones first match
					// the source's contact name against the partner's contacts by VollName, and
					// take the source's contact object only when the name is empty or whitespace.
					if (this.Geschäftspartner == null)
					{
						apName = QuellBeleg.LieferantenAnsp;
						if (apName != null && apName.Trim() != "")
						{
							foreach (Ansprechpartner item in geschäftspartner.Ansprechpartner)
							{
								if (apName == item.VollName)
								{
									ansprechpartner = item;
									break;
								}
							}
						}
						else if (QuellBeleg.Ansprechpartner != null)
						{
							ansprechpartner = QuellBeleg.Ansprechpartner;
						}
					}
				}
				else
				{
					ansprechpartner = belegtypAnsprechpartner;
					apName = ansprechpartner.VollName;
					anschriftÜbernehmen = false;
				}
			}
			// The partner is assigned only when Vergleich reports a difference. The same check
			// then ensures a contact is set only if it belongs to the partner now on the document.
			if (!DatensatzToolkit.Vergleich(this.Geschäftspartner, geschäftspartner))
			{
				this.Geschäftspartner = geschäftspartner;
			}
			if (ansprechpartner != null && DatensatzToolkit.Vergleich(this.Geschäftspartner, ansprechpartner.Firma))
			{
				this.Ansprechpartner = ansprechpartner;
			}
			// The header address is copied only when a header, its address and a contact exist and
			// a branch above asked for it (the header-contact fallback or the new-partner case).
			if (BelegAdressKopf != null && BelegAdressKopf.Anschrift != null && ansprechpartner != null && anschriftÜbernehmen)
			{
				anschrift.Übernehmen(BelegAdressKopf.Anschrift);
			}
			// Written on every path of the matching branch; when no branch changed apName it
			// writes back the value read at the start.
			LieferantenAnsp = apName;
		}
		else if (this.Geschäftspartner == null)
		{
			throw new ZephirIllegalOperationException(Sprachtools.Translate("Es muss erst ein {0} ausgewählt werden.", new object[1] { GeschäftspartnerBez }));
		}
	}

	/// <summary>
	/// Reads the header row of this document by ID. PositionenZurücksetzen drops the loaded
	/// positions so they are built again on the next load. PrüfungGaebModus lets a final invoice
	/// switch on GAEB mode.
	/// </summary>
	public void LadeBelegkopf(bool PositionenZurücksetzen, bool PrüfungGaebModus = false)
	{
		// History stays off while the fields are filled and is switched back on only at the end of
		// the normal path. The catch block rethrows, so it is not re-enabled after a failure.
		History.Enabled = false;
		if (PositionenZurücksetzen)
		{
			positionen = null;
			artikelPositionen = null;
		}
		warningMessage = "";
		fehlerTypen = KonsistenzFehlerTyp.Fehlerfrei;
		try
		{
			int anschriftID;
			int zahlungsbedingungID;
			// -1 marks an empty tax-key slot. After reading, each slot whose ID is still -1 gets
			// null instead of a loaded Steuerschlüssel.
			int[] steuerschlüsselIDs = new int[3] { -1, -1, -1 };
			int wert = -1;
			// The left join with ort supplies aOrt; a document without a location still returns
			// its row, with empty location columns.
			using (IDataReaderEx dataReaderEx = dbConn.getResultReaderEx("SELECT * FROM einkaufbeleg LEFT JOIN ort ON ort.OrtID = einkaufbeleg.OrtID WHERE BelegID=" + ID, Array.Empty<Parameter>()))
			{
				// A missing row becomes an ApplicationException; the catch below records it as a
				// warning and passes it on.
				if (!dataReaderEx.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Der Beleg mit der ID '{0}' konnte nicht gefunden werden.", new object[1] { belegID }));
				}
				belegTyp = (BelegTyp)dataReaderEx.GetInt32("BelegTyp");
				Trace.WriteLine("LadeBelegkopf(" + PositionenZurücksetzen + ") für " + BelegeToolkit.BelegTypKurzzeichenExt(belegTyp) + " " + belegnummer + " [" + belegID + "]", "><<°> BelegBase");
				TypSchlüssel = (TypSchlüssel)dataReaderEx.GetInt32("eTypSchluessel");
				belegnummer = dataReaderEx.GetInt64("BelegNummer");
				bearbeiterID = dataReaderEx.GetNullsafeInt("BearbeiterID", 0);
				betreuerID = dataReaderEx.GetNullsafeInt("BetreuerID", 0);
				bruttoNetto = BruttoNetto.GetByID(dataReaderEx.GetInt32("eBruttoNetto"));
				BelegDatum = DbConnection.DBStringToZephirDate(dataReaderEx["DateAusgang"]);
				geändert = DbConnection.DBStringToZephirDate(dataReaderEx["DateLetzteAenderung"]);
				erstellt = DbConnection.DBStringToZephirDate(dataReaderEx["DateErstellung"]);
				fälligkeitsDatum = dataReaderEx.GetZephirDate("dateFaellig");
				fälligkeitsDatum2 = dataReaderEx.GetZephirDate("dateFaellig2");
				fälligkeitsDatumBestätigt = dataReaderEx.GetZephirDate("dateBestFaellig");
				mhd = dataReaderEx.GetZephirDate("dateMHD");
				abgeschlossen = dataReaderEx.GetBoolean("bGebucht");
				archiv = dataReaderEx.GetBoolean("bArchiv");
				nettoGesamtwert = dataReaderEx.GetDecimal("fpGesamtWert");
				nettoGesamtWertGaeb = dataReaderEx.GetDecimal("fpGesamtwertSchlussrechnung");
				rohgewinn = dataReaderEx.GetDecimal("fpRohGewinn");
				steuerBetrag = dataReaderEx.GetDecimal("fpSteuerBetrag");
				steuerBetragGaeb = dataReaderEx.GetDecimal("fpSteuerBetragSchlussrechnung");
				belegRabatt = dataReaderEx.GetDecimal("fpRabatt");
				energiekostenZuschlag = dataReaderEx.GetDecimal("fpEnergieZuschlag");
				proformarechnungBetrag = dataReaderEx.GetNullsafeDecimal("fpProformarechnungsBetrag");
				notizen = dataReaderEx.GetString("aNotizen");
				lieferantenBez = dataReaderEx.GetString("aLieferantenBez");
				lieferantenBez2 = dataReaderEx.GetString("aLieferantenBez2");
				lieferantenBez3 = dataReaderEx.GetString("aLieferantenBez3");
				lieferantennummer = dataReaderEx.GetInt32("kundennummer");
				lieferantenAnsp = dataReaderEx.GetString("aLieferantenAnsp");
				version = dataReaderEx.GetInt32("version");
				ausgedruckt = dataReaderEx.GetBoolean("druckstatus");
				formularID = dataReaderEx.GetNullsafeInt("FormularID", 0);
				bestätigt = dataReaderEx.GetBoolean("bBestaetigt");
				geschützt = dataReaderEx.GetBoolean("bGeschuetzt");
				rechnungErhalten = dataReaderEx.GetBoolean("bRechnungErhalten");
				wareErhalten = dataReaderEx.GetBoolean("bWareErhalten");
				vorgangAbgeschlossen = dataReaderEx.GetBoolean("bVorgangAbgeschlossen");
				verbucht = dataReaderEx.GetBoolean("bVerbucht");
				bezahlt = dataReaderEx.GetBoolean("bBezahlt");
				bereitsBezahlt = dataReaderEx.GetNullsafeDecimal("fpBezahlt");
				wechselgeld = dataReaderEx.GetNullsafeDecimal("fpRueckgeld");
				datevAusgelagert = dataReaderEx.GetBoolean("bDatevAusgelagert");
				rechnungexportiert = dataReaderEx.GetBoolean("eUBLXMLExportstatus");
				vertreterAbgerechnet = dataReaderEx.GetBoolean("bVertreterabgerechnet");
				istFix = dataReaderEx.GetBoolean("bFix");
				zahlungsart = FiBuModul.Base.ZahlungsArt.GetByID(dataReaderEx.GetInt32("eZahlungsart"));
				bankverbindungID = dataReaderEx.GetNullsafeInt("BankVerbindungID", 0);
				belegnummer2 = dataReaderEx.GetString("belegnummer2");
				fakturahinweis = dataReaderEx.GetString("aFakturahinweis");
				defaultVertreterID1 = dataReaderEx.GetNullsafeInt("defaultVertreterID1", 0);
				defaultVertreterID2 = dataReaderEx.GetNullsafeInt("defaultVertreterID2", 0);
				defaultVertreterAnteil2 = dataReaderEx.GetNullsafeInt("ProzentFuerVertreter2", 0);
				defaultArtikelDruckAnsicht = (ArtikelDruckAnsicht)dataReaderEx.GetInt32("xDefaultArtikelDruckAnsicht");
				defaultArtikelDruckAnsichtVorbeleg = (ArtikelDruckAnsicht)dataReaderEx.GetInt32("xDefaultArtikelDruckAnsichtVorbeleg");
				belegDruckeinstellungen = (BelegDruckeinstellungen)dataReaderEx.GetInt32("xBelegDruckeinstellungen");
				vertragid = dataReaderEx.GetNullsafeInt("VertragID", 0);
				projektID = dataReaderEx.GetNullsafeInt("defaultProjektID", 0);
				gesamtGewicht = WindowsControlLibrary.Misc.WE.GetWertEinheit(dataReaderEx, "fpGesamtgewicht");
				defaultLieferanschriftID = dataReaderEx.GetNullsafeInt("StandardlieferanschriftID", 0);
				serialVorgabe = SerialVorgabe.GetByID(dataReaderEx.GetInt32("eSerialVorgabe"));
				serialAddon = dataReaderEx.GetInt32("serialAddon");
				chargenVorgabe = ChargenVorgabe.GetByID(dataReaderEx.GetInt32("eChargenVorgabe"));
				chargenAddon = dataReaderEx.GetInt32("chargenAddon");
				zeichnungsnummerVorgabe = ZeichnungsnummerVorgabe.GetByID(dataReaderEx.GetInt32("eZeichnungsnummerVorgabe"));
				zeichnungsAddon = dataReaderEx.GetInt32("zeichnungsAddon");
				// Column suffixes are 1-based: slot 0 reads StSchlID1, fpStSchlWert1 and
				// fpStSchlSteuerBetrag1. The tax-key ID loop covers three slots; the two amount
				// loops follow their arrays' lengths.
				for (int i = 0; i < steuerschlüsselIDs.Length; i++)
				{
					steuerschlüsselIDs[i] = DbConnection.DBToInt(dataReaderEx["StSchlID" + (i + 1)]);
				}
				for (int j = 0; j < stSchlGesamtWert.Length; j++)
				{
					stSchlGesamtWert[j] = dataReaderEx.GetDecimal("fpStSchlWert" + (j + 1));
				}
				for (int k = 0; k < stSchlSteuerBeträge.Length; k++)
				{
					stSchlSteuerBeträge[k] = dataReaderEx.GetDecimal("fpStSchlSteuerBetrag" + (k + 1));
				}
				qStGewinnBetrag = dataReaderEx.GetNullsafeDecimal("fpBetragQStGewinn");
				qStMwStBetrag = dataReaderEx.GetNullsafeDecimal("fpBetragQStMwSt");
				qStGwStBetrag = dataReaderEx.GetNullsafeDecimal("fpBetragQStGwSt");
				ortID = dataReaderEx.GetNullsafeInt("OrtID", 0);
				ortName = dataReaderEx.GetNullsafeString("aOrt");
				artikelpositionsAnzahl = dataReaderEx.GetInt32("Positionen");
				zahlungsbedingungID = dataReaderEx.GetNullsafeInt("ZahlungsBedID", 0);
				geschäftspartnerID = DbConnection.DBToInt(dataReaderEx["GeschaeftspartnerID"]);
				anschriftID = dataReaderEx.GetNullsafeInt("AnschriftID", 0);
				// Stored in wert and resolved only after the reader is closed. An ID of -1 skips
				// the lookup and keeps the previous defaultLagerplatz.
				wert = DbConnection.DBToInt(dataReaderEx["defaultLagerplatzID"]);
				kontoID = DbConnection.DBToInt(dataReaderEx["kontoID"]);
				kostenstelleID = DbConnection.DBToInt(dataReaderEx["defaultKostenstelleID"]);
				kostenträgerID = DbConnection.DBToInt(dataReaderEx["defaultKostentraegerID"]);
				kostenstelleID2 = DbConnection.DBToInt(dataReaderEx["defaultKostenstelleID2"]);
				kostenträgerID2 = DbConnection.DBToInt(dataReaderEx["defaultKostentraegerID2"]);
				kostenstelleID3 = DbConnection.DBToInt(dataReaderEx["defaultKostenstelleID3"]);
				kostenträgerID3 = DbConnection.DBToInt(dataReaderEx["defaultKostentraegerID3"]);
				preisliste = dataReaderEx.GetInt32("Preisliste");
				komplettLieferung = dataReaderEx.GetBoolean("bKomplettLieferung");
				konsignation = dataReaderEx.GetBoolean("bKonsignation");
				direktLieferung = dataReaderEx.GetBoolean("bDirektLieferung");
				objektBezeichnung = dataReaderEx.GetString("aObjektBez");
				chance = dataReaderEx.GetInt32("Chance");
				anspID = dataReaderEx.GetNullsafeInt("AnspID", 0);
				kurs = dataReaderEx.GetDecimal("fpKurs");
				kursDatum = dataReaderEx.GetZephirDate("dateKursVom");
				währungID = dataReaderEx.GetInt32("WaehrungID");
				istFremdwährung = dataReaderEx.GetBoolean("bIsFremdwaehrung");
				aUBestätigtAm = dataReaderEx.GetZephirDate("dateAUbestAm");
				positionsnummernSchrittweite = dataReaderEx.GetInt32("positionsnummernSchrittweite");
				angebotsstatusID = dataReaderEx.GetNullsafeInt(table.AngebotAblehnungsgrundID.ColumnName, 0);
				letzteZahlung = dataReaderEx.GetZephirDate("dateLetzteZahlung");
				fixeLieferanschriftID = dataReaderEx.GetNullsafeInt("FixeLieferanschriftID", 0);
				rechnunggeschäftspartnerID = dataReaderEx.GetNullsafeInt("RechnungGeschaeftspartnerID", 0);
				rechnungansprID = dataReaderEx.GetNullsafeInt("RechnungAnsprechID", 0);
				rechnungAnspBez = dataReaderEx.GetString("aRechnungAnspBez");
				gaebVersion = GAEBInfo.GetVersion(dataReaderEx.GetString("aGaebFormat"));
			}
			// Only switches GAEB mode on; an already active mode is never switched off here.
			if (PrüfungGaebModus && IstSchlussrechnung)
			{
				GaebModus = true;
			}
			// The cached delivery address list is emptied and dropped so it does not keep
			// addresses of the previous load.
			if (lieferAnschriften != null)
			{
				lieferAnschriften.Clear();
				lieferAnschriften = null;
			}
			for (int l = 0; l < steuerschlüsselIDs.Length; l++)
			{
				stSchl[l] = ((steuerschlüsselIDs[l] == -1) ? null : global::FiBuModul.Steuerschlüssel.Steuerschlüssel.LoadSpeicherobjekt(steuerschlüsselIDs[l]));
			}
			// The address is always rebuilt with the shared History, so later edits to it can be
			// recorded once History is on again.
			anschrift = new Anschrift(anschriftID, History);
			// The payment terms object is replaced only when none exists or the stored ID changed,
			// so reloading with the same ID keeps the existing instance.
			if (zahlungsbedingung == null || zahlungsbedingungID != zahlungsbedingung.ID)
			{
				zahlungsbedingung = new Zahlungsbedingung(user, zahlungsbedingungID);
			}
			if (wert != -1)
			{
				defaultLagerplatz = LagerManager.GetLagerPlatz(wert);
			}
		}
		catch (Exception ex)
		{
			// The full exception text is stored as a consistency warning of type Anderes before
			// the exception is rethrown.
			AddWarning(ex.ToString(), KonsistenzFehlerTyp.Anderes);
			throw;
		}
		History.Enabled = true;
	}

	/// <summary>
	/// Returns the booking ID linked to this document, or 0 when it is not posted or no booking
	/// references it as UrBelegID.
	/// </summary>
	public int LadeBuchungID()
	{
		int result = 0;
		if (Verbucht)
		{
			string select = "SELECT DISTINCT BuchungID \nFROM buchung \n" + $"WHERE UrBelegID = {this.ID}";
			List<int> buchungIDs = dbConn.getSingleColumn_Int32(select, Array.Empty<Parameter>());
			// With several bookings the first returned ID is used; the query has no ORDER BY, so
			// the database decides which one comes first.
			if (buchungIDs != null && buchungIDs.Count > 0)
			{
				result = buchungIDs[0];
			}
		}
		return result;
	}

	public void LadePositionen()
	{
		string meldung = $"LadePositionen() für {BelegeToolkit.BelegTypKurzzeichenExt(belegTyp)} {belegnummer} [{belegID}]";
		Trace.WriteLine(meldung, "BelegBase");
		// Main document references are kept when data is cached from the database and cleared
		// otherwise.
		if (!CacheDataFromDB && hauptBelege != null)
		{
			hauptBelege.Clear();
		}
		// The first call creates the collection and gets the article position list from it. Later
		// calls clear and reuse both, so outside references to them stay valid.
		if (positionen == null)
		{
			positionen = new PositionsCollection(this, out artikelPositionen);
		}
		else
		{
			positionen.Clear();
		}
		Load_Belegpositionen_Intern();
	}

	public void LeaveEditmode()
	{
		// Main documents are released only if this document holds any locks on them; this document
		// acts as the master.
		LeaveEditmode(gesperrteHauptBelege.Count > 0, NurHauptbelegeEntsperren: false, rowLocker.Token, this, WeitereBelegSperren: true, ZwischenbelegeSperren: false);
	}

	public void LeaveEditmode(bool ZwischenbelegeSperren = false)
	{
		LeaveEditmode(gesperrteHauptBelege.Count > 0, NurHauptbelegeEntsperren: false, rowLocker.Token, this, WeitereBelegSperren: true, ZwischenbelegeSperren);
	}

	public void LeaveEditmode(IBeleg MasterBeleg)
	{
		LeaveEditmode(gesperrteHauptBelege.Count > 0, NurHauptbelegeEntsperren: false, rowLocker.Token, MasterBeleg, WeitereBelegSperren: true, ZwischenbelegeSperren: false);
	}

	public void LeaveEditmode(bool HauptbelegeEntsperren, IBeleg MasterBeleg)
	{
		LeaveEditmode(HauptbelegeEntsperren, NurHauptbelegeEntsperren: false, rowLocker.Token, MasterBeleg, WeitereBelegSperren: true, ZwischenbelegeSperren: false);
	}

	public void LeaveEditmode(bool HauptbelegeEntsperren, Token Token, IBeleg MasterBeleg)
	{
		LeaveEditmode(HauptbelegeEntsperren, NurHauptbelegeEntsperren: false, Token, MasterBeleg, WeitereBelegSperren: true, ZwischenbelegeSperren: false);
	}

	public void LeaveEditmode(BelegController BC, Token Token, IBeleg MasterBeleg)
	{
		LeaveEditmode(HauptbelegeEntsperren: true, BC, Token, MasterBeleg);
	}

	/// <summary>
	/// With a controller, main documents the controller still holds stay locked. Without one, the
	/// call goes to the overload with the plain token.
	/// </summary>
	public void LeaveEditmode(bool HauptbelegeEntsperren, BelegController BC, Token Token, IBeleg MasterBeleg)
	{
		if (BC == null)
		{
			LeaveEditmode(HauptbelegeEntsperren, Token, MasterBeleg);
			return;
		}
		if (HauptbelegeEntsperren)
		{
			// IDs are collected first and removed after the loop because the locked set cannot
			// change while it is being enumerated.
			List<int> list = new List<int>();
			foreach (int gesperrteHauptBeleg in gesperrteHauptBelege)
			{
				if (!BC.ContainsBeleg(gesperrteHauptBeleg))
				{
					GetGesperrtenBeleg(gesperrteHauptBeleg).LeaveEditmode(HauptbelegeEntsperren: false, NurHauptbelegeEntsperren: false, Token, MasterBeleg);
					list.Add(gesperrteHauptBeleg);
				}
			}
			foreach (int entsperrterBeleg in list)
			{
				RemoveGesperrtenBeleg(entsperrterBeleg);
			}
		}
		// This document's own lock is released only when the controller does not contain it.
		if (!BC.ContainsBeleg(ID))
		{
			rowLocker.LeaveEditmode(Token);
		}
	}

	/// <summary>
	/// Full release: WeitereBelegSperren lets the call reach other documents, and the nested calls
	/// pass false so they stop at their own lock.
	/// </summary>
	public void LeaveEditmode(bool HauptbelegeEntsperren, bool NurHauptbelegeEntsperren, Token Token, IBeleg MasterBeleg, bool WeitereBelegSperren = true, bool ZwischenbelegeSperren = false)
	{
		if (WeitereBelegSperren)
		{
			if (ZwischenbelegeSperren)
			{
				// Intermediate documents are all documents in the controller that are editing,
				// except the master and this document's locked main documents. Each is forced into
				// real edit mode and given the current token before release, so its lock accepts
				// this token.
				foreach (BelegBase value in belegController.Belege.Values)
				{
					if (value == null || (MasterBeleg != null && value.ID == MasterBeleg.ID) || gesperrteHauptBelege.ContainsKey(value.ID) || !value.Editiermodus)
					{
						continue;
					}
					if (value.rowLocker.Editiermodus && !value.rowLocker.RealEditiermodus)
					{
						value.rowLocker.RealEditiermodus = true;
					}
					// The token is replaced only when the document already holds one with a
					// different number; a null token stays as it is.
					if (value.rowLocker.Token != null && value.rowLocker.Token.Nr != Token.Nr)
					{
						value.rowLocker.Token = Token;
					}
					value.LeaveEditmode(HauptbelegeEntsperren: false, NurHauptbelegeEntsperren, Token, MasterBeleg, WeitereBelegSperren: false, ZwischenbelegeSperren: false);
				}
			}
			if (HauptbelegeEntsperren)
			{
				List<int> list = new List<int>();
				// Each main document is loaded through the controller and released recursively,
				// which also releases its own main documents. This document is skipped if it
				// appears among them.
				foreach (int gesperrteHauptBeleg in gesperrteHauptBelege)
				{
					IBeleg hauptbeleg = belegController.Lade_Beleg(gesperrteHauptBeleg, false);
					if (!this.Equals(hauptbeleg))
					{
						hauptbeleg.LeaveEditmode(HauptbelegeEntsperren: true, NurHauptbelegeEntsperren, Token, MasterBeleg, WeitereBelegSperren: true, ZwischenbelegeSperren: false);
						list.Add(gesperrteHauptBeleg);
					}
				}
				foreach (int item in list)
				{
					gesperrteHauptBelege.Remove(item);
				}
			}
		}
		// The controller forgets this document only when the row locker reports the lock was
		// released.
		if (rowLocker.LeaveEditmode(Token, NurHauptbelegeEntsperren))
		{
			belegController.RemoveGesperrtenBeleg(belegID);
		}
		// Once edit mode has ended, this document's own ID is removed from the list of main
		// document locks.
		if (!Editiermodus)
		{
			gesperrteHauptBelege.Remove(belegID);
		}
	}

	public void LieferanschriftenNeuladen()
	{
		// Setting the property to null resets the list. The loop then adds each article position's
		// address, with duplicates skipped by Contains, so each address used ends up in it once.
		Lieferanschriften = null;
		foreach (IArtikelPosition artikelPosition in ArtikelPositionen)
		{
			if (!Lieferanschriften.Contains(artikelPosition.Lieferanschrift))
			{
				Lieferanschriften.Add(artikelPosition.Lieferanschrift);
			}
		}
	}

	/// <summary>
	/// Example: addresses A (default), B and C, and the positions use only B. With
	/// StandardlieferanschriftNeusetzen, A is unused, so B becomes the default and
	/// DefaultLieferanschriftID points to B. A and C then count as unneeded and are deleted unless
	/// other documents use them.
	/// </summary>
	public void LieferanschriftenLöschen(bool StandardlieferanschriftNeusetzen = false)
	{
		Lieferanschrift standardLieferanschrift = null;
		if (StandardlieferanschriftNeusetzen)
		{
			foreach (Lieferanschrift item in Lieferanschriften)
			{
				if (item.IsDefault)
				{
					standardLieferanschrift = item;
					break;
				}
			}
			bool standardVerwendet = false;
			if (standardLieferanschrift != null)
			{
				foreach (IArtikelPosition artikelPosition in ArtikelPositionen)
				{
					if (artikelPosition.Lieferanschrift != null && artikelPosition.Lieferanschrift.ID == standardLieferanschrift.ID)
					{
						standardVerwendet = true;
						break;
					}
				}
			}
			else
			{
				// With no default in the list, only the first address is marked default and saved;
				// an empty list changes nothing.
				foreach (Lieferanschrift ersteLieferanschrift in Lieferanschriften)
				{
					ersteLieferanschrift.IsDefault = true;
					ersteLieferanschrift.Save();
					break;
				}
			}
			if (!standardVerwendet && standardLieferanschrift != null)
			{
				// The first position whose address differs from the unused default takes its
				// place; the document is saved with the new default ID before the flags move.
				foreach (IArtikelPosition artikelPosition in ArtikelPositionen)
				{
					if (artikelPosition.Lieferanschrift != null && artikelPosition.Lieferanschrift.ID != standardLieferanschrift.ID)
					{
						DefaultLieferanschriftID = artikelPosition.Lieferanschrift.ID;
						Save();
						artikelPosition.Lieferanschrift.IsDefault = true;
						foreach (Lieferanschrift lieferanschrift in Lieferanschriften)
						{
							if (lieferanschrift.ID == standardLieferanschrift.ID)
							{
								lieferanschrift.IsDefault = false;
								break;
							}
						}
						break;
					}
				}
			}
		}
		foreach (Lieferanschrift überflüssigeLieferanschrift in ÜberflüssigeLAsuchen())
		{
			// An unneeded address is deleted only if no position of another order references it. A
			// count of 0 or an empty result allows deletion.
			string select = $"SELECT COUNT(*) FROM bestellungartikelpositionen WHERE LieferanschriftID = {überflüssigeLieferanschrift.ID} AND BestellungID <>{ID}";
			List<int> anzahl = dbConn.getSingleColumn_Int32(select, Array.Empty<Parameter>());
			bool anderweitigVerwendet = false;
			if (anzahl != null && anzahl.Count > 0)
			{
				anderweitigVerwendet = Convert.ToInt32(anzahl[0]) > 0;
			}
			if (!anderweitigVerwendet)
			{
				überflüssigeLieferanschrift.Delete();
			}
		}
	}

	/// <summary>
	/// An address is unneeded when no article position refers to its ID and it is not the default.
	/// Each address is compared against all positions.
	/// </summary>
	public List<Lieferanschrift> ÜberflüssigeLAsuchen()
	{
		List<Lieferanschrift> list = new List<Lieferanschrift>();
		foreach (Lieferanschrift item in Lieferanschriften)
		{
			bool verwendet = false;
			foreach (IArtikelPosition artikelPosition in ArtikelPositionen)
			{
				if (artikelPosition.Lieferanschrift != null && artikelPosition.Lieferanschrift.ID == item.ID)
				{
					verwendet = true;
					break;
				}
			}
			if (!verwendet && !item.IsDefault)
			{
				list.Add(item);
			}
		}
		return list;
	}
}
