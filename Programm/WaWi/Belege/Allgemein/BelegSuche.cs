/*
 * Builds SQL text for finding documents (Belege) in the einkaufbeleg table, and runs some of the
 * lookups directly. The main search method turns many optional filters into one SELECT. It can
 * produce several sub-selects joined by UNION: one per way a project can be linked, and one per
 * LEF link path. FolgeBelegeQuery first runs a query to collect linked document IDs, then returns
 * query text covering predecessors and successors. ShowOnlyFirstABRs sits between the two: it runs
 * FolgeBelegeQuery for each main document and reads result columns by index, so it depends on that
 * query's column order. Most methods only return text for the caller to run; FolgeBelegeQuery,
 * ShowOnlyFirstABRs, FolgeBelegPositionenFinden and LoadFolgeBelegeIDsZuHauptbeleg also read from
 * DbConnection.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;
using WaWi.Belege.Base;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Globalization;
using WaWi.Belege.Bedarfsliste;

namespace WaWi.Belege.Allgemein
{
    using Geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner;
	/// <summary>
	/// Static helper holding only query builders and lookups; it keeps no state between calls.
	/// </summary>
	public sealed class BelegSuche
	{
		/// <summary>
		/// The private constructor keeps callers from creating instances, so every member is
		/// reached through the type.
		/// </summary>
		private BelegSuche() { }

		/// <summary>
		/// Returns, without running it, a select of one document by ID with all its own columns,
		/// plus display names pulled in through LEFT JOINs. Because the joins are LEFT, the
		/// document row still appears when a user, contact, project or representative is missing.
		/// </summary>
		public static string AuftragOderBestellungQuery(int HauptbelegID)
		{
			return "SELECT b.*, (b.fpGesamtwert + b.fpSteuerBetrag) AS BetragBrutto,"
				+ "au.aBezeichnung AS Projektbezeichnung,CONCAT(u.aVname,' ',u.aName) AS Bearbeiter,CONCAT(an.aVname,' ',an.aName) AS ansp,"
				+ "z.aBezeichnung AS zahlungsbedingung,v.aNummer AS VertragNummer, ver.aName AS Vertreter1, ver2.aName AS Vertreter2,"
				+ "CONCAT(per.aVName, ' ', per.aName) AS Betreuer, (b.fpGesamtwertSchlussrechnung + b.fpSteuerBetragSchlussrechnung) AS BetragBruttoSchlussrechnung, b.aGaebFormat, "
				+ "b.dateLetzteZahlung,b.dateMHD " +
				" FROM einkaufbeleg b" +
				" LEFT JOIN " + User.Current.table + " u ON u.UserID=b.BearbeiterID " +
				 " LEFT JOIN ansprechpartner an ON an.AnspID=b.AnspID " +
				" LEFT JOIN zahlungsbedingungen z ON z.zbedID=b.ZahlungsbedID" +
				" LEFT JOIN projekte pr ON pr.ProjektID=b.DefaultProjektID " +
				" LEFT JOIN aufgaben au ON au.AufgabenID = pr.HauptaufgabenID " +
				" LEFT JOIN vertraege v ON v.HauptbelegID=b.BelegID " +
				" LEFT JOIN vertreter ver ON ver.vertreterid = DefaultVertreterID1 " +
				" LEFT JOIN vertreter ver2 ON ver2.vertreterid = DefaultVertreterID2 " +
				" LEFT JOIN Personal per ON per.Persid = b.Betreuerid " +
				" WHERE b.BelegID=" + HauptbelegID.ToString();
		}

		/// <summary>
		/// Convenience overload for one document type. It turns off the Überfällige,
		/// NichtBestätigte and NurGebuchte filters and passes Artikelid 0, which adds no article
		/// filter.
		/// </summary>
		public static string BelegeLaden(string Search, IBeleg ÜberführungsZielbeleg, Geschäftspartner Geschäftspartner,
				User Bearbeiter, int ProjektID, ZephirDate DateVon, ZephirDate DateBis, WaWiBereich Bereich,
				bool Archivierte, bool Gebuchte, bool Komplette, Suchart SuchArt, BelegTyp BelegTyp,
				Ansprechpartner Ansprechpartner, LEFsuchmodus LefSuchmodus, XMLsuchmodus XMLSuchmodus, bool angebotORPreianfragen, bool OhneVerträge = false)
		{
			// Paired types are searched together. Passing Preisanfrage gives the list
			// [Preisanfrage, Anfrage], and Frachtanfrage gives [Frachtanfrage, FrachtKaufanfrage];
			// the reverse pairs work the same way.
			List<BelegTyp> BelegTypen = new List<BelegTyp>() { BelegTyp };
			//Sonderfall
			if (BelegTyp == BelegTyp.Preisanfrage)
			{
				BelegTypen.Add(BelegTyp.Anfrage);
			}
			//Sonderfall
			if (BelegTyp == BelegTyp.Anfrage)
			{
				BelegTypen.Add(BelegTyp.Preisanfrage);
			}
			//Sonderfall
			if (BelegTyp == BelegTyp.Frachtanfrage)
			{
				BelegTypen.Add(BelegTyp.FrachtKaufanfrage);
			}
			//Sonderfall
			if (BelegTyp == BelegTyp.FrachtKaufanfrage)
			{
				BelegTypen.Add(BelegTyp.Frachtanfrage);
			}
			// Artikelid 0 stays under the threshold of 1 in the full overload, so no article join
			// is added here.
			return BelegeLaden(Search, ÜberführungsZielbeleg, Geschäftspartner, Bearbeiter, ProjektID, DateVon, DateBis, Bereich, Archivierte,
				Gebuchte, false, Komplette, false, false, SuchArt, BelegTypen, Ansprechpartner, 0, false, LefSuchmodus, XMLSuchmodus, angebotORPreianfragen, OhneVerträge);
		}


		/// <summary>
		/// Same type pairing as the overload above, but it passes through the Überfällige,
		/// NichtBestätigte and NurGebuchte flags; the article filter stays off.
		/// </summary>
		public static string BelegeLaden(string Search, IBeleg ÜberführungsZielbeleg, Geschäftspartner Geschäftspartner, User Bearbeiter, int ProjektID, ZephirDate DateVon, ZephirDate DateBis,
		WaWiBereich Bereich, bool Archivierte, bool Gebuchte, bool NurGebuchte, bool Komplette, bool Überfällige, bool NichtBestätigte, Suchart SuchArt, BelegTyp BelegTyp,
		Ansprechpartner Ansprechpartner, LEFsuchmodus LefSuchmodus, XMLsuchmodus XMLSuchModus, bool angeboteORPreianfragen, bool OhneVerträge)
		{
			List<BelegTyp> BelegTypen = new List<BelegTyp>();
			BelegTypen.Add(BelegTyp);
			//Sonderfall
			if (BelegTyp == BelegTyp.Preisanfrage)
			{
				BelegTypen.Add(BelegTyp.Anfrage);
			}
			//Sonderfall
			if (BelegTyp == BelegTyp.Anfrage)
			{
				BelegTypen.Add(BelegTyp.Preisanfrage);
			}
			//Sonderfall
			if (BelegTyp == BelegTyp.Frachtanfrage)
			{
				BelegTypen.Add(BelegTyp.FrachtKaufanfrage);
			}
			//Sonderfall
			if (BelegTyp == BelegTyp.FrachtKaufanfrage)
			{
				BelegTypen.Add(BelegTyp.Frachtanfrage);
			}
			return BelegeLaden(Search, ÜberführungsZielbeleg, Geschäftspartner, Bearbeiter, ProjektID, DateVon, DateBis, Bereich, Archivierte, Gebuchte, NurGebuchte, Komplette, Überfällige, NichtBestätigte, SuchArt,
			BelegTypen, Ansprechpartner, 0, false, LefSuchmodus, XMLSuchModus, angeboteORPreianfragen, OhneVerträge);
		}
		/// <summary>
		/// Builds the full search query. A null Search target, partner, contact or user drops that
		/// filter, and a null DateVon or DateBis leaves that end of the date range open. A SuchArt
		/// with no matching branch throws ApplicationException.
		/// </summary>
		public static string BelegeLaden(string Search, IBeleg ÜberführungsZielbeleg, Geschäftspartner Geschäftspartner, User Bearbeiter, int ProjektID, ZephirDate DateVon, ZephirDate DateBis,
				WaWiBereich Bereich, bool Archivierte, bool Gebuchte, bool NurGebuchte, bool Komplette, bool Überfällige, bool NichtBestätigte, Suchart SuchArt, List<BelegTyp> BelegArten,
				Ansprechpartner Ansprechpartner, int Artikelid, bool AuchLieferantenartikel, LEFsuchmodus LefSuchmodus, XMLsuchmodus XMLSuchmodus, bool angeboteORPreianfragen, bool OhneVerträge)
		{
			string Query = "";
			// With ProjektID > 0 the body runs twice and the two results are joined by UNION. The
			// first pass finds documents whose own order positions carry the project; the second
			// finds documents whose purchase positions point at such order positions.
			for (int i = ProjektID > 0 ? 2 : 1, j = 0; j < i; j++)
			{
				string BelegtypFilter = "";
				// Builds a parenthesised OR list, e.g. [Preisanfrage, Anfrage] gives
				// "(p.BelegTyp=a OR p.BelegTyp=b)". The first pass takes the else branch, which
				// opens the parenthesis; later passes add " OR ".
				if (BelegArten != null && BelegArten.Count > 0)
				{
					bool once = true;
					foreach (BelegTyp belegTyp in BelegArten)
					{
						if (BelegtypFilter != "")
						{
							if (once)
							{
								BelegtypFilter += "(";
								once = false;
							}
							else
							{
								BelegtypFilter += " OR ";
							}
						}
						else
						{
							BelegtypFilter += "(";
							once = false;
						}
						// BelegTyp 0 stands for all types and becomes "1=1".
						BelegtypFilter += (belegTyp != 0) ? "p.BelegTyp=" + (int)belegTyp : "1=1";
					}
					// BelegtypFilter is placed right after WHERE with no leading AND, so every
					// other filter fragment starts with " AND".
					BelegtypFilter += ")";
				}
				// When the all-types entry is combined with a transfer target, the result is
				// narrowed to the types the target accepts as predecessors. For example, [0] gives
				// "(1=1) AND(p.BelegTyp=x OR p.BelegTyp=y)".
				if (BelegArten != null && BelegArten.Count > 0 && ÜberführungsZielbeleg != null)
				{
					foreach (BelegTyp belegTyp in BelegArten)
					{
						if (belegTyp == 0)
						{
							if (BelegtypFilter != "")
							{
								BelegtypFilter += " AND(";
							}
							bool once = false;
							foreach (BelegTyp belegTyp2 in ÜberführungsZielbeleg.VorgängerBelegTypen())
							{
								if (once)
								{
									BelegtypFilter += " OR ";
								}
								BelegtypFilter = BelegtypFilter + "p.BelegTyp=" + (int)belegTyp2;
								once = true;
							}
							// A final invoice (Schlussrechnung) can also take the cancellation
							// type that matches its area: Stornoauftrag for Verkauf, and
							// Stornobestellung otherwise, including when Bereich is null.
							if (ÜberführungsZielbeleg.IstSchlussrechnung)
							{
								if (Bereich != null && Bereich.ID == WaWiBereich.Verkauf.ID)
								{
									BelegtypFilter = BelegtypFilter + " OR p.BelegTyp="
									+ (int)BelegTypenEnum.Stornoauftrag;
								}
								else
								{
									BelegtypFilter = BelegtypFilter + " OR p.BelegTyp="
									+ (int)BelegTypenEnum.Stornobestellung;
								}
							}
							BelegtypFilter += ")";
						}
					}
				}
				// The target document itself is always excluded, so it cannot be offered as its
				// own source.
				string ÜberführungsZielFilter = (ÜberführungsZielbeleg != null) ? " AND p.BelegID!=" + ÜberführungsZielbeleg.ID : "";
				// Einfacher Filter für die Abschlagsrechnungs-Überführung
				if (ÜberführungsZielbeleg != null && BelegArten.Contains(BelegTyp.Abschlagsrechnung) && ÜberführungsZielbeleg.IstAbschlagsrechnung && ÜberführungsZielbeleg.IstGaebRechnung) // Wenn es eine ZAR ist
				{
					ÜberführungsZielFilter = ÜberführungsZielFilter + ShowOnlyFirstABRs(ÜberführungsZielbeleg);
				}
				// The partner, contact and user filters compare only IDs, each as a separate AND
				// fragment.
				string GeschäftspartnerFilter = (Geschäftspartner != null) ? " AND p.GeschaeftspartnerID=" + Geschäftspartner.ID : "";
				string AnspFilter = (Ansprechpartner != null) ? " AND p.AnspID=" + Ansprechpartner.ID : "";
				string BearbeiterFilter = (Bearbeiter != null) ? " AND p.BearbeiterID=" + Bearbeiter.ID : "";
				string Suche = "";
				if (DateVon != null)
				{
					Suche = Suche + " AND p.dateAusgang>=" + DbTools.DateToDBValue(DateVon.Datum);
				}
				if (DateBis != null)
				{
					// The upper bound is given the time 23:59:59, so a DateBis of a given day
					// still matches documents issued late on that day.
					Suche = Suche + " AND p.dateAusgang<= '" + DbConnection.DateTimeToDBString(DateBis.Datum) + " 23:59:59'";
				}
				string BereichFilter = "";
				// The area is filtered only when there is no transfer target; with a target, the
				// type list above decides. Einkauf keeps types with bit 1073741824 set, Verkauf
				// keeps types with it clear, and any other area adds no filter.
				if (ÜberführungsZielbeleg == null)
				{
					if (Bereich == WaWiBereich.Einkauf)
					{
						BereichFilter = " AND (p.BelegTyp&" + 1073741824 + ")!=0";
					}
					else if (Bereich == WaWiBereich.Verkauf)
					{
						BereichFilter = " AND (p.BelegTyp&" + 1073741824 + ")=0";
					}
				}
				string ProjektFilter;
				// Tracks whether the alias bap (bestellungartikelpositionen) is already joined, so
				// the article and LEF branches below do not join it a second time.
				bool MuschelFilterBool = false;
				if (DatensatzToolkit.IsValidID(ProjektID))
				{
					// On the first pass, bap is joined on the document's own order positions; the
					// project condition sits in the JOIN, so documents without a matching position
					// drop out.
					if (j == 0)
					{
						ProjektFilter = " JOIN bestellungartikelpositionen bap ON bap.BestellungID=p.BelegID AND bap.ProjektID=" + ProjektID;
						MuschelFilterBool = true;
					}
					else
					{
						// On the second pass, the document's purchase positions lead to the order
						// positions that carry the project.
						ProjektFilter = " JOIN einkaufartikelpositionen eap ON eap.BelegID=p.BelegID"
							+ " JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID AND bap.ProjektID="
							+ ProjektID;
						MuschelFilterBool = true;
					}
				}
				else
				{
					ProjektFilter = " ";
				}
				// Artikelid values of 0 and 1 add no article filter.
				if (Artikelid > 1)
				{
					if (!MuschelFilterBool) ProjektFilter += " JOIN BestellungArtikelPositionen bap ON bap.BestellungID=p.BelegID";
					// The article condition is appended to the JOIN ON text rather than the WHERE
					// clause. It narrows the joined bap rows, and the inner join then removes
					// documents without a match.
					ProjektFilter += " AND (bap.Artikelid=" + Artikelid;
					if (AuchLieferantenartikel)
					{
						ProjektFilter += " OR bap.lieferantenartikelstammid IN(SELECT LieferantenartikelStammID FROM lieferantenartikelstamm WHERE VariantenID="
						+ Artikelid + ")";
					}
					ProjektFilter += ") ";
					MuschelFilterBool = true;
				}

				string SubQuery = "";

				// In LefUndFeVerknüpft mode, two sub-selects are built and joined by UNION: one
				// reaches lefzuordnung through feauftragbelegzuordnung, the other reaches it
				// directly from the position. Every other mode builds one sub-select.
				for (int SubQueryIndex = 0; SubQueryIndex < ((LefSuchmodus == LEFsuchmodus.LefUndFeVerknüpft) ? 2 : 1); SubQueryIndex++)
				{
					if (SubQueryIndex == 1) SubQuery += " UNION "; //2. union query für lef
					string LefFilterMuschel = "";
					string LefFilter = "";
					// If no earlier branch joined bap, LEF mode joins it here: an inner join for
					// the linked mode, a LEFT JOIN for Fe, and no join otherwise.
					if (!MuschelFilterBool)
					{
						if (LefSuchmodus == LEFsuchmodus.LefUndFeVerknüpft) LefFilterMuschel = " JOIN bestellungartikelpositionen bap ON bap.BestellungID=p.BelegID";
						else if (LefSuchmodus == LEFsuchmodus.Fe)
							LefFilterMuschel = " LEFT JOIN bestellungartikelpositionen bap ON bap.BestellungID=p.BelegID";
					}
					if (LefSuchmodus == LEFsuchmodus.Fe)
					{
						// In Fe mode, the two LEFT JOINs together with the IS NULL checks keep
						// only rows whose position has no LEF assignment, either directly or
						// through its FE order.
						LefFilterMuschel += " LEFT JOIN feauftragbelegzuordnung fz ON fz.BestellungartikelpositionenID=bap.BestellungartikelpositionenID LEFT JOIN lefzuordnung lefz ON fz.FeAuftragID=lefz.faID LEFT JOIN lefzuordnung lefz2 ON bap.BestellungartikelpositionenID = lefz2.BestellungartikelpositionID";
						LefFilter = " AND lefz.lefzuordnungID IS NULL AND lefz2.lefzuordnungID IS NULL";
					}
					else if (LefSuchmodus == LEFsuchmodus.LefUndFeVerknüpft)
					{
						// The first sub-select reaches the LEF link through the FE order
						// assignment.
						if (SubQueryIndex == 0)
						{
							LefFilterMuschel = LefFilterMuschel + " JOIN feauftragbelegzuordnung fz ON fz.bestellungartikelpositionenid=bap.bestellungartikelpositionenid JOIN lefzuordnung lefz ON fz.feauftragid=lefz.faid";
						}
						else
						{
							// The second sub-select uses the direct link from the position to
							// lefzuordnung.
							LefFilterMuschel = LefFilterMuschel + " JOIN lefzuordnung lefz ON bap.BestellungartikelpositionenID=lefz.bestellungartikelpositionID";
						}
					}

					SubQuery = SubQuery + string.Format("SELECT p.BelegTyp,p.BelegNummer,p.dateAusgang,CONCAT(p.aLieferantenBez,' ',p.aLieferantenBez2) AS aLieferantenBez,"
					+ "p.Kundennummer,p.Belegnummer2,p.fpGesamtwert,p.eBruttoNetto,CONCAT(pe.aVname,' ',pe.aName) AS bearbeiter,p.positionen,au.aBezeichnung AS projektbezeichnung,"
					+ "p.aObjektBez,p.aNotizen,z.aBezeichnung AS zahlungsbedingung,p.dateFaellig,p.dateBestFaellig,v.aNummer AS VertragNummer,p.eUBLXMLExportstatus,p.bBezahlt,"
					+ "p.fpBezahlt,(p.fpGesamtwert + p.fpSteuerBetrag) AS BetragBrutto,", new object[0]);
					// Offer (Angebot) documents, or the all-types entry, add the follow-up date,
					// chance and rejection reason. The rejection reason needs the anga join added
					// further down under the same condition.
					bool hadAngebotsAblehnungsgrund = false;
					if (BelegArten?.Count > 0)
					{
						bool break1 = false;
						foreach (BelegTyp belegTyp in BelegArten)
						{
							if (break1) break;
							if (belegTyp == BelegTyp.Angebot || belegTyp == 0)
							{
								SubQuery += " p.dateFaellig2,p.Chance,anga.aBez as AngebotAblehnungsgrund, "; //Angebotbelege: abweichende Felder.
								break1 = true;
								hadAngebotsAblehnungsgrund = true;
							}
						}
					}
					// Without offer types, the two empty string literals stand in for Chance and
					// the rejection reason, so the number and positions of columns match the offer
					// case.
					if (!hadAngebotsAblehnungsgrund) SubQuery = SubQuery + string.Format("p.dateFaellig2,'','',", new object[0]);
					SubQuery = SubQuery + string.Format(" ver.aName AS Vertreter1, ver2.aName AS Vertreter2, CONCAT(per.aVName, ' ', per.aName) AS Betreuer,"
					+ "p.fpGesamtwertSchlussrechnung,(p.fpGesamtwertSchlussrechnung + p.fpSteuerBetragSchlussrechnung) AS BetragBruttoSchlussrechnung,"
					+ "p.aGaebFormat,p.dateLetzteZahlung,p.dateMHD,", new object[0]);
					SubQuery = SubQuery + string.Format("p.bBestaetigt,p.fpSteuerBetrag,p.bWareErhalten,p.bRechnungErhalten,p.bVorgangabgeschlossen,p.bLieferfertig,"
					+ "p.bLieferfertigIndirekt,p.BelegID,p.eTypSchluessel,p.GeschaeftspartnerID, t.aText", new object[0]);
					// The matchcode column is selected only for the company-name search, which
					// also inner-joins kunden. That search therefore returns only documents whose
					// partner ID has a row in kunden.
					if (SuchArt == Suchart.FirmBez)
					{
						SubQuery += ",gp.aMatchCode";
					}
					SubQuery += "\n";
					SubQuery = SubQuery + string.Format(" FROM einkaufbeleg p \n LEFT JOIN vertraege v ON v.VertragID=p.VertragID \n LEFT JOIN user pe ON pe.UserID=p.BearbeiterID \n"
						+ " LEFT JOIN zahlungsbedingungen z ON z.zbedID=p.ZahlungsBedID \n LEFT JOIN SprachText t ON z.TextID = t.TexteID AND t.SprachID="
					+ User.Current.Sprache.BasisSprachID
					+ " \n LEFT JOIN projekte pr ON pr.ProjektID=p.DefaultProjektID \n LEFT JOIN aufgaben au ON au.AufgabenID = pr.HauptaufgabenID \n" +
					" LEFT JOIN anschrift an ON an.AnschriftID=p.AnschriftID \n" +
					 " LEFT JOIN vertreter ver ON ver.vertreterid = DefaultVertreterID1 \n LEFT JOIN vertreter ver2 ON ver2.vertreterid = DefaultVertreterID2 \n " +
					 " LEFT JOIN personal per ON per.Persid=p.Betreuerid \n", new object[0]);
					if (SuchArt == Suchart.FirmBez)
					{
						SubQuery += " JOIN kunden gp ON p.GeschaeftspartnerID=gp.KundenID \n";
					}
					if (BelegArten?.Count > 0)
					{
						bool didBreakThing = false;
						foreach (BelegTyp belegTyp in BelegArten)
						{
							if (didBreakThing) break;
							if (belegTyp == BelegTyp.Angebot || belegTyp == 0) //Angebot
							{
								didBreakThing = true;
								SubQuery += " LEFT JOIN angebotablehnungsgrund anga ON anga.AngebotAblehnungsgrundID=p.AngebotAblehnungsgrundID \n";
							}
						}
					}
					// Placeholders 8 and 9 hold the project, article and LEF JOIN text, so they
					// must come before WHERE. Placeholders 0 to 7 are the WHERE conditions, and
					// only the first of them has no leading AND.
					SubQuery += string.Format("{8} {9}  WHERE {0} {1} {2} {3} {4} {5} {6} {7}",
					new object[]
					{
						BelegtypFilter,
						BereichFilter,
						GeschäftspartnerFilter,
						AnspFilter,
						ÜberführungsZielFilter,
						Suche,
						BearbeiterFilter,
						LefFilter,
						ProjektFilter,
						LefFilterMuschel
					});
					// Price lists are excluded as soon as any requested type is not Preisliste. A
					// search for Preisliste alone therefore still finds them. The same rule is
					// applied to FrachtVerkaufanfrage below.
					if (BelegArten?.Count > 0)
					{
						bool didBreak = false;
						foreach (BelegTyp belegTyp in BelegArten)
						{
							if (didBreak) break;
							if (belegTyp != BelegTyp.Preisliste)
							{
								SubQuery = SubQuery + " and p.BelegTyp!=" + (int)BelegTyp.Preisliste + " ";
								didBreak = true;
							}
						}
					}
					if (BelegArten?.Count > 0)
					{
						bool didBreak = false;
						foreach (BelegTyp belegTyp in BelegArten)
						{
							if (didBreak) break;
							if (belegTyp != BelegTyp.FrachtVerkaufanfrage)
							{
								SubQuery = SubQuery + " and p.BelegTyp!=" + (int)BelegTyp.FrachtVerkaufanfrage + " ";
								didBreak = true;
							}
						}
					}
					if (!Archivierte) SubQuery += " AND p.bArchiv=0";
					if (XMLSuchmodus == XMLsuchmodus.NichtExportierte) SubQuery += " AND p.eUBLXMLExportstatus=0";
					else if (XMLSuchmodus == XMLsuchmodus.NurExportierte) SubQuery += " AND p.eUBLXMLExportstatus=1";
					// Unless complete documents are wanted, only open ones are kept. What counts
					// as open depends on the transfer target's type.
					if (!Komplette)
					{
						// For a target that is not a main document (Hauptbeleg), and is not a
						// return, contract or cancellation, the source must be unfinished. It must
						// also lack an invoice (if the target is an invoice document) or lack
						// goods received (otherwise).
						if (ÜberführungsZielbeleg != null && !BelegTypen.IstHauptbeleg(ÜberführungsZielbeleg.BelegTyp))
						{
							if (!BelegTypen.IstRetoureauftrag(ÜberführungsZielbeleg.BelegTyp) &&
							ÜberführungsZielbeleg.BelegTyp != BelegTyp.Kaufvertrag && ÜberführungsZielbeleg.BelegTyp != BelegTyp.Stornobestellung &&
							ÜberführungsZielbeleg.BelegTyp != BelegTyp.Verkaufvertrag && ÜberführungsZielbeleg.BelegTyp != BelegTyp.Stornoauftrag)
							{
								SubQuery += " and (p.bVorgangAbgeschlossen=0) and ";
								if (BelegTypen.IstRechnungsbeleg(ÜberführungsZielbeleg.BelegTyp))
								{
									SubQuery += "p.bRechnungErhalten=0";
								}
								else
								{
									SubQuery += "p.bWareErhalten=0";
								}
							}
							else
							{
								// Returns, contracts and cancellations accept a source that still
								// lacks either the invoice or the goods.
								SubQuery += " and (p.bRechnungErhalten=0 or p.bWareErhalten=0)";
							}
						}
						else
						{
							// Without a target, or with a main document as target, offers and
							// price requests count as open while unconfirmed; other types count as
							// open while the process is not closed.
							SubQuery += angeboteORPreianfragen ? " and (p.bBestaetigt=0)" : " and (p.bVorgangAbgeschlossen=0)";
						}
					}
					if (Überfällige)
					{
						SubQuery += " AND !ISNULL(p.dateFaellig) AND p.dateFaellig < CURDATE() && !p.bVorgangabgeschlossen";
					}
					if (NichtBestätigte)
					{
						SubQuery += " AND p.bBestaetigt=0";
					}
					// Gebuchte=true adds no booking filter. Otherwise NurGebuchte chooses the
					// value, so Gebuchte=false with NurGebuchte=true gives "p.bGebucht=1".
					if (!Gebuchte)
					{
						SubQuery = SubQuery + " and p.bGebucht=" + (NurGebuchte ? '1' : '0');
					}

					if (OhneVerträge)
						SubQuery += " and p.VertragID is null ";

					// The search text always adds a condition after this AND, built by
					// SucheToolkit over the columns that the chosen SuchArt allows.
					SubQuery += " and ";
					if (SuchArt == Suchart.AlleFelder)
					{
						SubQuery = SubQuery + SucheToolkit.GetSuchString(new string[]
						{
								"p.Kundennummer",
								"p.aLieferantenBez",
								"p.aLieferantenBez2",
								"an.aStrasse",
								"an.aOrt",
								"an.aPLZ",
								"p.BelegNummer",
								"p.BelegNummer2",
								"p.aNotizen",
								"p.aObjektBez",
								"v.aNummer",
								"z.aBezeichnung"
						}, Search);
					}
					else if (SuchArt == Suchart.Lieferort)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[]
						{
								"an.aStrasse",
								"an.aOrt",
								"an.aPLZ"
						}, Search);
					}
					else if (SuchArt == Suchart.Nummer)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[] { "p.BelegNummer" }, Search);
					}
					else if (SuchArt == Suchart.Nummer2)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[] { "p.BelegNummer2" }, Search);
					}
					else if (SuchArt == Suchart.Bemerkung)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[] { "p.aNotizen" }, Search);
					}
					else if (SuchArt == Suchart.Objekt)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[] { "p.aObjektBez" }, Search);
					}
					else if (SuchArt == Suchart.FirmBez)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[]
						{
							"p.aLieferantenBez",
							"p.aLieferantenBez2",
							"gp.aMatchCode"
						}, Search);
					}
					else if (SuchArt == Suchart.Kundennummer)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[] { "p.Kundennummer" }, Search);
					}
					else if (SuchArt == Suchart.Vertrag)
					{
						// The pattern '%' matches any non-null contract number, so "*" returns
						// every document that has a linked contract.
						if (Search == "*")
						{
							SubQuery += "(v.aNummer LIKE '%') ";
						}
						else
						{
							SubQuery += SucheToolkit.GetSuchString(new string[] { "v.aNummer" }, Search);
						}
					}
					else if (SuchArt == Suchart.Vertreter)
					{
						SubQuery += SucheToolkit.GetSuchString(new string[] { "ver.aName", "ver2.aName" }, Search);
					}
					else
					{
						// Any SuchArt not handled above aborts the whole query build with a
						// translated message.
						throw new ApplicationException(Sprachtools.Translate("Diese Suchoption wird noch nicht unterstützt"));
					}
					// Project and LEF joins can return one row per position; grouping by document
					// collapses them to one row per document.
					if (DatensatzToolkit.IsValidID(ProjektID) || LefSuchmodus != LEFsuchmodus.Egal) SubQuery += " GROUP BY p.BelegID ";
				}
				// The pass results are combined with UNION, which also drops rows that both passes
				// return.
				if (Query == "")
				{
					Query = SubQuery;
				}
				else
				{
					Query = Query + " UNION " + SubQuery;
				}
			}
			return Query;
		}

		/// <summary>
		/// Finds documents linked to BestellungID through shared or chained positions.
		/// Komplette=false keeps only documents whose process is not closed, and Archivierte=false
		/// hides archived ones. Filter is added as an extra AND condition.
		/// </summary>
		public static string FolgeBelegeQuery(int BestellungID, bool Komplette, string Filter = "", bool Archivierte = false)
		{
			// The empty columns Wiedervorlage, Auftragschance and Angebotsstatus keep the layout
			// fixed: BelegTyp is column 0 and BelegID is column 32. ShowOnlyFirstABRs reads the
			// result by those indexes.
			string BelegTabellenInhalt =
				@"b.BelegTyp, b.BelegNummer, b.dateAusgang, CONCAT(b.aLieferantenBez,' ',b.aLieferantenBez2) AS aLieferantenBez, 
 b.Kundennummer, b.BelegNummer2, 
b.fpGesamtwert,b.eBruttoNetto,CONCAT(u.aVname, ' ', u.aName) AS Bearbeiter,b.Positionen,
au.aBezeichnung AS Projektbezeichnung, b.aObjektBez, b.aNotizen, 
z.aBezeichnung AS Zahlungsbedingung, b.dateFaellig, b.dateBestFaellig, v.aNummer AS VertragNummer, b.eUBLXMLExportstatus,b.bBezahlt, b.fpBezahlt,
(b.fpGesamtwert + b.fpSteuerBetrag) AS BetragBrutto,
'' AS Wiedervorlage, '' AS Auftragschance, '' AS Angebotsstatus,
 ver.aName AS Vertreter1, ver2.aName AS Vertreter2, CONCAT(per.aVName, ' ', per.aName) AS Betreuer,
b.fpGesamtwertSchlussrechnung, (b.fpGesamtwertSchlussrechnung + b.fpSteuerBetragSchlussrechnung) AS BetragBruttoSchlussrechnung,
b.aGaebFormat, b.dateLetzteZahlung,b.dateMHD,
b.BelegID, b.dateFaellig2, b.bWareErhalten, b.bRechnungErhalten,b.fpSteuerbetragSchlussrechnung, b.fpSteuerbetrag, b.bBestaetigt, 
b.bVorgangAbgeschlossen, b.bLieferfertig, b.bLieferfertigIndirekt, b.eTypSchluessel 
";
			// FilterString starts either empty or with AND, because it is attached after a
			// complete WHERE condition in each part of the union.
			string FilterString = Komplette ? "" : " AND bVorgangabgeschlossen=0";
			if (!string.IsNullOrEmpty(Filter))
			{
				FilterString = FilterString + " AND " + Filter;
			}
			if (!Archivierte)
			{
				FilterString += " AND b.bArchiv=0";
			}
			string Join =
				"LEFT JOIN vertraege v ON v.VertragID=b.VertragID \n"
			+ "LEFT JOIN " + User.Current.table + " u ON u.UserID=b.BearbeiterID \n"
			+ "LEFT JOIN zahlungsbedingungen z ON z.zbedID=b.zahlungsbedID \n"
			+ "LEFT JOIN projekte pr ON pr.ProjektID=b.DefaultProjektID \n"
			+ "LEFT JOIN aufgaben au ON au.AufgabenID = pr.HauptaufgabenID \n"
			+ "LEFT JOIN vertreter ver ON ver.vertreterid = DefaultVertreterID1 \n"
			+ "LEFT JOIN vertreter ver2 ON ver2.vertreterid = DefaultVertreterID2 \n"
			+ "LEFT JOIN personal per ON per.Persid = b.Betreuerid \n";
			// This query runs immediately. It collects purchase documents that use BestellungID's
			// order positions (only positions whose eFolgeverarbeitungsTyp is 0 or null), plus
			// documents coupled in either direction through the Bedarfsliste assignment table.
			string FilterQuery =
				"SELECT b.BelegID FROM einkaufBeleg b \n"
			+ "JOIN einkaufArtikelpositionen e ON e.BelegID=b.BelegID \n"
			+ "JOIN bestellungArtikelPositionen p ON p.BestellungArtikelPositionenID=e.BestellungArtikelPositionenID AND IFNULL(p.eFolgeverarbeitungsTyp, 0)=0 \n"
			+ string.Format("WHERE p.BestellungID={0} \n", BestellungID)
			+ string.Format("UNION SELECT zuo.BE_BID FROM {0} zuo WHERE zuo.AU_BID={1} \n", EkVkKoppler.Bedarfsliste_Zuo_Table, BestellungID)
			+ string.Format("UNION SELECT zuo.AU_BID FROM {0} zuo WHERE zuo.BE_BID={1} \n", EkVkKoppler.Bedarfsliste_Zuo_Table, BestellungID);
			// Collected as comma-separated text, e.g. IDs 12 and 15 give "12,15," before the
			// trailing comma is removed.
			string BelegIDs = "";

			using (IDataReaderEx dbDRx = DbConnection.Current.getResultReaderEx(FilterQuery))
			{
				while (dbDRx.Read())
				{
					BelegIDs = BelegIDs + dbDRx.GetInt32("BelegID").ToString() + ",";
				}
			}
			string Query = "";
			if (!string.IsNullOrEmpty(BelegIDs))
			{
				// The IN block is added only when IDs were found, since an empty list would give
				// "IN ()".
				BelegIDs = BelegIDs.Remove(BelegIDs.Length - 1, 1);
				Query = Query +
					"SELECT " + BelegTabellenInhalt + " FROM einkaufbeleg b \n "
				+ Join;
				Query = Query + " WHERE b.belegID IN (" + BelegIDs + ")" + FilterString + " \n";
				Query = Query + " UNION \n";
			}
			// Documents whose order positions have a predecessor position belonging to
			// BestellungID, i.e. direct successors in the position chain.
			Query = Query + string.Format(
				"SELECT " + BelegTabellenInhalt + "FROM einkaufbeleg b \n"
			+ "JOIN bestellungArtikelPositionen e ON e.BestellungID=b.BelegID AND IFNULL(e.eFolgeverarbeitungsTyp,0)=0 \n"
			+ "JOIN bestellungArtikelPositionen p ON p.BestellungArtikelPositionenID=e.VorgaengerArtikelPositionenID AND IFNULL \n(p.eFolgeverarbeitungsTyp,0)=0 \n"
			+ Join
			+ string.Format("WHERE p.BestellungID={0} \n", BestellungID), new object[0]);
			Query = Query + FilterString + " UNION \n";
			// Other purchase documents that share an order position with the purchase positions of
			// document BestellungID. The document itself is excluded by the <> condition.
			Query = Query + string.Format(
				"SELECT " + BelegTabellenInhalt + "FROM einkaufbeleg b \n"
			+ "JOIN einkaufArtikelpositionen e ON e.BelegID=b.BelegID \n"
			+ "JOIN einkaufArtikelpositionen p ON p.BestellungArtikelPositionenID=e.BestellungArtikelPositionenID \n"
			+ Join
			+ string.Format("WHERE p.BelegID={0} AND p.BelegID<>b.BelegID \n", BestellungID), new object[0]);
			Query = Query + FilterString + " UNION \n";
			// Documents whose order positions are predecessors of BestellungID's positions, i.e.
			// the reverse of the successor part above.
			Query = Query + string.Format(
				"SELECT " + BelegTabellenInhalt + "FROM einkaufbeleg b \n"
			+ "JOIN bestellungArtikelPositionen e ON e.BestellungID=b.BelegID AND IFNULL(e.eFolgeverarbeitungsTyp,0)=0 \n"
			+ "JOIN bestellungArtikelPositionen p ON p.VorgaengerArtikelPositionenID=e.BestellungArtikelPositionenID AND \nIFNULL(p.eFolgeverarbeitungsTyp,0)=0 \n"
			+ Join
			+ string.Format("WHERE p.BestellungID={0} \n", BestellungID), new object[0]);
			Query += FilterString;
			return Query + (Komplette ? "" : " AND bBestaetigt=0");
		}

		/// <summary>
		/// Runs the query at once and loads every matching document through BelegController. The
		/// load happens once per matching purchase position, so a document with two such positions
		/// is loaded twice.
		/// </summary>
		public static List<FolgeArtikelPosition> FolgeBelegPositionenFinden(int BestellArtikelPositionID, BelegTyp FolgeBelegTyp)
		{
			List<FolgeArtikelPosition> liste = new List<FolgeArtikelPosition>();
			string query = "SELECT eap.EinkaufArtikelPositionenID, eb.BelegID as id" +
				" FROM einkaufartikelpositionen eap" +
				" JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID AND eb.BelegTyp=" + (int)FolgeBelegTyp +
				" WHERE eap.BestellungArtikelPositionenID = " + BestellArtikelPositionID;
			ZephirDataTable ZDT = new ZephirDataTable(DbConnection.Current, query);
			ZDT.First();
			while (!ZDT.EOF)
			{
				// The column is read under its alias "id".
				IBeleg Beleg = BelegController.BelegLaden(ZDT.GetInt32("id"), false);
				liste.Add(new FolgeArtikelPosition(Beleg, ZDT.GetInt32("EinkaufArtikelPositionenID")));
				ZDT.Next();
			}
			return liste;
		}

		/// <summary>
		/// Same lookup for several follow-up types, combined into one OR condition.
		/// </summary>
		public static List<FolgeArtikelPosition> FolgeBelegPositionenFinden(int BestellArtikelPositionID, BelegTyp[] FolgeBelegTyps)
		{
			List<FolgeArtikelPosition> liste = new List<FolgeArtikelPosition>();
			string query = "SELECT eap.EinkaufArtikelPositionenID, eb.BelegID AS id" +
				" FROM einkaufartikelpositionen eap" +
				" JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID AND (";
			// Each type adds "eb.BelegTyp=n OR ", and the closing "(1=0)" makes the trailing OR
			// valid. For [a, b] this gives "(eb.BelegTyp=a OR eb.BelegTyp=b OR (1=0))"; an empty
			// array gives "((1=0))" and matches nothing.
			for (int i = 0; i <= FolgeBelegTyps.Length - 1; i++)
			{
				query = query + "eb.BelegTyp=" + (int)FolgeBelegTyps[i] + " OR ";
			}
			query = query + "(1=0)) WHERE eap.BestellungArtikelPositionenID=" + BestellArtikelPositionID;
			ZephirDataTable ZDT = new ZephirDataTable(DbConnection.Current, query);
			while (!ZDT.EOF)
			{
				IBeleg Beleg = BelegController.BelegLaden(ZDT.GetInt32("id"), false);
				liste.Add(new FolgeArtikelPosition(Beleg, ZDT.GetInt32("einkaufArtikelPositionenID")));
				ZDT.Next();
			}
			return liste;
		}

		/// <summary>
		/// Returns query text for the main documents (Hauptbelege) of a follow-up document. It goes
		/// from the follow-up's purchase positions to their order positions and on to the order
		/// documents. GROUP BY bestellungID returns each main document once, even when several
		/// positions point to it.
		/// </summary>
		public static string HauptBelegeQuery(int FolgebelegID)
		{
			return string.Format("SELECT b.*, (b.fpGesamtwert + b.fpSteuerBetrag) AS BetragBrutto, au.aBezeichnung AS Projektbezeichnung,"
			+ "CONCAT(u.aVname,' ',u.aName) AS Bearbeiter,CONCAT(an.aVname,' ',an.aName) AS ansp,z.aBezeichnung AS zahlungsbedingung,"
			+ "v.aNummer AS VertragNummer, ver.aName AS Vertreter1, ver2.aName AS Vertreter2, CONCAT(per.aVName, ' ', per.aName) AS Betreuer, "
			+ "(b.fpGesamtwertSchlussrechnung + b.fpSteuerBetragSchlussrechnung) AS BetragBruttoSchlussrechnung,"
			+ "b.aGaebFormat, b.dateLetzteZahlung,b.dateMHD "

			+ "FROM einkaufartikelpositionen eap"
			+ " JOIN einkaufbeleg p ON p.BelegID=eap.BelegID AND p.BelegID=" + FolgebelegID
			+ " JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID"
			+ " JOIN einkaufbeleg b ON b.BelegID=bap.BestellungID"
			+ " LEFT JOIN " + User.Current.table + " u ON u.UserID=b.BearbeiterID "
			+ " LEFT JOIN ansprechpartner an ON an.AnspID=b.AnspID "
			+ " LEFT JOIN zahlungsbedingungen z ON z.zbedID=b.ZahlungsbedID"
			+ " LEFT JOIN projekte pr ON pr.ProjektID=b.DefaultProjektID "
			+ " LEFT JOIN aufgaben au ON au.AufgabenID = pr.HauptaufgabenID "
			+ " LEFT JOIN vertraege v ON v.hauptbelegID=bap.BestellungID "
			+ " LEFT JOIN vertreter ver ON ver.vertreterid = b.DefaultVertreterID1 "
			+ " LEFT JOIN vertreter ver2 ON ver2.vertreterid = b.DefaultVertreterID2 "
			+ " LEFT JOIN Personal per ON per.Persid = b.Betreuerid "
			+ " GROUP BY bap.bestellungID");
		}

		/// <summary>
		/// Runs at once and returns the distinct IDs of documents whose purchase positions point to
		/// order positions of HauptbelegID. BelegTyp 0 returns every type.
		/// </summary>
		public static List<int> LoadFolgeBelegeIDsZuHauptbeleg(int HauptbelegID, BelegTyp BelegTyp)
		{
			List<int> list = new List<int>();
			string query = "SELECT DISTINCT b.BelegID FROM einkaufbeleg b"
			+ " JOIN einkaufartikelpositionen eap ON eap.BelegID=b.BelegID AND b.Belegtyp"
			+ " JOIN bestellungartikelpositionen bap ON eap.BestellungartikelpositionenID=bap.BestellungartikelpositionenID"
			+ " WHERE bap.BestellungID=" + HauptbelegID;
			if (BelegTyp != 0)
			{
				query += " AND b.BelegTyp=" + (int)BelegTyp;
			}
			using (IDataReaderEx dbDRx = DbConnection.Current.getResultReaderEx(query))
			{
				while (dbDRx.Read())
				{
					list.Add(dbDRx.GetInt32("BelegID"));
				}
			}
			return list;
		}

		/// <summary>
		/// Searches every type (the 0 entry) in both areas, including archived, booked and complete
		/// documents. It uses an empty all-fields search and no LEF or XML restriction, limited to
		/// the project and the date range.
		/// </summary>
		public static string ProjektBelegeLaden(int ProjektID, ZephirDate Von, ZephirDate Bis)
		{
			List<BelegTyp> BelegTypen = new List<BelegTyp>();
			BelegTypen.Add(0);
			return BelegeLaden("", null, null, null, ProjektID, Von, Bis, WaWiBereich.EinkaufUndVerkauf, true, true,
				false, true, false, false, Suchart.AlleFelder, BelegTypen, null, 0, false, LEFsuchmodus.Egal, XMLsuchmodus.ALLE, false, false);
		}

		/// <summary>
		/// For a GAEB partial invoice that is a transfer target, builds extra AND conditions that
		/// restrict the found documents to the first partial invoice (Abschlagsrechnung) of each
		/// main document. Any exception during the lookups returns "", which adds no restriction.
		/// </summary>
		private static string ShowOnlyFirstABRs(IBeleg Beleg)
		{
			string Filter = "";
			try
			{
				List<int> Hauptbelegeids = new List<int>();
				List<int> ABIDs = new List<int>();

				Hauptbelegeids.AddRange(Beleg.HauptbelegeIDs);

				foreach (int HauptbelegID in Hauptbelegeids)
				{

					// Komplette=true includes closed documents, so already finished partial
					// invoices are found too.
					foreach (System.Collections.IList idl in DbConnection.Current.getmore(BelegSuche.FolgeBelegeQuery(HauptbelegID, true, "", false)))
					{
						if ((int)idl[0] == (int)BelegTyp.Abschlagsrechnung)
						{
							// Column 32 of FolgeBelegeQuery is BelegID. The break keeps only the
							// first partial invoice the query returns for each main document.
							ABIDs.Add((int)idl[32]);
							break;
						}
					}
				}

				foreach (int olderabrid in ABIDs)
				{
					if (olderabrid == Beleg.ID)
					{
						Filter = Filter + " AND p.BelegID=" + olderabrid + " AND p.BelegID!=" + olderabrid;
					}
					else
					{
						Filter = Filter + " AND p.BelegID=" + olderabrid;
					}
				}
			}
			catch
			{
				// An exception discards any conditions already built, so the search falls back to
				// the plain target filter.
				return "";
			}

			return Filter;
		}
	}
}
