/*
 * Computes and checks position numbers for a document's item positions, and gathers other
 * bookkeeping for the same document class. GetNewPosNumber picks a number for a position inserted
 * at a list index. It takes the midpoint between the numbered neighbours, or, when no numbered
 * position follows, uses GetNextPosNumber, which adds PositionsnummernSchrittweite to the last
 * numeric number. GetParams recomputes the totals and packs the header fields and totals into
 * database parameters. The remaining methods find a position's linked position within
 * ArtikelPositionen and test whether any position has an invoiced quantity.
 */
using System;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.GAEB;
using WaWi.Belege.Interfaces;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Base
{
	public abstract partial class BelegBase : BelegExt, IBeleg, ILagerbewegung
	{
		/// <summary>
		/// Returns a formatted number for a position inserted at EinfügenBeiIndex in Positionen. It
		/// throws ZephirIllegalOperationException when a neighbour number is not numeric, when no
		/// number above zero results, or when the result already belongs to a position that shows
		/// its number. Numbers are spaced by PositionsnummernSchrittweite, so neighbours must be at
		/// least two apart for a midpoint insertion to succeed.
		/// </summary>
		public string GetNewPosNumber(int EinfügenBeiIndex)
		{
			// With no item positions the first number is one step, e.g. 10 for a step of 10.
			if (ArtikelPositionen.Count == 0)
			{
				return Wawieinrichtung.PositionsnummerFormatieren(PositionsnummernSchrittweite);
			}
			// Negative indexes map to 0. Other indexes are clamped to the last element and then
			// reduced by one, so aktindex is the position before the insertion point: index 5
			// gives 4, and index 0 gives -1.
			int aktindex = EinfügenBeiIndex < 0 ? 0 : (EinfügenBeiIndex >= Positionen.Count ? Positionen.Count - 1 : EinfügenBeiIndex) - 1;

			int index1 = aktindex - 1;
			int index2 = aktindex + 1;
			bool GefundenPos = false;
			int vorLeerZeilen = 0;
			// vorLeerZeilen is raised to one here when index1 can still be decremented and the
			// position at aktindex shows its number.
			while (--index1 >= 0)
			{
				if (PositionsToolkit.PositionsnummerAnzeigen(Positionen[aktindex]))
				{
					GefundenPos = true;
					vorLeerZeilen++;
					break;
				}
			}
			GefundenPos = false;
			// Finds the nearest following position that shows a number; a hit sets GefundenPos and
			// lowers vorLeerZeilen by one.
			for (; index2 < Positionen.Count; index2++)
			{
				if (PositionsToolkit.PositionsnummerAnzeigen(Positionen[index2]))
				{
					GefundenPos = true;
					vorLeerZeilen--;
					break;
				}
			}
			// Without a numbered follower, index2 falls back to aktindex; with aktindex at -1 this
			// later leads straight to appending.
			if (!GefundenPos)
			{
				index2 = aktindex;
			}
			int Posnum1 = 0,
					Posnum2 = 0;
			bool Append = false;
			int neuePosNummer;

			string PosStr;
			// Any exception in this block, such as int.Parse meeting a non-numeric number, is
			// turned into the message asking for manual numbering.
			try
			{
				if (aktindex >= 0)
				{
					IArtikelPosition pos = Positionen[aktindex] as IArtikelPosition;
					// An empty number on the predecessor counts as the document's position count
					// times the step, e.g. 12 positions at step 10 give 120.
					Posnum1 = pos.BelegPositionsNummer == "" ? pos.Beleg.Positionen.Count * PositionsnummernSchrittweite : int.Parse(pos.BelegPositionsNummer);
				}
				if (index2 <= Positionen.Count && index2 >= 0)
				{
					// When inserting at the very front (aktindex -1) with a numbered follower at
					// index 0, the element at index 1 is used as the upper neighbour instead.
					IArtikelPosition pos = (IArtikelPosition)Positionen[aktindex < 0 && index2 == 0 && Positionen.Count > 1 ? 1 : index2];
					// An empty number on the follower forces appending and uses the
					// count-times-step value as the upper bound, with a negative vorLeerZeilen
					// reset to zero.
					if (pos.BelegPositionsNummer == "")
					{
						GefundenPos = false;
						if (vorLeerZeilen < 0)
						{
							vorLeerZeilen = 0;
						}
						Posnum2 = pos.Beleg.Positionen.Count * PositionsnummernSchrittweite;
					}
					else
					{
						Posnum2 = int.Parse(pos.BelegPositionsNummer);
					}
					if (!GefundenPos)
					{
						Append = true;
					}
				}
				else
				{
					Append = true;
				}
			}
			catch (Exception)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Die letzte Positionsnummer ist nicht numerisch. Sie müssen die Positionsnummer manuell vergeben.", new object[0]));
			}

			PosStr = "";
			// Appending uses the number after the last numeric one. Only if that string does not
			// parse is Posnum2 rounded down to a step multiple and moved by vorLeerZeilen steps,
			// e.g. 25 at step 10 with one gives 20 + 10 = 30.
			if (Append)
			{
				if (!int.TryParse(GetNextPosNumber(), out neuePosNummer))
				{
					neuePosNummer = Posnum2 - Posnum2 % PositionsnummernSchrittweite + vorLeerZeilen * PositionsnummernSchrittweite;

				}
			}
			else
			{
				// Between two numbered neighbours the midpoint uses integer division: 10 and 20
				// give 15, but 10 and 11 give 10, which the duplicate check below rejects.
				neuePosNummer = Posnum1 + (Posnum2 - Posnum1) / 2;
			}
			// Results of zero or less cannot be used. For example, inserting at the front (Posnum1
			// 0) before an upper neighbour of 1 gives 0 + 1 / 2 = 0.
			if (neuePosNummer < 1)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Es können an diese Stelle keine weiteren Positionen eingefügt werden. Sie können sie entweder an einer anderen Stelle einfügen oder den Beleg neu nummerieren.", new object[0]));
			}
			PosStr = Wawieinrichtung.PositionsnummerFormatieren(neuePosNummer);

			// The formatted string is compared, so it must match how existing numbers are stored;
			// only positions that show their number are checked.
			foreach (IArtikelPosition pos in ArtikelPositionen)
			{
				if (PositionsToolkit.PositionsnummerAnzeigen(pos))
				{
					if (pos.BelegPositionsNummer == PosStr)
					{
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Es können an diese Stelle keine weiteren Positionen eingefügt werden. Sie können sie entweder an einer anderen Stelle einfügen oder den Beleg neu nummerieren.", new object[0]));
					}
				}
			}
			return PosStr;
		}

		/// <summary>
		/// Die n&auml;chste Positionsnummer in Bezug auf das letzte Element in der Positionsliste.
		/// </summary>
		/// <returns>Die n&auml;chste Positionsnummer.</returns>
		public string GetNextPosNumber()
		{
			int lastval;
			ArtikelPositionsCollection pc = ArtikelPositionen;
			int pos_num_inc = PositionsnummernSchrittweite;
			if (pc != null)
			{
				// Walks backwards and uses the first number that parses as an integer, so trailing
				// positions with text numbers are passed over; a last "30" at step 10 gives "40".
				for (int i = pc.Count - 1; i >= 0; --i)
				{
					if (int.TryParse(pc[i].BelegPositionsNummer, out lastval))
					{
						return (lastval + pos_num_inc).ToString();
					}
				}
			}
			// Returned when the collection is null, empty or holds no numeric number.
			return pos_num_inc.ToString();
		}

		/// <summary>
		/// Die n&auml;chste Positionsnummer in Bezug auf das letzte Element in der Positionsliste.
		/// </summary>
		/// <returns>Die n&auml;chste Positionsnummer.</returns>
		public string GetNextPosNumber(IArtikelPosition AktPos)
		{
			int lastval;
			ArtikelPositionsCollection pc = ArtikelPositionen;
			int pos_num_inc = PositionsnummernSchrittweite;
			if (pc != null)
			{
				for (int i = pc.Count - 1; i >= 0; --i)
				{
					ArtikelDruckAnsicht PosTyp = pc[i].ArtikelDruckAnsicht;
					{
						// Positions whose print view includes the DruckUnterdrücken flag are
						// skipped, so only printed positions supply the base value.
						if ((PosTyp & ArtikelDruckAnsicht.DruckUnterdrücken) != ArtikelDruckAnsicht.DruckUnterdrücken)
						{
							if (int.TryParse(pc[i].BelegPositionsNummer, out lastval))
							{
								// A position whose own print is suppressed gets one less than the
								// next step, e.g. a last 30 at step 10 gives 39 instead of 40.
								// AktPos is only read here, after a numeric base has been found.
								if ((AktPos.ArtikelDruckAnsicht & ArtikelDruckAnsicht.DruckUnterdrücken) == ArtikelDruckAnsicht.DruckUnterdrücken)
								{
									return (lastval + pos_num_inc - 1).ToString();
								}
								return (lastval + pos_num_inc).ToString();
							}
						}
					}
				}
			}
			return pos_num_inc.ToString();
		}

		private string GetNummernBez()
		{
			return belegTyp.ToString();
		}

		private Parameter[] GetParams()
		{
			// The totals are recomputed from the current positions, discount, energy surcharge and
			// tax key, with the last argument false, so the stored sums follow the positions at
			// the time of the call.
			BelegStatistik belegStat = GesamtWerteAktualisieren_BW(artikelPositionen.Items, BelegRabatt, EnergiekostenZuschlag, Steuerschlüssel, false);
			// Each Parameter pairs a database parameter name with a field. Net total, margin, tax,
			// discount, surcharge and proforma amount are rounded to two decimals, while the GAEB
			// and per-tax-key values pass through unrounded. The three tax key slots require
			// stSchl and the statistics arrays to have at least three entries.
			return new Parameter[] {
    new Parameter("dateErstellung", BelegDatum),
    new Parameter("BelegTyp", (int)BelegTypErmitteln()),
    new Parameter("eTypSchluessel", (int)TypSchlüssel),
    new Parameter("AnschriftID", anschrift),
    new Parameter("StandardlieferanschriftID", defaultLieferanschriftID),
    new Parameter("BelegNummer", BelegNummer),
    new Parameter("Belegnummer2", BelegNummer2),
    new Parameter("eBruttoNetto", BruttoNetto),
    new Parameter("BankVerbindungID", bankverbindungID.NullsafeInt()),
    new Parameter("eZahlungsart", zahlungsart),
    new Parameter("aFakturahinweis", fakturahinweis),
    new Parameter("BearbeiterID", bearbeiterID.NullsafeInt()),
    new Parameter("BetreuerID", betreuerID.NullsafeInt()),
    new Parameter("GeschaeftspartnerID", Geschäftspartner),
    new Parameter("Kundennummer", Lieferantennummer),
    new Parameter("dateLetzteAenderung", Geändert),
    new Parameter("dateAusgang", BelegDatum),
    new Parameter("dateFaellig", fälligkeitsDatum),
    new Parameter("dateFaellig2", fälligkeitsDatum2),
    new Parameter("dateBestFaellig", fälligkeitsDatumBestätigt),
    new Parameter("dateMHD", mhd),
    new Parameter("aNotizen", notizen),
    new Parameter("aLieferantenBez", lieferantenBez),
    new Parameter("aLieferantenBez2", lieferantenBez2),
    new Parameter("aLieferantenBez3", lieferantenBez3),
    new Parameter("aLieferantenAnsp", lieferantenAnsp),
    new Parameter("Version", version),
    new Parameter("Preisliste", preisliste),
    new Parameter("ZahlungsBedID", Zahlungsbedingung),
    new Parameter("positionen", ArtikelPositionen.Count),
    new Parameter("fpGesamtWert", FMath.Round(belegStat.NettoGesamtWert, 2)),
    new Parameter("fpGesamtwertSchlussrechnung", belegStat.NettoGesamtWertGaeb),
    new Parameter("fpRohgewinn", FMath.Round(belegStat.Rohgewinn, 2)),
    new Parameter("fpSteuerBetrag", FMath.Round(belegStat.SteuerBetrag, 2)),
    new Parameter("fpSteuerBetragSchlussrechnung", belegStat.SteuerBetragGaeb),
    new Parameter("fpRabatt", FMath.Round(belegRabatt,2)),
    new Parameter("fpEnergieZuschlag", FMath.Round(energiekostenZuschlag,2)),
    new Parameter("fpProformarechnungsBetrag", DbTools.NullSafeDecimal(FMath.Round(proformarechnungBetrag, 2))),
    new Parameter("fpBezahlt", DbTools.NullSafeDecimal(bereitsBezahlt)),
    new Parameter("fpRueckgeld", DbTools.NullSafeDecimal(wechselgeld)),
    new Parameter("dateLetzteZahlung", LetzteZahlung),
    new Parameter("bDatevAusgelagert", DatevAusgelagert),
    new Parameter("eUBLXMLExportstatus", Rechnungexportiert),
    new Parameter("bGebucht", abgeschlossen),
    new Parameter("bGeschuetzt", geschützt),
    new Parameter("bArchiv", archiv),
    new Parameter("bVerbucht", verbucht),
    new Parameter("bBestaetigt", bestätigt),
    new Parameter("bBezahlt", Bezahlt),
    new Parameter("dateAUbestAm", AUbestätigtAm),
    new Parameter("StSchlID1", stSchl[0]),
    new Parameter("StSchlID2", stSchl[1]),
    new Parameter("StSchlID3", stSchl[2]),
    new Parameter("fpStSchlWert1", belegStat.StSchlGesamtWert[0]),
    new Parameter("fpStSchlWert2", belegStat.StSchlGesamtWert[1]),
    new Parameter("fpStSchlWert3", belegStat.StSchlGesamtWert[2]),
    new Parameter("fpStSchlSteuerBetrag1", belegStat.StSchlSteuerBetrag[0]),
    new Parameter("fpStSchlSteuerBetrag2", belegStat.StSchlSteuerBetrag[1]),
    new Parameter("fpStSchlSteuerBetrag3", belegStat.StSchlSteuerBetrag[2]),
    new Parameter("fpBetragQStGewinn", belegStat.QStGewinnSteuerBetrag.NullSafeDecimal()),
    new Parameter("fpBetragQStMwSt", belegStat.QStMwStSteuerBetrag.NullSafeDecimal()),
    new Parameter("fpBetragQStGwSt", belegStat.QStGwStSteuerBetrag.NullSafeDecimal()),
    new Parameter("OrtID", ortID.NullsafeInt()),
    new Parameter("xDefaultArtikelDruckAnsicht", defaultArtikelDruckAnsicht),
    new Parameter("xDefaultArtikelDruckAnsichtVorbeleg", defaultArtikelDruckAnsichtVorbeleg),
    new Parameter("xBelegDruckeinstellungen", belegDruckeinstellungen),
    new Parameter("DefaultVertreterID1", DefaultVertreter1),
    new Parameter("DefaultVertreterID2", DefaultVertreter2),
    new Parameter("ProzentFuerVertreter2", defaultVertreterAnteil2),
    new Parameter("DefaultLagerplatzID", defaultLagerplatz),
    new Parameter("kontoID", kontoID.NullsafeInt()),
    new Parameter("defaultKostenstelleID", kostenstelleID.NullsafeInt()),
    new Parameter("defaultKostentraegerID", kostenträgerID.NullsafeInt()),
    new Parameter("defaultKostenstelleID2", kostenstelleID2.NullsafeInt()),
    new Parameter("defaultKostentraegerID2", kostenträgerID2.NullsafeInt()),
    new Parameter("defaultKostenstelleID3", kostenstelleID3.NullsafeInt()),
    new Parameter("defaultKostentraegerID3", kostenträgerID3.NullsafeInt()),
    new Parameter("DefaultProjektID", DefaultProjekt),
    new Parameter("eChargenVorgabe", ChargenVorgabe),
    new Parameter("chargenAddon", ChargenAddon),
    new Parameter("eSerialVorgabe", SerialVorgabe),
    new Parameter("serialAddon", SerialAddon),
    new Parameter("eZeichnungsnummerVorgabe", ZeichnungsnummerVorgabe),
    new Parameter("zeichnungsAddon", ZeichnungsAddon),
    new Parameter("bKomplettLieferung", komplettLieferung),
    new Parameter("bKonsignation", konsignation),
    new Parameter("bDirektLieferung", direktLieferung),
    new Parameter("aObjektBez", objektBezeichnung),
    new Parameter("chance", chance),
    new Parameter("anspID", anspID.NullsafeInt()),
    new Parameter("VertragID", vertragid.NullsafeInt()),
    new Parameter("fpKurs", kurs),
    new Parameter("dateKursVom", kursDatum),
    new Parameter("waehrungID", Währung),
    new Parameter("bIsFremdwaehrung", istFremdwährung),
    new Parameter("positionsnummernSchrittweite", positionsnummernSchrittweite),
    new WertParameter("fpGesamtgewicht", gesamtGewicht),
    new EinheitParameter("fpGesamtgewichtWE", gesamtGewicht),
    new Parameter("bFix", IstFix),
    new Parameter(table.AngebotAblehnungsgrundID, angebotsstatusID.NullsafeInt()),
    new Parameter("FixeLieferanschriftID", fixeLieferanschriftID.NullSafeID()),
    new Parameter("RechnungGeschaeftspartnerID", rechnunggeschäftspartnerID.NullSafeID()),
    new Parameter("RechnungAnsprechID", rechnungansprID.NullSafeID()),
    new Parameter("aRechnungAnspBez", rechnungAnspBez),
    new Parameter("aGaebFormat",GAEBInfo.ShortName(gaebVersion).NullsafeString()),
    new Parameter("FormularID", FormularID.NullsafeInt()),
   };
		}

		/// <summary>
		/// Returns the position linked to ausgangsposition, or null when it is null or when no
		/// position in ArtikelPositionen has the same ID. An explicitly set VerknuepftePosition
		/// takes precedence; otherwise only a Sachkosten position is resolved, through a reverse
		/// search.
		/// </summary>
		public IArtikelPosition GetVerknüpftePosition(IArtikelPosition ausgangsposition)
		{
			IArtikelPosition pos = null;

			bool found = false;

			//Überprüfung ob Ausgangsposition im aktuellen Beleg vorhanden
			foreach (IArtikelPosition p in ArtikelPositionen)
			{
				if (ausgangsposition != null && p.ID == ausgangsposition.ID)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				return pos;
			}

			if (ausgangsposition != null)
			{
				IArtikelPosition quelleupos = ausgangsposition;

				if (quelleupos.VerknuepftePosition == null)
				{
					if (quelleupos.Positionstyp == PositionsTyp.Sachkosten)
					{
						pos = GetVerknüpftePositionZuGebindeträger(quelleupos);
					}
				}
				else
				{
					pos = quelleupos.VerknuepftePosition;
				}
			}

			return pos;
		}

		/// <summary>
		/// Searches in the opposite direction: the result is the first position whose
		/// VerknuepftePositionID points back to the given position's ID. It is null if no position
		/// does or if the given position is not of type Sachkosten.
		/// </summary>
		private IArtikelPosition GetVerknüpftePositionZuGebindeträger(IArtikelPosition gebindeträgerPosition)
		{
			// zu diesem GT-Artikel muss es auf der Lieferung eine Palette geben
			if (gebindeträgerPosition.Positionstyp == PositionsTyp.Sachkosten)
			{
				foreach (IArtikelPosition p in ArtikelPositionen)
				{
					if (p.VerknuepftePositionID == gebindeträgerPosition.ID)
					{
						return p;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// prüft ob die Haupbelege in Rechnungen oder Stornierungen überführt sind
		/// </summary>
		public bool HauptbelegeInRechnungStornierungÜberführt()
		{
			// Returns true as soon as one position has a non-zero InRechnung value, so an empty
			// document yields false.
			bool bOk = false;

			foreach (IArtikelPosition pos in ArtikelPositionen)
			{
				// For a main document type the position itself is checked; otherwise its
				// BestellungsPosition is checked, and a null one is skipped.
				IArtikelPosition hbPos = BelegTypen.IstHauptbeleg(this.BelegTyp) ? pos : pos.BestellungsPosition;

				if (hbPos != null && hbPos.InRechnung != decimal.Zero)
				{
					bOk = true;
					break;
				}
			}
			return bOk;
		}
	}
}
