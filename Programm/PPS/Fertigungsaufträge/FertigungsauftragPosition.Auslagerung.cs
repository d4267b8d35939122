/*
 * Books production feedback for a production order position against stock and resources.
 * AutoAuslagernBeiBDE runs the automatic material withdrawal inside a transaction on the
 * position's connection. It gets or creates the order's withdrawal slip and computes a withdrawal
 * for each suggestion while protocol output is cached. The slip is booked last; on failure the
 * transaction is rolled back and sub-position quantities are reloaded. The lot helper turns one
 * withdrawal suggestion into withdrawal assignments by walking the lots on the chosen storage
 * place, lowering the suggestion's remaining quantity as it goes. abschließen books a quantity by
 * writing a history entry and handing process and setup times to the operation's workers and
 * machines.
 */
namespace PPS.Fertigungsaufträge
{
	#region using

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Windows.Forms;

	using Daten;
	using Daten.Basis;
	using Daten.Basis.Formulare;
	using Daten.Mgmt.Personal;
	using Daten.Rewe.Fibu;

	using DatabaseLibrary;
	using DatabaseLibrary.Base;

	using PPS.Einrichtung;
	using PPS.Fertigungsaufträge.Disposition;
	using PPS.Fertigungsaufträge.Enum;
	using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
	using PPS.Fertigungsaufträge.Lagerverwaltung;
	using PPS.Planung.Arbeitsgänge;
	using PPS.Planung.Technologien;
	using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
	using PPS.Ressourcen;
	using PPS.Ressourcen.Maschinen;
	using PPS.Ressourcen.Mitarbeiter;
	using PPS.Ressourcen.Pool;

	using WaWi.Artikel;
	using WaWi.Artikel.Artikelstamm;
	using WaWi.Artikel.Lagerverwaltung;

	using WindowsControlLibrary.Base;
	using WindowsControlLibrary.Benutzerverwaltung;
	using WindowsControlLibrary.Globalization;
	using WindowsControlLibrary.Interfaces;
	using WindowsControlLibrary.SpecialControls.Einheiten;

	using IFertigungsauftragPosition = PPS.Fertigungsaufträge.IFertigungsauftragPosition;
	using VerweisManager = Daten.VerweisManager;

	#endregion

