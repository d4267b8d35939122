/*
 * Handles completing a production order position: it works out and books material withdrawals from
 * the recorded quantities, and closes the position with or without a given quantity. It also
 * offers read helpers over the tree of sub-positions. EntnahmeMengeBerechnen turns the actual,
 * scrap, extra and BDE quantities into a share of the planned work. It applies that share to the
 * planned material and withdraws the rest either automatically onto a withdrawal slip or through a
 * dialog. Fertigstellen and FertigstellenMitRestriktiv stop running time recordings and enter edit
 * mode first. They try the withdrawal inside a database transaction, then either set the
 * quantities and close the position or discard the unsaved history, and they always leave edit
 * mode at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Interfaces;
using FenvitoEinrichtung = WindowsControlLibrary.ZephirEinrichtung;

using Daten;
using PPS.Enumerations;
using PPS.Fertigungsaufträge.Enum;
using PPS.PPSUtils;
using PPS.Fertigungsaufträge.BDE;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Ressourcen.Mitarbeiter;
using PPS.Ressourcen.Pool;

namespace PPS.Fertigungsaufträge
{
	#region FertigungsauftragPosition
	public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPosition

	{

		/// <summary>
		/// Sets EV.ZuEntnehmendeMenge and performs the withdrawal. It returns the material
		/// position, or null when nothing is left to withdraw, or when a numbered,
		/// customer-supplied material belongs to a stock order. Automatic assignments are appended
		/// to both Nummern and the passed withdrawal slip.
		/// </summary>
		private MatZuordnungBase EntnahmeMengeBerechnen(Entnahmevorschlag EV, WertEinheit MengeBDE, bool RückgabeMöglich, WertEinheit VorgeschriebeneEntnahmeMenge, ref Lagerverwaltung.Materialentnahmeschein Materialentnahmeschein)
		{
			try
			{
				// The proposal is resolved against this position's technology position. MatBgFap
				// is the sub-position holding that material, and all withdrawals below are booked
				// against it.
				MatZuordnungBase BDE_MatBgPos = EV.GetMatBgPos(TechPosition);
				FertigungsauftragPosition MatBgFap = Fertigungsauftrag.FindMatBgFapByMatPos(BDE_MatBgPos, UnterPositionen);

				// Wenn im Materialkonto vorgeschrieben wird, welche Menge
				// entnommen werden soll, dann wird die Sollmenge ignoriert.
				/* Früher war es so, dass bei NICHT eingestellter Entnahme mit
				 * FAP-Mengen gerechnet wurde. Wurde die Entnahme eingestellt, dann
				 * wurde mit VK-Mengen gerechnet.
				 * NICHT mehr im 47.2010! */
				if (VorgeschriebeneEntnahmeMenge == null)
				{
					// Berechnen, wie viel Istmenge dem Bedingungen nach schon dagewesen sein sollte.

					// Praktisch vorhandene Menge = Istmenge gut + schlecht + Mehrmenge + BDE-Zubuchung (ACHTUNG: Einheit!)
					WertEinheit PraktischeMenge = IstMenge;
					// Scrap, extra quantity and BDE quantity are added only when their unit
					// category matches IstMenge. A value in another category is skipped, not
					// converted.
					if (IstAusschuss != null && IstAusschuss.AktEinheit.Kategorie == PraktischeMenge.AktEinheit.Kategorie)
						PraktischeMenge += IstAusschuss;
					if (IstMehrmenge != null && IstMehrmenge.AktEinheit.Kategorie == PraktischeMenge.AktEinheit.Kategorie)
						PraktischeMenge += IstMehrmenge;
					if (MengeBDE != null && MengeBDE.AktEinheit.Kategorie == PraktischeMenge.AktEinheit.Kategorie)
						PraktischeMenge += MengeBDE;
					// Rounds the summed quantity to 8 decimal places before it is used to derive
					// the completion factor.
					PraktischeMenge.Wert = Decimal.Round(PraktischeMenge.Wert, 8); 

                    // Faktor5 is the completed share of the planned work, for example 0.25 when 50
                    // of a planned 200 are done.
                    decimal Faktor5;

                    // When the planned runs equal the fixed runs, there is no variable part, so
                    // the share is simply the practical quantity divided by the planned total.
                    if (SollAgDurchläufe == TechPosition.MengeFix)
					{
						// Bei Losgröße 0 darf das Ergebnis nicht 0 sein, sonst gibt es nur Division durch 0.
                        if (SollGesamtmenge.Wert == 0)
                            Faktor5 = 1;
                        else
                            Faktor5 = WertEinheit.Dividieren(PraktischeMenge, SollGesamtmenge, false, false);
					}
					else
					{
						if (BDE_MatBgPos.MaterialBaugruppenBezug == MatBgBezug.BezugAufDurchführungen)
						{
                            // Counts completed variable runs, rounds them up, adds the fixed runs
                            // and divides by the planned runs. Example: 10 planned runs, 2 fixed,
                            // total 80, practical 30 gives 30*8/80=3, then ceil 3, plus 2 is 5,
                            // and 5/10 = 0.5.
                            Faktor5 = (Math.Ceiling((SollGesamtmenge.Wert == 0 ? 1 : WertEinheit.Dividieren(PraktischeMenge * (SollAgDurchläufe - TechPosition.MengeFix), SollGesamtmenge, false, false))) + TechPosition.MengeFix) / SollAgDurchläufe;
                        } else {
                            // Divides the practical quantity by the variable runs per MengeVar
                            // times the work step's batch quantity. Example: 10 runs, 0 fixed,
                            // MengeVar 2, batch 4 gives 20, so a practical 10 yields 0.5.
                            Faktor5 = WertEinheit.Dividieren(PraktischeMenge, ((SollAgDurchläufe - TechPosition.MengeFix) / Math.Max(1, TechPosition.MengeVar)) * TechPosition.Arbeitsgang.Bearbeitungsmenge, false, false);
                        }
					}

                    // For variants with ID above 1 on a MaterialPosition, the material factor is
                    // passed in the variant's PPS unit. It stays null when no PPS unit is found
                    // (-1) and in every other case.
                    WertEinheit weTemp = null;
                    // Korrektur der zu berechnenden Menge 
                    //      (wegen falscher Umrechnungsergebnisse bei ausschließlicher Basis-Einheiten-Berechnung)
                    if (BDE_MatBgPos.VariantenID > 1 && BDE_MatBgPos is MaterialPosition)
                    {
                            MaterialPosition MatBgPos = (BDE_MatBgPos as MaterialPosition);
                            int idPpsEinheit = PPS.PPSUtils.KalkulationMatrix.GetPPSEinheitID(BDE_MatBgPos.VariantenID);
                            
                            if(idPpsEinheit != -1)
                                weTemp = new WertEinheit(MatBgPos.MaterialFaktor, EinheitenTabelle.GetEinheitByID(idPpsEinheit));
                    }
                    // Uses the planned total quantity as the base for output-size references and
                    // the planned runs otherwise, combined with the position's variable and fixed
                    // material.
                    WertEinheit BerechneteMenge = PPS.PPSUtils.KalkulationMatrix.BerechneMaterialMenge(
                        BDE_MatBgPos.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße 
                            ? SollGesamtmenge.Wert 
                            : SollAgDurchläufe, BDE_MatBgPos.GetMengeVar(), BDE_MatBgPos.MengeFix, weTemp);
                    
                    WertEinheit BerechneteMengeOhneFix;
                    // Both branches scale only the variable material by Faktor5 and add the fixed
                    // material back in full. Example: 12 planned, 2 fixed, factor 0.5 gives
                    // 0.5*10+2=7. With a practical quantity of zero the result is forced to zero,
                    // so fixed material is not drawn before anything is produced.
                    if (BDE_MatBgPos.MaterialBaugruppenBezug == MatBgBezug.BezugAufDurchführungen)
                    {
                        BerechneteMengeOhneFix = Faktor5 * (BerechneteMenge - BDE_MatBgPos.MengeFix) + BDE_MatBgPos.MengeFix;
                    }
					else
                        BerechneteMengeOhneFix = Faktor5 * (BerechneteMenge - BDE_MatBgPos.MengeFix) + BDE_MatBgPos.MengeFix;                        
						// Obige Umstellung von BerechneMenge auf BerechneMaterialMenge nötig, um Werte unter 1 richtig zu behandeln!
					if (PraktischeMenge.Wert == decimal.Zero) BerechneteMengeOhneFix.Wert = decimal.Zero;

					WertEinheit Ergebnis = BerechneteMengeOhneFix;
					// Subtracting what was already withdrawn for this order and position makes a
					// repeated call withdraw only the difference.
					WertEinheit EntnommeneMenge = Lagerverwaltung.EntnahmeEinlagerungZuo.GetEntnommeneMenge(Auftrag, BDE_MatBgPos);

					// A remainder of exactly zero returns null. A negative remainder, for example
					// 7 computed minus 9 withdrawn giving -2, returns null unless RückgabeMöglich
					// is set, in which case it goes on as a return quantity.
					WertEinheit Menge2Entnehmen = Ergebnis;
					if (EntnommeneMenge != null)
						Menge2Entnehmen -= EntnommeneMenge;

					// Zurücknahme bei eingestellter Entnahme zulassen
					if ((Menge2Entnehmen.Wert <= 0 && !RückgabeMöglich) || Menge2Entnehmen.Wert == 0)
						return null;

					EV.ZuEntnehmendeMenge = Menge2Entnehmen;
				}
				else
					EV.ZuEntnehmendeMenge = VorgeschriebeneEntnahmeMenge;

				// Rounding to the configured maximum decimal places applies to both the computed
				// and the prescribed quantity.
				EV.ZuEntnehmendeMenge.Wert = FMath.Round(EV.ZuEntnehmendeMenge.Wert, FenvitoEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenMaxNKS);

				Daten.VerweisManager.SendMessage(BDE_MatBgPos.Nummer + " - " + BDE_MatBgPos.Bezeichnung);
				Daten.VerweisManager.SendMessage(Sprachtools.Translate("Sollmenge: ") + "\t" + EV.ZuEntnehmendeMenge.ToString("n" + FenvitoEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS));

				WaWi.Artikel.Artikelstamm.Variante VarArtikel = WaWi.Artikel.Artikelstamm.Variante.Load(BDE_MatBgPos.VariantenID);
				// This exit happens after EV.ZuEntnehmendeMenge has already been set, so the
				// proposal keeps the computed quantity even though nothing is withdrawn.
				if (VarArtikel.NummernverwaltungInLager && EV.ZuEntnehmendeMenge.Wert > 0 && BDE_MatBgPos.IsKundenbeistellung && Auftrag.Art == FertigungsauftragArt.Lagerauftrag)
					return null;

				// Entnahme durchführen:
				// Manuelle Eingabe, falls keine Strategie existiert: (Früher wäre hier die an der Variante
				// eingestellte Strategie ausschlaggebend gewesen)
				if (VarArtikel.NummernverwaltungInLager && EV.ZuEntnehmendeMenge.Wert > 0
					&& ((VarArtikel.BasisArtikel.ChargenNrVerw == WaWi.Artikel.Artikelstamm.ChargenNrVerw.Keine
							  && VarArtikel.BasisArtikel.SerienNrVerw == WaWi.Artikel.Artikelstamm.SerienNrVerw.Keine)
					    || ppseinrichtung.Lagerhaltungsstrategie == WaWi.Artikel.Lagerverwaltung.Lagerhaltungsstrategien.Unbekannt))
				{
					// The manual dialog path is taken for numbered stock items that have neither
					// batch nor serial numbering, or when the stock strategy is unknown. The
					// progress bar is suspended around the modal dialog and resumed after it.
					System.Windows.Forms.Form progressbar = VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
					Daten.Pps.VerweisManager.Instanz.ShowMaterialEntnahmeDialog(
							Auftrag,
							MatBgFap,
							BDE_MatBgPos,
							EV,
                            null,
							false);
					VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(progressbar);
				}
				else
				{
					//Chargen + Seriennummern (je nach Variantereinstellung):
					WertEinheit ZuEntnehmendeMenge = new WertEinheit(EV.ZuEntnehmendeMenge);

					// The code treats the drop in EV.ZuEntnehmendeMenge during this enumeration as
					// the quantity withdrawn automatically, measured against the copy taken just
					// before it.
					foreach (Lagerverwaltung.EntnahmeEinlagerungZuo EEZ in MatBgFap.AutomatischeMaterialentnahmeGenerateEntnahmeZuordnungen(
						Materialentnahmeschein,
						BDE_MatBgPos,
						EV,
						BDE_MatBgPos.Artikel.BasisArtikel,
						ppseinrichtung.Lagerhaltungsstrategie))
					{
						Nummern.Add(EEZ);
						Materialentnahmeschein.Positionen.Add(EEZ);
					}

					Daten.VerweisManager.SendMessage(Sprachtools.Translate("Automatisch entnommen: ") + "\t" + (ZuEntnehmendeMenge - EV.ZuEntnehmendeMenge).ToString("n" + FenvitoEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS));
					// No automatic withdrawal on a stock-managed article is reported as no stock
					// at the planned place.
					if ((ZuEntnehmendeMenge - EV.ZuEntnehmendeMenge).Wert == 0
						&& BDE_MatBgPos.Artikel.BasisArtikel.Bestandführung)
					{
						Daten.VerweisManager.SendMessage(Sprachtools.Translate("Kein Lagerbestand am disponierten Lagerplatz vorhanden!"));
					}

					// For a remainder, the slip built so far is booked first. The later change in
					// MatBgFap.Entnahme, measured from the snapshot, counts as the manual
					// quantity.
					if (EV.ZuEntnehmendeMenge.Wert > 0)
					{
						Daten.VerweisManager.SendMessage(Sprachtools.Translate("Nicht genügend Lagerbestand am disponierten Lagerplatz vorhanden. Führen Sie die Entnahme der verbleibenden {0} manuell durch.", EV.ZuEntnehmendeMenge.ToString("n" + FenvitoEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)), null, MessageType.Warning, null, null, MessageOutput.ProgramInternalNotContext);
						System.Windows.Forms.Form progressbar = VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
						Materialentnahmeschein.Entnahme(true);
						WertEinheit weTempEntnahmeAlt = new WertEinheit(MatBgFap.Entnahme);
						// The dialog result only decides whether the manual quantity is reported.
						// The remaining quantity is checked either way.
						if (Daten.Pps.VerweisManager.Instanz.ShowMaterialEntnahmeDialog(
							Auftrag,
							MatBgFap,
							BDE_MatBgPos,
							EV,
                            null,
							false) == MessageOption.Ok)
						{
							Daten.VerweisManager.SendMessage(Sprachtools.Translate("Manuell entnommen: ") + "\t" + (MatBgFap.Entnahme - weTempEntnahmeAlt).ToString("n" + FenvitoEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS));
						}

						if ((EV.ZuEntnehmendeMenge - (MatBgFap.Entnahme - weTempEntnahmeAlt)).Wert > 0)
						{
							Daten.VerweisManager.SendMessage(Sprachtools.Translate("Verbleibende Menge: ") + "\t" + (EV.ZuEntnehmendeMenge - (MatBgFap.Entnahme - weTempEntnahmeAlt)).ToString("n" + FenvitoEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS));
						}
						Daten.VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(progressbar);
					}
				}

				return BDE_MatBgPos;
			
			}
			catch 
			{
				// Rethrows the exception unchanged, so callers see the original exception and
				// stack.
				throw;
			}
		}

		/// <summary>
		/// Überprüft, ob eine oder mehrere Arbeitskraft-Positionen in der FAP-Element-Tabelle vorkommen
		/// </summary>
		/// <returns></returns>
		public bool FAPHatArbeitskraft()
		{
			// Looks only at direct sub-positions, not deeper levels, and returns false when there
			// are none.
			foreach (FertigungsauftragPosition FAP in UnterPositionen)
			{
				if (FAP.Typ == FapTyp.Arbeitskraftpool || FAP.Typ == FapTyp.Arbeitskraft || FAP.Typ == FapTyp.Arbeitskraftgruppe)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Überprüft, ob eine oder mehrere Machine-Positionen in der FAP-Element-Tabelle vorkommt
		/// </summary>
		/// <returns></returns>
		public bool FAPHatMachinen()
		{
			// Like the labour check, this covers only direct sub-positions and matches machine and
			// machine pool types.
			foreach (FertigungsauftragPosition FAP in UnterPositionen)
			{
				if (FAP.Typ == FapTyp.Maschine || FAP.Typ == FapTyp.Maschinenpool)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the actual quantity to the full target quantity. Edit mode is always left in
		/// finally, including when the user declines and the method returns early.
		/// </summary>
		public void Fertigstellen(bool Überschreiben)
		{
			try
			{
				LfdZeiterfassung.ZeiterfassungenBeenden(this);

				QueryEditmode();

				bool maßeingabeAbgebrochen = false;

				// A zero SollMengeFF leads to BDE reconciliation and automatic withdrawal of the
				// outstanding SollGesamtmenge − IstMenge. Any other value only asks whether the
				// external service may be closed without an order.
				if (SollMengeFF.Wert == 0)
				{
					// Versuchsweise Abschließen mit Materialentnahme

					try
					{
						// One transaction covers reconciliation and withdrawal, so both are rolled
						// back together when the withdrawal is cancelled.
						dbConn.BeginTransaction_OBSOLETE();

						BDEIstSollAbgleich(Überschreiben);
						maßeingabeAbgebrochen = !AutoAuslagernBeiBDE(
							SollGesamtmenge - IstMenge, 
							true,
							true, 
							0,
							null);

						if (maßeingabeAbgebrochen)
							dbConn.Rollback_OBSOLETE();
						else
							dbConn.Commit_OBSOLETE();
					}
					catch
					{
						// Any exception rolls back, then asks whether to close without withdrawal.
						// "No" returns, while "Yes" goes on with completion because
						// maßeingabeAbgebrochen stays false.
						dbConn.Rollback_OBSOLETE();
						// Abschluss ohne komplette Materialentnahme zulassen?
						if (VerweisManager.SendMessage_OBSOLETE(
							Sprachtools.Translate("Soll der Arbeitsgang \"{0}\" ohne Materialentnahme abgeschlossen werden?", bezeichnung),
							Sprachtools.Translate("Materialbestand zu niedrig"),
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question) != DialogResult.Yes)
							return;
					}
				}
				else
				{
					if (VerweisManager.SendMessage_OBSOLETE(
						Sprachtools.Translate("Soll die Fremdleistung \"{0}\" wirklich ohne eine erfolgte Bestellung bzw. Wareneingang abgeschlossen werden?\r\nDanach ist die Zuweisung eines Fremdleisteranbieters nicht mehr möglich.", bezeichnung),
						Sprachtools.Translate("Fremdleistung abschließen"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question) == DialogResult.Yes)
						maßeingabeAbgebrochen = false;
					else
						maßeingabeAbgebrochen = true;
				}

				if (maßeingabeAbgebrochen)
				{
					// On cancel, history entries whose IDs are not among the stored BDE history
					// IDs of this position are dropped. The loop runs backwards so RemoveAt does
					// not shift entries not yet visited.
					SortedList<int, int> FahIDs = BdeHistorie.GetFahIDs(ID);
					for (int i = History.Count - 1; i >= 0; i--)
					{
						if (!FahIDs.ContainsKey(History[i].ID))
						{
							History.RemoveAt(i);
						}
					}
				}
				else
				{
					// Scrap is zeroed only when overwriting. Status, the modified flag and the
					// saved quantities follow in this order.
					IstMenge = SollGesamtmenge;
					if (Überschreiben)
					{
						IstAusschuss.Wert = 0;
					}
					Status = FapStatus.Abgeschlossen;
					SetModified();
					SaveMengen();
				}
			}
			catch (ApplicationException ex)
			{
				// Only ApplicationException is caught and reported. Other exceptions propagate
				// after finally has left edit mode.
				VerweisManager.SendException(ex);
				// Beschränkungen sind dem Anwender in helfender Weise in Form einer
				// MessageBox anzuzeigen.
			}
			finally
			{
				LeaveEditmode();
			}
		}

		/// <summary>
		/// The branch condition is reversed compared with Fertigstellen: a nonzero SollMengeEF
		/// leads to the withdrawal path. Here the given quantity is booked instead of the full
		/// target.
		/// </summary>
		public void FertigstellenMitRestriktiv(bool Überschrieben, WertEinheit Menge)
		{
			try
			{
				LfdZeiterfassung.ZeiterfassungenBeenden(this);

				QueryEditmode();

				bool maßeingabeAbgebrochen = false;

				if (SollMengeEF.Wert != 0)
				{
					// Versuchsweise Abschließen mit Materialentnahme

					try
					{
						dbConn.BeginTransaction_OBSOLETE();

						// Closes with the given quantity and then withdraws exactly that quantity,
						// passing false where Fertigstellen passes true as the second argument.
						abschließen(Überschrieben, Menge);
						maßeingabeAbgebrochen = !AutoAuslagernBeiBDE(
							Menge,
							false,
							true,
							0,
							null);

						if (maßeingabeAbgebrochen)
							dbConn.Rollback_OBSOLETE();
						else
							dbConn.Commit_OBSOLETE();
					}
					catch
					{
						dbConn.Rollback_OBSOLETE();
						// Abschluss ohne komplette Materialentnahme zulassen?
						if (VerweisManager.SendMessage_OBSOLETE(
							Sprachtools.Translate("Soll der Arbeitsgang \"{0}\" ohne Materialentnahme abgeschlossen werden?", bezeichnung),
							Sprachtools.Translate("Materialbestand zu niedrig"),
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question) != DialogResult.Yes)
							return;
					}
				}
				else
				{
					if (VerweisManager.SendMessage_OBSOLETE(
						Sprachtools.Translate("Soll die Fremdleistung \"{0}\" wirklich ohne eine erfolgte Bestellung bzw. Wareneingang abgeschlossen werden?\r\nDanach ist die Zuweisung eines Fremdleisteranbieters nicht mehr möglich.", bezeichnung),
						Sprachtools.Translate("Fremdleistung abschließen"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question) == DialogResult.Yes)
						maßeingabeAbgebrochen = false;
					else
						maßeingabeAbgebrochen = true;
				}

				if (maßeingabeAbgebrochen)
				{
					SortedList<int, int> FahIDs = BdeHistorie.GetFahIDs(ID);
					for (int i = History.Count - 1; i >= 0; i--)
					{
						if (!FahIDs.ContainsKey(History[i].ID))
						{
							History.RemoveAt(i);
						}
					}
				}
				else
				{
					// Overwriting replaces the actual quantity and zeroes scrap. Otherwise the
					// quantity is added, for example 30 + 20 = 50.
					if (Überschrieben)
					{
						IstAusschuss.Wert = 0;
						IstMenge = Menge;
					}
					else
					{
						IstMenge += Menge;
					}
					Status = FapStatus.Abgeschlossen;
					SetModified();
					SaveMengen();

					// Reservierungen hier löschen, planungsrelevant ist nur AgStatus=Abgeschlossen
					foreach (FertigungsauftragPosition Position in UnterPositionen)
					{
						// Stock planning entries are deleted for each direct material
						// sub-position, looked up by order, article and material assignment ID.
						if (Position.Typ == FapTyp.Material)
						{
							foreach (WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung lp 
								in WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung.GetLagerPlanung(Position.Auftrag.ID, Position.WaWiArtikel, Position.TechPosMatZuordnungID))
							lp.Delete(lp.LagerplanungsTyp);
						}
					}
				}
			}
			catch (ApplicationException ex)
			{
				VerweisManager.SendException(ex);
				// Beschränkungen sind dem Anwender in helfender Weise in Form einer
				// MessageBox anzuzeigen.
			}
			finally
			{
				LeaveEditmode();
				// This runs after success, cancel, early return or exception alike. The order is
				// closed only if this position ended up closed and the user agrees, while
				// HauptposMengenSetzen runs for the last position in every case.
				if (ID == Auftrag.LetztePosition.ID)
				{
					if (Status == FapStatus.Abgeschlossen && VerweisManager.SendMessage_OBSOLETE(
						Sprachtools.Translate("Durch das Fertigstellen des letzten Arbeitsganges wird der Fertigungsauftrag automatisch abgeschlossen.\nMöchten Sie wirklich den Fertigungsauftrag abschließen."),
						Sprachtools.S_Frage,
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						Auftrag.AutoAbschliessen(false, true);
					// Hauptauftrag angleichen
					HauptposMengenSetzen();
				}
			}
		}
		
		/// <summary>
		/// Legt de Felder der FAP-Posittion inkl. der Mengen,Zeiten,Kosten, fest.
		/// Wird bei Neuanlage der Position benötig.
		/// </summary>
		/// <param name="Einheit">Zu verwendende Berechnungseinheit</param>
		private void FüllemitLeerenDaten(Einheit Einheit)
		{
			// Quantities get zero with scale one (0.0) in the passed unit, and times get zero in
			// the unit looked up by ID 12. Status becomes Erstellt, and supplier and storage place
			// are set to 0.
			WertEinheit Nullstellig = new WertEinheit(new decimal(0, 0, 0, false, 1), Einheit);
			WertEinheit NullZeit = new WertEinheit(new decimal(0, 0, 0, false, 1), EinheitenTabelle.GetEinheitByID(12));
			Status = FapStatus.Erstellt;
			IstMenge = Nullstellig;
			SollGesamtmenge = Nullstellig;
			Nacharbeit = Nullstellig;
			IstMehrmenge = Nullstellig;
			IstAusschuss = Nullstellig;
			IstzeitTWP = NullZeit;
			SollzeitTWP = NullZeit;
			IstzeitTMP = NullZeit;
			SollzeitTMP = NullZeit;
			IstzeitTS = NullZeit;
			SollzeitTS = NullZeit;
			IstKosten = new decimal(0, 0, 0, false, 1);
			SollKosten = new decimal(0, 0, 0, false, 1);
			SollMengeEF = Nullstellig;
			SollMengeFF = Nullstellig;
			SollMengeLager = Nullstellig;
			Eingelagert = Nullstellig;
			Entnahme = Nullstellig;
			LieferantenID = 0;
			lagerPlatzID = 0;
			SeriennrMenge = Nullstellig;
		}
		
		private List<int> GetAlleVariantenIDsFromEntnahmeVorschlag(EntnahmevorschlagCollection Ent)
		{
			List<int> ArtikelListe = new List<int>();
			foreach (Entnahmevorschlag EV in Ent)
			{
				// VarID 1 is added every time it appears, and any other ID only on its first
				// appearance, in the order of the proposals.
				if (EV.VarID == 1 || !ArtikelListe.Contains(EV.VarID))
				{
					ArtikelListe.Add(EV.VarID);
				}
			}

			return ArtikelListe;
		}

		/// <summary>
		/// Liest die für die Dispo und BDE wichtigen Informationen des ArbeitsgangPositions-Datensatzes aus.
		/// </summary>
		public void GetArbeitsgangPositionDaten()
		{
            try
            {
                // Hidden positions take number and name from the deleted-position data, and others
                // take them from the technology position's work step. When neither applies, both
                // fields stay unchanged.
                if (IsHidden)
				{
					KomponentenNummer = GelöschteFAPDaten.Nummer;
					Bezeichnung = GelöschteFAPDaten.Bezeichnung1;
				}
				else if (TechPosition != null)
                {
                    Arbeitsgang A = TechPosition.Arbeitsgang;
                    KomponentenNummer = A.Nummer;
                    Bezeichnung = A.Bezeichnung;
                }
            }
            catch(Exception exx)
            {
                // Wraps any failure with the state involved and keeps the original as inner
                // exception. Null-conditional access keeps building the message from throwing on
                // missing references.
                throw new Exception("Fehler. " +
                    String.Format("IsHidden: {0}, ", IsHidden) + 
                    String.Format("GelöschteFAPDaten: {0}/{1}/{2}, ", GelöschteFAPDaten?.ID, GelöschteFAPDaten?.Nummer, GelöschteFAPDaten?.Bezeichnung1) + 
                    String.Format("TechPosition: {0},", TechPosition?.ID) +
                    String.Format("Arbeitsgang: {0}/{1}/{2}", TechPosition?.Arbeitsgang?.ID, TechPosition?.Arbeitsgang?.Nummer, TechPosition?.Arbeitsgang?.Bezeichnung),
                    exx);
            }
		}
		
		private Entnahmevorschlag GetArtikelAtMatPos(EntnahmevorschlagCollection Ent, WertEinheit WE, int Matpo)
		{
			foreach (Entnahmevorschlag EV in Ent)
			{
				// Returns the first proposal whose quantity equals WE by WertEinheit's ==
				// operator, with the matching position and a nonzero reservation, or null.
				if (EV.Menge == WE && EV.MatPosID == Matpo && EV.ReservID != 0)
				{
					return EV;
				}
			}

			return null;
		}

		private Entnahmevorschlag GetFirstArtikelAtMatPos(EntnahmevorschlagCollection Ent, int MatposID)
		{
			foreach (Entnahmevorschlag EV in Ent)
			{
				// Unlike GetArtikelAtMatPos, the reservation and quantity are ignored here, and
				// null is returned when no proposal matches.
				if (EV.MatPosID == MatposID)
				{
					return EV;
				}
			}
			return null;
		}
        
        /// <summary>
		/// Gibt den Gesamtbestand in einem bestimmten Lagerbereich des Artikels zurück, der der PPS-Position zugrunde liegt
		/// </summary>
		/// <param name="LagerPlatz">Das Lagerbereich, für welches der Bestand zurückgegeben werden soll</param>
		/// <returns></returns>
		public WertEinheit GetLagerbestandPlatz(WaWi.Artikel.Lagerverwaltung.LagerPlatz LagerPlatz)
		{
			// The missing-article check comes first, so a null storage place without an article
			// returns zero instead of throwing.
			if(WaWiArtikel == null)
				return new WertEinheit(0, EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Menge));
			if(LagerPlatz == null)
				throw new ArgumentNullException("lagerbereich");

			WaWi.Artikel.Lagerverwaltung.LagerVariante lv = new WaWi.Artikel.Lagerverwaltung.LagerVariante(WaWiArtikel, LagerPlatz);
			// The variant's stock at that place is converted from the sales unit into the PPS unit
			// of the base article.
			return new WertEinheit(WaWiArtikel.BasisArtikel.VkEinheitZuPpsEinheit(lv.Bestand), WaWiArtikel.BasisArtikel.PPSEinheit);
		}
        
        internal decimal GetPoolFaktorRessource()
		{
			// Pools and groups count their sub-resources, and every other type counts as 1.
			if (Typ == FapTyp.Arbeitskraftgruppe)
			{
				return ArbeitskraftGruppe.GetAnzahlSubRessourcen(komponentenID);
			}
			else if (Typ == FapTyp.Arbeitskraftpool)
			{
				return ArbeitskraftPool.GetAnzahlSubRessourcen(komponentenID);
			}
			else if (Typ == FapTyp.Maschinenpool)
			{
				return Maschinenpool.GetAnzahlSubRessourcen(komponentenID);
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Diese Methode liefert alle Positionen unterhalb des "Eltern"-Elements.
		/// </summary>
		/// <returns>Eine Liste mit den Positionen</returns>
		public List<FertigungsauftragPosition> GetPositionen()
		{
			// Depth-first in pre-order: this position first, then each sub-position's subtree in
			// turn.
			List<FertigungsauftragPosition> l = new List<FertigungsauftragPosition>() { this };

			foreach (FertigungsauftragPosition Position in UnterPositionen)
				l.AddRange(Position.GetPositionen());

			return l;
		}

		public List<FertigungsauftragPosition> GetPositionen(List<FapTyp> Typen)
		{
			List<FertigungsauftragPosition> l = new List<FertigungsauftragPosition>();

			// This position is filtered by type, but its children are searched even when it does
			// not match.
			if (Typen.Contains(Typ))
				l.Add(this);

			foreach (FertigungsauftragPosition Position in UnterPositionen)
				l.AddRange(Position.GetPositionen(Typen));

			return l;
		}

		public List<FertigungsauftragPosition> GetPositionenInclGelöschte()
		{
			List<FertigungsauftragPosition> l = new List<FertigungsauftragPosition>() { this };

			foreach (FertigungsauftragPosition Position in UnterPositionen)
				l.AddRange(Position.GetPositionenInclGelöschte());
			// At each level, hidden sub-positions and their subtrees follow the visible ones.
			foreach (FertigungsauftragPosition Position in VerdeckteUnterPositionen)
				l.AddRange(Position.GetPositionenInclGelöschte());

			return l;
		}
	}
	#endregion
}
