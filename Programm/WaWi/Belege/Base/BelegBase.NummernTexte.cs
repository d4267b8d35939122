/*
 * Exposes the document's numbers, texts and amounts, plus helpers for locked main documents,
 * warnings and choosing a contact person. Most setters pass the old and new value to
 * History.OnUpdateValue before assigning, so each change is logged. Amount getters call
 * UpdateStats first so the cached totals are current. In Buchungsmodus with a foreign currency
 * they then divide by kurs and round to two places. Some getters repair their own fields or
 * substitute a default of 1 when the stored value is 0.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;
using FiBuModul;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;

namespace WaWi.Belege.Base {
	public abstract partial class BelegBase : BelegExt, IBeleg, ILagerbewegung {

		#region Fields

		public decimal Wechselgeld {
			get {
				return wechselgeld;
			}
			set {
				// History is called before the field is overwritten so that it still sees the old
				// value; swapping these two lines would log the new value as both old and new.
				this.History.OnUpdateValue(Sprachtools.Translate("Wechselgeld", new object[0]), this.wechselgeld, value);
				this.wechselgeld = value;
			}
		}


		/// <summary>
		/// The type's short code and the number, joined by one space; for belegnummer 1005 the
		/// result is the code followed by " 1005".
		/// </summary>
		public string VolleNummer => WindowsControlLibrary.Belege.BelegeToolkit.BelegTypKurzzeichen(this.belegTyp) + " " + this.belegnummer;



		public string BelegNummerDruck {
			get {
				return this.belegnummerdruck;
			}
			set {
				this.belegnummerdruck = value;
			}
		}


		/// <summary>
		/// Can become negative once more has been paid than the GAEB gross total; for example 1190
		/// - 1200 = -10.
		/// </summary>
		public decimal ZahlbetragGaeb => BruttoGesamtWertGaeb - BereitsBezahlt;


		public int AngebotsStatusID {
			get {
				return angebotsstatusID;
			}
			set {
				// A change is logged only if the old or the new value passes IsValidID and the two
				// differ, so a switch between two values that both fail IsValidID is not logged.
				// The log entry records that the field changed but not its values.
				if (DatensatzToolkit.IsValidID(angebotsstatusID) || DatensatzToolkit.IsValidID(value)) {
					if (angebotsstatusID != value) {
						this.History.LogFeldGeändertUnbekannt(Sprachtools.Translate("Angebotablehnungsgrund", new object[0]), false);
					}
				}
				angebotsstatusID = value;
			}
		}


		public int BankverbindungID {
			get {
				return bankverbindungID;
			}
			set {
				bankverbindungID = value;
			}
		}


		/// <summary>
		/// Der Chance-Wert der dem Beleg zugeschrieben wird.
		/// </summary>
		public int Chance {
			get {
				return chance;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Chance", new object[0]), this.chance, value);
				this.chance = value;
			}
		}


		public int ChargenAddon {
			get {
				// A stored 0 counts as unset and reads as 1; negative values are returned
				// unchanged.
				if (chargenAddon != 0) {
					return chargenAddon;
				}
				return 1;
			}
			set {
				chargenAddon = value;
			}
		}


		public int DefaultLieferanschriftID {
			get {
				// The getter repairs its own field: if addresses exist and the stored ID is 0 or
				// not among them, the first address's ID is written back and returned. With an
				// empty list the stored value is returned untouched, even if it is stale.
				if (Lieferanschriften.Count > 0) {
					if (defaultLieferanschriftID == 0) {
						defaultLieferanschriftID = Lieferanschriften[0].ID;
					} else {
						bool Contains = false;
						foreach (Lieferanschrift lf in Lieferanschriften) {
							if (lf.ID == defaultLieferanschriftID) {
								Contains = true;
								break;
							}
						}
						if (Contains == false) {
							defaultLieferanschriftID = Lieferanschriften[0].ID;
						}
					}
				}
				return defaultLieferanschriftID;
			}
			set {
				defaultLieferanschriftID = value;
			}
		}


		public int DefaultVertreterAnteil2 {
			get {
				return defaultVertreterAnteil2;
			}
			set {
				// The translation key ends with a space, so it must match exactly that key in the
				// translation source.
				this.History.OnUpdateValue(Sprachtools.Translate("Anteil Vertreter 2 ", new object[0]), this.defaultVertreterAnteil2, value);
				this.defaultVertreterAnteil2 = value;
			}
		}


		public int FixeLieferanschriftID {
			get {
				return fixeLieferanschriftID;
			}
			set {
				// Outside AV_VersandInfo documents the assignment is silently dropped and the
				// previous value stays.
				if (this.belegTyp == WindowsControlLibrary.Belege.BelegTyp.AV_VersandInfo) {
					fixeLieferanschriftID = value;
				}
			}
		}

		public int FormularID {
			get {
				return formularID;
			}
			set {
				formularID = value;
			}
		}


		public long BelegNummer {
			get {
				return this.belegnummer;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Belegnummer", new object[0]), this.belegnummer, value);
				this.belegnummer = value;
			}
		}


		public string BelegNummer2 {
			get {
				return this.belegnummer2;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Belegnummer 2", new object[0]), this.belegnummer2, value);
				this.belegnummer2 = value;
			}
		}


		public int ID {
			get {
				return belegID;
			}
		}


		public int GeschäftspartnerID {
			get {
				return geschäftspartnerID;
			}
		}


		public string Fakturahinweis {
			get {
				return fakturahinweis;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Fakturahinweis", new object[0]), this.fakturahinweis, value);
				this.fakturahinweis = value;
			}
		}


		public string FälligkeitsDatumBez {
			get {
				// Picks the label for the due-date field by document type; any type not listed
				// gets "Liefertermin".
				switch (this.belegTyp) {
					case WindowsControlLibrary.Belege.BelegTyp.AF_Versand:
					case WindowsControlLibrary.Belege.BelegTyp.Zuhaltung:
						return (Sprachtools.Translate("Gültig bis", new object[0]));
					case WindowsControlLibrary.Belege.BelegTyp.AA_Gutschrift:
					case WindowsControlLibrary.Belege.BelegTyp.AR_Rechnung:
					case WindowsControlLibrary.Belege.BelegTyp.AR_Proformarechnung:
					case WindowsControlLibrary.Belege.BelegTyp.GutschriftVK:
					case WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung:
					case WindowsControlLibrary.Belege.BelegTyp.Zahlungseingang:
						return (Sprachtools.Translate("Fällig", new object[0]));
					case WindowsControlLibrary.Belege.BelegTyp.Lieferschein:
						// For delivery notes the label also depends on EinlagerungErzeugen.
						if (this.EinlagerungErzeugen == true) {
							return (Sprachtools.Translate("Einlagern bis", new object[0]));
						} else {
							return (Sprachtools.Translate("Liefertermin", new object[0]));
						}
					default:
						return (Sprachtools.Translate("Liefertermin", new object[0]));
				}
			}
		}



		public string LieferantenAnsp {
			get {
				return lieferantenAnsp;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Ansprechpartner", new object[0]), this.lieferantenAnsp, value);
				this.lieferantenAnsp = value;
			}
		}


		public string LieferantenBez {
			get {
				return lieferantenBez;
			}
		}

		public string LieferantenBez2 {
			get {
				return lieferantenBez2;
			}
		}

		public string LieferantenBez3 {
			get {
				return lieferantenBez3;
			}
		}


		public int Lieferantennummer {
			get {
				return lieferantennummer;
			}
		}


		public override int NksBelegwährung {
			get {
				// While a currency is set, its decimal places overwrite the field on every read,
				// so a value given through the setter only lasts while Währung is null.
				if (Währung != null) {
					nks_Währung = Währung.Nachkommastellen;
				}
				return nks_Währung;
			}
			set {
				nks_Währung = value;
			}
		}


		public string Notizen {
			get {
				return this.notizen;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Notizen", new object[0]), this.notizen, value);
				this.notizen = value;
			}
		}


		public string ObjektBezeichnung {
			get {
				return this.objektBezeichnung;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Objektbezeichnung", new object[0]), this.objektBezeichnung, value);
				this.objektBezeichnung = value;
			}
		}



		/// <summary>
		/// ID der Gemeinde hinterlegen.
		/// Rohelementdaten des Beleges aktualisieren...
		/// </summary>
		public int OrtID {
			get {
				// UpdateStats runs before ortID is read, so any recalculation it performs is
				// applied before the value is returned.
				UpdateStats();
				return ortID;
			}
			set {
				ortID = value;
			}
		}


		public string OrtName {
			get {
				return ortName;
			}
			set {
				ortName = value;
			}
		}


		public int PositionsnummernSchrittweite {
			get {
				// Zero or negative steps read as 1, so position numbering always advances.
				if (positionsnummernSchrittweite >= 1) {
					return positionsnummernSchrittweite;
				}
				return 1;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Positionsnummernschrittweite", new object[0]), this.positionsnummernSchrittweite, value);
				this.positionsnummernSchrittweite = value;
			}
		}


		public int PreisListe {
			get {
				return this.preisliste;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Preisliste", new object[0]), this.preisliste, value);
				this.preisliste = value;
			}
		}


		public decimal ProformarechnungBetrag {
			get {
				return proformarechnungBetrag;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Proformarechnungbetrag", new object[0]), this.proformarechnungBetrag, value);
				this.proformarechnungBetrag = value;
			}
		}


		public decimal QStMwStBetrag {
			get {
				UpdateStats();
				decimal Result = qStMwStBetrag;
				// Converts the stored amount by dividing it by kurs; for example 100 with kurs
				// 1.25 gives 80.00, rounded to two places.
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}


		public decimal QStGwStBetrag {
			get {
				UpdateStats();
				decimal Result = qStGwStBetrag;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}


		/// <summary>
		/// Discount amount on the raw net total, scaled by the energy surcharge; for example 1000
		/// net, 10 % discount and 5 % surcharge give 1000 * 0.10 * 1.05 = 105.
		/// </summary>
		public decimal RabattAbsolutRohgesamtwertNetto => (RohGesamtWertNetto * (this.BelegRabatt / 100M)) * ((1 + (this.EnergiekostenZuschlag / 100)));

		public decimal RabattAbsolutRohgesamtwertNettoGaeb => (RohGesamtWertNettoGaeb * (BelegRabatt / 100M)) * ((1 + (EnergiekostenZuschlag / 100)));


		/// <summary>
		/// Uses the gross raw total for Brutto documents and the net raw total otherwise.
		/// </summary>
		public decimal RohGesamtWert => BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Brutto
					? RohGesamtWertBrutto
					: RohGesamtWertNetto;


		public decimal RohGesamtWertBrutto {
			get {
				UpdateStats();
				return bruttoGesamtwertRoh;
			}
		}


		public decimal RohGesamtWertNetto {
			get {
				UpdateStats();
				return nettoGesamtwertRoh;
			}
		}
		public decimal RohGesamtWertBruttoGaeb {
			get {
				UpdateStats();
				return bruttoGesamtwertRohGaeb;
			}
		}

		public decimal RohGesamtWertNettoGaeb {
			get {
				UpdateStats();
				return nettoGesamtwertRohGaeb;
			}
		}


		public decimal Rohgewinn => rohgewinn;


		public int RowLockerVersion {
			get {
				// Reads the version straight from rowLocker, unlike Version below, which has its
				// own field and is logged.
				return rowLocker.Version;
			}
		}


		public int SerialAddon {
			get {
				if (serialAddon != 0) {
					return serialAddon;
				}
				return 1;
			}
			set {
				serialAddon = value;
			}
		}


		public override decimal SteuerBetrag {
			get {
				decimal Result;
				// In GaebModus the value comes from SteuerBetragGaeb, which already divides by
				// kurs. The conversion below therefore excludes GaebModus so the rate is not
				// applied twice.
				if (GaebModus == true) {
					Result = SteuerBetragGaeb;
				} else {
					UpdateStats();
					Result = steuerBetrag;
				}
				if (GaebModus != true && Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}


		public override decimal SteuerBetragGaeb {
			get {
				UpdateStats();
				decimal Result = steuerBetragGaeb;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}

			set {
				// Writes the field directly without logging to History.
				steuerBetragGaeb = value;
			}
		}

		public int Version {
			get {
				return version;
			}
			set {
				this.History.OnUpdateValue(Sprachtools.Translate("Version", new object[0]), this.version, value);
				version = value;
			}
		}

		public int VertragID {
			get {
				return vertragid;
			}
			set {
				vertragid = value;
			}
		}


		public string WarningMessage {
			get {
				return this.warningMessage;
			}
		}


		public int ZeichnungsAddon {
			get {
				if (zeichnungsAddon != 0) {
					return zeichnungsAddon;
				}
				return 1;
			}
			set {
				zeichnungsAddon = value;
			}
		}

		/// <summary>
		/// Gross total minus what has been paid already; for example 500 - 200 = 300.
		/// </summary>
		public decimal Zahlbetrag => BruttoGesamtWert - this.BereitsBezahlt;



		/// <summary>
		/// Returns an empty string when no payment term is assigned.
		/// </summary>
		public string ZahlungsbedingungMatchcode => this.zahlungsbedingung?.Matchcode ?? "";


		/// <summary>
		/// Surcharge on the raw net total after the discount is removed; for example 1000 net, 10 %
		/// discount and 5 % surcharge give 1000 * 0.9 * 5 / 100 = 45.
		/// </summary>
		public decimal ZuschlagAbsolutRohgesamtwertNetto => (RohGesamtWertNetto * (decimal.One - this.belegRabatt / 100M)) * this.EnergiekostenZuschlag / 100;


		/// <summary>
		/// Callers get a read-only view; entries are added through AddGesperrtenBeleg.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<int> GesperrteHauptBelegeIDs_List => gesperrteHauptBelege.AsReadOnly();
		public decimal Skontobetrag1 {
			get {
				// Every Skonto getter below follows the same steps: refresh via UpdateStats, read
				// the cached value, and convert by kurs in Buchungsmodus for foreign-currency
				// documents.
				UpdateStats();
				decimal Result = skontoBetrag1;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}

		public decimal Skontobetrag1GAEB {
			get {
				UpdateStats();
				decimal Result = skontoBetrag1Gaeb;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}

		public decimal Skontobetrag2 {
			get {
				UpdateStats();
				decimal Result = skontoBetrag2;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}

		public decimal Skontobetrag2GAEB {
			get {
				UpdateStats();
				decimal Result = skontoBetrag2Gaeb;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}

		public decimal Skontiert1 {
			get {
				UpdateStats();
				decimal Result = skontiert1;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}

		public decimal Skontiert1GAEB {
			get {
				UpdateStats();
				decimal Result = skontiert1Gaeb;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}

		public decimal Skontiert2 {
			get {
				UpdateStats();
				decimal Result = skontiert2;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}

		public decimal Skontiert2GAEB {
			get {
				UpdateStats();
				decimal Result = skontiert2Gaeb;
				if (Buchungsmodus && IstFremdwährung) {
					Result = FMath.Round(Result / kurs, 2);
				}
				return Result;
			}
		}
		#endregion

		#region Methods

		private void _RemoveBelegController_() {
			// Only forwards to RemoveBelegController3.
			RemoveBelegController3();
		}


		public bool AddGesperrtenBeleg(int BelegID) {

			// The controller, if one exists, is informed before the local check, so it receives
			// the ID even when that ID is the document's own.
			belegController?.AddGesperrtenBeleg(BelegID);
			// Because of the short-circuit, the document's own ID is never added to the local
			// list; the result is false for the own ID and whenever Add reports false.
			return (this.belegID != BelegID) && this.gesperrteHauptBelege.Add(BelegID);
		}


		public void AddHauptBeleg(int HauptbelegID) {
			// No duplicate or self check is done here, unlike in AddGesperrtenBeleg.
			this.HauptBelege.Add(HauptbelegID);
		}


		public void AddWarning(string S, KonsistenzFehlerTyp Typ) {
			// A null text adds no line, but its error type is still merged into fehlerTypen; every
			// text added ends with CRLF.
			if (S != null) {
				this.warningMessage = this.warningMessage + S + "\r\n";
			}
			this.fehlerTypen |= Typ;
		}


		/// <summary>
		/// Overload that uses the document's own type.
		/// </summary>
		public Ansprechpartner AP_für_Belegtyp_ermitteln(WaWi.Geschäftspartner.Geschäftspartner TempGP) => AP_für_Belegtyp_ermitteln(this.belegTyp, TempGP);
		#endregion

		/// <summary>
		/// Walks the partner's contact persons in list order and returns the first one whose flag
		/// fits the given document type. Some mappings are not one to one: Zuhaltung and AF_Versand
		/// use Angebot, Stundung and AA_Vorkasse use Beistellung, and Ratenzins uses Rueckgabe.
		/// AV_VersandInfo accepts either VersandInfo or Lieferschein.
		/// </summary>
		public Ansprechpartner AP_für_Belegtyp_ermitteln(WindowsControlLibrary.Belege.BelegTyp Belegtyp, WaWi.Geschäftspartner.Geschäftspartner TempGP) {

			if (TempGP != null) {

				foreach (Ansprechpartner AP in TempGP.Ansprechpartner) {
					if (((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Zuhaltung) && (AP.Angebot == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Kalkulation) && (AP.Auftrag == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag) && (AP.Auftrag == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Zahlungseingang) && (AP.Rechnung == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung) && (AP.Rechnung == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.GutschriftVK) && (AP.Gutschrift == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Stundung) && (AP.Beistellung == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Ratenzins) && (AP.Rueckgabe == true))
							|| ((WindowsControlLibrary.Belege.BelegTypen.IstRückgabeauftrag(Belegtyp)) && (AP.Rueckgabe == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein) && (AP.Lieferschein == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.Beistelllieferschein) && (AP.Beistellung == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AF_Versand) && (AP.Angebot == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AF_Teilrechnung) && (AP.Auftrag == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AF_Eigenrechnung) && (AP.Auftrag == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AV_VersandInfo) && ((AP.VersandInfo == true) || (AP.Lieferschein == true)))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AR_Rechnung) && (AP.Rechnung == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AR_Proformarechnung) && (AP.Rechnung == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AB_Rückgabe) && (AP.Rueckgabe == true))
							|| ((WindowsControlLibrary.Belege.BelegTypen.IstRücknahmeauftrag(Belegtyp)) && (AP.Rueckgabe == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AA_Gutschrift) && (AP.Gutschrift == true))
							|| ((Belegtyp == WindowsControlLibrary.Belege.BelegTyp.AA_Vorkasse) && (AP.Beistellung == true))) {
						return AP;
					}
				}

			}
			// Reached when TempGP is null, when it has no contact persons, or when no contact
			// person's flag fits the type, so callers must handle null.
			return null;
		}
	}
}
