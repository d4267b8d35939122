/*
 * Persists one article line of a document (Beleg) to the bestellungartikelpositionen table and to
 * the link tables around it. Save is the full path: it settles the target stock place and sets the
 * invoiced and return quantities. Then, inside one transaction, it inserts a new row, copies
 * single objects from the predecessor line, flushes the history queue, writes all columns, writes
 * the texts through SaveTexte and registers the line with its document. Each text saver normalises
 * RTF and refuses text too long for the packet size. It then either returns its parameter for a
 * batched update or writes it alone. The remaining setters update single columns or link rows and
 * mark the document modified when rows changed.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Serials;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;

namespace WaWi.Belege.Base
{
	public partial class BasisArtikelPosition : IArtikelPosition, ILagerplanung
	{
		public void Save()
		{
			// Lines flagged as temporarily cumulated are never written; the method returns before
			// any transaction is opened.
			if (isTempKumuliert) return;

			// Only stock-managed articles keep a target place. If none is set, the default place
			// of the standard store is taken. If that is missing as well, the save stops with a
			// message naming the line number and the document's full number.
			if (Artikel != null && artikel.BasisArtikel.Bestandführung)
			{
				_ = artikel.BasisArtikel;
				if (zielLager == null)
				{
					zielLager = LagerManager.GetStandardLagerDefaultPlatz();
					if (zielLager == null)
						throw new ZephirIllegalOperationException(Sprachtools.Translate("Es wurde kein Lager angegeben. Aktualisieren Sie die Position {0} im Beleg {1}.", belegPositionsNummer, beleg.VolleNummer));
				}
			}
			else
			{
				// Cleared so that LagerPlatzID is written as null below for articles without stock
				// management.
				zielLager = null;
			}

			// Starts as DummyTransaction.Instance so the catch blocks can call Rollback even when
			// the failure comes before BeginTransaction_OBSOLETE.
			IDbTransaction ta = DummyTransaction.Instance;
			try
			{
				// For the listed invoice-like document types, and for Abschlagrechnungsposition or
				// Rechnungsbetrag lines in any document, the whole quantity counts as invoiced;
				// e.g. menge 5 gives inRechnung 5.
				if (beleg != null && (beleg.BelegTyp == BelegTyp.Ausgangsrechnung || beleg.BelegTyp == BelegTyp.Abgangsrechnung || beleg.BelegTyp == BelegTyp.GutschriftVK || beleg.BelegTyp == BelegTyp.Nachnahmerechnung || beleg.BelegTyp == BelegTyp.ProformarechnungVK || beleg.BelegTyp == BelegTyp.Sonstige || positionsTyp == PositionsTyp.Abschlagrechnungsposition || positionsTyp == PositionsTyp.Rechnungsbetrag))
					inRechnung = menge;
				// Documents that BelegTypen.IstRechnungsbeleg accepts also set the return quantity
				// to the full quantity.
				if (beleg != null && BelegTypen.IstRechnungsbeleg(beleg.BelegTyp))
					retoureMenge = menge;
				// Every step from here to Commit runs inside this transaction and is covered by
				// the rollback in the catch blocks.
				ta = dbConn.BeginTransaction_OBSOLETE();
				if (istNeu)
				{
					// Insert runs before the UpdateValues call below, which addresses the row by
					// ID; SerialÜbernahme follows it.
					Mengenüberführung(Option.Normal);
					Insert();
					SerialÜbernahme();
				}
				// Flushes the queue: the first entry decides whether the line is logged as added
				// or changed, and each later entry is logged as one field change on the document's
				// history.
				if (HistorieEinträgeSpeichern)
				{
					if (historieeinträge.Count > 0)
					{
						// If the first entry already holds a field name or value, a bare marker is
						// put in front, so slot 0 is always the add/change marker and no field
						// change is lost.
						if (!string.IsNullOrEmpty(historieeinträge[0].Bezeichnung) || !string.IsNullOrEmpty(historieeinträge[0].Wert))
							historieeinträge.Insert(0, new BelegHistorie() { Neu = istNeu });

						int Zähler = 0;
						foreach (BelegHistorie BH in historieeinträge)
						{
							if (Zähler == 0)
							{
								// Neu was taken from istNeu when the marker was queued; it picks
								// ItemHinzugefügt (with Folgeartikel) over ItemGeändert.
								if (BH.Neu)
									BelegHistorie.ItemHinzugefügt(beleg, this, Folgeartikel);
								else
									BelegHistorie.ItemGeändert(beleg, this);
							}
							else
								if (beleg != null)
								beleg.History.LogPositionGeändert(BH.Bezeichnung, BH.Wert, false);
							Zähler++;
						}
						// Emptied after logging so the next save does not log the same entries
						// again.
						historieeinträge.Clear();
					}
				}
				else
				{
					// With history saving off, only a marker is queued and the flag is switched
					// on. This save logs nothing, and a line first saved as new is logged as added
					// on the following save.
					historieeinträge.Insert(0, new BelegHistorie() { Neu = istNeu });
					HistorieEinträgeSpeichern = true;
				}

				// The line's single objects are saved before the row update, then the document is
				// marked modified.
				EinzelObjekte.Save();
				if (beleg != null)
					beleg.SetModified();
				// The second due date gets FälligkeitsDatum2 for Auftrag, Lieferauftrag and
				// Serviceauftrag, FälligkeitsDatumBestätigt for Anfrage and Angebot, and null for
				// every other type or without a document.
				ZephirDate fd2 = null;
				if (beleg != null && (beleg.BelegTyp == BelegTyp.Auftrag || beleg.BelegTyp == BelegTyp.Lieferauftrag || beleg.BelegTyp == BelegTyp.Serviceauftrag))
					fd2 = FälligkeitsDatum2;
				else
					if (beleg != null && (beleg.BelegTyp == BelegTyp.Anfrage || beleg.BelegTyp == BelegTyp.Angebot))
					fd2 = FälligkeitsDatumBestätigt;

				// A catalogue article id with no matching row in lieferantenartikelstamm clears
				// Lieferantenartikel before the parameters are built.
				if (katalogartikelID > 0 &&
					dbConn.getScalar("SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE LieferantenArtikelstammID=" + katalogartikelID.ToString() + " LIMIT 1") == null)
					Lieferantenartikel = null;

				// The field is refreshed from Rohertrag_BW; fpRohertrag below reads the property
				// again.
				rohertrag = Rohertrag_BW;

				// Empty designations fall back to the plain text of the language variants, and
				// null accounts give id 0 before NullSafeID. aKundenPositionsNummer packs five
				// newline-separated values: customer line number, ZeichenKunde, LagerKunde, the
				// numeric vdaVerwSchl and quellBelegIdOhneQuellbeleg.
				var p = new ParameterArray(
					new Parameter("aArtikelNummer", artikelNummer),
					new Parameter("aArtikelNummer2", artikelNummer2),
					new Parameter("aKundenartikelnummer", kundenartikelnummer ?? ""),
					new Parameter("KundenArtikelstammID", DbConnection.NullsafeInt(kundenArtikelstammID)),
					new Parameter("bVerkaufKonsignation", verkaufkonsignation),
					new Parameter("bEinkaufKonsignation", einkaufkonsignation),
					new Parameter("bBeistellEigentum", beistellungOhneHilfslagerVerkauf),
					new Parameter("aBez1", string.IsNullOrWhiteSpace(bezeichnung1) ? RichTextConverter.ConvertRtfToText(ArtikelbezeichnungSprachvariante) : bezeichnung1),
					new Parameter("aBez2", string.IsNullOrWhiteSpace(bezeichnung2) ? RichTextConverter.ConvertRtfToText(Artikelbezeichnung2Sprachvariante) : bezeichnung2),
					new Parameter("aNotizen", notizen),
					new Parameter("aZeichnungsnummer", zeichnungsnummer),
					new Parameter("aVersion", version),
					new Parameter("fpGesamtPreis", GesamtPreis),
					new Parameter("fpAbschlagswert", Abschlagswert),
					new Parameter("dateMHD", mhd),
					new Parameter("fpGesamtpreisSchlussrechnung", GesamtPreisGaeb),
					new Parameter("fpEinzelPreis", einzelPreis),
					new Parameter("fpMenge", menge),
					new Parameter("bRechnungsrestGeandert", RechnungsrestGeändert),
					new Parameter("fpInRechnung", InRechnung),
					new Parameter("fpRetoureMenge", retoureMenge),
					new Parameter("fpAbgerufeneMenge", AbgerufeneMenge),
					new Parameter("fpAbschlagmenge", DbTools.NullSafeDecimal(abschlagsMenge)),
					new Parameter("fpueberlieferungmenge", DbTools.NullSafeDecimal(überlieferungsmenge)),
					new Parameter("fpRabatt", rabatt),
					new Parameter("fpEKRabatt", lieferantenrabatt),
					new Parameter("fpVKPreis", VKpreis),
					new Parameter("bKonditionsartikel", konditionsArtikel),
					new Parameter("BelegPosition", belegPosition),
					new Parameter("ParentPosID", DbTools.NullSafeID(gaebHauptPos)),
					new Parameter("steuerschluesselID", stSchlID),
					new Parameter("kostenkontoID", DbConnection.NullsafeInt(kostenkontoID)),
					new Parameter("SammelkontoEK", DbTools.NullSafeID(SammelkontoEK?.ID ?? 0)),
					new Parameter("SammelkontoVK", DbTools.NullSafeID(SammelkontoVK?.ID ?? 0)),
					new Parameter("QStGewinnStID", DbConnection.NullsafeInt(qStSchlüsselGewinnID)),
					new Parameter("QStMwStID", DbConnection.NullsafeInt(qStSchlüsselMwStID)),
					new Parameter("QStGwStID", DbConnection.NullsafeInt(qStSchlüsselGwStID)),
					new Parameter("OrtID", DbConnection.NullsafeInt(ortID)),
					new Parameter("kostenstelleID", DbConnection.NullsafeInt(kostenstelleID)),
					new Parameter("kostentraegerID", DbConnection.NullsafeInt(kostenträgerID)),
					new Parameter("VertreterID1", DbConnection.NullsafeInt(vertreterID1)),
					new Parameter("VertreterID2", DbConnection.NullsafeInt(vertreterID2)),
					new Parameter("ProzentFuerVertreter2", prozentFürVertreter2),
					new Parameter("AusgangslagerplatzID", ausgangslager == null ? (int?)null : ausgangslager.ID),
					new Parameter("LagerPlatzID", zielLager == null ? (int?)null : zielLager.ID),
					new Parameter("dateLieferfrist", FälligkeitsDatum),
					new Parameter("datefaellig2", fd2),
					new Parameter("LieferanschriftID", DbConnection.NullsafeInt(lieferanschriftID)),
					new Parameter("fpEKP", ekp),
					new Parameter("EKFaktorID", ekf.ID),
					new Parameter("eEinheitModus", einheit.Modus),
					new Parameter("ePositionsTyp", positionsTyp),
					new Parameter("xArtikelDruckAnsicht", artikelDruckAnsicht),
					new Parameter("xStuecklistenImportType", stücklistenImportType),
					new Parameter("xStuecklistenImportObjekte", stücklistenImportObjekte),
					new Parameter("xTeilsumme", teilsummenZugehörigkeit),
					new Parameter("ArtikelID", DbConnection.NullsafeInt(artikelID)),
					new Parameter("StuecklisteID", DbConnection.NullsafeInt(stücklisteID)),
					new Parameter("LieferantenArtikelstammID", DbConnection.NullsafeInt(katalogartikelID)),
					new Parameter("FolgeverarbeitungsParentID", DbConnection.NullsafeInt(folgeverarbeitungsParentID)),
					new Parameter("projektID", DbConnection.NullsafeInt(projektID)),
					new Parameter("bSkonto", skontierbar),
					new Parameter("bProvision", provisionierbar),
					new Parameter("bDirektlieferung", direktlieferung),
					new Parameter("bPositionReservieren", positionReservieren),
					new Parameter("aBelegPositionsNummer", belegPositionsNummer),
					new Parameter("aBelegPositionsNummerAlternativ", belegPositionsNummerAlternativ),
					new Parameter("aKundenPositionsNummer", KundenPositionsNummer + "\n" + ZeichenKunde + "\n" + LagerKunde + "\n" + ((int)vdaVerwSchl).ToString() + "\n" + quellBelegIdOhneQuellbeleg),
					new Parameter("aLieferantenNummer", bestellnummer),
					new Parameter("fpRohertrag", Rohertrag_BW),
					new Parameter("VorgaengerArtikelPositionenID", DbConnection.NullsafeInt(vorgängerPositionID)),
					new Parameter("eAlternativPosition", AlternativPosition),
					new Parameter("ZugeordneterGeschaeftspartnerID", DbConnection.NullsafeInt(zugeordneterGeschäftspartnerID)),
					new Parameter("eSerienNrVerw", SerienNrVerwOhneArtikelLaden.ID),
					new Parameter("eChargenNrVerw", ChargenNrVerwOhneArtikelLaden.ID),
					new Parameter("bFix", istFix),
					new Parameter("bRetourePos", istRetourePos),
					new Parameter("VorgaengerFolgeVerarbeitungsID", DbConnection.NullsafeInt(vorgaengerFolgeVerarbeitungsID)),
					new Parameter("eFolgeverarbeitungsTyp", DbConnection.NullsafeInt((int)FolgeverarbeitungsTyp)),
					new Parameter("bEinkauf", einkaufbedarfsliste),
					new Parameter("VerknuepfteBestellungArtikelPositionID", DbConnection.NullsafeInt(verknuepfteBasisArtikelPositionID)),
					new Parameter("VertragsPeriode", vertragsPeriode),
					new Parameter("fpGesamtgewicht", gewichtGesamt.Wert));
				
				// The single weight is added as the parameter set WertEinheitParameter builds for
				// the prefix fpEinzelGewicht, while the total weight is stored only as its value.
				p.AddRange(WertEinheitParameter.ParameterArray("fpEinzelGewicht", gewichtEinzel));

				// All columns go out in one update keyed by the row id. The texts follow through
				// SaveTexte, which does not raise the document version here.
				dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), p);
				SaveTexte(false, false);

				// For follow-article lines the active flag is mirrored into the
				// folgeartikelbelegzuordnung row.
				if (isFolgeArtikelPosition)
					SaveFolgeartikelpositionAktiv();

				// Unlike the earlier steps, this call requires beleg. With no document the
				// resulting exception is caught below, rolled back and rethrown as
				// ApplicationException.
				beleg.RegisterArtikelPosition(this);
				ta.Commit();
				// istNeu is cleared only after Commit, so a failed first save runs Insert again on
				// the next attempt.
				istNeu = false;
			}
			catch (ZephirDuplicateEntryException eDuplic)
			{
				// A duplicate key is rolled back and reported with a translated message, the
				// original kept as inner exception.
				ta.Rollback();
				throw new ApplicationException(Sprachtools.Translate("Für diese Position existiert bereits ein Eintrag."), eDuplic);
			}
			catch (Exception e)
			{
				// Every other failure is rolled back and rethrown as ApplicationException with the
				// same message and the original as inner exception.
				ta.Rollback();
				throw new ApplicationException(e.Message, e);
			}
		}

		public void ResetVerknüpftePosition()
		{
			VerknuepfteBasisArtikelPosition = null;
		}

		public void SaveArtikelbezeichnung2Sprachvariante()
		{
			SaveArtikelbezeichnung2Sprachvariante(false);
		}

		/// <summary>
		/// With NurParameter true the normalised text is only returned for a batched update;
		/// otherwise it is written alone and null is returned. Null text and RTF whose plain text
		/// is empty both become empty RTF, other text is kept, and an ArgumentException in
		/// conversion yields an empty string.
		/// </summary>
		public Parameter SaveArtikelbezeichnung2Sprachvariante(bool NurParameter)
		{
			string S;
			try
			{
				if (artikelbezeichnung2Sprachvariante == null)
					S = RichTextConverter.EmptyRtf;
				else
					if (RichTextConverter.IsRichText(artikelbezeichnung2Sprachvariante))
					S = RichTextConverter.ConvertRtfToText(artikelbezeichnung2Sprachvariante) != ""
								? artikelbezeichnung2Sprachvariante
								: RichTextConverter.EmptyRtf;
				else
					S = artikelbezeichnung2Sprachvariante;
			}
			catch (ArgumentException)
			{
				S = "";
			}

			// Text longer than the connection's packet size minus 64 characters is refused; e.g.
			// with MaxPacketSize 1048576, any text over 1048512 characters throws.
			if (S.Length > dbConn.MaxPacketSize - 64)
				throw new ApplicationException(Sprachtools.Translate("Der Kurztext kann auf Grund seiner Länge nicht gespeichert werden."));

			Parameter P = new Parameter("aArtikelbezeichnung2Sprache", S);
			if (NurParameter)
				return P;
			// SetModifiedExt runs only when the update touched at least one row.
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), P) > 0)
				beleg.SetModifiedExt();
			return null;
		}

		public void SaveArtikelbezeichnungSprachvariante()
		{
			SaveArtikelbezeichnungSprachvariante(false);
		}

		/// <summary>
		/// Same normalisation, length limit and return rules as the second designation, for column
		/// aArtikelbezeichnungSprache.
		/// </summary>
		public Parameter SaveArtikelbezeichnungSprachvariante(bool NurParameter)
		{
			string S;
			try
			{
				if (artikelbezeichnungSprachvariante == null)
					S = RichTextConverter.EmptyRtf;
				else
					if (RichTextConverter.IsRichText(artikelbezeichnungSprachvariante))
					S = RichTextConverter.ConvertRtfToText(artikelbezeichnungSprachvariante) != ""
								? artikelbezeichnungSprachvariante
								: RichTextConverter.EmptyRtf;
				else
					S = artikelbezeichnungSprachvariante;
			}
			catch (ArgumentException)
			{
				S = "";
			}

			if (S.Length > dbConn.MaxPacketSize - 64)
				throw new ApplicationException(Sprachtools.Translate("Der Kurztext kann auf Grund seiner Länge nicht gespeichert werden."));

			Parameter P = new Parameter("aArtikelbezeichnungSprache", S);
			if (NurParameter)
				return P;
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), P) > 0)
				beleg.SetModifiedExt();
			return null;
		}

		/// <summary>
		/// Writes only the two due dates. Here the second date comes from FälligkeitsDatum2 for
		/// Auftrag and Serviceauftrag and from FälligkeitsDatumBestätigt for Anfrage and Angebot,
		/// and is null otherwise.
		/// </summary>
		public void SaveDatumsWerte()
		{
			ZephirDate fd2 = null;
			if (beleg.BelegTyp == BelegTyp.Auftrag || beleg.BelegTyp == BelegTyp.Serviceauftrag)
				fd2 = FälligkeitsDatum2;
			else
				if (beleg.BelegTyp == BelegTyp.Anfrage || beleg.BelegTyp == BelegTyp.Angebot)
				fd2 = FälligkeitsDatumBestätigt;
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), new Parameter("dateLieferfrist", FälligkeitsDatum), new Parameter("datefaellig2", fd2)) > 0)
				beleg.SetModifiedExt();
		}

		public void SaveFLNotiz()
		{
			SaveFLNotiz(false);
		}

		/// <summary>
		/// Same pattern as the designation savers, for column aFlNotiz, with its own length
		/// message.
		/// </summary>
		public Parameter SaveFLNotiz(bool NurParameter)
		{
			string S;
			try
			{
				if (flnotiz == null)
					S = RichTextConverter.EmptyRtf;
				else
					if (RichTextConverter.IsRichText(flnotiz))
					S = RichTextConverter.ConvertRtfToText(flnotiz) != "" ? flnotiz : RichTextConverter.EmptyRtf;
				else
					S = flnotiz;
			}
			catch (ArgumentException)
			{
				S = "";
			}

			if (S.Length > dbConn.MaxPacketSize - 64)
				throw new ApplicationException(Sprachtools.Translate("Die Notiz kann auf Grund ihrer Länge nicht gespeichert werden."));
			Parameter P = new Parameter("aFlNotiz", S);
			if (NurParameter)
				return P;
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), P) > 0)
				beleg.SetModifiedExt();
			return null;
		}

		/// <summary>
		/// Writes 1 or 0 into eParam of the link row whose FolgeartikelPosID is this line's id,
		/// following IsFolgeArtikelPositionAktiv.
		/// </summary>
		public void SaveFolgeartikelpositionAktiv()
		{
			dbConn.nonquery("UPDATE folgeartikelbelegzuordnung SET eParam=" + (IsFolgeArtikelPositionAktiv ? "1" : "0") + " WHERE FolgeartikelPosID=" + ID.ToString());
		}

		public void SaveKurzText()
		{
			SaveKurzText(false);
		}

		/// <summary>
		/// Same pattern for column aKurzText.
		/// </summary>
		public Parameter SaveKurzText(bool NurParameter)
		{
			string S;
			try
			{
				if (kurzText == null)
					S = RichTextConverter.EmptyRtf;
				else
					if (RichTextConverter.IsRichText(kurzText))
					S = RichTextConverter.ConvertRtfToText(kurzText) != "" ? kurzText : RichTextConverter.EmptyRtf;
				else
					S = kurzText;
			}
			catch (ArgumentException)
			{
				S = "";
			}

			if (S.Length > dbConn.MaxPacketSize - 64)
				throw new ApplicationException(Sprachtools.Translate("Der Kurztext kann auf Grund seiner Länge nicht gespeichert werden."));
			Parameter P = new Parameter("aKurzText", S);
			if (NurParameter)
				return P;
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), P) > 0)
				beleg.SetModifiedExt();
			return null;
		}

		public void SaveLangText()
		{
			SaveLangText(false);
		}

		/// <summary>
		/// Same pattern for column aLangText, with its own length message.
		/// </summary>
		public Parameter SaveLangText(bool NurParameter)
		{
			string S;
			try
			{
				if (langText == null)
					S = RichTextConverter.EmptyRtf;
				else
					if (RichTextConverter.IsRichText(langText))
					S = RichTextConverter.ConvertRtfToText(langText) != "" ? langText : RichTextConverter.EmptyRtf;
				else
					S = langText;
			}
			catch (ArgumentException)
			{
				S = "";
			}

			if (S.Length > dbConn.MaxPacketSize - 64)
				throw new ApplicationException(Sprachtools.Translate("Der Langtext kann auf Grund seiner Länge nicht gespeichert werden."));
			Parameter P = new Parameter("aLangText", S);
			if (NurParameter)
				return P;
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), P) > 0)
				beleg.SetModifiedExt();
			return null;
		}

		/// <summary>
		/// Collects the parameters of all five text columns, or only the two designation variants
		/// when NurSprachVarianten is true, and writes them in one update. A failing text does not
		/// stop the others: the rest are still written, and the last caught exception is rethrown
		/// afterwards.
		/// </summary>
		public void SaveTexte(bool NurSprachVarianten, bool BelegVersionErhöhen = false)
		{
			Exception E = null;
			ParameterArray p = new ParameterArray();
			if (!NurSprachVarianten)
			{
				try { p.Add(SaveKurzText(true)); }
				catch (Exception e) { E = e; }
				try { p.Add(SaveLangText(true)); }
				catch (Exception e) { E = e; }
				try { p.Add(SaveFLNotiz(true)); }
				catch (Exception e) { E = e; }
			}
			try { p.Add(SaveArtikelbezeichnungSprachvariante(true)); }
			catch (Exception e) { E = e; }
			try { p.Add(SaveArtikelbezeichnung2Sprachvariante(true)); }
			catch (Exception e) { E = e; }

			if (p.Count > 0)
			{
				// The non-short-circuit & runs the update in every case. SetModifiedExt follows
				// only when rows changed and BelegVersionErhöhen is true, so the call from Save
				// leaves the version alone.
				if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungArtikelPositionenID=" + ID.ToString(), p) > 0 & BelegVersionErhöhen)
					beleg.SetModifiedExt();
			}
			if (E != null)
				throw E;
		}

		/// <summary>
		/// Save calls this for new lines. Each single object of the predecessor with a non-zero
		/// transfer quantity gets a new object for this line built from it; without a predecessor
		/// nothing is copied.
		/// </summary>
		private void SerialÜbernahme()
		{
			IArtikelPosition APos = VorgängerPosition;
			if (APos == null)
				return;
			foreach (PositionsEinzelObjekt pe in APos.EinzelObjekte)
			{
				if (pe.ÜberführungsMenge != 0)
					new PositionsEinzelObjekt(this, pe);
			}
		}

		/// <summary>
		/// Removes any existing follow-article link first. It then inserts one row linking the main
		/// line id, this line's id and the follow article id, with eParam 1 when Aktiv and 0
		/// otherwise.
		/// </summary>
		public void SetHauptartikelPosition(int HauptartikelPositionID, int Folgeartikelid, bool Aktiv)
		{
			LöscheFolgeartikelBezug();
			dbConn.nonquery("INSERT INTO folgeartikelbelegzuordnung (BestellPosID,FolgeartikelPosID,FolgeartikelID,eParam) VALUES (" + HauptartikelPositionID.ToString() + "," + id.ToString() + "," + Folgeartikelid.ToString() + (Aktiv ? ",1)" : ",0)"));
		}

		/// <summary>
		/// Sets the field first, then writes it, and marks the document modified only when a row
		/// changed.
		/// </summary>
		private void SetLagerBebucht_(bool Lagerbebucht)
		{
			lagerbebucht = Lagerbebucht;
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungartikelpositionenID=" + ID.ToString(), new Parameter("bLagerBebucht", lagerbebucht)) > 0)
				beleg.SetModifiedExt();
		}

		public void SetPosition()
		{
			SetPosition(true);
		}

		/// <summary>
		/// Writes sort position and line number. The &amp; runs the update always and raises the
		/// version only if rows changed and the flag is set; the parameterless overload passes
		/// true.
		/// </summary>
		public void SetPosition(bool BelegversionErhöhen)
		{
			if (dbConn.UpdateValues("bestellungartikelpositionen", "BestellungartikelpositionenID=" + ID.ToString(), new Parameter("BelegPosition", belegPosition), new Parameter("aBelegPositionsNummer", belegPositionsNummer)) > 0 & BelegversionErhöhen)
				beleg.SetModifiedExt();
		}

		/// <summary>
		/// A null predecessor resets only the position id and keeps vorgängerBelegID as it was;
		/// both overloads return true in every case.
		/// </summary>
		internal bool SetVorgängerPosition(BasisArtikelPosition APos)
		{
			if (APos == null)
				vorgängerPositionID = 0;
			else
			{
				vorgängerPositionID = APos.id;
				vorgängerBelegID = APos.Beleg.ID;
			}
			return true;
		}

		/// <summary>
		/// APosID 0 likewise resets only the position id and leaves the document id untouched.
		/// </summary>
		public bool SetVorgängerPosition(int APosID, int BelegID)
		{
			if (APosID == 0)
				vorgängerPositionID = 0;
			else
			{
				vorgängerPositionID = APosID;
				vorgängerBelegID = BelegID;
			}
			return true;
		}

		/// <summary>
		/// Marks this line as a Rohstoffaufpreis line: the given id serves as both predecessor and
		/// follow-processing parent, and the unit is emptied before the purchase factor is updated.
		/// </summary>
		internal void SetzeParameterFürRohstoffPosition(int VorgängerPositionID)
		{
			vorgängerPositionID = VorgängerPositionID;
			folgeverarbeitungsParentID = VorgängerPositionID;
			folgeverarbeitungsTyp = FolgeverarbeitungsTyp.Rohstoffaufpreis;

			WaWiEinheit = WaWiEinheit.LeereEinheit;

			UpdateEkfFürRohstoffPosition();
		}

		/// <summary>
		/// Acts only on a BasisArtikelPosition whose position type and follow-processing type are
		/// both Gebindeträger; anything else changes nothing. It then links this line to that
		/// position and calls SetzeGebindeObjektVerteilungVorschlag with gebdef.
		/// </summary>
		public void SetzeParameterFürGebindePosition(IArtikelPosition GebindeträgerPosition, Gebindedefinition gebdef)
		{
			if (!(GebindeträgerPosition is BasisArtikelPosition))
				return;
			var GebindeträgerPos = (BasisArtikelPosition)GebindeträgerPosition;
			if (GebindeträgerPos.Positionstyp != PositionsTyp.Gebindeträger || GebindeträgerPos.FolgeverarbeitungsTyp != FolgeverarbeitungsTyp.Gebindeträger)
				return;
			VerknuepfteBasisArtikelPosition = GebindeträgerPos;
			SetzeGebindeObjektVerteilungVorschlag(this, GebindeträgerPosition, gebdef);
		}
	}
}
