/*
 * Supplies extra data for printing a document. It builds a one-row cash-discount table, merges
 * repeated rows in a print data set for ABR printing, and picks the document title for the print
 * or an email header. It also assembles phone and fax numbers for the editing user or the assigned
 * staff member. The methods share the document field beleg, the connection dbConn and the current
 * client settings. Every phone and fax helper ends in GetTelefonnummer with an address and two
 * number parts. GeneriereDatenFürSkonto adds a table with a fixed name, so a given DataSet can
 * pass through it only once.
 */
using PersonalModul;
using FiBuModul.Zahlungsbedingungen;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Data;
using System.Windows.Forms;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Artikel;
using WindowsControlLibrary.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace WaWi.Belege.Base
{
	public partial class Belegdruck
	{
		#region Private methods

		/// <summary>
		/// Adds a table "Rows" with exactly one row to dsSkonto and returns the same set.
		/// DataTableCollection.Add throws DuplicateNameException if the set already holds a "Rows"
		/// table.
		/// </summary>
		private DataSet GeneriereDatenFürSkonto(IBeleg beleg, DataSet dsSkonto)
		{
			DataTable dt = dsSkonto.Tables.Add("Rows");
			dt.Columns.Add("Zahlbar_bis_Skonto", typeof(string));
			dt.Columns.Add("Zahlbar_bis_Skonto2", typeof(string));
			dt.Columns.Add("Summe_Skontierbar", typeof(decimal));
			dt.Columns.Add("SkontoSatz1", typeof(decimal));
			dt.Columns.Add("SkontoSatz2", typeof(decimal));
			dt.Columns.Add("Skontobetrag1", typeof(decimal));
			dt.Columns.Add("Skontobetrag2", typeof(decimal));

			dt.Columns.Add("Zahlbetrag", typeof(decimal));
			dt.Columns.Add("Zahlbetrag_Skonto", typeof(decimal));
			dt.Columns.Add("Zahlbetrag_Skonto2", typeof(decimal));
			DataRow row = dt.NewRow();
			// The gross total is converted with the document's currency decimals; GAEB invoices
			// without ABR use the GAEB gross instead.
			decimal sumBrutto = this.beleg.BW_zu_GUI(this.beleg.BruttoGesamtWert, this.beleg.NksBelegwährung);
			if (BelegTypen.IstGAEB_RechnungOhneABR(Beleg.TypSchlüssel))
			{
				sumBrutto = this.beleg.BW_zu_GUI(this.beleg.BruttoGesamtWertGaeb, this.beleg.NksBelegwährung);
			}
			string zahlbar_bis_Skonto;
			string zahlbar_bis_Skonto2;
			// The second discount tier wins: if Skontobetrag2 is nonzero, both tiers get dates and
			// pay amounts. Otherwise tier 1 alone is filled when Skontobetrag1 is nonzero. If both
			// are zero, the date and discounted-amount columns stay DBNull.
			if (beleg.Skontobetrag2 != 0)
			{
				// A tier whose rate is zero or negative gets its date from NettoTage instead of
				// its own discount days, so the date falls on the net due date.
				if (this.beleg.Zahlungsbedingung.SkontoSatz <= decimal.Zero)
				{
					zahlbar_bis_Skonto = Zahlungsbedingung.Fälligkeitsdatumausrechnen(this.beleg.BelegDatum.Datum, this.beleg.Zahlungsbedingung.NettoTage, this.beleg.Zahlungsbedingung.FixeTermine, this.beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
				}
				else
				{
					zahlbar_bis_Skonto = Zahlungsbedingung.Fälligkeitsdatumausrechnen(this.beleg.BelegDatum.Datum, this.beleg.Zahlungsbedingung.SkontoTage, this.beleg.Zahlungsbedingung.FixeTermine, this.beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
				}
				if (this.beleg.Zahlungsbedingung.SkontoSatz2 <= decimal.Zero)
				{
					zahlbar_bis_Skonto2 = Zahlungsbedingung.Fälligkeitsdatumausrechnen(this.beleg.BelegDatum.Datum, this.beleg.Zahlungsbedingung.NettoTage, this.beleg.Zahlungsbedingung.FixeTermine, this.beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
				}
				else
				{
					zahlbar_bis_Skonto2 = Zahlungsbedingung.Fälligkeitsdatumausrechnen(this.beleg.BelegDatum.Datum, this.beleg.Zahlungsbedingung.SkontoTage2, this.beleg.Zahlungsbedingung.FixeTermine, this.beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
				}
				row["Zahlbar_bis_Skonto"] = zahlbar_bis_Skonto;
				row["Zahlbar_bis_Skonto2"] = zahlbar_bis_Skonto2;
				// Final invoices take the GAEB gross and the GAEB discount of each tier.
				row["Zahlbetrag_Skonto"] = this.beleg.IstSchlussrechnung
						  ? this.beleg.BruttoGesamtWertGaeb - this.beleg.Skontobetrag1GAEB
						  : this.beleg.BruttoGesamtWert - this.beleg.Skontobetrag1;
				row["Zahlbetrag_Skonto2"] = this.beleg.IstSchlussrechnung
						   ? this.beleg.BruttoGesamtWertGaeb - this.beleg.Skontobetrag2GAEB
						   : this.beleg.BruttoGesamtWert - this.beleg.Skontobetrag2;
			}
			else if (beleg.Skontobetrag1 != 0)
			{
				if (this.beleg.Zahlungsbedingung.SkontoSatz <= decimal.Zero)
				{
					zahlbar_bis_Skonto = Zahlungsbedingung.Fälligkeitsdatumausrechnen(this.beleg.BelegDatum.Datum, this.beleg.Zahlungsbedingung.NettoTage, this.beleg.Zahlungsbedingung.FixeTermine, this.beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
				}
				else
				{
					zahlbar_bis_Skonto = Zahlungsbedingung.Fälligkeitsdatumausrechnen(this.beleg.BelegDatum.Datum, this.beleg.Zahlungsbedingung.SkontoTage, this.beleg.Zahlungsbedingung.FixeTermine, this.beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
				}
				row["Zahlbar_bis_Skonto"] = zahlbar_bis_Skonto;
				// With only one tier, the second date is an empty string and its pay amount is 0,
				// not DBNull.
				row["Zahlbar_bis_Skonto2"] = "";
				row["Zahlbetrag_Skonto"] = this.beleg.IstSchlussrechnung
						  ? this.beleg.BruttoGesamtWertGaeb - this.beleg.Skontobetrag1GAEB
						  : this.beleg.BruttoGesamtWert - this.beleg.Skontobetrag1;
				row["Zahlbetrag_Skonto2"] = 0;
			}
			// Example: a gross of 1000.00 with a QStGesamtBetrag of 50.00 gives a Zahlbetrag of
			// 950.00.
			row["Zahlbetrag"] = sumBrutto - this.beleg.QStGesamtBetrag;
			row["Skontobetrag1"] = this.beleg.Skontobetrag1;
			row["Skontobetrag2"] = this.beleg.Skontobetrag2;

			row["Summe_Skontierbar"] = this.beleg.SkontierbarSumme;
			var zahlungsbedingung = this.beleg.Zahlungsbedingung;
			row["SkontoSatz1"] = zahlungsbedingung.SkontoSatz;
			row["SkontoSatz2"] = zahlungsbedingung.SkontoSatz2;
			dt.Rows.Add(row);
			return dsSkonto;
		}

		/// <summary>
		/// Condenses ds in place. Any exception during the work restores the whole set from the
		/// copy taken first, so callers see either the full result or the untouched data.
		/// </summary>
		private void CombineDataSetForABRDruck(DataSet ds)
		{
			DataSet OriginalData = ds.Copy();
			DataTable dt;

			try
			{
				dt = ds.Tables[0];
				// The loop bound is re-read each pass because rows are removed during the scan.
				for (int i = 0; i < dt.Rows.Count - 1; ++i)
				{
					// Adjacent rows with the same text are merged into the first one by summing
					// five value columns. i-- makes the loop compare the merged row with its new
					// neighbour. Example: three rows "A" collapse into one row holding all three
					// sums.
					if (dt.Rows[i]["aBezeichnung"].ToString() == dt.Rows[i + 1]["aBezeichnung"].ToString())
					{
						DataRow fhCurrent = dt.Rows[i];
						fhCurrent["fpNettoWert"] = (decimal)fhCurrent["fpNettoWert"] + (decimal)dt.Rows[i + 1]["fpNettoWert"];
						fhCurrent["fpNettoWertOhneRabatt"] = (decimal)fhCurrent["fpNettoWertOhneRabatt"] + (decimal)dt.Rows[i + 1]["fpNettoWertOhneRabatt"];
						fhCurrent["fpSteuerWert"] = (decimal)fhCurrent["fpSteuerWert"] + (decimal)dt.Rows[i + 1]["fpSteuerWert"];
						fhCurrent["fpBrutto"] = (decimal)fhCurrent["fpBrutto"] + (decimal)dt.Rows[i + 1]["fpBrutto"];
						fhCurrent["fpRabatt"] = (decimal)fhCurrent["fpRabatt"] + (decimal)dt.Rows[i + 1]["fpRabatt"];
						dt.Rows.RemoveAt(i + 1);
						i--;
					}
					else if (dt.Rows[i]["aBezeichnung"].ToString().Contains(Sprachtools.Translate("Nettobetrag:")) &&
							 dt.Rows.Count > i + 3 &&
							 dt.Rows[i]["aBezeichnung"].ToString() == dt.Rows[i + 3]["aBezeichnung"].ToString())
					{
						DataRow fhFooter = dt.Rows[i + 1];
						DataRow fhNettoPos = dt.Rows[i + 2];
						DataRow fhNettoAddition = dt.Rows[i + 5];

						List<decimal> nettoValues = ExtractDecimalsFromString((string)fhNettoPos["aBezeichnung"]);
						List<decimal> nettoAdditionValues = ExtractDecimalsFromString((string)fhNettoAddition["aBezeichnung"]);

						// Index 0 of the embedded numbers stays unchanged. Middle numbers get the
						// matching number of row i+5 added. The last number becomes the first
						// minus the updated middle ones. Example: "100 20 30 50" plus "100 5 5 9"
						// gives 25 and 35, then 100-25-35 = 40.
						for (int j = 0; j < nettoValues.Count; j++)
						{
							if (j == nettoValues.Count - 1)
							{
								// Re-extracting here picks up the middle numbers already replaced
								// in earlier passes of j.
								List<decimal> values = ExtractDecimalsFromString((string)fhNettoPos["aBezeichnung"]);
								decimal result = values[0];
								foreach (decimal value in values.Take(values.Count() - 1).Skip(1))
								{
									result -= value;
								}

								fhNettoPos["aBezeichnung"] = ReplaceDecimalInString((string)fhNettoPos["aBezeichnung"], j, result);
							}
							else if (j > 0)
							{
								fhNettoPos["aBezeichnung"] = ReplaceDecimalInString((string)fhNettoPos["aBezeichnung"], j, nettoValues[j] + nettoAdditionValues[j]);
							}
						}

						fhFooter["fpNettoWert"] = (decimal)fhFooter["fpNettoWert"] + (decimal)dt.Rows[i + 4]["fpNettoWert"];
						fhFooter["fpNettoWertOhneRabatt"] = (decimal)fhFooter["fpNettoWertOhneRabatt"] + (decimal)dt.Rows[i + 4]["fpNettoWertOhneRabatt"];
						fhFooter["fpSteuerWert"] = (decimal)fhFooter["fpSteuerWert"] + (decimal)dt.Rows[i + 4]["fpSteuerWert"];
						fhFooter["fpBrutto"] = (decimal)fhFooter["fpBrutto"] + (decimal)dt.Rows[i + 4]["fpBrutto"];
						fhFooter["fpRabatt"] = (decimal)fhFooter["fpRabatt"] + (decimal)dt.Rows[i + 4]["fpRabatt"];
						// Removing at the same index three times deletes rows i+3, i+4 and i+5 in
						// turn.
						dt.Rows.RemoveAt(i + 3);
						dt.Rows.RemoveAt(i + 3);
						dt.Rows.RemoveAt(i + 3);
						// Stepping back up to three rows, then ++ in the loop, lets the scan
						// re-examine rows before the merged block, which may now match new
						// neighbours.
						i = Math.Max(i - 3, -1);
					}
				}

				// Second pass: every amount inside the text two rows below a "Nettobetrag:" row is
				// rounded to the document's currency decimals.
				for (int i = 0; i < dt.Rows.Count - 1; ++i)
				{
					if (dt.Rows[i]["aBezeichnung"].ToString().Contains(Sprachtools.Translate("Nettobetrag:")) &&
						dt.Rows.Count > i + 2)
					{
						DataRow fhNettoPos = dt.Rows[i + 2];

						List<decimal> nettoValues = ExtractDecimalsFromString((string)fhNettoPos["aBezeichnung"]);
						for (int j = 0; j < nettoValues.Count; j++)
						{
							fhNettoPos["aBezeichnung"] = ReplaceDecimalInString((string)fhNettoPos["aBezeichnung"], j, Math.Round(nettoValues[j], beleg.NksBelegwährung));
						}
					}
				}
			}
			catch
			{
				// Clear empties all tables, and Merge refills them from the copy, which drops any
				// partial merging.
				ds.Clear();
				ds.Merge(OriginalData);
			}
		}


		/// <summary>
		/// The first queried column goes into Durchwahl and the second into Vorwahl. Both are
		/// passed to GetTelefonnummer in that order.
		/// </summary>
		private string GetBearbeiterTelefon(User Bearbeiter)
		{
			string Vorwahl = "";
			string Durchwahl = "";
			// Staff and temporary workers are looked up by PersonID in their own tables. Any other
			// user type takes its values from the user object.
			if (Bearbeiter.Benutzertyp == Benutzertyp.Mitarbeiter)
			{
				var Reader = dbConn.getSingleRow_Raw("SELECT aVorw,aTel FROM personal WHERE PersID=" + Bearbeiter.PersonID, new Parameter[0]);
				if (Reader != null && Reader.Count > 0)
				{
					Durchwahl = Convert.ToString(Reader[0]);
					Vorwahl = Convert.ToString(Reader[1]);
				}
			}
			else if (Bearbeiter.Benutzertyp == Benutzertyp.Leiharbeiter)
			{
				var Reader = dbConn.getSingleRow_Raw("SELECT aVorw,aTel FROM leiharbeiter WHERE LeihArbID=" + Bearbeiter.PersonID, new Parameter[0]);
				if (Reader != null && Reader.Count > 0)
				{
					Durchwahl = Convert.ToString(Reader[0]);
					Vorwahl = Convert.ToString(Reader[1]);
				}
			}
			else
			{
				Durchwahl = Bearbeiter.VorwahlFestnetz;
				Vorwahl = Bearbeiter.Telefon;
			}
			// If the second part is empty, both parts are replaced by the client's numbers, even
			// when the first part was set.
			if (String.IsNullOrEmpty(Vorwahl))
			{
				Durchwahl = Mandant.Current.Vorwahl;
				Vorwahl = Mandant.Current.Telefon;
			}

			return GetTelefonnummer(Bearbeiter.Anschrift, Durchwahl, Vorwahl);
		}

		/// <summary>
		/// Works like GetBearbeiterTelefon, but uses the fax columns and falls back to the client's
		/// fax number.
		/// </summary>
		private string GetBearbeiterFax(User Bearbeiter)
		{
			string Vorwahl = "";
			string Durchwahl = "";
			if (Bearbeiter.Benutzertyp == Benutzertyp.Mitarbeiter)
			{
				var Reader = dbConn.getSingleRow_Raw("SELECT aFaxVorw,aFax FROM personal WHERE PersID=" + Bearbeiter.PersonID, new Parameter[0]);
				if (Reader != null && Reader.Count > 0)
				{
					Durchwahl = Convert.ToString(Reader[0]);
					Vorwahl = Convert.ToString(Reader[1]);
				}
			}
			else if (Bearbeiter.Benutzertyp == Benutzertyp.Leiharbeiter)
			{
				var Reader = dbConn.getSingleRow_Raw("SELECT aFaxVorw,aFax FROM leiharbeiter WHERE LeihArbID=" + Bearbeiter.PersonID, new Parameter[0]);
				if (Reader != null && Reader.Count > 0)
				{
					Durchwahl = Convert.ToString(Reader[0]);
					Vorwahl = Convert.ToString(Reader[1]);
				}
			}
			else
			{
				Durchwahl = Bearbeiter.VorwahlFestnetz;
				Vorwahl = Bearbeiter.Fax;
			}
			if (String.IsNullOrEmpty(Vorwahl))
			{
				Durchwahl = Mandant.Current.Vorwahl;
				Vorwahl = Mandant.Current.Fax;
			}
			return GetTelefonnummer(Bearbeiter.Anschrift, Durchwahl, Vorwahl);
		}

		/// <summary>
		/// Decides the title by precedence: a label print first, then a final order print, then
		/// GAEB invoices, then the configured or default name. The string parameter only controls
		/// the English titles, while the configured name depends on the field empfängerSprache.
		/// Schnelldruck is not read.
		/// </summary>
		private String GetBelegBezeichnung(bool FürEmailHeader, String EmpfängerSprache, BelegTyp Belegtyp, bool Schnelldruck = false)
		{
			string Result = "";
			if (Aufkleberdruck)
			{
				Result = Sprachtools.Translate("Adressaufkleber");
			}
			else if (beleg.BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.EndgültigerDruck) && Belegtyp == BelegTyp.Auftrag)
			{
				Result = Sprachtools.Translate("Auftragsbestätigung");

				// For the one database named here, email headers to recipients whose language is
				// not German get an English title.
				if ((DbConnection.Current.Database == "pelsavia") & FürEmailHeader && !string.IsNullOrEmpty(EmpfängerSprache) && EmpfängerSprache != Sprachtools.Translate("Deutsch"))
				{
					Result = "Sales Order";
				}

			}
			else if (BelegTypen.IstRechnungsbeleg(Belegtyp) && BelegTypen.IstGAEB_Rechnung(beleg.TypSchlüssel))
			{
				Result = beleg.TypSchlüssel.ToString();
				Result = Sprachtools.TranslateVar(Result);
			}
			else
			{
				// A title configured for the document type is used only when the recipient's
				// language is the client's language.
				if (empfängerSprache != null && empfängerSprache.ID == Mandant.Current.MandantenspracheID)
				{
					Result = wawiEinrichtung.GetBelegtypDruckparameter(Belegtyp, true).Belegdruckbezeichnung;
				}
				// A blank configured title falls back to the translated German name of the type.
				if (Result.Trim() == "")
				{
					Result = Sprachtools.TranslateVar(BelegTypenEnumDeutsch.GetByID(Belegtyp).Bezeichnung);
				}
				if ((DbConnection.Current.Database == "pelsavia") & FürEmailHeader && !string.IsNullOrEmpty(EmpfängerSprache) && EmpfängerSprache != Sprachtools.Translate("Deutsch"))
				{
					switch (Belegtyp)
					{
						case BelegTyp.Anfrage:
							Result = "Call Order";
							break;
						case BelegTyp.AbrufAuftrag:
							Result = "Call-Off Order";
							break;
						case BelegTyp.Angebot:
							Result = "Offer";
							break;
						case BelegTyp.Ausgangsrechnung:
							Result = "Invoice";
							break;
						case BelegTyp.Bestellung:
							Result = "Order";
							break;
						case BelegTyp.Storno:
							Result = "Credit";
							break;
						case BelegTyp.Lieferschein:
							Result = "Packing List";
							break;
						case BelegTyp.Preisanfrage:
							Result = "Quote Request";
							break;
						case BelegTyp.Lieferantenretoure:
						case BelegTyp.EingangRetoure:
							Result = "Return Sales Order";
							break;
						case BelegTyp.Retoure:
						case BelegTyp.Warenrücknahme:
							Result = "Return Order";
							break;
						case BelegTyp.Warenausgabe:
							Result = "Goods Redemption";
							break;
						case BelegTyp.Eingangsrechnung:
							Result = "Incoming Invoice";
							break;
						case BelegTyp.EingangStorno:
							Result = "Incoming Credit";
							break;
						case BelegTyp.ProformarechnungEK:
							Result = "Incoming Proforma Invoice";
							break;
						case BelegTyp.ProformarechnungVK:
							Result = "Proforma Invoice";
							break;
						case BelegTyp.Wareneingang:
							Result = "Goods Receipt";
							break;
						case BelegTyp.Warenrückgabe:
							Result = "Goods Return";
							break;
						// Types not listed clear the title, so the fallbacks below supply it.
						default:
							Result = "";
							break;

					}
				}
				if (Result == "")
				{
					if (BelegTypen.IstProformarechnung(Belegtyp))
					{
						Result = Sprachtools.Translate("Proformarechnung");
					}

					else if (FürEmailHeader)
					{
						if (Belegtyp == BelegTyp.Eingangsrechnung)
						{
							Result = Sprachtools.Translate("Eingangsrechnung");
						}
						else if (Belegtyp == BelegTyp.Ausgangsrechnung)
						{
							Result = Sprachtools.Translate("Ausgangsrechnung");
						}
					}
					// Last resort: the untranslated German name of the type.
					if (Result == "")
					{
						Result = BelegTypenEnumDeutsch.GetByID(Belegtyp).Bezeichnung;
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads the flags and type from the current document rather than the first parameter. It
		/// checks a supplementary offer, then a debit note, then an invoice correction. Anything
		/// else goes to the general overload, without an email header, using the recipient
		/// language's German name.
		/// </summary>
		private string GetBelegBezeichnung(BelegDruckeinstellungen BelegdruckEinstellungen, BelegTyp BelegTyp)
		{
			if ((beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.Nachtragsangebot) != 0 &&
				beleg.BelegTyp == BelegTyp.Angebot)
			{
				return Sprachtools.Translate("Nachtragsangebot");
			}
			if ((beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.Belastungsanzeige) != 0 &&
				beleg.BelegTyp == BelegTyp.Warenrückgabe)
			{
				return Sprachtools.Translate("Belastungsanzeige");
			}
			if ((beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.Rechnungskorrektur) != 0)
			{
				if (beleg.BelegTyp == BelegTyp.EingangStorno ||
					beleg.BelegTyp == BelegTyp.Storno)
				{
					return Sprachtools.Translate("Rechnungskorrektur");
				}
			}
			return GetBelegBezeichnung(false, empfängerSprache.BezeichnungDeutsch, BelegTyp);
		}

		/// <summary>
		/// Chooses the table by resource type and looks it up by the staff member's ID. Unlike the
		/// user helpers, it has no fallback to the client number when the values are empty.
		/// </summary>
		private string GetBetreuerTelefon(Mitarbeiter Betreuer)
		{
			string Vorwahl = "";
			string Durchwahl = "";
			if (Betreuer.RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter)
			{
				var Reader = dbConn.getSingleRow_Raw("SELECT aVorw,aTel FROM personal WHERE PersID=" + Betreuer.ID, new Parameter[0]);
				if (Reader != null && Reader.Count > 0)
				{
					Durchwahl = Convert.ToString(Reader[0]);
					Vorwahl = Convert.ToString(Reader[1]);
				}
			}
			else if (Betreuer.RessourceTyp == Mgmt.EinsatzPlanung.RessourceTyp.Leiharbeiter)
			{
				var Reader = dbConn.getSingleRow_Raw("SELECT aVorw,aTel FROM leiharbeiter WHERE LeihArbID=" + Betreuer.ID, new Parameter[0]);
				if (Reader != null && Reader.Count > 0)
				{
					Durchwahl = Convert.ToString(Reader[0]);
					Vorwahl = Convert.ToString(Reader[1]);
				}
			}
			else
			{
				Durchwahl = Betreuer.PrivVorw;
				Vorwahl = Betreuer.Tel;
			}
			return GetTelefonnummer(Betreuer.Anschrift, Durchwahl, Vorwahl);
		}

		#endregion
	}
}
