/*
 * Builds a printable list of asset additions for the range from von to bis. It reads asset IDs and
 * account numbers sorted by account, either from the caller's query or from all assets. For each
 * asset, three passes over its depreciation plan compute prior book value, depreciation within the
 * range, additions, disposals, acquisition cost, cumulative depreciation, write-ups and final book
 * value. An asset gets a DataTable row only if it was bought in the range, or, unless only new
 * additions are wanted, one of its parts was. The filled DataSet goes to a PreviewForm together
 * with period, client and language parameters, and the loaded form is returned.
 */
using FormularModul;
using System;
using System.Collections;
using System.Data;
using System.Text;
using AnlagenBuchhaltung.Abschreibungsplan;
using AnlagenBuchhaltung.AnlageTeile;
using AnlagenBuchhaltung.AnlagenGüter;
using DatabaseLibrary;
using static FormularModul.Formularmasken;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace AnlagenBuchhaltung.Berichte
{
	public class ZugängeDruck
	{
		/// <summary>
		/// A non-empty query must contain " FROM " and use the aliases a and sk, since only the
		/// text from " FROM " onward is kept. Without " FROM ", IndexOf returns −1 and Substring
		/// throws.
		/// </summary>
		public static PreviewForm Zugänge(System.DateTime von, System.DateTime bis, string query, bool nurNeuzugänge)
		{
			DataSet dataSet = new DataSet("Anlagespiegel");
			DataTable dataTable = new DataTable("Anlagespiegel");
			DataColumn spalteInventarnummer = dataTable.Columns.Add("Inventarnummer", typeof (string));
			DataColumn spalteBezeichnung = dataTable.Columns.Add("Bezeichnung", typeof (string));
			DataColumn spalteAnschaffungsdatum = dataTable.Columns.Add("Anschaffungsdatum", typeof (System.DateTime));
			DataColumn spalteAnschaffungskosten = dataTable.Columns.Add("Anschaffungskosten", typeof (decimal));
			DataColumn spalteLaufzeit = dataTable.Columns.Add("Laufzeit", typeof (int));
			DataColumn spalteAfaSatz = dataTable.Columns.Add("AfaSatz", typeof (decimal));
			DataColumn spalteAfaArt = dataTable.Columns.Add("AfaArt", typeof (string));
			DataColumn spalteZugänge = dataTable.Columns.Add("Zugänge", typeof (decimal));
			DataColumn spalteAbgänge = dataTable.Columns.Add("Abgänge", typeof (decimal));
			DataColumn spalteZuschreibungen = dataTable.Columns.Add("Zuschreibungen", typeof (decimal));
			DataColumn spalteAbschreibungen = dataTable.Columns.Add("Abschreibungen", typeof (decimal));
			DataColumn spalteRestbuchwertVorperiode = dataTable.Columns.Add("RestbuchwertVorperiode", typeof (decimal));
			DataColumn spalteRestbuchwert = dataTable.Columns.Add("Restbuchwert", typeof (decimal));
			DataColumn spalteAbschreibungenPeriode = dataTable.Columns.Add("AbschreibungenPeriode", typeof (decimal));
			DataColumn spalteAnlagekonto = dataTable.Columns.Add("Anlagekonto", typeof(int));
			DataColumn spalteKategorie = dataTable.Columns.Add("Kategorie", typeof(string));
			DataColumn spalteUnterkategorie = dataTable.Columns.Add("Unterkategorie", typeof(string));
			dataSet.Tables.Add(dataTable);
			StringBuilder stringBuilder = new StringBuilder();
			// Assets are read by asset account number and then purchase date, so table rows come
			// grouped by account. The caller's query from " FROM " on selects the assets; without
			// a query every asset is read. The LEFT JOINs keep assets that have no category or
			// account; for those, Nummer is later written as 0.
			stringBuilder.Append("SELECT a.anlagegutID, sk.Nummer ");
			if (string.IsNullOrEmpty(query))
			{
				stringBuilder.Append("FROM anlagegut a ");
				stringBuilder.Append("LEFT JOIN anlagenkategorien k ON a.KategorieID = k.KategorieID ");
				stringBuilder.Append("LEFT JOIN sachkonto sk ON k.AnlageKontoID = sk.SachkontoID ");
			}
			else
				stringBuilder.Append(query.Substring(query.IndexOf(" FROM ")) + " ");
			stringBuilder.Append("ORDER BY sk.Nummer ASC, dateKaufdatum ASC");
			query = stringBuilder.ToString();
			using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(query))
			{
				while (dataReaderEx.Read())
				{
					Anlagengut anlagengut = new Anlagengut(dataReaderEx.GetInt32("anlagegutID"));
					// DateTime.Month runs from 1 to 12, so the monthly period type is the one used
					// here.
					AbschreibungsplanListe abschreibungsplanListe = new AbschreibungsplanListe(anlagengut, bis.Month == 0 ? PeriodenTyp.Jährlich : PeriodenTyp.Monatlich);
					decimal abgänge = 0m;
					decimal zuschreibungen = 0m;
					decimal abschreibungen = 0m;
					decimal restbuchwert = 0m;
					decimal zugänge = 0m;
					decimal abschreibungenPeriode = 0m;
					decimal restbuchwertVorperiode = 0m;
					decimal anschaffungskosten = 0m;
					// The first pass takes the book value of the month just before von. For a von
					// in January that is December of the previous year; for a von in March it is
					// February of the same year. If von lies past the end of depreciation and a
					// residual value remains, the last period's book value is used.
					foreach (AbschreibungsPeriode periode in abschreibungsplanListe.AbschreibungsPerioden)
					{
						if (von.Month == 1 && periode.Jahr == von.Year - 1 && periode.Monat == 12)
						{
							restbuchwertVorperiode = periode.Buchwert;
						}
						else if (von.Month > 1 && periode.Jahr == von.Year && periode.Monat == von.Month - 1)
						{
							restbuchwertVorperiode = periode.Buchwert;
						}
						else if (von.Year > anlagengut.EndeAbschreibung.Year && anlagengut.Restwert > 0m)
						{
							restbuchwertVorperiode = abschreibungsplanListe.AbschreibungsPerioden[abschreibungsplanListe.AbschreibungsPerioden.GetLength(0) - 1].Buchwert;
						}
						// A one-month range takes that month's depreciation as is. Otherwise
						// planned, extraordinary and special depreciation are summed from von's
						// month through bis's month. For example, von in April of year Y and bis
						// in June of Y+1 covers April–December of Y and January–June of Y+1.
						if (von.Year == bis.Year && von.Month == bis.Month && periode.Jahr == von.Year && periode.Monat == von.Month)
						{
							abschreibungenPeriode = periode.Abschreibungsbetrag + periode.AußerplanmäßgigeAbschreibungen + periode.Sonderabschreibungen;
						}
						else if (periode.Jahr >= von.Year && periode.Jahr <= bis.Year)
						{
							if (periode.Jahr == bis.Year)
							{
								if (periode.Monat <= bis.Month && (periode.Jahr != von.Year || periode.Monat >= von.Month))
								{
									abschreibungenPeriode += periode.Abschreibungsbetrag + periode.AußerplanmäßgigeAbschreibungen + periode.Sonderabschreibungen;
								}
							}
							else if (periode.Jahr == von.Year)
							{
								if (periode.Monat >= von.Month)
								{
									abschreibungenPeriode += periode.Abschreibungsbetrag + periode.AußerplanmäßgigeAbschreibungen + periode.Sonderabschreibungen;
								}
							}
							else
							{
								abschreibungenPeriode += periode.Abschreibungsbetrag + periode.AußerplanmäßgigeAbschreibungen + periode.Sonderabschreibungen;
							}
						}
					}
					// The second pass sums additions and disposals within the range and keeps the
					// acquisition cost of the last period reached. A scrapping or sale sets
					// disposals to the asset's full acquisition cost and ends the pass, so
					// additions from later periods are not counted.
					foreach (AbschreibungsPeriode periode in abschreibungsplanListe.AbschreibungsPerioden)
					{
						if (von.Year == bis.Year && von.Month == bis.Month && periode.Jahr == von.Year && periode.Monat == von.Month)
						{
							if (periode.Verschrottung > 0m)
							{
								abgänge = anlagengut.Anschaffungskosten;
								break;
							}
							if (periode.Verkauf > 0m)
							{
								abgänge = anlagengut.Anschaffungskosten;
								break;
							}
							abgänge += periode.Abgänge;
							zugänge += periode.Zugänge;
							anschaffungskosten = periode.Anschaffungskosten;
							continue;
						}
						else if (periode.Jahr >= von.Year && periode.Jahr <= bis.Year)
						{
							if (periode.Jahr == bis.Year && bis.Year != von.Year)
							{
								if (periode.Monat <= bis.Month)
								{
									if (periode.Verschrottung > 0m)
									{
										abgänge = anlagengut.Anschaffungskosten;
										break;
									}
									if (periode.Verkauf > 0m)
									{
										abgänge = anlagengut.Anschaffungskosten;
										break;
									}
									abgänge += periode.Abgänge;
									zugänge += periode.Zugänge;
									anschaffungskosten = periode.Anschaffungskosten;
									continue;
								}
								else
								{
									continue;
								}
							}
							else if (periode.Jahr == von.Year && von.Year != bis.Year)
							{
								if (periode.Monat >= von.Month)
								{
									if (periode.Verschrottung > 0m)
									{
										abgänge = anlagengut.Anschaffungskosten;
										break;
									}
									if (periode.Verkauf > 0m)
									{
										abgänge = anlagengut.Anschaffungskosten;
										break;
									}
									abgänge += periode.Abgänge;
									zugänge += periode.Zugänge;
									anschaffungskosten = periode.Anschaffungskosten;
									continue;
								}
								else
								{
									continue;
								}
							}
							else
							{
								// This branch handles a range inside a single year and keeps only
								// the months from von's through bis's.
								if (periode.Jahr != von.Year || von.Year != bis.Year || periode.Monat < von.Month || periode.Monat > bis.Month)
								{
									continue;
								}
								if (periode.Verschrottung > 0m)
								{
									abgänge = anlagengut.Anschaffungskosten;
									break;
								}
								if (periode.Verkauf > 0m)
								{
									abgänge = anlagengut.Anschaffungskosten;
									break;
								}
								abgänge += periode.Abgänge;
								zugänge += periode.Zugänge;
								anschaffungskosten = periode.Anschaffungskosten;
								continue;
							}
						}
						else
						{
							// Periods in years before von's year only carry their acquisition cost
							// forward as the starting value.
							if (periode.Jahr >= von.Year || periode.Jahr >= bis.Year)
							{
								continue;
							}
							anschaffungskosten = periode.Anschaffungskosten;
						}
					}
					// The third pass adds up planned depreciation, without extraordinary or
					// special amounts, up to bis's month. It stops at bis's period to take that
					// period's book value and write-ups; if the plan ends before bis, the last
					// period's book value remains.
					foreach (AbschreibungsPeriode periode in abschreibungsplanListe.AbschreibungsPerioden)
					{
						if (periode.Jahr < bis.Year || (periode.Jahr == bis.Year && periode.Monat <= bis.Month))
						{
							abschreibungen += periode.Abschreibungsbetrag;
						}
						restbuchwert = periode.Buchwert;
						if (periode.Jahr == bis.Year && periode.Monat == bis.Month)
						{
							zuschreibungen = periode.Zuschreibungen;
							break;
						}
					}
					// In the year depreciation begins, the full acquisition cost counts as an
					// addition once bis's month reaches the purchase month; for example, a
					// purchase in May is counted when bis is in September.
					if (bis.Year == anlagengut.BeginnAbschreibung.Year)
					{
						int month = bis.Month;
						System.DateTime datum = anlagengut.DateKaufdatum.Datum;
						if (month >= datum.Month)
						{
							zugänge += anlagengut.Anschaffungskosten;
						}
					}
					// Values are rounded to whole units with midpoints away from zero, e.g. 12.5
					// becomes 13 and −12.5 becomes −13. Additions, disposals, write-ups and
					// acquisition cost are not rounded.
					abschreibungenPeriode = System.Math.Round(abschreibungenPeriode, 0, MidpointRounding.AwayFromZero);
					restbuchwertVorperiode = System.Math.Round(restbuchwertVorperiode, 0, MidpointRounding.AwayFromZero);
					abschreibungen = System.Math.Round(abschreibungen, 0, MidpointRounding.AwayFromZero);
					restbuchwert = System.Math.Round(restbuchwert, 0, MidpointRounding.AwayFromZero);
					bool imZeitraum = false;
					// Both bounds are inclusive. All figures above are computed before this filter
					// decides whether the asset appears.
					if (anlagengut.DateKaufdatum >= von && anlagengut.DateKaufdatum <= bis)
					{
						imZeitraum = true;
					}
					else
					{
						imZeitraum = false;
						if (!nurNeuzugänge)
						{
							foreach (AnlageTeil bestandteil in anlagengut.Bestandteile)
							{
								if (bestandteil.DateKaufdatum >= von && bestandteil.DateKaufdatum <= bis)
								{
									imZeitraum = true;
								}
							}
						}
					}
					if (!imZeitraum)
					{
						continue;
					}
					System.Data.DataRow dataRow = dataTable.NewRow();
					dataRow[spalteInventarnummer] = anlagengut.InventarNr;
					dataRow[spalteBezeichnung] = anlagengut.Bezeichnung;
					dataRow[spalteAnschaffungsdatum] = anlagengut.BeginnAbschreibung;
					dataRow[spalteAnschaffungskosten] = anschaffungskosten;
					dataRow[spalteLaufzeit] = anlagengut.Nutzungsdauer;
					dataRow[spalteAfaSatz] = anlagengut.GetAfaSatz(bis.Year);
					dataRow[spalteZugänge] = zugänge;
					dataRow[spalteAbgänge] = abgänge;
					dataRow[spalteZuschreibungen] = zuschreibungen;
					dataRow[spalteAbschreibungen] = abschreibungen;
					dataRow[spalteAbschreibungenPeriode] = abschreibungenPeriode;
					dataRow[spalteRestbuchwert] = restbuchwert;
					dataRow[spalteRestbuchwertVorperiode] = restbuchwertVorperiode;
					// Assets without a category or account get 0 here because of the LEFT JOINs.
					dataRow[spalteAnlagekonto] = dataReaderEx.GetNullsafeInt("Nummer", 0);
					dataRow[spalteKategorie] = anlagengut.Kategorie.GetParent().KategorieName;
					dataRow[spalteUnterkategorie] = anlagengut.Kategorie.KategorieName;
					string afaArt = "";
					// The method valid in bis's year maps to a short label; ID 3 and any ID not
					// listed give an empty label.
					int id = anlagengut.GetAbschreibungsMethode(bis.Year).ID;
					switch (id)
					{
					case 0:
						afaArt = Sprachtools.Translate("linear");
						break;
					case 1:
						afaArt = Sprachtools.Translate("degressiv");
						break;
					case 2:
						afaArt = Sprachtools.Translate("nach Leist.");
						break;
					case 3:
						afaArt = "";
						break;
					case 4:
						afaArt = Sprachtools.Translate("GWG sofort");
						break;
					case 5:
						afaArt = Sprachtools.Translate("GWG-Pool");
						break;
					}
					dataRow[spalteAfaArt] = afaArt;
					dataTable.Rows.Add(dataRow);
				}
			}
			ArrayList arrayList = new ArrayList();
			// These values reach the report as named parameters next to the table data.
			arrayList.Add(new FormParam("Periode", Sprachtools.Translate("von ") + von.Date.ToShortDateString() + Sprachtools.Translate(" bis ") + bis.Date.ToShortDateString()));
			arrayList.Add(new FormParam("Mandant", Mandant.Current.Firma1));
			arrayList.Add(new FormParam("iso_sprache", User.Current.Sprache.IsoCode.Code));
			PreviewForm previewForm = new PreviewForm();
			previewForm.DataSet = dataSet;
			previewForm.DatenbankAnmeldung = true;
			previewForm.KomplettesDataSet = true;
			previewForm.Laden(ModulNummer.Rechnungswesen, Maske.Rechnungswesen, SubMaske.Anlagenbuchhaltung, 0, null, -1, 0, false, true, arrayList);
			return previewForm;
		}
	}
}