	/// <include file='../../Daten/XMLKommentare/Fertigungsauftrag.xml' path='Klasse/KommentarFAP/KommentarINT'/>
	public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPositionWCL
	{
		#region Methoden

		/// <summary>
		/// Korrigiert die Ist-Ausschuss-Menge dieser FAP-Position, wenn neuer Ausschuss gemeldet wird.
		/// Ist-Ausschuss kann erst gemeldet werden, wenn Ist-Menge vorhanden ist.
		/// </summary>
		public void AusschussKorrigieren(WertEinheit NeuerAusschuss)
		{
			// The delta is taken before IstAusschuss is overwritten, so only the change is stored:
			// old scrap 3 and new scrap 5 store 2, while new scrap 1 stores -2.
			this.SpeichereFertigungsauftragAusschuss(NeuerAusschuss - this.IstAusschuss);
			this.IstAusschuss = NeuerAusschuss;
		}

		/// <summary>Nimmt die Materialien dieser Position automatisch aus.</summary>
		/// <param name="MengeBDE">Aktuell erfasste Fertigungsmenge</param>
		/// <param name="EntnahmeErzwingen">Entnahme unabhängig vom 'AutomatischAuslagernBeiBDE'-Schalter durchführen.</param>
		/// <param name="ProtokollAnzeigen">Gibt an, ob das Protokoll zur Materialentnahme angezeigt werden soll, wenn fehlerhafte Entnahmen bei Materialien mit Bestandsführung aufgetreten sind.</param>
		/// <param name="MatposID">Wenn ungleich 0: nur die Materialposition mit dieser ID wird bearbeitet. Bei 0: alle.</param>
		/// <param name="EntnahmeMenge">Wenn die Materialpositions-ID angegeben wird, kann hier die Entnahmemenge übergeben werden.</param>
		public bool AutoAuslagernBeiBDE(WertEinheit MengeBDE, bool EntnahmeErzwingen, bool ProtokollAnzeigen, int MatposID, WertEinheit EntnahmeMenge)
		{
			// The method returns true on every path that does not throw, including this skip when
			// the setting is off and EntnahmeErzwingen is false, so failures surface only as
			// exceptions.
			if (!this.ppseinrichtung.AutomatischAuslagernBeiBDE && !EntnahmeErzwingen)
			{
				return true;
			}

			// The catch block rolls this transaction back on any failure inside the try, including
			// the type check below.
			using (var trans = Transaction.Wrap(this.dbConn))
			{
				Materialentnahmeschein MES = null;
				try
				{
					if (this.Typ != FapTyp.Arbeitsgang)
					{
						// Thrown inside the try, so it also passes through the catch, which rolls
						// back and rewraps the message.
						throw new ApplicationException(Sprachtools.Translate("Die Fertigungsauftragposition muss für eine automatische Materialentnahme vom Typ 'Arbeitsgang' sein."));
					}

					// MES is passed by ref below, so EntnahmeMengeBerechnen can replace the slip
					// that is booked at the end.
					MES = this.Auftrag.MaterialEntnahmeSchein;

					if (MES == null)
					{
						MES = new Materialentnahmeschein { Fertigungsauftrag = this.Auftrag };
						MES.Save();
					}

					// From here on, protocol messages are collected rather than shown, and every
					// exit path below ends the cache.
					ProtokollCache.BeginCache(true);
					var buchungFehlerhaft = false;
					this.DispositionSicherstellen();

					// With zero suggestions or several, the collection is replaced by the one
					// GetRichtigeEntnahmevorschlagCollection derives from it.
					EntnahmevorschlagCollection EVColl = EntnahmevorschlagCollection.Load(this.TechPosition);
					if (EVColl.Count != 1)
					{
						EVColl = this.GetRichtigeEntnahmevorschlagCollection(EVColl);
					}

					foreach (Entnahmevorschlag ev in EVColl)
					{
						// MatposID 0 processes every suggestion and passes null as the quantity,
						// which leaves the amount to EntnahmeMengeBerechnen; a nonzero ID handles
						// only matching suggestions and passes EntnahmeMenge along.
						if (MatposID == 0 || ev.MatPosID == MatposID)
						{
							// A non-null result marks a failed booking, but the loop still goes on
							// with the remaining suggestions.
							if (this.EntnahmeMengeBerechnen(ev, MengeBDE, EntnahmeErzwingen, MatposID == 0 ? null : EntnahmeMenge, ref MES) != null)
							{
								buchungFehlerhaft = true;
							}

							VerweisManager.SendMessage(string.Empty, null, null, null, null, MessageOutput.Protocol);
						}
					}

					// The summary is shown only if some booking failed, the caller asked for it
					// and the user is not a PPS terminal user; in every other case the cache is
					// ended without display.
					if (buchungFehlerhaft && ProtokollAnzeigen && User.Current.Benutzertyp != Benutzertyp.Terminal_PPS)
					{
						// CacheDataFromDB is switched off only while the protocol is shown, and it
						// is restored in finally even if EndCache throws.
						bool prev = Variante.CacheDataFromDB;
						try
						{
							Variante.CacheDataFromDB = false;
							ProtokollCache.EndCache(true, Sprachtools.Translate("Zusammenfassung Materialentnahme"));
						}
						finally
						{
							Variante.CacheDataFromDB = prev;
						}
					}
					else
					{
						ProtokollCache.EndCache(false, null);
					}

					// Darf erst ganz am Schluss gebucht werden, da die Buchungen sonst im Protokoll auftauchen würden.
					MES.Entnahme(true);
					MES.SetModified();
					MES.Save();
				}
				catch (Exception ex)
				{
					// The cache is ended before the rollback so that a failure leaves no protocol
					// output buffered.
					ProtokollCache.EndCache(false, null);
					trans.Rollback();

					// Die Entnahmen wurden zurückgerollt, daher die Mengen der Positionen neu laden, damit keine Entnahme stehen bleibt, die nicht existiert.
					foreach (FertigungsauftragPosition fap in this.UnterPositionen)
					{
						if (fap.Typ == FapTyp.Material || fap.Typ == FapTyp.Technologie)
						{
							fap.LadeMengen();
						}
					}

					// Callers receive a new exception that carries only the original message
					// inside the translated text.
					throw new Exception(Sprachtools.Translate("Materialauslagerung: {0}", ex.Message));
				}
				finally
				{
					// Runs on success and failure alike; MES is still null here when the type
					// check threw before it was assigned.
					MES?.LeaveEditmode();
				}
			}

			return true;
		}

		/// <summary>
		/// Generiert die Entnahmezuordnungen für die automatische Materialentnahme
		/// </summary>
		private List<EntnahmeEinlagerungZuo> AutomatischeMaterialentnahmeGenerateEntnahmeZuordnungen(Materialentnahmeschein MES, MatZuordnungBase MatPos, Entnahmevorschlag EV, Basisartikel Basisartikel, Lagerhaltungsstrategien LHS)
		{
			var EntnahmeZuordnungen = new List<EntnahmeEinlagerungZuo>();
			// Variant and storage place are each taken from the material assignment first and from
			// the suggestion second. A value of 0 counts as missing, and if both sources are
			// missing the method throws before any record is touched.
			int _VarID;
			if (MatPos != null && MatPos.VariantenID != 0)
			{
				_VarID = MatPos.VariantenID;
			}
			else if (EV != null && EV.VarID != 0)
			{
				_VarID = EV.VarID;
			}
			else
			{
				throw new NullReferenceException(Sprachtools.Translate("Automatische Materialentnahme: Kein gültiges Material gefunden."));
			}

			int _LagerplatzID;
			if (MatPos != null && MatPos.LagerplatzID != 0)
			{
				_LagerplatzID = MatPos.LagerplatzID;
			}
			else if (EV != null && EV.LagerPlatzID != 0)
			{
				_LagerplatzID = EV.LagerPlatzID;
			}
			else
			{
				throw new NullReferenceException(Sprachtools.Translate("Automatische Materialentnahme: Kein gültiger Lagerplatz gefunden."));
			}

			// Variant ID 1, or an article without stock management, bypasses lots: one assignment
			// covers the whole suggested quantity and no lot is attached.
			if ((_VarID == 1) || (!Basisartikel.Bestandführung))
			{
				var newEntnahmeZuo = new EntnahmeEinlagerungZuo(this, this.Auftrag.ID, LagerManager.GetLagerPlatz(_LagerplatzID).ID, EV.ZuEntnehmendeMenge)
				{
					Materialschein = MES,
					Bezeichnung = this.Bezeichnung,
					Positionsnummer = this.PositionsNummer,
					Auftragsposition = this,
					EntnahmeVorschlagID = EV.ID,
					IstEntnahme = true
				};
				EntnahmeZuordnungen.Add(newEntnahmeZuo);
			}
			else
			{
				// With negative stock allowed, the last lot absorbs whatever is left, so the full
				// suggested quantity is assigned as long as any lot exists.
				if (Basisartikel.NegativbestandZulassen)
				{
					LEOList LEObjekte = LagerEinzelobjekt.GetLagereinzelobjekte(_VarID, LagerManager.GetLagerPlatz(_LagerplatzID), LEOTyp.EinlagerungAufLagerplatz, LHS);
					if (_VarID != 1)
					{
						// The lot quantities below are expressed in the PPS unit, the same unit
						// this conversion targets, so the two can be compared.
						EV.ZuEntnehmendeMenge.ConvertTo(Basisartikel.PPSEinheit);
					}

					if (LEObjekte.Count != 0)
					{
						// Example: 10 required and lots of 4, 0 and 3. The first lot gives 4 (6
						// left), the empty middle lot is skipped, and the last lot takes all 6
						// although it holds only 3.
						for (int _LEO = 0; _LEO <= LEObjekte.Count - 1; _LEO++)
						{
							// EV.ZuEntnehmendeMenge is lowered as lots are used, so afterwards the
							// suggestion holds what is still open.
							if (EV.ZuEntnehmendeMenge.Wert <= 0)
							{
								break;
							}

							var LagerEinzelobjekt = LEObjekte[_LEO];
							var EntnahmeEinzelobjekte = new ArrayList { LagerEinzelobjekt };
							var LEOMenge = new WertEinheit(Basisartikel.VkEinheitZuPpsEinheit(LagerEinzelobjekt.Menge), Basisartikel.PPSEinheit);
							if (LEOMenge.Wert <= 0 && _LEO != LEObjekte.Count - 1)
							{
								// Empty or negative lots are skipped, except the last lot, which
								// always takes the remainder.
								continue;
							}

							WertEinheit EinlMenge;
							if (_LEO == LEObjekte.Count - 1) // dies ist das letzte LEObjekt
							{
								EinlMenge = new WertEinheit(EV.ZuEntnehmendeMenge);
								EV.ZuEntnehmendeMenge.Wert = 0;
							}
							else
							{
								// A lot holding at least the remainder ends the allocation;
								// otherwise the lot is used up and the rest moves on to the next
								// lot.
								if (LEOMenge >= EV.ZuEntnehmendeMenge)
								{
									EinlMenge = new WertEinheit(EV.ZuEntnehmendeMenge);
									EV.ZuEntnehmendeMenge.Wert = 0;
								}
								else
								{
									EinlMenge = LEOMenge;
									EV.ZuEntnehmendeMenge -= LEOMenge;
								}
							}

							var _newEntnahmeZuo = new EntnahmeEinlagerungZuo(this, this.Auftrag.ID, LagerManager.GetLagerPlatz(_LagerplatzID).ID, EinlMenge)
							{
								Materialschein = MES,
								MHD = LagerEinzelobjekt?.MHD,
								Bezeichnung = this.Bezeichnung,
								Positionsnummer = this.PositionsNummer,
								Auftragsposition = this,
								EntnahmeVorschlagID = EV.ID,
								EntnahmeEinzelobjekte = EntnahmeEinzelobjekte,
								IstEntnahme = true
							};
							EntnahmeZuordnungen.Add(_newEntnahmeZuo);
						}
					}
					else
					{
						// When no lot exists, a new lot is created with the full required quantity
						// as its amount and saved on this position's connection, and a single
						// assignment withdraws from it.
						var NewLagerEinzelobjekt = new LagerEinzelobjekt(_VarID, _LagerplatzID) { SetIsNew = true };
						if (MatPos != null)
						{
							NewLagerEinzelobjekt.Bezeichnung = MatPos.Artikel.Bezeichnung;
						}

						NewLagerEinzelobjekt.EKFaktorID = Basisartikel.EKFaktorID;
						NewLagerEinzelobjekt.SetNullMengeSperrFlag(true);
						NewLagerEinzelobjekt.Menge = EV.ZuEntnehmendeMenge.Wert;
						NewLagerEinzelobjekt.DB = this.dbConn;
						NewLagerEinzelobjekt.Save();

						var EntnahmeEinzelobjekte = new ArrayList { NewLagerEinzelobjekt };

						var newEntnahmeZuo = new EntnahmeEinlagerungZuo(this, this.Auftrag.ID, LagerManager.GetLagerPlatz(_LagerplatzID).ID, EV.ZuEntnehmendeMenge)
						{
							Materialschein = MES,
							MHD = NewLagerEinzelobjekt.MHD,
							Bezeichnung = this.Bezeichnung,
							Positionsnummer = this.PositionsNummer,
							Auftragsposition = this,
							EntnahmeVorschlagID = EV.ID,
							EntnahmeEinzelobjekte = EntnahmeEinzelobjekte,
							IstEntnahme = true
						};
						EntnahmeZuordnungen.Add(newEntnahmeZuo);
					}
				}
				else
				{
					// Without negative stock, each lot gives at most its own quantity and empty
					// lots are always skipped, the last one included. If the lots hold too little,
					// the list covers less than requested and the shortfall stays in
					// EV.ZuEntnehmendeMenge: 10 required with lots of 4 and 3 gives assignments of
					// 4 and 3, leaving 3.
					LEOList LEObjekte = LagerEinzelobjekt.GetLagereinzelobjekte(_VarID, LagerManager.GetLagerPlatz(_LagerplatzID), LEOTyp.EinlagerungAufLagerplatz, LHS);
					EV.ZuEntnehmendeMenge.ConvertTo(Basisartikel.PPSEinheit);
					foreach (LagerEinzelobjekt LEObjekt in LEObjekte)
					{
						if (EV.ZuEntnehmendeMenge.Wert <= 0)
						{
							break;
						}

						var EntnahmeEinzelobjekte = new ArrayList { LEObjekt };

						var LEOMenge = new WertEinheit(Basisartikel.VkEinheitZuPpsEinheit(LEObjekt.Menge), Basisartikel.PPSEinheit);

						if (LEOMenge.Wert <= 0)
						{
							continue;
						}

						WertEinheit EinlMenge;
						if (LEOMenge >= EV.ZuEntnehmendeMenge)
						{
							EinlMenge = new WertEinheit(EV.ZuEntnehmendeMenge);
							EV.ZuEntnehmendeMenge.Wert = 0;
						}
						else
						{
							EinlMenge = LEOMenge;
							EV.ZuEntnehmendeMenge -= LEOMenge;
						}

						var _newEntnahmeZuo = new EntnahmeEinlagerungZuo(this, this.Auftrag.ID, LagerManager.GetLagerPlatz(_LagerplatzID).ID, EinlMenge)
						{
							Materialschein = MES,
							MHD = LEObjekt.MHD,
							Bezeichnung = this.Bezeichnung,
							Positionsnummer = this.PositionsNummer,
							Auftragsposition = this,
							EntnahmeVorschlagID = EV.ID,
							EntnahmeEinzelobjekte = EntnahmeEinzelobjekte,
							IstEntnahme = true
						};
						EntnahmeZuordnungen.Add(_newEntnahmeZuo);
					}
				}
			}

			// The list can be empty in the branch without negative stock when no lot holds a
			// positive quantity.
			return EntnahmeZuordnungen;
		}

		/// <summary>
		/// Vergleicht die zu entnehmenden Materialmengen (inkl. möglicher bereits existierender Einträge) mit dem Bestand am angegebenen Lagerplatz.
		/// Ist nicht genügend Bestand vorhanden, wird angefragt, ob die fehlende Menge manuell zur Entnahme ausgewählt werden soll.
		/// </summary>
		private void AutomatischeMaterialEntnahmePruefeEntnahmemenge(MatZuordnungBase MatZuo, bool Sollist, bool Mitvorhandenenbdedaten, bool Bereitsentnommenberücksichtigen)
		{
			if (MatZuo == null)
			{
				MatZuo = this.TechPosMatzuordnung;
			}

			// A difference of zero or less ends the check silently. A positive difference asks the
			// user, and only Yes opens the manual withdrawal dialog for this order, this position
			// and this material assignment.
			WertEinheit diff = this.SollIstAbgleichMaterialMenge(MatZuo, null, Sollist, Mitvorhandenenbdedaten, Bereitsentnommenberücksichtigen);
			if (diff.Wert <= 0)
			{
				return;
			}

			if (VerweisManager.SendMessage_OBSOLETE(string.Format(Sprachtools.Translate("Für die automatische Entnahme des Materials {0} - {1} ({2}) ist am disponierten Lagerplatz nicht genügend Bestand.\nMöchten Sie die fehlende Materialmenge manuell zur Entnahme auswählen?"), this.KomponentenNummer, this.Bezeichnung, this.PositionsNummer), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
			{
				Daten.Pps.VerweisManager.Instanz.ShowMaterialEntnahmeDialog(this.Auftrag, this, MatZuo, null, null, true);
			}
		}

		/// <summary>
		/// Setzt die Ist- und Sollzeiten, sowie die Mengenangaben für das Produkt (IstMenge und GutMenge) und den Ausschuss aus dem Arbeitsgang.
		/// Ist die Mitarbeiter-/Maschinenzahl größer eins (Poolbuchung), so wird die zugehörige Zeit bzw. Menge auf die einzelnen Ausführenden verteilt.
		/// </summary>
		public void BDEIstSollAbgleich(bool Überschreiben)
		{
			// Delegates with the full planned total quantity as the quantity to book.
			this.BDEIstSollAbgleich(Überschreiben, this.SollGesamtmenge);
		}

		/// <summary>Bucht eine bestimmte Menge der Fertigungsauftragsposition ab.</summary>
		private void abschließen(bool Überschrieben, WertEinheit Menge)
		{
			// Ist keine Menge angegeben oder ist die Menge 0, so gibt es nichts weiter zu tun.
			if (Menge == null || Menge.Wert == 0)
			{
				return;
			}

			decimal Faktor = 1;
			WertEinheit MengeFremd;
			// Overwriting first deletes existing BDE data and zeroes actual times, scrap, rework
			// and extra quantity. It keeps Faktor at 1, so the planned operation times are booked
			// unscaled whatever Menge is.
			if (Überschrieben)
			{
				this.BDELöschen();
				MengeFremd = Menge;
				this.IstzeitTS.Wert = 0;
				this.IstzeitTWP.Wert = 0;
				this.IstzeitTMP.Wert = 0;
				this.IstAusschuss.Wert = 0;
				this.Nacharbeit.Wert = 0;
				this.IstMehrmenge.Wert = 0;
			}
			else
			{
				// Otherwise processing times are scaled by the booked share of the planned total:
				// 50 booked of 200 planned gives Faktor 0.25, so 40 minutes of TWP per run become
				// 10 before multiplying by the runs.
				Faktor = Menge.Wert / this.SollGesamtmenge.Wert;
				MengeFremd = Menge;
			}

			this.HistoryeintragAnlegen(null, null, BdeHistorieArt.Mengenerfassung, MengeFremd, this.SollGesamtmenge, Menge, 1, false);

			var ArbeitsGang = new Arbeitsgang(this.KomponentenID);
			// Only the five resource types handled below receive time; a resource of any other
			// FapTyp is passed over.
			foreach (EigenleistungRessourcen Ressource in ArbeitsGang.Eigenleistung.Ressourcen)
			{
				var zeitTS = this.NullsafeWerteinheitZeit(ArbeitsGang.Eigenleistung.Zeitobjekt.TS);
				var zeitTWP = this.NullsafeWerteinheitZeit(ArbeitsGang.Eigenleistung.Zeitobjekt.TWP);
				var zeitTMP = this.NullsafeWerteinheitZeit(ArbeitsGang.Eigenleistung.Zeitobjekt.TMP);

				if (Ressource.Ressource.FapTyp == FapTyp.Arbeitskraft)
				{
					var a = new Arbeitskraft(Ressource.Ressource.ID);
					if (Ressource.Bearbeiter)
					{
						// Processing time scales with Faktor and the planned runs, while setup
						// time is booked once, not scaled by quantity or runs.
						this.ZeitErfassen(zeitTWP * Faktor * this.SollAgDurchläufe, a, null, false, 1, false);
					}

					if (Ressource.Einrichter)
					{
						this.ZeitErfassen(zeitTS, a, null, true, 1, false);
					}
				}
				else if (Ressource.Ressource.FapTyp == FapTyp.Arbeitskraftpool)
				{
					var ap = new ArbeitskraftPool(Ressource.Ressource.ID);
					var Ressourcen = ap.MemberList;
					if (Ressourcen.Count != 0)
					{
						Arbeitskraft zu;
						// Höchste picks the most expensive member; any other cost method picks the
						// cheapest.
						if (ap.KostenBerechnungsmethode == PoolKostenBerechnung.Höchste)
						{
							zu = (Arbeitskraft)ap.KostenintensivsteRess;
						}
						else
						{
							zu = (Arbeitskraft)ap.GünstigsteRessource;
						}

						foreach (Arbeitskraft ar in Ressourcen)
						{
							// Pools book only to the member chosen by the cost method. That member
							// receives the full time; the member count is passed as the pool size.
							if (zu == ar)
							{
								if (Ressource.Bearbeiter)
								{
									this.ZeitErfassen(zeitTWP * Faktor * this.SollAgDurchläufe, ar, null, false, Ressourcen.Count, false);
								}

								if (Ressource.Einrichter)
								{
									this.ZeitErfassen(zeitTS, ar, null, true, Ressourcen.Count, false);
								}
							}
						}
					}
				}
				else if (Ressource.Ressource.FapTyp == FapTyp.Arbeitskraftgruppe)
				{
					var ag = new ArbeitskraftGruppe(Ressource.Ressource.ID);
					var Ressourcen = ag.ArbeitskraftListe;
					if (Ressourcen.Count != 0)
					{
						// A group splits both processing and setup time evenly: with 3 members and
						// 60 minutes TWP, each member gets 20 minutes, multiplied by runs and
						// Faktor.
						decimal quotient = 1;
						quotient = 1 / (decimal)Ressourcen.Count;
						foreach (Arbeitskraft ar in Ressourcen)
						{
							if (Ressource.Bearbeiter)
							{
								this.ZeitErfassen(zeitTWP * this.SollAgDurchläufe * quotient * Faktor, ar, null, false, Ressourcen.Count, false);
							}

							if (Ressource.Einrichter)
							{
								this.ZeitErfassen(zeitTS * quotient, ar, null, true, Ressourcen.Count, false);
							}
						}
					}
				}
				else if (Ressource.Ressource.FapTyp == FapTyp.Maschine)
				{
					var a = new Maschine(Ressource.Ressource.ID);
					if (Ressource.Bearbeiter)
					{
						// Machines book machine time TMP rather than worker time TWP, scaled in
						// the same way by runs and Faktor.
						this.ZeitErfassen(zeitTMP * this.SollAgDurchläufe * Faktor, null, a, false, 1, false);
					}

					if (Ressource.Einrichter)
					{
						this.ZeitErfassen(zeitTS, null, a, true, 1, false);
					}
				}
				else if (Ressource.Ressource.FapTyp == FapTyp.Maschinenpool)
				{
					var mp = new Maschinenpool(Ressource.Ressource.ID);
					var Ressourcen = mp.MemberList;
					if (Ressourcen.Count != 0)
					{
						Maschine zu;
						if (mp.KostenBerechnungsmethode == PoolKostenBerechnung.Höchste)
						{
							zu = (Maschine)mp.KostenintensivsteRess;
						}
						else
						{
							zu = (Maschine)mp.GünstigsteRessource;
						}

						foreach (Maschine ma in Ressourcen)
						{
							if (zu == ma)
							{
								if (Ressource.Bearbeiter)
								{
									// As with worker pools, the chosen machine gets the full time,
									// not a share.
									this.ZeitErfassen(zeitTMP * this.SollAgDurchläufe * Faktor, null, ma, false, Ressourcen.Count, false);
								}

								if (Ressource.Einrichter)
								{
									this.ZeitErfassen(zeitTS, null, ma, true, Ressourcen.Count, false);
								}
							}
						}
					}
				}
			}
		}

		#endregion //Methoden
	}
}
