/*
 * Computes the cost of one quantity tier (KalkMengenStaffel) of a production calculation and
 * stores the results on that tier. KalkulierenOptional clears the supplier cache and runs
 * KalkulierenOptionalMitCache. That method first lets the calculation matrix derive quantities,
 * then, when asked, runs InitEKPs to price every material, stock-withdrawn assembly and external
 * service under the configured scheme, saving one KalkEKP per item into the tier's collection.
 * Kalkulieren and KalkAG then walk the work-step tree, read those KalkEKP records back by ID and
 * write Kosten onto each step, resource, material, assembly and external service. The category
 * totals are summed from those stored Kosten values, so they must run after Kalkulieren, and the
 * surcharge factors are applied last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daten;
using PPS.Einrichtung;
using PPS.Planung.Technologien.Kalkulation.Datenklassen;
using PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Artikel.Rabatte;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.ZephirEinrichtung;

namespace PPS.Planung.Technologien.Kalkulation
{
	/// <summary>
	/// The instance only forwards the IKalkulator call to the static overload; every other member
	/// is static and works on its arguments plus the two static fields.
	/// </summary>
	public class Kalkulator:IKalkulator
    {
        #region Private Felder

        /// <summary>
        /// Client currency, set from Mandant.Current at the start of each
        /// KalkulierenOptionalMitCache run. FindLieferantenKandidaten compares catalogue currencies
        /// against it to decide whether a price needs conversion, and it is null until the first
        /// run.
        /// </summary>
        private static Währung währMand = null;
		/// <summary>
		/// Number format for quantities and prices in messages: "n" plus the configured number of
		/// decimals, so a setting of 3 gives "n3". The static initialiser runs once, so a later
		/// change of that setting is not seen here.
		/// </summary>
		private static string nks = "n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString();
		

		#endregion

        #region private Klassen

        /// <summary>
        /// One priced offer found by FindLieferantenKandidaten. The selection methods compare its
        /// client-currency price and copy the other fields into the KalkEKP of the winner. A
        /// supplier can produce several of these, one per matching staffel.
        /// </summary>
        private class LieferantenData
        {
            /// <summary>
            /// Supplier currency, left null when the catalogue currency equals the client currency
            /// in the non-technology branch; readers then store currency ID 0 and rate 1.0.
            /// </summary>
            public Währung LiefWährung;
            public WertEinheit Lieferzeit;
            /// <summary>
            /// Price per single unit in the supplier currency, already divided by MengeProPreis,
            /// e.g. 50 per 10 pieces gives 5.
            /// </summary>
            public decimal EKPliefWährung;
            /// <summary>
            /// EKPliefWährung divided by the currency's FremdwährungsKurs, e.g. 5 at a rate of 1.25
            /// gives 4. It equals EKPliefWährung when no conversion was needed, and it is the value
            /// used for comparisons.
            /// </summary>
            public decimal EKPmandWährung;
            /// <summary>
            /// Staffel threshold the offer came from, or 1 for plain catalogue offers.
            /// </summary>
            public decimal Menge;
            public int KatalogartikelID;

            public int LieferantenID;
            public string LieferantenBezeichnung;
        }

        #endregion

        #region Öffentliche Felder

        /// <summary>
        /// Casts each interface argument to its concrete type, so an argument of any other
        /// implementing type throws InvalidCastException here. The target overload clears the
        /// supplier cache before calculating.
        /// </summary>
        public bool KalkulierenOptional(IKalkMengenStaffel KMS, IKalkulation Kalkulation, bool InitEKPs, IKalkulationMatrix KM, StringBuilder Error_messages, bool NurKosten)
        {
            return KalkulierenOptional((KalkMengenStaffel)KMS, (Kalkulation)Kalkulation, InitEKPs, (PPSUtils.KalkulationMatrix)KM, Error_messages, NurKosten);
        }

        #endregion

        #region Statische Funktionen

        #region Öffentliche

        /// <summary>
        /// Picks the lowest positive client-currency price among all candidates. EK starts at
        /// decimal.MaxValue so the first positive price always wins. When nothing beats it, EK is
        /// reset to 0 and a "no suitable supplier" line is appended, which lets the EK==0 fallback
        /// in InitEKPsSub take over. Example: candidates at 0, 4.20 and 3.90 give 3.90, the zero
        /// one being skipped.
        /// </summary>
        private static void ErmittleBilligstenAnbieter(int VariantenID, string ArztikelBez, int EigenleistungID, decimal GesamtMengeEK, KalkEKP KalkEKP, StringBuilder Error_messages, bool IstMaterial, bool MitTechnologiePreisenKalkulieren)
		{
			KalkEKP.EK = decimal.MaxValue;
			KalkEKP.Lieferantenbezeichnung = String.Empty;

			Variante Artikel = Variante.Load(VariantenID);
			if (Artikel != null)
			{
				foreach (LieferantenData data in FindLieferantenKandidaten(Artikel, ArztikelBez, GesamtMengeEK, EigenleistungID, MitTechnologiePreisenKalkulieren))
				{
					decimal Preis = data.EKPmandWährung;
					// Strict less-than keeps the earlier candidate on equal prices; staffel
					// candidates come before plain catalogue offers in the list.
					if (Preis < KalkEKP.EK && Preis > 0)
					{
						KalkEKP.EK = Preis;
						KalkEKP.EKinFremdwährung = data.EKPmandWährung;
						// Offers without a separate supplier currency are stored as currency 0 at
						// rate 1.0.
						KalkEKP.FremdwährungID = (data.LiefWährung == null ? 0 : data.LiefWährung.ID);
						KalkEKP.Fremdwährungskurs = (data.LiefWährung == null ? 1.0m : data.LiefWährung.FremdwährungsKurs);
						KalkEKP.Lieferantenbezeichnung = data.LieferantenBezeichnung;
						KalkEKP.Lieferzeit = data.Lieferzeit;
						KalkEKP.KatalogartikelID = data.KatalogartikelID;
					}
				}
				// Either test alone identifies "no winner": the name stays empty and EK stays at
				// the sentinel.
				if (KalkEKP.Lieferantenbezeichnung.Length == 0 || KalkEKP.EK == decimal.MaxValue)
				{
					KalkEKP.EK = 0;
					string ep = Sprachtools.Translate("Material", null) + ": ";
					// Only the message label depends on IstMaterial: assemblies are reported as
					// "Baugruppe", materials as "Material".
					if (IstMaterial == false) ep = Sprachtools.Translate("Baugruppe", null) + ": ";
					Error_messages.Append(
						Sprachtools.Translate("{2} {0} {1}", new object[] { ArztikelBez, GesamtMengeEK.ToString(nks) + " " + Artikel.BasisArtikel.EKEinheit, ep })
						+ " - " + Sprachtools.Translate("kein geeigneter Lieferant gefunden", null) + "\r\n");
				}
			}
		}

		/// <summary>
		/// Chooses the price source from the article's EkpSchema. VariantenID 1 or lower always
		/// goes to the manual price with lookup in the technology position. Real articles with a
		/// manual schema or no Basisartikel go to the manual price without that lookup, and the
		/// main-supplier schema goes to ErmittleHauptLieferanten. Every other schema falls through
		/// to the master-data EKP per EKMenge, e.g. EKP 20 for an EKMenge of 10 gives 2.
		/// </summary>
		private static void ErmittleEkp(int VariantenID, String ArtikelBez, decimal MengeEK, KalkEKP KalkEKP, TechnologiePosition Techpos, StringBuilder Error_messages, bool IstMaterial)
		{
			KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;

			if (VariantenID > 1)
			{
				if (Artikel.BasisArtikel == null || Artikel.BasisArtikel.EkpSchema == WaWi.Artikel.Artikelstamm.EkpSchema.EkpManuell)
				{
					ErmittleEkpManuell(VariantenID,ArtikelBez, KalkEKP, Techpos, false, Error_messages);
					return;
				}
				else if (Artikel.BasisArtikel.EkpSchema == WaWi.Artikel.Artikelstamm.EkpSchema.ImmerEkpHauptlieferant)
				{
                    ErmittleHauptLieferanten(VariantenID, MengeEK, KalkEKP, Error_messages, IstMaterial);
					return;
				}
			}
			else
			{
				ErmittleEkpManuell(VariantenID, ArtikelBez, KalkEKP, Techpos, true, Error_messages);
				return;
			}
			var EKP = Artikel.EkZuschlag;
			// The master-data EKP is quoted per EKMenge units, hence the division; this path adds
			// no EkZuschlag, whereas ErmittleEkpManuell does.
			KalkEKP.EK = Artikel.EKP / Artikel.BasisArtikel.EKMenge;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("EKP aus Artikelstamm", null);
		}

		/// <summary>
		/// Average of all purchase prices per single purchase unit, e.g. 90 for an EKMenge of 100
		/// gives 0.9. EK stays 0 with the label "Unbekannt" when the article can't be loaded.
		/// </summary>
		private static void ErmittleEkpDurchschnitt(int VariantenID, KalkEKP KalkEKP, StringBuilder Error_messages)
		{
			KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;
            
            KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("EKP-Durchschnitt", null);
			KalkEKP.EK = Artikel.DurchschnittAllerEKP / Artikel.BasisArtikel.EKMenge;
		}

		/// <summary>
		/// Manual price plus the article's EkZuschlag percentage, per single purchase unit:
		/// EKPmanuell 30 for EKMenge 10 with a 5 % surcharge gives 1.05 × 3 = 3.15. With
		/// ManuellAusPPS, the EKP of the first matching material position of TechPos replaces that
		/// value as is, without surcharge, so TechPos must not be null in that case.
		/// </summary>
		private static void ErmittleEkpManuell(int VariantenID, String ArtBez, KalkEKP KalkEKP, TechnologiePosition TechPos, bool ManuellAusPPS, StringBuilder Error_messages)
		{
			KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;

			decimal EKP = Artikel.EkZuschlag;
			KalkEKP.EK = (1 + (EKP / 100)) * (Artikel.EKPmanuell / Artikel.BasisArtikel.EKMenge);
			
			if (ManuellAusPPS)
			{
				foreach (MaterialPosition MatPos in TechPos.MaterialCollection)
				{
                    // Real articles are matched by VariantenID; with VariantenID 1 the position is
                    // matched by its direct article name instead.
                    if ((VariantenID > 1 && MatPos.VariantenID == VariantenID) || (VariantenID == 1 && MatPos.DirektArtikelBezeichnung == ArtBez))
					{
						KalkEKP.EK = MatPos.EKP;
						break;
					}
				}
			}

			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("EKP - manuell", null);
		}

		/// <summary>
		/// Routes a material to the fixed-supplier search. The two targets take RabattID and
		/// KatalogartikelID in opposite order, and each call here follows its own target's
		/// signature. The technology variant also passes MatPositionID as EigenleistungID.
		/// </summary>
		private static void ErmittleFestenAnbieter(KalkMatGrundlagen KalkMatGrundl, decimal Menge, KalkEKP Kalkekp, bool MitTechnologiepreisen, StringBuilder Error_messages)
		{
			if(MitTechnologiepreisen)
				ErmittleFestenAnbieterAusPPS(KalkMatGrundl.VariantenID, KalkMatGrundl.Bezeichnung, KalkMatGrundl.LieferantID, KalkMatGrundl.MatPositionID, KalkMatGrundl.KatalogartikelID, KalkMatGrundl.RabattID, Menge, Kalkekp, KalkMatGrundl.EK, Error_messages);
			else
				ErmittleFestenAnbieter(KalkMatGrundl.VariantenID, KalkMatGrundl.Bezeichnung, KalkMatGrundl.LieferantID, KalkMatGrundl.RabattID, KalkMatGrundl.KatalogartikelID, Menge, Kalkekp, KalkMatGrundl.EK, Error_messages);
		}

		/// <summary>
		/// Fixed-supplier pricing for one article. A cached catalogue entry for the article and
		/// LieferantID sends the work to FesterLieferant with that entry's supplier. Without one,
		/// the EKP passed in is used if positive, labelled by LieferantID: 0 as master-data price,
		/// -1 as PPS price, any other value as calculated price. Otherwise EK stays 0 and a message
		/// is appended. Assembly callers pass 0 as EKP, so for them a missing catalogue entry
		/// always ends in that message.
		/// </summary>
		private static void ErmittleFestenAnbieter(int VariantenID, String ArtBez, int LieferantID, int RabattID, int KatalogartikelID, decimal GesamtMengeEK, KalkEKP KalkEKP, decimal EKP, StringBuilder Error_messages)
		{
			KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

			//Nimm den Lieferanten, der im Matrixknoten angegeben ist falls es einen Preis für ihn gibt.
			Lieferantenkatalog[] Kat1 = KalkulationLieferantenCache.GetLieferantenkatalog(VariantenID, LieferantID);
			if (Kat1.Length > 0)
			{
				// Only the supplier of the first entry is passed; FesterLieferant loads and
				// evaluates all of that supplier's catalogue entries itself.
				FesterLieferant(VariantenID, GesamtMengeEK, KalkEKP, Kat1[0].Lieferant, RabattID, KatalogartikelID, Error_messages);
				return;
			}

			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;
			if (EKP > 0.0m)
			{
				KalkEKP.EK = EKP;
				KalkEKP.Lieferantenbezeichnung = LieferantID == 0 ? Sprachtools.Translate("EKP aus Artikelstamm", null) : LieferantID == -1 ? Sprachtools.Translate("EKP aus PPS", null) : Sprachtools.Translate("kalkulierter Preis", null);
            }
			else
			{
				string ep = Sprachtools.Translate("Material", null) + ": ";
				// An article with a technology is reported as assembly.
				if (Artikel.ID > 1 && Artikel.TechnologieID != 0) ep = Sprachtools.Translate("Baugruppe", null) + ": ";
				// Articles with ID 1 or lower are shown by the passed name prefixed with "*-".
				Error_messages.Append(Sprachtools.Translate("{2} {0} {1}", new object[] { (Artikel.ID > 1 ? Artikel.Bezeichnung : "*-" + ArtBez), GesamtMengeEK.ToString(nks) + " " + Artikel.BasisArtikel.EKEinheit, ep })
				                       + " - " + Sprachtools.Translate("kein geeigneter Lieferant gefunden", null) + "\r\n");
			}
		}

		/// <summary>
		/// Prices a material from the staffel prices stored on its material position: by RabattID
		/// when one is set, otherwise from the supplier's staffels for the quantity. Blocked
		/// entries are skipped, the remaining ones are compared on a price normalised to one PPS
		/// unit, and the winner's data fills Kalkekp. When no unblocked entry exists, it falls back
		/// to ErmittleFestenAnbieter with the same arguments.
		/// </summary>
		private static void ErmittleFestenAnbieterAusPPS(int VariantenID, String Bezeichnung, int LieferantenID, int EigenleistungID, int KatalogartikelID, int RabattID, decimal Menge, KalkEKP Kalkekp, decimal EKP, StringBuilder Error_masseges)
		{
			Kalkekp.EK = 0;
			Kalkekp.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;
			bool GefundenerPreis = false;

			RabattCollection Rabatte = RabattID > 0 ? RabattCollection.materialPositionRabatteVonRabattID(EigenleistungID,Artikel, Bezeichnung, RabattID) : RabattCollection.materialPositionLieferantenStaffelpreise(EigenleistungID, VariantenID, Menge, Bezeichnung, LieferantenID);

			System.Collections.Generic.List<Rabatt> GültigeRabatte = new List<Rabatt>();

			foreach (Rabatt r in Rabatte.Rabatte)
			{
				if (!r.KalkulationSperre) GültigeRabatte.Add(r);
			}
			// The filtered list only decides whether any usable entry exists; the loop below
			// filters the full collection again with the same test.
			if (GültigeRabatte.Count > 0)
			{
				Rabatt Minrab = null;
				Rabatt MinrabMitKatalogartikel = null;
                decimal Getestet, MinDecimal = 0;
				foreach (Rabatt RabEntry in Rabatte.Rabatte)
				{
					if (!RabEntry.KalkulationSperre)
					{
						ArtikelfaktorenInfo Faktoren = RabEntry.ArtikelfaktorenInfo(false);
						if (Faktoren.KatalogartikelID == 0)
						{
                       		// Normalises a master-data price to one PPS unit: Wert 12 for a
                       		// PreisProEkStamm of 4 with factors 3 and 1 gives 12 / (4 × 3 × 1) =
                       		// 1.
                       		Getestet = RabEntry.Wert / (Faktoren.PreisProEkStamm * Faktoren.FaktorEkZuLagerStammZurAnzeige * Faktoren.FaktorLagerZuPPS);
						}
						else
						{
							// Catalogue prices are first converted to client currency: Wert 20 at
							// rate 2 gives 10, and dividing by PreisProKat 5 with factors 1 and 1
							// gives 2.
							Getestet = (RabEntry.Wert / Faktoren.WährungKat.FremdwährungsKurs) / (Faktoren.PreisProKat * Faktoren.FaktorEkZuLagerKatZurBerechnung * Faktoren.FaktorLagerZuPPS);
						}
						// A zero price is skipped, which lets MinDecimal 0 stand for "no candidate
						// yet".
						if (Getestet == 0) continue;
						// Equal prices replace the current minimum only when the entry has a
						// catalogue article, so among equal prices the last catalogue-backed one
						// wins.
						if (MinDecimal == 0 || Getestet < MinDecimal || (Getestet <= MinDecimal && RabEntry.lieferantenartikelID > 0))
						{
							MinDecimal = Getestet;
							Minrab = RabEntry;
							if(RabEntry.lieferantenartikelID>0)
								MinrabMitKatalogartikel = RabEntry;
						}
					}
				}
                // The remembered catalogue-backed entry takes precedence over Minrab. It is the
                // last catalogue-backed entry that was a minimum when reached, so with a catalogue
                // entry at 2 followed by a plain entry at 1.5, the entry at 2 is used.
                Rabatt usedRabatt = (MinrabMitKatalogartikel != null ? MinrabMitKatalogartikel : Minrab);
                // When every entry normalised to zero, the first entry of the unfiltered
                // collection is used.
                if (usedRabatt == null) usedRabatt = Rabatte.Rabatte[0];
				
                ArtikelfaktorenInfo uRabFaktoren = usedRabatt.ArtikelfaktorenInfo(false);
                if (uRabFaktoren.KatalogartikelID == 0)
                {
                    // EK is stored per EK unit of the master data, or per catalogue price unit in
                    // client currency, not per PPS unit as the comparison value was.
                    Kalkekp.EK = usedRabatt.Wert / uRabFaktoren.PreisProEkStamm;
                }
                else
                {
                    Kalkekp.EK = usedRabatt.Wert / (uRabFaktoren.PreisProKat * uRabFaktoren.WährungKat.FremdwährungsKurs);
                }
                
                Kalkekp.Lieferzeit = usedRabatt.Lieferzeit;
				Kalkekp.MindestBestellwert = usedRabatt.MindestBestellwert;
                // A missing or zero lead time is taken from the cached catalogue article, or
                // failing that from the article's VorlaufBestellung when the discount belongs to a
                // real article.
                if (Kalkekp.Lieferzeit == null || Kalkekp.Lieferzeit.Wert == 0)
                {
                    if (usedRabatt.lieferantenartikelID > 0)
                    {
                        Kalkekp.Lieferzeit =KalkulationLieferantenCache.GetLieferzeit(usedRabatt.lieferantenartikelID);
                    }
                    else if (usedRabatt.ArtikelID > 1)
                    {
                        WertEinheit VorlLief = Variante.Load(usedRabatt.ArtikelID).VorlaufBestellung;
                        if (VorlLief != null)
                        {
                            Kalkekp.Lieferzeit = VorlLief;
                        }
                    }
                }
				if (usedRabatt.Lieferant != null) Kalkekp.Lieferantenbezeichnung = usedRabatt.Lieferant.FirmBez1;
				Kalkekp.KatalogartikelID = usedRabatt.KatalogartikelID;
                
                // The currency fields are only written for foreign-currency prices; otherwise they
                // keep what the KalkEKP already held.
                if (uRabFaktoren.Fremdwährung)
                {
                    Kalkekp.Fremdwährungskurs = uRabFaktoren.WährungKat.FremdwährungsKurs;
                    // The foreign-currency price is EK times the rate, as in the outsourcing branch.
                    Kalkekp.EKinFremdwährung = Kalkekp.Fremdwährungskurs * Kalkekp.EK;
                    Kalkekp.FremdwährungID = uRabFaktoren.WährungKat.ID;
                }
				GefundenerPreis = true;
			}
			if (GefundenerPreis) return;

			// Reached only when no unblocked staffel entry exists.
			ErmittleFestenAnbieter(VariantenID, Bezeichnung, LieferantenID, RabattID, KatalogartikelID, Menge, Kalkekp, EKP, Error_masseges);
		}

		/// <summary>
		/// Uses the Basisartikel's main supplier, or, without one, the supplier of the only
		/// catalogue entry. With no main supplier and zero or several catalogue entries, EK stays 0
		/// and a message is appended, since no single supplier can be picked.
		/// </summary>
		private static void ErmittleHauptLieferanten(int VariantenID, decimal GesamtMengeEK, KalkEKP KalkEKP, StringBuilder Error_messages, bool IstMaterial)
        {
            KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);
			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;
			Lieferant HL = Artikel.BasisArtikel.Lieferant;
			if (HL != null)
			{
				FesterLieferant(VariantenID, GesamtMengeEK, KalkEKP, HL, 0, 0, Error_messages);
				return;
			}
			Lieferantenkatalog[] Katartikel = KalkulationLieferantenCache.GetLieferantenkatalog(VariantenID);
			if (Katartikel.Length == 1)
			{
				FesterLieferant(VariantenID, GesamtMengeEK, KalkEKP, Katartikel[0].Lieferant, 0, 0, Error_messages);
				return;
			}
			string ep = Sprachtools.Translate("Material", null) + ": ";
			if (IstMaterial == false) ep = Sprachtools.Translate("Baugruppe", null) + ": ";
			Error_messages.Append(
				Sprachtools.Translate("{2} {0} {1}", new object[] { Artikel.Bezeichnung, GesamtMengeEK.ToString(nks) + " " + Artikel.BasisArtikel.EKEinheit, ep })
				+ " - " + Sprachtools.Translate("kein geeigneter Lieferant gefunden", null) + "\r\n");
		}

        /// <summary>
        /// Manufacturing cost tiers are read in list order, and the last one whose MengeAb does not
        /// exceed the quantity is kept; the loop returns at the first higher tier. Example: tiers
        /// from 0 at 5.00, from 100 at 4.20 and from 500 at 3.90 with a quantity of 250 give 4.20.
        /// If the first tier already starts above the quantity, EK stays 0 with the label
        /// "Unbekannt".
        /// </summary>
        private static void ErmittleKalkPreis(int VariantenID, decimal MengeEK, KalkEKP KalkEKP, StringBuilder Error_messages)
        {
            KalkEKP.EK = 0;
            KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

            Variante Artikel = Variante.Load(VariantenID);
            if (Artikel == null || Artikel.BasisArtikel == null) return;

            Fertigungskosten[] Staffeln = Artikel.BasisArtikel.GetKostenHerstellung();
            
            for(int i = 0; i<Staffeln.Length; i++)
            {
                if (Staffeln[i].MengeAb > MengeEK) 
                    return;
                KalkEKP.EK = Staffeln[i].KostenHerstellungStück;
                KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("kalkulierter Preis", null);
            }
        }

		/// <summary>
		/// Stock average price per single purchase unit: DurchschnittEKP divided by EKMenge.
		/// </summary>
		private static void ErmittleLagerDurchschnitt(int VariantenID, KalkEKP KalkEKP, StringBuilder Error_messages)
		{
			KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;

			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Lagerdurchschnitt", null);
			KalkEKP.EK = Artikel.DurchschnittEKP / Artikel.BasisArtikel.EKMenge;
		}

		/// <summary>
		/// Picks the offer with the shortest lead time, using the lower client-currency price only
		/// to break equal lead times. Unlike the cheapest-supplier search, zero prices are not
		/// skipped here. MinLzZeit starts at decimal.MaxValue in unit 14, so any offer with a
		/// shorter lead time replaces it. Without a winner, EK is reset to 0 and a message is
		/// appended.
		/// </summary>
		private static void ErmittleMinimaleLieferzeit(int VariantenID, String ArtikelBez, int EigenleistungID, decimal GesamtMengeEK, KalkEKP KalkEKP, StringBuilder Error_messages, bool MitTechnologiePreisenKalkulieren)
		{
			KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = String.Empty;

			Variante Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
			if (Artikel == null) return;
			KalkEKP.EK = decimal.MaxValue;
			WertEinheit MinLzZeit = new WertEinheit(decimal.MaxValue, EinheitenTabelle.GetEinheitByID(14));

			foreach (LieferantenData data in FindLieferantenKandidaten(Artikel, ArtikelBez, GesamtMengeEK, EigenleistungID, MitTechnologiePreisenKalkulieren))
			{
				decimal Preis = data.EKPmandWährung;
				if (data.Lieferzeit < MinLzZeit || (data.Lieferzeit == MinLzZeit && Preis < KalkEKP.EK))
				{
					MinLzZeit = data.Lieferzeit;
					KalkEKP.EK = Preis;
					// This branch stores the supplier-currency price in EKinFremdwährung.
					KalkEKP.EKinFremdwährung = data.EKPliefWährung;
					KalkEKP.FremdwährungID = (data.LiefWährung == null ? 0 : data.LiefWährung.ID);
					KalkEKP.Fremdwährungskurs = (data.LiefWährung == null ? 1.0m : data.LiefWährung.FremdwährungsKurs);
					KalkEKP.Lieferantenbezeichnung = data.LieferantenBezeichnung;
					KalkEKP.KatalogartikelID = data.KatalogartikelID;
				}
			}
			if (KalkEKP.Lieferantenbezeichnung.Length == 0 || KalkEKP.EK == decimal.MaxValue)
			{
				KalkEKP.EK = 0;
				string ep = Sprachtools.Translate("Material", null) + ": ";
				// The assembly label depends on the article having a technology, not on the
				// caller.
				if (Artikel.TechnologieID != 0) ep = Sprachtools.Translate("Baugruppe", null) + ": ";
				Error_messages.Append(
					Sprachtools.Translate("{2} {0} {1}", new object[] { (Artikel.ID > 1 ? Artikel.Bezeichnung : "*-" + ArtikelBez), GesamtMengeEK.ToString(nks) + " " + Artikel.BasisArtikel.EKEinheit, ep })
					+ " - " + Sprachtools.Translate("kein geeigneter Lieferant gefunden", null) + "\r\n");
			}
		}
		
		/// <summary>
		/// Applies each category's percentage surcharge to its total: material 1000 with
		/// FaktorMaterial 15 gives 1000 × 115 / 100 = 1150. The four marked-up totals are summed;
		/// costs outside these categories are added by the caller.
		/// </summary>
		private static decimal FaktorenAufschlagen(KalkMengenStaffel KMS, Kalkulation Kalkulation)
		{

            decimal Null = 0.0m;
			return Null
				+ (KMS.GesamtKostenMaterial * ((Kalkulation.FaktorMaterial + 100) / 100))
				+ (KMS.GesamtKostenLohn * ((Kalkulation.FaktorPersonal + 100) / 100))
				+ (KMS.GesamtKostenMaschine * ((Kalkulation.FaktorRessourcen + 100) / 100))
				+ (KMS.GesamtKostenFremdleistung * ((Kalkulation.FaktorFremdleistung + 100) / 100));
		}


		/// <summary>
		/// Prices an article at one given supplier. Each catalogue entry of that supplier, or only
		/// the one with KatalogartikelID when that is positive, gets a unit price: from its
		/// staffels when any apply, otherwise from its catalogue price less the discount group.
		/// Staffel-priced entries go to Itemlist and the others to SelItemlist, four slots per
		/// entry. The cheapest client-currency price is taken from Itemlist if it has entries,
		/// otherwise from SelItemlist. With no supplier or no entries, the price falls back to the
		/// article's EkpSchema.
		/// </summary>
		private static void FesterLieferant(int VariantenID, decimal WawiMengeEK, KalkEKP KalkEKP, Lieferant Lieferant, int RabattID, int KatalogartikelID, StringBuilder Error_messages)
		{
			KalkEKP.EK = 0;
			KalkEKP.Lieferantenbezeichnung = Sprachtools.Translate("Unbekannt", null);

			#region Prüfe Lieferant und Ermittle EKP

			decimal Menge;
            
            Variante Artikel = Variante.Load(VariantenID);
            if (Artikel == null) return;
            // EkZuschlag percentage, used by several fallback schemas below.
            decimal EKP = Artikel.EkZuschlag;

			// Currency label for messages: WKZ, or Kurzbez when WKZ is empty.
			string izbez = Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez;
			if (Lieferant != null)
			{
				KalkEKP.Lieferantenbezeichnung = Lieferant.FirmBez1;

				Lieferantenkatalog[] KATliekatartikel = KalkulationLieferantenCache.GetLieferantenkatalog(Artikel.ID, Lieferant.ID);

				System.Collections.ArrayList Itemlist = new ArrayList();
				System.Collections.ArrayList SelItemlist = new ArrayList();

				foreach (Lieferantenkatalog Lkat in KATliekatartikel)
				{
					if (KatalogartikelID > 0 && Lkat.ID != KatalogartikelID) continue;

					decimal preis = 0;
                    decimal preisri = 0;
                    decimal typrabatt = 0;
					bool getestet = false;
					bool getestetpreis = false;
					// A missing or zero lead time on the entry is replaced by the article's
					// VorlaufBestellung.
					WertEinheit lvz = Lkat.Lieferzeit == null || Lkat.Lieferzeit.Wert == 0 ? Artikel.VorlaufBestellung : Lkat.Lieferzeit;

					if (Lkat != null)
					{
						// Converts the quantity into the catalogue's unit: 10 EK units with an
						// article factor of 12 and a catalogue factor of 4 give 10 × 12 / 4 = 30.
						Menge = WawiMengeEK * Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung / Lkat.FaktorEkZuLagerZurBerechnung;
					}
					else
					{
						Menge = WawiMengeEK;
					}
                    
                    #region Rabatte ermitteln
                    
                    RabattCollection VarRabatte;
                    System.Collections.Generic.List<Rabatt> GültigeRabatte = new List<Rabatt>();
                    // A RabattID selects that discount directly. Otherwise staffels are loaded for
                    // this entry only when no specific catalogue article was requested; with one
                    // requested, VarRabatte stays null and the entry is priced from its catalogue
                    // data.
                    if (RabattID > 0)
					{
						VarRabatte =
                            RabattCollection.EinkaufArtikelAnhandVonRabattID(Artikel, RabattID);
						
					}
					else
					{
                        VarRabatte = KatalogartikelID == 0 ? 
                            RabattCollection.EinkaufArtikelStaffelpreiseByKatalogartikel(Artikel, Menge, false, Lkat.ID) 
                            : null;
                    }
					if (VarRabatte != null)
					{
						foreach (Rabatt r in VarRabatte.Rabatte)
						{
							if (!r.KalkulationSperre) GültigeRabatte.Add(r);
						}
					}
					#endregion
                    
					if (GültigeRabatte.Count > 0)
					{
						// Only discounts with the same Menge threshold as the first valid one are
						// combined; entries with other thresholds are ignored.
						Rabatt firstRabatt = GültigeRabatte[0];
						foreach (Rabatt firstRabatt1 in GültigeRabatte)
						{
							if (firstRabatt1.Menge == firstRabatt.Menge)
							{
								getestet = true;
								if (firstRabatt1.RabattTyp == RabattTyp.FestpreisAbMenge || firstRabatt1.RabattTyp == RabattTyp.FestpreisBisMenge)
								{
									// The first fixed price among them is kept, and later fixed
									// prices are ignored.
									if (!getestetpreis)
                                    {
                                        preis = firstRabatt1.Wert;
                                        getestetpreis = true;
                                    }
								}
								else if (firstRabatt1.RabattTyp == RabattTyp.RabattAbMenge)
								{
									// Percent discounts add up and percent surcharges subtract, so
									// 5 % off and 2 % up give a net 3 % discount.
									typrabatt += firstRabatt1.Wert;
								}
								else if (firstRabatt1.RabattTyp == RabattTyp.AufschlagProzentBisMenge)
								{
									typrabatt -= firstRabatt1.Wert;
								}
								else if (firstRabatt1.RabattTyp == RabattTyp.NachlassFestAbMenge)
								{
									// Fixed-amount discounts and surcharges collect in preisri,
									// which is subtracted from the base price.
									preisri += firstRabatt1.Wert;
								}
								else if (firstRabatt1.RabattTyp == RabattTyp.AufschlagFestBisMenge)
								{
                                    preisri -= firstRabatt1.Wert;
								}
                                // Until a fixed price appears, the base price is the discount's
                                // catalogue article EVP less its Rabattgruppe percentage; a fixed
                                // price later in the list replaces it.
                                if (!getestetpreis)
                                {
                                    preis = firstRabatt1.Katalogartikel.EVP * (1 - ((firstRabatt1.Katalogartikel.Rabattgruppe) / 100));
                                }
								// A discount with its own lead time overrides the entry's.
								if (firstRabatt1.Lieferzeit != null && firstRabatt1.Lieferzeit.Wert != 0)
								{
									lvz = firstRabatt1.Lieferzeit;
								}
							}
						}
					}

                    // Each entry is stored as four consecutive slots: catalogue ID, price per unit
                    // in supplier currency, lead time and currency. The selection loops below
                    // depend on this order and stride.
                    if (getestet == true)
                    {
                        Itemlist.Add(Lkat.ID);
                        // Example: price 100, fixed deduction 10, net 5 % discount and
                        // MengeProPreis 10 give (100 − 10) × 0.95 / 10 = 8.55.
                        Itemlist.Add((preis - preisri) * (1 - (typrabatt / 100)) / Lkat.MengeProPreis);
                        // A missing lead time is stored as a new WertEinheit in unit 14, so the
                        // cast in the selection never sees null.
                        Itemlist.Add(lvz == null ? new WertEinheit(EinheitenTabelle.GetEinheitByID(14)) : lvz);
                        Itemlist.Add(Lkat.Währung);
                    }
                    else
                    {
                        SelItemlist.Add(Lkat.ID);
                        // Catalogue price per unit less the discount group: EVP 50 for
                        // MengeProPreis 5 with Rabattgruppe 20 gives 10 × 0.8 = 8.
                        SelItemlist.Add(Lkat.EVP / Lkat.MengeProPreis * (1 - (Lkat.Rabattgruppe / 100)));
                        SelItemlist.Add(lvz == null ? new WertEinheit(EinheitenTabelle.GetEinheitByID(14)) : lvz);
                        SelItemlist.Add(Lkat.Währung);
                    }
					
				}
				// Any staffel-priced entry is preferred over every catalogue-only one, even a
				// cheaper one.
				if (Itemlist.Count > 0)
				{
					KalkEKP.KatalogartikelID = (int)Itemlist[0];
					KalkEKP.EKinFremdwährung = (decimal)Itemlist[1];
					KalkEKP.Lieferzeit = (WertEinheit)Itemlist[2];
					KalkEKP.FremdwährungID = ((Währung)Itemlist[3]).ID;
					// The foreign-currency price is divided by the rate, as for later entries and the
					// fallback list.
					KalkEKP.EK = KalkEKP.EKinFremdwährung / ((Währung)Itemlist[3]).FremdwährungsKurs;
					KalkEKP.Fremdwährungskurs = ((Währung)Itemlist[3]).FremdwährungsKurs;

					//bei mehreren Katalogartikeln mit Staffelpreise den günstigsten heraussuchen
					for (int i = 4; i < Itemlist.Count; i += 4)
					{
						decimal eps = (decimal)Itemlist[(i + 1)];

						// Compares the entry's price in the client currency against the EK of the current best.
						if (eps / ((Währung)Itemlist[(i + 3)]).FremdwährungsKurs < KalkEKP.EK)
						{
							KalkEKP.KatalogartikelID = ((int)Itemlist[(i)]);
							KalkEKP.EKinFremdwährung = eps;
							KalkEKP.Lieferzeit = ((WertEinheit)Itemlist[(i + 2)]);
							KalkEKP.FremdwährungID = ((Währung)Itemlist[(i + 3)]).ID;
							KalkEKP.EK = KalkEKP.EKinFremdwährung / ((Währung)Itemlist[(i + 3)]).FremdwährungsKurs;
							KalkEKP.Fremdwährungskurs = ((Währung)Itemlist[(i + 3)]).FremdwährungsKurs;
						}
					}
					return;
                }
                else if (SelItemlist.Count > 0)
                {
                    KalkEKP.KatalogartikelID = (int)SelItemlist[0];
                    KalkEKP.EKinFremdwährung = (decimal)SelItemlist[1];
                    KalkEKP.Lieferzeit = (WertEinheit)SelItemlist[2];
                    KalkEKP.FremdwährungID = ((Währung)SelItemlist[3]).ID;
                    KalkEKP.EK = KalkEKP.EKinFremdwährung / ((Währung)SelItemlist[3]).FremdwährungsKurs;
                    KalkEKP.Fremdwährungskurs = ((Währung)SelItemlist[3]).FremdwährungsKurs;

                    //bei mehreren Katalogartikeln mit Staffelpreise den günstigsten heraussuchen
                    for (int i = 4; i < SelItemlist.Count; i += 4)
                    {
                        decimal eps = (decimal)SelItemlist[(i + 1)];

                        if (eps / ((Währung)SelItemlist[(i + 3)]).FremdwährungsKurs < KalkEKP.EK)
                        {
                            KalkEKP.KatalogartikelID = ((int)SelItemlist[(i)]);
                            KalkEKP.EKinFremdwährung = eps;
                            KalkEKP.Lieferzeit = ((WertEinheit)SelItemlist[(i + 2)]);
                            KalkEKP.FremdwährungID = ((Währung)SelItemlist[(i + 3)]).ID;
                            KalkEKP.EK = KalkEKP.EKinFremdwährung / ((Währung)SelItemlist[(i + 3)]).FremdwährungsKurs;
                            KalkEKP.Fremdwährungskurs = ((Währung)SelItemlist[(i + 3)]).FremdwährungsKurs;
                        }
                    }
                    // The "no suitable staffels" notice is only added when no specific catalogue
                    // article was requested or a RabattID was given.
                    if (KatalogartikelID == 0 || RabattID > 0)
                    {
                        Error_messages.Append(Sprachtools.Translate("Material", null) + ": " + Sprachtools.Translate("{0} {2} {3} ({1}) - keine geeigneten Staffeln definiert", new object[] { Artikel.Bezeichnung, Lieferant.FirmBez1, Math.Round(WawiMengeEK, 4, MidpointRounding.AwayFromZero).ToString(nks), Artikel.BasisArtikel.EKEinheit }));
                        Error_messages.Append(" - " + Sprachtools.Translate("Katalogpreis {0} {1} herangezogen", new object[] { KalkEKP.EK.ToString(nks), izbez }) + "\r\n");
                    }
                    return;
                }
            }

            // Reached when there is no supplier, the supplier has no catalogue entry, or none
            // passes the KatalogartikelID filter. The article's EkpSchema then picks a stored
            // price per single purchase unit, and each branch adds a message naming the price
            // used. The manual, last, main-supplier and all-average prices get the EkZuschlag; the
            // stock average and manufacturing costs do not. Example: EKPmanuell 40 for EKMenge 10
            // with a 10 % surcharge gives 4.4. For other schemas, EK stays 0.
            string Bezeichnung = Artikel.Artikelnummer + " - " + Artikel.Bezeichnung;

            if(Artikel.BasisArtikel.EkpSchema == EkpSchema.EkpManuell)
            {
                KalkEKP.EK = Artikel.EKPmanuell / Artikel.BasisArtikel.EKMenge;
                KalkEKP.EK = KalkEKP.EK * (1 + (EKP / 100));
                Error_messages.Append(Sprachtools.Translate("Material", null) + ": " + Sprachtools.Translate("{0}: EKP manuell {1} {2} herangezogen",
                    new object[] { Bezeichnung, KalkEKP.EK.ToString(nks), izbez }) + "\r\n");
                    return;
            }
            if(Artikel.BasisArtikel.EkpSchema == EkpSchema.ImmerLetzter)
            {
                KalkEKP.EK = Artikel.LetzterEKP / Artikel.BasisArtikel.EKMenge;
                KalkEKP.EK = KalkEKP.EK * (1 + (EKP / 100));
                Error_messages.Append(Sprachtools.Translate("Material", null) + ": " + Sprachtools.Translate("{0}: letzten Einkaufspreis {1} {2} herangezogen",
                    new object[] { Bezeichnung, KalkEKP.EK.ToString(nks), izbez }) + "\r\n");
                    return;
            }
            if(Artikel.BasisArtikel.EkpSchema == EkpSchema.ImmerDurchschnitt)
            {
                KalkEKP.EK = Artikel.DurchschnittEKP / Artikel.BasisArtikel.EKMenge;
                Error_messages.Append(Sprachtools.Translate("Material", null) + ": " + Sprachtools.Translate("{0}: Lagerdurchschnittspreis {1} {2} herangezogen",
                    new object[] { Bezeichnung, KalkEKP.EK.ToString(nks), izbez }) + "\r\n");
                    return;
            }
            if(Artikel.BasisArtikel.EkpSchema == EkpSchema.ImmerEkpHauptlieferant)
            {
                KalkEKP.EK = Artikel.LetzterEKPHauptlief / Artikel.BasisArtikel.EKMenge;
                KalkEKP.EK = KalkEKP.EK * (1 + (EKP / 100));
                Error_messages.Append(Sprachtools.Translate("Material", null) + ": " + Sprachtools.Translate("{0}: EKP des Hauptlieferanten {1} {2} herangezogen",
                    new object[] { Bezeichnung, KalkEKP.EK.ToString(nks), izbez }) + "\r\n");
                    return;
            }
            if(Artikel.BasisArtikel.EkpSchema == EkpSchema.ImmerDurchschnittAllerEKP)
            {
                KalkEKP.EK = Artikel.DurchschnittAllerEKP / Artikel.BasisArtikel.EKMenge;
                KalkEKP.EK = KalkEKP.EK * (1 + (EKP / 100));
                Error_messages.Append(Sprachtools.Translate("Material", null) + ": " + Sprachtools.Translate("{0}: EKP-Durchschnitt {1} {2} herangezogen",
                    new object[] { Bezeichnung, KalkEKP.EK.ToString(nks), izbez }) + "\r\n");
                    return;
            }
            if (Artikel.BasisArtikel.EkpSchema == EkpSchema.ImmerHerstellungskosten)
            {
                // Manufacturing costs take the quantity converted from the EK unit to the VK unit.
                decimal Hmenge = Artikel.BasisArtikel.EkEinheitZuVkEinheit(WawiMengeEK);
                KalkEKP.EK = Artikel.GetHerstellungskosten(Hmenge);
                Error_messages.Append(Sprachtools.Translate("Material", null) + ": " + Sprachtools.Translate("{0}: Kalkulierte Herstellungskosten {1} {2} herangezogen",
                    new object[] { Bezeichnung, KalkEKP.EK.ToString(nks), izbez }) + "\r\n");
            }

			#endregion
        }

		/// <summary>
		/// Gibt alle Lieferanten zurück, die für das jeweilige Material in Frage kommen
		/// </summary>
		private static List<LieferantenData> FindLieferantenKandidaten(Variante Artikel, String ArtikelBez, decimal MengeEK, int EigenleistungID, bool MitTechnologiePreisenKalkulieren)
		{
			// Lieferantendic records the first staffel offer per supplier in non-technology mode,
			// so the catalogue pass at the end only adds suppliers without any staffel offer. In
			// technology mode only staffel offers are returned and the dictionary stays empty.
			Dictionary<int, LieferantenData> Lieferantendic = new Dictionary<int, LieferantenData>();
			List<LieferantenData> LieferantenListe = new List<LieferantenData>();

			//Erste gucken in den Lieferantenstaffeln
			RabattCollection Rabatte;
			// Without technology prices the article's supplier staffels are used; with them, the
			// staffels of the material position identified by EigenleistungID.
			if (!MitTechnologiePreisenKalkulieren)
				Rabatte = RabattCollection.EinkaufArtikelMitLieferantenStaffelpreise(Artikel);
			else
				Rabatte = RabattCollection.materialPositionStaffelpreise(EigenleistungID,Artikel, ArtikelBez);

			if (Rabatte != null && Rabatte.Rabatte != null)
			{
				foreach (Rabatt Rab in Rabatte.Rabatte)
				{
					if (!MitTechnologiePreisenKalkulieren)
					{
						// Only valid staffels tied to a catalogue article count, and that
						// catalogue entry must be in the cache.
						if (Rab.IsGültig() && Rab.lieferantenartikelID != 0)
						{
							Lieferantenkatalog KatArt = KalkulationLieferantenCache.GetLieferantenkatalog(Artikel.ID, Rab.LieferantID, Rab.KatalogartikelID);
							if(KatArt == null) continue;

							decimal EKMangeAnGrundArt = (MengeEK * Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung / KatArt.FaktorEkZuLagerZurBerechnung);
							// An "ab" staffel applies when its threshold is at most the quantity,
							// a "bis" staffel when it is at least the quantity. Example for 30
							// units: "ab 20" and "bis 50" apply, "ab 100" does not.
							if ((Rab.RabattTypMengeAb && Rab.Menge <= EKMangeAnGrundArt) || (!Rab.RabattTypMengeAb && Rab.Menge >= EKMangeAnGrundArt))
							{
								int LieferantenID = Rab.Lieferant.ID;
								LieferantenData LieferantenData = new LieferantenData();
								LieferantenData.LieferantenID = Rab.Lieferant.ID;
								LieferantenData.LieferantenBezeichnung = Rab.Lieferantenbezeichnung;
								LieferantenData.Lieferzeit = Rab.Lieferzeit;
								LieferantenData.KatalogartikelID = KatArt.ID;
								LieferantenData.Menge = Rab.Menge;

								//In Mandantwährung umrechnen
								LieferantenData.EKPliefWährung = Rab.Preisliste[0] / KatArt.MengeProPreis;
								if (KatArt.Währung != währMand)
								{
									LieferantenData.EKPmandWährung = LieferantenData.EKPliefWährung / KatArt.Währung.FremdwährungsKurs;
									LieferantenData.LiefWährung = KatArt.Währung;
								}
								else
								{
									LieferantenData.EKPmandWährung = LieferantenData.EKPliefWährung;
								}

								// Every matching staffel is added, so one supplier may appear
								// several times; the dictionary only keeps the first for the
								// exclusion test below.
								LieferantenListe.Add(LieferantenData);

								if (!Lieferantendic.ContainsKey(LieferantenID))
								{
									Lieferantendic[LieferantenID] = LieferantenData;
								}
							}
						}
					}
					else
					{
						if (Rab.IsGültig())
						{
							// Blocked staffels are skipped only in technology mode.
							if (Rab.KalkulationSperre) continue;

							Lieferantenkatalog KatArt = null;
							if (Rab.KatalogartikelID != 0)
							{
                                // In this mode the catalogue article is loaded by its ID, not
                                // through KalkulationLieferantenCache.
                                KatArt = new Lieferantenkatalog(Rab.KatalogartikelID);
							}

                            decimal EKMangeAnGrundArt;
							if (KatArt != null)
							{
								EKMangeAnGrundArt = (MengeEK * Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung / KatArt.FaktorEkZuLagerZurBerechnung);
							}
							else
							{
								// Without a catalogue article, only the article's factor applies.
								EKMangeAnGrundArt = (MengeEK * Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung);
							}
							

							if ((Rab.RabattTypMengeAb && Rab.Menge <= EKMangeAnGrundArt) || (!Rab.RabattTypMengeAb && Rab.Menge >= EKMangeAnGrundArt))
							{
                                LieferantenData LieferantenData = new LieferantenData();
								LieferantenData.LieferantenID = Rab.LieferantID;
								LieferantenData.LieferantenBezeichnung = Rab.Lieferantenbezeichnung;
								LieferantenData.Lieferzeit = Rab.Lieferzeit;
								LieferantenData.Menge = Rab.Menge;
								LieferantenData.KatalogartikelID = Rab.KatalogartikelID;

								if (KatArt != null)
								{
									//In Mandantwährung umrechnen
									LieferantenData.EKPliefWährung = Rab.Preisliste[0] / KatArt.MengeProPreis;
									if (KatArt.Währung != währMand)
									{
										LieferantenData.EKPmandWährung = LieferantenData.EKPliefWährung / KatArt.Währung.FremdwährungsKurs;
										LieferantenData.LiefWährung = KatArt.Währung;
									}
									else
									{
										LieferantenData.EKPmandWährung = LieferantenData.EKPliefWährung;
									}
								}
								else
								{
									// Without a catalogue article, the currency comes from the
									// staffel's WährungID, and the price is always divided by its
									// rate, with LiefWährung set even when it is the client
									// currency.
									Währung Fremdwährung = Währung.GetByID(Rab.WährungID);
									LieferantenData.EKPliefWährung = Rab.Preisliste[0];
									LieferantenData.EKPmandWährung = LieferantenData.EKPliefWährung /  Fremdwährung.FremdwährungsKurs;
									LieferantenData.LiefWährung = Fremdwährung;
								}
								LieferantenListe.Add(LieferantenData);
							}
						}
					}

				}
			}

			// Adds plain catalogue offers for suppliers that had no matching staffel and no order
			// block; each gets Menge 1 and its catalogue price less the discount group.
			if (!MitTechnologiePreisenKalkulieren)
			{
				//Hier alle Lieferanten ermitteln, die nicht in Staffeln auftauchen
				Lieferantenkatalog[] Katartikel = KalkulationLieferantenCache.GetLieferantenkatalog(Artikel.ID);
				foreach (Lieferantenkatalog Kat in Katartikel)
				{
					if(Lieferantendic.ContainsKey(Kat.LieferantenID) == false && Kat.Lieferant.Auftragssperre == false)
					{
						LieferantenData LieferantenData = new LieferantenData();
						LieferantenData.LieferantenID = Kat.LieferantenID;
						LieferantenData.LieferantenBezeichnung = Kat.Lieferant.FirmBez1;
						LieferantenData.Lieferzeit = Kat.Lieferzeit;
						LieferantenData.KatalogartikelID = Kat.ID;
						LieferantenData.Menge = 1m;
                        LieferantenData.EKPliefWährung = Kat.EVP / Kat.MengeProPreis * (1 - (Kat.Rabattgruppe / 100));
						if (Kat.Währung != währMand)
						{
							LieferantenData.EKPmandWährung = LieferantenData.EKPliefWährung / Kat.Währung.FremdwährungsKurs;
							LieferantenData.LiefWährung = Kat.Währung;
						}
						else
						{
							LieferantenData.EKPmandWährung = LieferantenData.EKPliefWährung;
						}

						Lieferantendic[Kat.LieferantenID] = LieferantenData;
						LieferantenListe.Add(LieferantenData);
					}
				}
			}
		   return LieferantenListe;
		}

		private static decimal FremdleistungKostenGesamt(Kalkulation Kalkulation)
        {
            // Sums the external-service Kosten that KalkAG stored on unblocked steps, so it must
            // run after Kalkulieren.
            decimal Gesamt = 0.0m;
			if (Kalkulation.FremdleistungsKosten)
			{
				foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
				{
					if (!KalkAGGrundl.Kalkulationssperre) 
					Gesamt += FremdleistungKostenPosition(KalkAGGrundl);
				}
			}
            return Gesamt;
        }

        static decimal FremdleistungKostenPosition(KalkAGGrundlagen KalkAGGrundl)
        {
            // Adds the step's own external service and recurses into the unblocked steps of
            // planned assemblies; stock-withdrawal assemblies have no steps of their own to
            // include.
            decimal Kosten = 0.0m;

            if (KalkAGGrundl.KalkFremdleistung != null) Kosten += KalkAGGrundl.KalkFremdleistung.Kosten;

            foreach (KalkBgGrundlagen KalkBGGrundl in KalkAGGrundl.KalkBaugruppen)
            {
                if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.GeplanteBaugruppe)
                {
					foreach (KalkAGGrundlagen KalkUAGGrundl in KalkBGGrundl.KalkArbeitsgänge)
					{
						if (!KalkUAGGrundl.Kalkulationssperre)
							Kosten += FremdleistungKostenPosition(KalkUAGGrundl);
					}
                }
            }
            return Kosten;
        }

		private static uint GesamtDurchlaufzeit(Kalkulation Kalkulation)
		{
			// Feeds every unblocked top-level step, with its target quantity and technology
			// position, into a graph and returns the graph's duration in seconds.
			// GetTechnologiePosition returns null when the ID is not in the current technology.
			TechnologiePositionGraph Graph = new TechnologiePositionGraph();

			foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
			{
				if (KalkAGGrundl.Kalkulationssperre == false)
				{
					TechnologiePosition TP = GetTechnologiePosition(KalkAGGrundl.TechnologiePositionID, Kalkulation.AktuelleTechnologie.Positioncollection);
					Graph.AddTechnologiePosition(KalkAGGrundl.MengeAGSoll, TP);
				}
			}
			return Graph.CalcDurationInSeconds();
		}

		private static void GetBestLieferanten(int VariantenID)
		{
			Variante Art = Variante.Load(VariantenID);
			RabattCollection Rabatte = RabattCollection.EinkaufArtikelStaffelpreise(Art, 0, false);

			foreach (Rabatt R in Rabatte.Rabatte)
			{
			}
		}

		public static string GetEinheitKatalogartikel(Variante Artikel, int Lieferantid, int KatalogartikelID, bool CheckCache)
		{
			// Returns the unit name to show for a catalogue article, defaulting to the article's
			// EK unit. With CheckCache, it takes the cached entry for KatalogartikelID, or the
			// first cached entry of the supplier when that ID is 0. Without it, only the first
			// catalogue entry loaded from the database is inspected, and its unit is used when
			// KatalogartikelID is 0 or matches it. Example: KatalogartikelID 7 with a first entry
			// of ID 5 keeps the EK unit.
			string Einheit = Artikel.BasisArtikel.EKEinheit;

			
            // The one-slot array makes the null test below work when the cache isn't checked,
            // because its single slot stays null.
            Lieferantenkatalog[] lks = new Lieferantenkatalog[1];
            
			if (CheckCache)
			{
				if (KatalogartikelID > 0)
				{
					lks[0] = KalkulationLieferantenCache.GetLieferantenkatalog(Artikel.ID, Lieferantid, KatalogartikelID);
				}
				else
				{
					lks = KalkulationLieferantenCache.GetLieferantenkatalog(Artikel.ID, Lieferantid);
				}
			}
            
            if (lks.Length > 0 && lks[0] != null)
			{
				Einheit = lks[0].WaWiEinheit.Bezeichnung;
                
			}
            
            if (!CheckCache)
			{
				Lieferantenkatalog[] KATliekatartikel = Lieferantenkatalog.KatalogartikelFürArtikelLaden(Artikel.ID, Lieferantid);
				
                foreach (Lieferantenkatalog Lkat in KATliekatartikel)
				{
					if (KatalogartikelID != 0 && KatalogartikelID != Lkat.ID)
					{
                        break;
                    }

                    Einheit = Lkat.WaWiEinheit.Bezeichnung;
                   
                    break;
                }
				
			}
			return Einheit;
		}

		/// <summary>
		/// Zurückgekommen ist der EKP
		/// </summary>
        private static decimal GetEKForPPSEinheit(decimal EKInEKEinheit, Basisartikel BA)
        {
            // Converts a price per EK unit to a price per PPS unit: 24 with FaktorEkZuLager 2,
            // EKMenge 3 and FaktorLagerZuPPS 4 gives 24 / 2 / 3 / 4 = 1.
            return EKInEKEinheit * (1m / BA.FaktorEkZuLagerZurBerechnung) / BA.EKMenge / BA.FaktorLagerZuPPS;
        }
        
        private static TechnologiePosition GetTechnologiePosition(int TechPosID, TechnologiepositionCollection Coll)
        {
            // Linear search by ID; null when no position matches.
            foreach (TechnologiePosition TP in Coll)
            {
                if (TP.ID == TechPosID)
                {
                    return TP;
                }
                
            }
            return null;
        }

		private static void InitEKPs(KalkMengenStaffel KMS, Kalkulation Kalkulation, PPSUtils.KalkulationMatrix KM, PPSEinrichtungKalkSchema KalkulationsSchema, StringBuilder Error_messages)
        {
            // Top-level entry of the pricing pass. The tier's MengeAb is converted to the lot-size
            // unit first. Each unblocked step that has a matrix node gets its target quantity from
            // the node before its items are priced, since material quantities below are derived
            // from MengeAGSoll.
            KMS.MengeAb.ConvertTo(Kalkulation.Losgröße.AktEinheit);
            foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
            {
				if (!KalkAGGrundl.Kalkulationssperre)
				{
					PPSUtils.KalkNode N = KM.GetKalkNode(KalkAGGrundl.ID);
					if (N != null)
					{
						KalkAGGrundl.MengeAGSoll = N.Arbeitsgänge;
						InitEKPsSub(KMS, KMS.MengeAb, Kalkulation.Losgröße, KalkAGGrundl, KM, KalkAGGrundl.Position, KalkulationsSchema, N.TechPos, Kalkulation.MitTechnologiePreisenKalkuliert, Error_messages);
					}
				}
            }
        }

		private static void InitEKPsSub(KalkMengenStaffel KMS, WertEinheit OberMenge, WertEinheit Losgroesse, KalkAGGrundlagen KalkAGGrundl, PPSUtils.KalkulationMatrix KM, String Technologiepfad, PPSEinrichtungKalkSchema KalkulationsSchema, TechnologiePosition TechPos, bool MitTechnologiePreisenKalkulieren, StringBuilder Error_messages)
        {
			// Prices all items of one step. Every material, every stock-withdrawal assembly and
			// the external service each get a new KalkEKP that is saved and added to the tier's
			// collection, where KalkAG later finds it by the item's ID. Planned assemblies are
			// handled by recursing into their own steps. All prices go through the scheme selected
			// in setup, with fallbacks when a search ends with EK 0.
			PPSEinrichtung PPSEinrichtung = PPS.Einrichtung.PPSEinrichtung.GetEinrichtung();

			// Without a matrix node, the step is skipped.
			PPSUtils.KalkNode Kn = KM.GetKalkNode(KalkAGGrundl.ID);
			if (Kn == null)
			{
				return;
			}
			
			string Izbez = Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez;
            #region Material

            foreach (KalkMatGrundlagen KalkMatGrundl in KalkAGGrundl.KalkMaterialien)
            {
				WertEinheit MaterialFaktor = KalkMatGrundl.GetMaterialFaktorMitEinheit();
				// The quantity refers either to the step's output quantity or to its target count
				// of operations, depending on MaterialBezug.
				WertEinheit MatMengePPS = KalkMatGrundl.MaterialBezug == PPS.Enumerations.MatBgBezug.BezugAufAusbringgröße ? PPSUtils.KalkulationMatrix.BerechneMaterialMenge(KalkAGGrundl.Ausbringmenge, KalkMatGrundl.MengeVar, KalkMatGrundl.MengeFix, MaterialFaktor) : PPSUtils.KalkulationMatrix.BerechneMaterialMenge(KalkAGGrundl.MengeAGSoll, KalkMatGrundl.MengeVar, KalkMatGrundl.MengeFix, MaterialFaktor);

                KalkEKP kalkekp = new KalkEKP(KMS);
				Variante VarAgj = null;//Artikel mit der gerechnet wird, wird im nächsten if ausgefüllt
                decimal MatMengeEK = 0;
                // Real articles get their quantity converted from the PPS unit into their EK unit;
                // others keep the PPS value.
                if (KalkMatGrundl.VariantenID > 1)
                {
					VarAgj = Variante.Load(KalkMatGrundl.VariantenID);
                    MatMengeEK = PPS2EKEinheit(VarAgj, MatMengePPS);
                }
				else
				{
					MatMengeEK = MatMengePPS.Wert;
				}

				// A blocked article is priced at 0 with a notice, but its KalkEKP is still saved
				// below, so KalkAG finds a record.
				if (VarAgj != null && VarAgj.BasisArtikel.Kalkulationssperre)
                {
                    kalkekp.EK = 0;
                    Error_messages.Append(Sprachtools.Translate("{0} wird aufgrund der Kalkulationssperre preislich ignoriert.", new object[] { VarAgj.Artikelnummer + " - " + VarAgj.Bezeichnung + ":" }) + "\r\n");
                    
                }
                else
                {
                    switch (KalkulationsSchema)
                    {
                        case PPSEinrichtungKalkSchema.BilligsterAnbieter:
                            ErmittleBilligstenAnbieter(KalkMatGrundl.VariantenID, KalkMatGrundl.Bezeichnung, KalkMatGrundl.MatPositionID, MatMengeEK, kalkekp, Error_messages, true, MitTechnologiePreisenKalkulieren);
                            break;
                        case PPSEinrichtungKalkSchema.FesterAnbieter:
							ErmittleFestenAnbieter(KalkMatGrundl, MatMengeEK, kalkekp, MitTechnologiePreisenKalkulieren, Error_messages);
                            break;
                        case PPSEinrichtungKalkSchema.Lagerdurchschnitt:
                            ErmittleLagerDurchschnitt(KalkMatGrundl.VariantenID, kalkekp, Error_messages);
                            break;
                        case PPSEinrichtungKalkSchema.EKPDurchschnitt:
							ErmittleEkpDurchschnitt(KalkMatGrundl.VariantenID, kalkekp, Error_messages);
                            break;
                        case PPSEinrichtungKalkSchema.EKP:
							ErmittleEkp(KalkMatGrundl.VariantenID, KalkMatGrundl.Bezeichnung, MatMengeEK, kalkekp,TechPos, Error_messages, true);
                            break;
                        case PPSEinrichtungKalkSchema.EKPManuell:
							ErmittleEkpManuell(KalkMatGrundl.VariantenID,KalkMatGrundl.Bezeichnung,kalkekp, TechPos, true, Error_messages);
                            break;
                        case PPSEinrichtungKalkSchema.Hauptlieferant:
							ErmittleHauptLieferanten(KalkMatGrundl.VariantenID, MatMengeEK, kalkekp, Error_messages, true);
                            break;
                        case PPSEinrichtungKalkSchema.MinimaleLieferzeit:
							ErmittleMinimaleLieferzeit(KalkMatGrundl.VariantenID, KalkMatGrundl.Bezeichnung, KalkMatGrundl.MatPositionID, MatMengeEK, kalkekp, Error_messages, MitTechnologiePreisenKalkulieren);
                            break;
                        default:
                            break;
                    }
                    // Error_messages collects text from all previous items, so once any message
                    // exists, every later item ending at EK 0 takes this fallback as well.
                    if (kalkekp.EK == 0 && Error_messages.Length != 0)//wenn eine Fehlermeldung zurückkam aber der Preis auch 0 ist wende EKP an  
                    {
                        // With default settings enabled, real articles use ErmittleEkp; direct
                        // articles, and every item when default settings are off, use the manual
                        // price.
                        if (PPSEinrichtung.KalkDefaultEinstellungen && KalkMatGrundl.VariantenID > 1)
                        {
                            ErmittleEkp(KalkMatGrundl.VariantenID, KalkMatGrundl.Bezeichnung, MatMengeEK, kalkekp, TechPos, Error_messages, true);
                            Error_messages.Append(Sprachtools.Translate( "Material",null) + ": " + Sprachtools.Translate("{0}: EKP aus Artikelstamm {1} {2} herangezogen",
                              new object[] { KalkMatGrundl.Nummer + " - " + KalkMatGrundl.Bezeichnung, Math.Round(kalkekp.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");
                        
                        }
                        else
                        {
                            ErmittleEkpManuell(KalkMatGrundl.VariantenID, KalkMatGrundl.Bezeichnung, kalkekp, TechPos, true, Error_messages);
                            Error_messages.Append(Sprachtools.Translate( "Material",null) + ": " + Sprachtools.Translate(" {0}: EKP manuell {1} {2} herangezogen",
                                new object[] { KalkMatGrundl.Nummer + " - " + KalkMatGrundl.Bezeichnung, Math.Round(kalkekp.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");
                        }
                    }
                }
                // Linking to the material's ID is what lets KalkAG find this record through
                // FindEKByKalkMatGrundlagenID.
                kalkekp.KalkMatGrundlagenID = KalkMatGrundl.ID;
                kalkekp.KalkMengenStaffelID = KMS.ID;
                kalkekp.Save();
                KMS.KalkEKPCollection.Add(kalkekp);
            }
            #endregion
			
			#region Baugruppen 
			
            foreach (KalkBgGrundlagen KalkBGGrundl in KalkAGGrundl.KalkBaugruppen)
            {
				

                WertEinheit Menge = new WertEinheit(0m, KalkBGGrundl.MengeVar.AktEinheit);
				WertEinheit MaterialMengeKalkMehr = KalkBGGrundl.BaugruppenBezug == PPS.Enumerations.MatBgBezug.BezugAufAusbringgröße ? PPSUtils.KalkulationMatrix.BerechneMaterialMenge(KalkAGGrundl.Ausbringmenge, KalkBGGrundl.MengeVar, KalkBGGrundl.MengeFix, Menge) : PPSUtils.KalkulationMatrix.BerechneMaterialMenge(KalkAGGrundl.MengeAGSoll, KalkBGGrundl.MengeVar, KalkBGGrundl.MengeFix, Menge);
				// EK-unit quantity used by all assembly price searches below.
				decimal MaterialMengeKalkWeniger = PPS2EKEinheit(Variante.Load(KalkBGGrundl.VariantenID), MaterialMengeKalkMehr);
				
                // Planned assemblies are priced through their own steps. Each sub-step is priced
                // with technology prices regardless of the caller's flag, and the technology path
                // is extended with its position for the error message.
                if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.GeplanteBaugruppe)
                {
                    WertEinheit.Dividieren(MaterialMengeKalkMehr, KalkBGGrundl.Losgroesse);

                    foreach (KalkAGGrundlagen KalkUAGGrundl in KalkBGGrundl.KalkArbeitsgänge)
					{
						if (!KalkUAGGrundl.Kalkulationssperre)
						{
							PPSUtils.KalkNode UKn = KM.GetKalkNode(KalkUAGGrundl.ID);
							if (UKn != null)
							{
								InitEKPsSub(KMS, MaterialMengeKalkMehr, KalkBGGrundl.Losgroesse, KalkUAGGrundl, KM, Technologiepfad + KalkUAGGrundl.Position, KalkulationsSchema, UKn.TechPos, true, Error_messages);
							}
						}
					}
                }
                else if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.Lagerentnahme)
                {
                    KalkEKP Kalkekp = new KalkEKP(KMS);
					// With KalkBGkalkuliert, the manufacturing cost tiers come first; when they
					// give 0, BGkalkschema chooses between the master-data EKP and the manual
					// price.
					if (PPSEinrichtung.KalkBGkalkuliert)
					{
						ErmittleKalkPreis(KalkBGGrundl.VariantenID, MaterialMengeKalkWeniger, Kalkekp, Error_messages);
						if (Kalkekp.EK == 0)
						{
							if (PPSEinrichtung.BGkalkschema == BGKalkschema.EKPEingestellt)
							{
								ErmittleEkp(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung,MaterialMengeKalkWeniger, Kalkekp, TechPos, Error_messages, false);
								Error_messages.Append(Sprachtools.Translate("Baugruppe",null) + ": " + Sprachtools.Translate("{0}: EKP aus Artikelstamm {1} {2} herangezogen",
									new object[] { KalkBGGrundl.Nummer + " - " + KalkBGGrundl.Bezeichnung, Math.Round(Kalkekp.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");
							}
							else
							{
								ErmittleEkpManuell(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung, Kalkekp, TechPos, true, Error_messages);
								Error_messages.Append(Sprachtools.Translate("Baugruppe",null) + ": " + Sprachtools.Translate("{0}: EKP manuell {1} {2} herangezogen",
										new object[] { KalkBGGrundl.Nummer + " - " + KalkBGGrundl.Bezeichnung, Math.Round(Kalkekp.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");
							}
						}
					}
					else
					{
							// FesterAnbieter gets 0 as EKP, so without a catalogue entry it ends
							// with a message and EK 0, which triggers the fallback below.
							switch (KalkulationsSchema)
						{
							case PPSEinrichtungKalkSchema.BilligsterAnbieter:
								ErmittleBilligstenAnbieter(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung, 0, MaterialMengeKalkWeniger, Kalkekp, Error_messages, false, MitTechnologiePreisenKalkulieren);
								break;
							case PPSEinrichtungKalkSchema.FesterAnbieter:
								ErmittleFestenAnbieter(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung, KalkBGGrundl.LieferantID, KalkBGGrundl.RabattID, KalkBGGrundl.KatalogartikelID, MaterialMengeKalkWeniger, Kalkekp, 0, Error_messages);
								break;
							case PPSEinrichtungKalkSchema.Lagerdurchschnitt:
								ErmittleLagerDurchschnitt(KalkBGGrundl.VariantenID, Kalkekp, Error_messages);
								break;
							case PPSEinrichtungKalkSchema.EKPDurchschnitt:
								ErmittleEkpDurchschnitt(KalkBGGrundl.VariantenID, Kalkekp, Error_messages);
								break;
							case PPSEinrichtungKalkSchema.EKP:
								ErmittleEkp(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung, MaterialMengeKalkWeniger, Kalkekp, TechPos, Error_messages, false);
								break;
							case PPSEinrichtungKalkSchema.EKPManuell:
								ErmittleEkpManuell(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung, Kalkekp, TechPos, true, Error_messages);
								break;
							case PPSEinrichtungKalkSchema.Hauptlieferant:
								ErmittleHauptLieferanten(KalkBGGrundl.VariantenID, MaterialMengeKalkWeniger, Kalkekp, Error_messages, false);
								break;
							case PPSEinrichtungKalkSchema.MinimaleLieferzeit:
								ErmittleMinimaleLieferzeit(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung, 0, MaterialMengeKalkWeniger, Kalkekp, Error_messages, MitTechnologiePreisenKalkulieren);
								break;
							default:
								break;
						}
							if (Kalkekp.EK == 0 && Error_messages.Length != 0)//wenn eine Fehlermeldung zurückkam aber der Preis auch 0 ist wende EKP an
							{
								// There are three fallbacks by BGkalkschema: the master-data EKP,
								// the manual price, or the manufacturing cost tiers.
								if (PPSEinrichtung.BGkalkschema == BGKalkschema.EKPEingestellt)
							{
								ErmittleEkp(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung,MaterialMengeKalkWeniger, Kalkekp, TechPos, Error_messages, false);
								Error_messages.Append(Sprachtools.Translate("Material",null) + ": " + Sprachtools.Translate("{0}: EKP aus Artikelstamm {1} {2} herangezogen",
									new object[] { KalkBGGrundl.Nummer + " - " + KalkBGGrundl.Bezeichnung, Math.Round(Kalkekp.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");
							}
							else if (PPSEinrichtung.BGkalkschema == BGKalkschema.EKPManuellEingestellt)
							{
								ErmittleEkpManuell(KalkBGGrundl.VariantenID, KalkBGGrundl.Bezeichnung, Kalkekp, TechPos, true, Error_messages);
								Error_messages.Append(Sprachtools.Translate("Baugruppe",null) + ": " + Sprachtools.Translate("{0}: EKP manuell {1} {2} herangezogen",
										new object[] { KalkBGGrundl.Nummer + " - " + KalkBGGrundl.Bezeichnung, Math.Round(Kalkekp.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");
							}
							else
							{
								ErmittleKalkPreis(KalkBGGrundl.VariantenID, MaterialMengeKalkWeniger, Kalkekp, Error_messages);

								Error_messages.Append(Sprachtools.Translate("Baugruppe",null) + ": " + Sprachtools.Translate("{0}: kalkulierter Preis {1} {2} herangezogen",
										new object[] { KalkBGGrundl.Nummer + " - " + KalkBGGrundl.Bezeichnung, Math.Round(Kalkekp.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");
							}
						}
					}
                    Kalkekp.KalkBGGundlagenID = KalkBGGrundl.ID;
                    Kalkekp.KalkMengenStaffelID = KMS.ID;
                    Kalkekp.Save();
                    KMS.KalkEKPCollection.Add(Kalkekp);
                }
				else
				{
					// Any other reference type aborts the pass. The exception isn't caught by
					// KalkulierenOptionalMitCache, and records saved before it stay saved.
					Error_messages.Append(Sprachtools.Translate("Unbekannte Bezugsart einer Baugruppe!",null) + "\r\n");
					throw new ApplicationException(Sprachtools.Translate("Unbekannte Bezugsart einer Baugruppe!\r\n\r\n{0}", new object[] { Technologiepfad }));
				}
                
            }
			#endregion

			#region Fremdleistung
			// The external service is priced in up to three stages: the cheapest usable staffel;
			// then the best catalogue article among staffels rejected for their quantity; then the
			// cheapest article EKP among those. If none gives a result, a message is added, but
			// the KalkEKP is saved anyway.
			if (KalkAGGrundl.KalkFremdleistung != null)
			{
				bool FremdleistungGefunden = false;

				// Without a stored RabattID, the staffels of the technology position for the
				// step's target quantity and supplier are loaded; with one, that discount is
				// loaded directly.
				RabattCollection Rabatte =
					KalkAGGrundl.KalkFremdleistung.RabattID == 0 ? RabattCollection.EinkaufArtikelStaffelpreiseNachTechpos(KalkAGGrundl.KalkFremdleistung.TechPosID, KalkAGGrundl.MengeAGSoll, MengenBezug.PPS, false,KalkAGGrundl.KalkFremdleistung.LieferantenID)
							: RabattCollection.EinkaufArtikelAnhandVonRabattID(KalkAGGrundl.KalkFremdleistung.RabattID,KalkAGGrundl.KalkFremdleistung.TechPosID);

				List<Rabatt> GültigeRabatte = new List<Rabatt>();
				foreach (Rabatt r in Rabatte.Rabatte)
				{
					if (!r.KalkulationSperre) GültigeRabatte.Add(r);
				}
				KalkEKP KalkEKP = new KalkEKP(KMS);

				#region Für mit Liefrantenrabatten
				if (GültigeRabatte.Count>0)
				{
					Rabatt Minrab = null;
					Rabatt MinrabMitKatalogartikel = null;
                    decimal Getestet, MinDecimal = 0;
					foreach (Rabatt firstRabatt in GültigeRabatte)
					{
						ArtikelfaktorenInfo Faktoren = firstRabatt.ArtikelfaktorenInfo(false);
						if (Faktoren.KatalogartikelID == 0)
						{
							// Normalised to one PPS unit as in ErmittleFestenAnbieterAusPPS;
							// multiplying the denominator by the rate equals dividing Wert by it
							// first.
							Getestet = firstRabatt.Wert / (Faktoren.PreisProEkStamm * Faktoren.FaktorEkZuLagerStammZurBerechnung*Faktoren.FaktorLagerZuPPS);
						}
						else
						{
							Getestet = firstRabatt.Wert / (Faktoren.PreisProKat * Faktoren.FaktorEkZuLagerKatZurBerechnung*Faktoren.FaktorLagerZuPPS * Faktoren.WährungKat.FremdwährungsKurs);
						}
						if (Getestet == 0) continue;
						if (MinDecimal == 0 || Getestet < MinDecimal || (Getestet <= MinDecimal && firstRabatt.lieferantenartikelID > 0))
						{
							MinDecimal = Getestet;
							Minrab = firstRabatt;
							if (firstRabatt.lieferantenartikelID > 0)
								MinrabMitKatalogartikel = firstRabatt;
						}
					
                    }
					Rabatt usedRabatt = (MinrabMitKatalogartikel != null ? MinrabMitKatalogartikel : Minrab);
                    if (usedRabatt == null) usedRabatt = GültigeRabatte[0];

                    ArtikelfaktorenInfo uRabFaktoren = usedRabatt.ArtikelfaktorenInfo(false);
                    if (uRabFaktoren.KatalogartikelID == 0)
                    {
                        KalkEKP.EK = usedRabatt.Wert / uRabFaktoren.PreisProEkStamm;
                        // FaktorZuPPSeinheit is saved so KostenFremdleistung can turn the per-unit
                        // EK into a cost per PPS unit: MengeAGSoll × EK / factor.
                        KalkAGGrundl.KalkFremdleistung.FaktorZuPPSeinheit = uRabFaktoren.FaktorEkZuLagerStammZurBerechnung * uRabFaktoren.FaktorLagerZuPPS;
                    }
                    else
                    {
                        // The catalogue price is divided by the exchange rate, as for materials in
                        // ErmittleFestenAnbieterAusPPS.
                        KalkEKP.EK = usedRabatt.Wert / (uRabFaktoren.PreisProKat * uRabFaktoren.WährungKat.FremdwährungsKurs);
                        KalkAGGrundl.KalkFremdleistung.FaktorZuPPSeinheit = uRabFaktoren.FaktorEkZuLagerKatZurBerechnung * uRabFaktoren.FaktorLagerZuPPS;
                    }
					// Storing the chosen RabattID makes the next run load this discount directly.
					KalkAGGrundl.KalkFremdleistung.RabattID = usedRabatt.ID;

					KalkEKP.Lieferzeit = usedRabatt.Lieferzeit;
					KalkEKP.MindestBestellwert = usedRabatt.MindestBestellwert;
                    // Same lead-time fallback as in ErmittleFestenAnbieterAusPPS: catalogue lead
                    // time from the cache first, then the article's VorlaufBestellung.
                    if (KalkEKP.Lieferzeit == null || KalkEKP.Lieferzeit.Wert == 0)
                    {
                        if (usedRabatt.lieferantenartikelID > 0)
                        {
                            KalkEKP.Lieferzeit = KalkulationLieferantenCache.GetLieferzeit(usedRabatt.lieferantenartikelID);
                        }
                        else if (usedRabatt.ArtikelID > 1)
                        {
                            WertEinheit VorlLief = Variante.Load(usedRabatt.ArtikelID).VorlaufBestellung;
                            if (VorlLief != null)
                            {
                                KalkEKP.Lieferzeit = VorlLief;
                            }
                        }
                    }
                    if (usedRabatt.Lieferant != null) KalkEKP.Lieferantenbezeichnung = usedRabatt.Lieferant.FirmBez1;
                    KalkEKP.KatalogartikelID = usedRabatt.KatalogartikelID;

                    if (uRabFaktoren.Fremdwährung)
                    {
                        KalkEKP.Fremdwährungskurs = uRabFaktoren.WährungKat.FremdwährungsKurs;
                        KalkEKP.EKinFremdwährung = KalkEKP.EK * KalkEKP.Fremdwährungskurs;
                        KalkEKP.FremdwährungID = uRabFaktoren.WährungKat.ID;
                    }
					FremdleistungGefunden = true;
                }
				#endregion

				//Wenn die Fremdleistung keine Staffelrabatte hat den Lieferanten nehmen
				if (!FremdleistungGefunden)
				{
					// Stage two runs only when the external service has a supplier. It looks at
					// the catalogue articles of staffels dropped for the wrong quantity, once per
					// catalogue ID, skipping those with EVP 0.
					if (KalkAGGrundl.KalkFremdleistung.LieferantenID > 0)
					{
						List<int> Katalogartikelliste = new List<int>();
                        ArtikelfaktorenInfo FaktorenEKP = null;
                        Lieferantenkatalog KatEKP = null;
                        Rabatt TechRabatt = null;

						foreach (Rabatt Tr in Rabatte.AussortiertePreiseMitFalscherMenge)
						{
							if (Katalogartikelliste.Contains(Tr.lieferantenartikelID) == false && Tr.lieferantenartikelID > 0)
							{
								Katalogartikelliste.Add(Tr.lieferantenartikelID);
								Lieferantenkatalog KatArt = new Lieferantenkatalog(Tr.lieferantenartikelID);
							    if (KatArt.EVP == 0) continue;
								ArtikelfaktorenInfo Faktoren = Tr.ArtikelfaktorenInfo(false);
								// Articles marked Preisvorschlagen are preferred: once one is
								// chosen, unmarked ones are no longer considered; otherwise the
								// lower normalised EVP wins. For the comparison, the current
								// best's EVP is normalised with the candidate's factors.
								if (KatEKP == null || KatEKP.Preisvorschlagen == false || KatArt.Preisvorschlagen == true)
								{
									decimal EKP = (KatArt.EVP / Faktoren.WährungKat.FremdwährungsKurs) / (Faktoren.PreisProKat * Faktoren.FaktorEkZuLagerKatZurBerechnung * Faktoren.FaktorLagerZuPPS);
                                    if (FaktorenEKP == null || ((KatEKP.Preisvorschlagen == false && KatArt.Preisvorschlagen == true) || (KatEKP.EVP / Faktoren.WährungKat.FremdwährungsKurs) / (Faktoren.PreisProKat * Faktoren.FaktorEkZuLagerKatZurBerechnung*Faktoren.FaktorLagerZuPPS) > EKP))
									{
										FaktorenEKP = Faktoren;
										KatEKP = KatArt;
										TechRabatt = Tr;
									}

								}
							}
						}
						if (KatEKP != null)
						{
							Error_messages.Append(Sprachtools.Translate("Fremdleistung",null) + ": " + Sprachtools.Translate("{0}: Einkaufspreis {1} {2} aus Katalogartikel herangezogen",
								new object[] { KalkAGGrundl.Bezeichnung + " - " + KatEKP.Bestellnummer + " " + KatEKP.Bezeichnung1, (KatEKP.EVP / KatEKP.MengeProPreis).ToString("n2"), KatEKP.Währung == null ? Izbez : KatEKP.Währung.WKZ }) + "\r\n");

							KalkEKP.Lieferzeit = KalkulationLieferantenCache.GetLieferzeit(KatEKP.ID);
							KalkEKP.Lieferantenbezeichnung = KatEKP.Lieferant.FirmBez1;
							KalkEKP.KatalogartikelID = KatEKP.ID;
							// EK per catalogue price unit in client currency: EVP 60 with
							// PreisProKat 10 at rate 1.5 gives 60 / 15 = 4.
							KalkEKP.EK = KatEKP.EVP / (FaktorenEKP.PreisProKat * FaktorenEKP.WährungKat.FremdwährungsKurs);
							KalkAGGrundl.KalkFremdleistung.RabattID = TechRabatt.ID;
							KalkAGGrundl.KalkFremdleistung.FaktorZuPPSeinheit = FaktorenEKP.FaktorEkZuLagerKatZurBerechnung*FaktorenEKP.FaktorLagerZuPPS;
							FremdleistungGefunden = true;
						}
					}
				}

				//Wenn die AG keinen Lieferanten hat und kein Staffelrabatt gefunden werden konnte nehme den billigsten Artikel und deren EKP
				if (!FremdleistungGefunden)
				{
					// Stage three takes, among the articles of the dropped staffels that are
					// unblocked and have an EKP other than 0, the one with the lowest EKP per PPS
					// unit; with >=, a later article wins equal prices. Without any such article,
					// the step's own external-service article is used.
					List<int> Artikelliste = new List<int>();
                    Variante artguid = null;
                    Rabatt TechRabatt = null;
					foreach (Rabatt Tr in Rabatte.AussortiertePreiseMitFalscherMenge)
					{
						// Staffels without an article ID take the variant ID from their factor
						// info.
						int ArtikelID = Tr.ArtikelID == 0 ? Tr.ArtikelfaktorenInfo(false).VariantenID : Tr.ArtikelID;
						if (Artikelliste.Contains(ArtikelID ) == false && ArtikelID > 1)
						{
							Artikelliste.Add(ArtikelID);
							Variante Art = Variante.Load(ArtikelID);
							if (Art.BasisArtikel.Kalkulationssperre) continue;
							Art.BasisArtikel.CacheEKP = true;
							if (Art.EKP == 0) continue;
							if (artguid == null || artguid.EKP / (artguid.BasisArtikel.EKMenge * artguid.BasisArtikel.FaktorEkZuLagerZurBerechnung * artguid.BasisArtikel.FaktorLagerZuPPS) >= Art.EKP / (Art.BasisArtikel.EKMenge * Art.BasisArtikel.FaktorEkZuLagerZurBerechnung * Art.BasisArtikel.FaktorLagerZuPPS))
							{
								artguid = Art;
								TechRabatt = Tr;
							}
						}
					}
					if (artguid == null)
					{
						artguid = KalkAGGrundl.FLartikelLaden();
					}
					if (artguid != null)
					{
						// The message below reports the price from ErmittleEkp; EK is then set
						// again to the master-data EKP per EKMenge.
						ErmittleEkp(artguid.ID, KalkAGGrundl.Bezeichnung, KalkAGGrundl.MengeAGSoll / (artguid.BasisArtikel.FaktorEkZuLagerZurBerechnung*artguid.BasisArtikel.FaktorLagerZuPPS), KalkEKP, TechPos, Error_messages, true);
						Error_messages.Append(Sprachtools.Translate("Fremdleistung",null) + ": " + Sprachtools.Translate("{0}: EKP aus Artikelstamm {1} {2} herangezogen",
							new object[] { KalkAGGrundl.Bezeichnung + " - " + artguid.Bezeichnung, Math.Round(KalkEKP.EK, 2, MidpointRounding.AwayFromZero), Izbez }) + "\r\n");

						WertEinheit LiVoGes = artguid.VorlaufBestellung;
                        if (LiVoGes != null)
						{
							KalkEKP.Lieferzeit = LiVoGes;
						}
						if (artguid.BasisArtikel.Lieferant != null) KalkEKP.Lieferantenbezeichnung = artguid.BasisArtikel.Lieferant.FirmBez1;
						KalkEKP.EK = artguid.EKP / artguid.BasisArtikel.EKMenge;
						// RabattID becomes 0 when the article came from FLartikelLaden, so the
						// next run loads staffels by technology position again.
						KalkAGGrundl.KalkFremdleistung.RabattID = TechRabatt == null ? 0 : TechRabatt.ID;
						KalkAGGrundl.KalkFremdleistung.FaktorZuPPSeinheit = artguid.BasisArtikel.FaktorEkZuLagerZurBerechnung*artguid.BasisArtikel.FaktorLagerZuPPS;
						FremdleistungGefunden = true;
					}
				}

				if (!FremdleistungGefunden)
				{
					Error_messages.Append(Sprachtools.Translate("Fremdleistung",null) + " " + KalkAGGrundl.Bezeichnung + " - " + Sprachtools.Translate("kein geeigneter Lieferant gefunden",null) + "\r\n");
				}

				// Both records are saved, and the external-service record carries the chosen
				// RabattID and factor alongside the price.
				KalkEKP.KalkFLGrundlagenID = KalkAGGrundl.KalkFremdleistung.ID;
				KalkEKP.KalkMengenStaffelID = KMS.ID;
				KalkAGGrundl.KalkFremdleistung.Save();
				KalkEKP.Save();
				KMS.KalkEKPCollection.Add(KalkEKP);

            }
			#endregion
        }
        
		private static decimal KalkAG(KalkAGGrundlagen KalkAGGrundl, KalkMengenStaffel KMS, WertEinheit Losgroesse, WertEinheit OberMenge, Kalkulation Kalkulation, PPSUtils.KalkulationMatrix KM)
        {
            // Costs one step: setup and processing per resource, materials, assemblies, the
            // external service and the step's fixed costs. Each part's Kosten is written onto its
            // own object, which the category totals read later, and the step's sum is returned.
            // Prices come from the KalkEKP records saved by InitEKPs for this tier; an item
            // without one is priced at EK 0.
            decimal KostenUAG = 0m;

            #region Ressource
            foreach (KalkResGrundlagen KalkResGrundl in KalkAGGrundl.KalkRessourcen)
            {
                // A resource can be both a setup and a processing resource, in which case both
                // costs are added.
                if (KalkResGrundl.IsRüster)
                {
                    KalkResGrundl.KostenRüsten = KostenRessourceRüsten(KalkAGGrundl, KalkResGrundl, Kalkulation);
                    KostenUAG += KalkResGrundl.KostenRüsten;
                }
				if (KalkResGrundl.IsBearbeiter)
                {
					KalkResGrundl.KostenBearbeiten = KostenRessourceBearbeiten(KalkAGGrundl, KalkResGrundl, KalkAGGrundl.MengeAGSoll, Kalkulation);
                    KostenUAG += KalkResGrundl.KostenBearbeiten;

                    
                }
            }
            #endregion

            #region Material
           
            // A null Kalkulation counts as all cost types enabled.
            bool MaterialKalkulieren = Kalkulation == null || (Kalkulation != null && Kalkulation.MaterialKosten);

			foreach (KalkMatGrundlagen KalkMatGrundl in KalkAGGrundl.KalkMaterialien)
            {
                // EK and supplier are reset first, so values from an earlier run don't remain when
                // no KalkEKP exists.
                KalkMatGrundl.EK = 0;
				KalkMatGrundl.Lieferant = String.Empty;

                KalkEKP KalkEKP = KMS.KalkEKPCollection.FindEKByKalkMatGrundlagenID(KalkMatGrundl.ID);
                if (KalkEKP != null)
                {
                    KalkMatGrundl.Lieferant = KalkEKP.Lieferantenbezeichnung;
                }

                KalkMatGrundl.Kosten = 0;

                if (MaterialKalkulieren)
                {
                    if (KalkEKP != null)
                    {
                        KalkMatGrundl.EK = KalkEKP.EK;
						KalkMatGrundl.EKP = KalkEKP;
                    }

                    KalkMatGrundl.Kosten = KostenMaterial(KalkMatGrundl, KalkAGGrundl.MengeAGSoll, Losgroesse, OberMenge, Kalkulation);
                }
                KostenUAG += KalkMatGrundl.Kosten;
            }
            #endregion

            
            #region Baugruppen

            foreach (KalkBgGrundlagen KalkBaugruppe in KalkAGGrundl.KalkBaugruppen)
            {
                if (MaterialKalkulieren)
                {
                    // When material costs are off, the assembly's Kosten is not recomputed, and
                    // its current value is added as it is.
                    KalkBaugruppe.Kosten = KostenBaugruppe(KalkBaugruppe, KalkAGGrundl.MengeAGSoll, KMS, Losgroesse, OberMenge, Kalkulation, KM);
                }
                if (KalkBaugruppe.Baugruppenbezugsart == BaugruppenBezugsArt.Lagerentnahme)
                {
                    KalkEKP KalkEKP = KMS.KalkEKPCollection.FindEKByKalkBGGrundlagenID(KalkBaugruppe.ID);
                    if (KalkEKP != null)
                    {
                        KalkBaugruppe.Lieferant = KalkEKP.Lieferantenbezeichnung;
						KalkBaugruppe.EKP = KalkEKP;
                    }
                }
                KostenUAG += KalkBaugruppe.Kosten;
            }
            #endregion

			#region Fremdleistung
			if (Kalkulation == null || (Kalkulation != null && Kalkulation.FremdleistungsKosten))
			{
				if (KalkAGGrundl.KalkFremdleistung != null)
				{
					KalkAGGrundl.KalkFremdleistung.EK = 0.0m;
					KalkAGGrundl.KalkFremdleistung.Lieferant = String.Empty;

					KalkEKP KalkEKP = KMS.KalkEKPCollection.FindEKByKalkFLGrundlagenID(KalkAGGrundl.KalkFremdleistung.ID);
					if (KalkEKP != null)
					{
						KalkAGGrundl.KalkFremdleistung.EK = KalkEKP.EK;
						KalkAGGrundl.KalkFremdleistung.Lieferant = KalkEKP.Lieferantenbezeichnung;
						KalkAGGrundl.KalkFremdleistung.Lieferzeit = KalkEKP.Lieferzeit;
						KalkAGGrundl.KalkFremdleistung.EKP = KalkEKP;
					}
					// The minimum order value is a floor: a computed 80 with a MindestBestellwert
					// of 100 gives 100.
					KalkAGGrundl.KalkFremdleistung.Kosten = Math.Max(KostenFremdleistung(KalkAGGrundl.KalkFremdleistung, KalkAGGrundl.MengeAGSoll, Kalkulation),KalkEKP!=null?KalkEKP.MindestBestellwert:0);
					KostenUAG += KalkAGGrundl.KalkFremdleistung.Kosten;
				}
			}
			#endregion
            // Fixed costs are charged per operation: 12 operations at 2.50 add 30.
            KostenUAG += KalkAGGrundl.MengeAGSoll * KalkAGGrundl.FixeKosten;

            return KostenUAG;
        }

        private static decimal Kalkulieren(KalkMengenStaffel KMS, Kalkulation Kalkulation, PPSUtils.KalkulationMatrix KM)
        {
            // Sums the costs of all unblocked top-level steps that have a matrix node, setting
            // each step's target quantity from the node first. Planned assemblies are costed
            // inside KalkAG through KostenBaugruppe.
            decimal Kosten = 0m;

            KMS.MengeAb.ConvertTo(Kalkulation.Losgröße.AktEinheit);

            foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
            {
				if (!KalkAGGrundl.Kalkulationssperre)
				{
					PPSUtils.KalkNode Kn = KM.GetKalkNode(KalkAGGrundl.ID);
					if (Kn != null)
					{
						KalkAGGrundl.MengeAGSoll = Kn.Arbeitsgänge;
						KalkAGGrundl.Kosten = KalkAG(KalkAGGrundl, KMS, Kalkulation.Losgröße, KMS.MengeAb, Kalkulation, KM);
						Kosten += KalkAGGrundl.Kosten;
					}
				}
            }
            return Kosten;
        }
        
		public static bool KalkulierenOptional(KalkMengenStaffel KMS, Kalkulation Kalkulation, bool InitEKPs = false, PPSUtils.KalkulationMatrix KM = null, StringBuilder Error_messages = null, bool NurKosten = false)
        {
            // Clears the supplier cache before each run; callers that price several tiers in a row
            // can call KalkulierenOptionalMitCache directly to keep the cache.
            KalkulationLieferantenCache.ClearCache();
            return KalkulierenOptionalMitCache(KMS, Kalkulation, InitEKPs, KM, Error_messages, NurKosten);
        }


		public static bool KalkulierenOptionalMitCache(KalkMengenStaffel KMS, Kalkulation Kalkulation, bool InitEKPs, PPSUtils.KalkulationMatrix KM, StringBuilder Error_messages, bool NurKosten)
        {
            // Refreshed on every run because FindLieferantenKandidaten reads it.
            währMand = Mandant.Current.Währung;
            string Izbez = Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez;
            if (KM == null)
            {
                KM = new PPSUtils.KalkulationMatrix(Kalkulation);
            }
            try
            {
                // A false result stops the run before any price or cost is written. The message
                // distinguishes a technology without positions from a last step with output 0.
                // Exceptions thrown while computing quantities are caught here and their message
                // appended.
                if (!KM.BerechneMengen2(Kalkulation, KMS.MengeAb, Kalkulation.AusschussNachProduktionsmenge))
                {
                    if (Error_messages != null)
                    {
                        if (KM.NodeCount <= 0)
                        {
                            Error_messages.Append(Sprachtools.Translate("Die Technologie hat keine Positionen.",null) + "\r\n");
                        }
                        else if(KM.LetzteAusbringmenge0)
						{
							Error_messages.Append(Sprachtools.Translate("Die Ausbringmenge des letzten Arbeitsgangs ist 0.",null) + "\r\n");
						}
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                if (Error_messages != null)
                {
                    Error_messages.Append(e.Message);
                }
                return false;
            }
            
            if (InitEKPs)
            {
                
                // InitEKPsSub appends to the builder and tests its length, so one is created when
                // none was passed; its messages are then not returned to the caller.
                if (Error_messages == null) Error_messages = new StringBuilder();
                Kalkulator.InitEKPs(KMS, Kalkulation, KM, Kalkulation.GetPPSKalkulationsSchema(), Error_messages);
            }
            

            // Totals are reset, so disabled categories end at 0 instead of keeping values from an
            // earlier run.
            KMS.Selbstkosten = 0m;
            KMS.GesamtKostenMaterial = 0m;
            KMS.GesamtKostenLohn = 0m;
			KMS.GesamtKostenMaschine = 0m;
            KMS.GesamtKostenFremdleistung = 0m;

            KMS.Selbstkosten = Kalkulieren(KMS, Kalkulation, KM);
            if (Kalkulation.MaterialKosten)
			{
				KMS.GesamtKostenMaterial = MaterialGesamtKosten(Kalkulation);
			}
			if (Kalkulation.LohnKosten)
			{
				KMS.GesamtKostenLohn = LohnKostenGesamt(Kalkulation);
			}
			if (Kalkulation.MaschinenKosten)
			{
				KMS.GesamtKostenMaschine = MaschinenKostenGesamt(Kalkulation);
			}
			if (Kalkulation.FremdleistungsKosten)
			{
				KMS.GesamtKostenFremdleistung = FremdleistungKostenGesamt(Kalkulation);
			}
            
            // Costs outside the four categories, such as fixed step costs, are added without
            // surcharge. Example: Selbstkosten 1000 with material 600, wages 200, machines 100 and
            // external services 0 leaves 100; with 10 % on material only, the result is 660 + 200
            // + 100 + 100 = 1060.
            decimal RestKosten = KMS.Selbstkosten - (KMS.GesamtKostenMaterial + KMS.GesamtKostenLohn + KMS.GesamtKostenMaschine + KMS.GesamtKostenFremdleistung);
            KMS.SelbstkostenMitZuschlag = FaktorenAufschlagen(KMS, Kalkulation) + RestKosten;
            
			// Lead times are only recomputed during a pricing run, and only when enabled in the
			// PPS setup.
			if (InitEKPs && PPSEinrichtung.GetEinrichtung().Durchlaufzeit)
			{
				KMS.GesamtDurchlaufzeit = KM.BerechneDurchlaufzeit(false);
				KMS.DurchlaufzeitAnteilFL = KM.BerechneDurchlaufzeit(true);
				KMS.GesamtDurchlaufzeitNetto = KM.BerechneDurchlaufzeitNetto();
			}
			KMS.Save();
            return true;
        }

		private static decimal KostenBaugruppe(KalkBgGrundlagen KalkBGGrundl, decimal MengeAGSoll, KalkMengenStaffel KMS, WertEinheit Losgroesse, WertEinheit OberMenge, Kalkulation Kalkulation, PPSUtils.KalkulationMatrix KM)
        {
            // Costs one assembly of a step. A planned assembly is costed through its own steps,
            // each with a target count rounded up from the node's operations divided by the
            // assembly's lot size, e.g. 25 operations with lot size 10 give 3. A stock-withdrawal
            // assembly costs its catalogue quantity for the tier times the EK from its KalkEKP,
            // and assemblies with VariantenID 1 or lower cost 0. Any other reference type throws.
            decimal Kosten = 0m;

			WertEinheit MaterialMengeKalkMehr = MengeAGSoll * KalkBGGrundl.MengeVar + KalkBGGrundl.MengeFix;
			
			if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.GeplanteBaugruppe)
			{
				decimal MaterialMengeBeml = WertEinheit.Dividieren(MaterialMengeKalkMehr, KalkBGGrundl.Losgroesse);

				foreach (KalkAGGrundlagen KalkUAGGrundl in KalkBGGrundl.KalkArbeitsgänge)
				{
					if (!KalkUAGGrundl.Kalkulationssperre)
					{
						PPSUtils.KalkNode UKn = KM.GetKalkNode(KalkUAGGrundl.ID);
						if (UKn != null)
						{
							KalkUAGGrundl.MengeAGSoll = System.Math.Ceiling(UKn.Arbeitsgänge / KalkBGGrundl.Losgroesse.Wert);
							KalkUAGGrundl.Kosten = KalkAG(KalkUAGGrundl, KMS, KalkBGGrundl.Losgroesse, MaterialMengeKalkMehr, Kalkulation, KM);
							Kosten += KalkUAGGrundl.Kosten;
						}
					}
				}
			}
			else if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.Lagerentnahme)
			{
				KalkBGGrundl.EK = 0.0m;
				KalkEKP KalkEKP = KMS.KalkEKPCollection.FindEKByKalkBGGrundlagenID(KalkBGGrundl.ID);
				if (KalkEKP != null)
				{
					KalkBGGrundl.EK = KalkEKP.EK;
				}
				WertEinheit OAGM = new WertEinheit(0m, KalkBGGrundl.MengeVar.AktEinheit);
				// The quantity is looked up among the top-level steps only, matching the assembly
				// by its own ID and its step ID; without a match, OAGM stays 0.
				foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
				{
					if (!KalkAGGrundl.Kalkulationssperre)
					{
						foreach (KalkBgGrundlagen KalkBGGrundl1 in KalkAGGrundl.KalkBaugruppen)
						{
							if (KalkBGGrundl1.KalkAGGrundlagenID == KalkAGGrundl.ID && KalkBGGrundl1.ID == KalkBGGrundl.ID)
							{
								if (KalkBGGrundl.BaugruppenBezug == PPS.Enumerations.MatBgBezug.BezugAufAusbringgröße)
								{
									// With an output quantity of 0, the parent quantity OberMenge
									// is used instead.
									if (KalkAGGrundl.Ausbringmenge != 0)
									{
										OAGM = PPSUtils.KalkulationMatrix.BerechneMaterialMenge(KalkAGGrundl.Ausbringmenge, KalkBGGrundl.MengeVar, KalkBGGrundl.MengeFix, null);
									}
									else
									{
										OAGM = PPSUtils.KalkulationMatrix.BerechneMaterialMenge(OberMenge.Wert, KalkBGGrundl.MengeVar, KalkBGGrundl.MengeFix, null);
									}
								}
								else
								{
									OAGM = PPSUtils.KalkulationMatrix.BerechneMaterialMenge(KalkAGGrundl.MengeAGSoll, KalkBGGrundl.MengeVar, KalkBGGrundl.MengeFix, null);
								}
							}
						}
					}
				}
				if (KalkBGGrundl.VariantenID > 1)
				{
					// Catalogue quantity and unit are stored once when missing, before the tier
					// quantity is read from them.
					if (KalkBGGrundl.KatalogartikelEinheit == null) KalkBGGrundl.SaveKatalogartikelMengeUndEinheit(Kalkulation);
					Kosten = KalkBGGrundl.GetKatalogartikelMengeNachMengenstaffel(OAGM) * KalkBGGrundl.EK;
				}
			}
			else
				throw new ApplicationException(Sprachtools.Translate("Unbekannte Bezugsart einer Baugruppe!",null));
		   
			

			return Kosten;
        }

        
		private static decimal KostenFremdleistung(KalkFLGrundlagen KalkFLGrundl, decimal MengeAGSoll, Kalkulation Kalkulation)
        {
			// Cost of an external service: MengeAGSoll × EK / FaktorZuPPSeinheit, plus provided
			// items, fixed ones once and the others per operation. Example: 20 operations, EK 6
			// and factor 2 give 60; a fixed item of 15 and a per-operation item of 0.5 add 15 +
			// 10, for 85 in total. Any exception, such as one from a factor of 0, is shown in the
			// result window, and the cost becomes 0.
			try
			{
				bool FLKalkulieren = Kalkulation == null || (Kalkulation != null && Kalkulation.FremdleistungsKosten);
				if (KalkFLGrundl.Beistellungen != null)
				{
					decimal BSKosten = 0;
					foreach (BeistellartikelObjekt BAO in KalkFLGrundl.Beistellungen)
					{
						if (BAO.MengeFix) BSKosten += BAO.Kosten;
						else BSKosten += MengeAGSoll * BAO.Kosten;
					}
					return FLKalkulieren ? MengeAGSoll * (KalkFLGrundl.EK/KalkFLGrundl.FaktorZuPPSeinheit) + BSKosten : 0;
				}

				return FLKalkulieren ? MengeAGSoll * (KalkFLGrundl.EK / KalkFLGrundl.FaktorZuPPSeinheit) : 0;
			}
			catch (Exception e)
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Fehler bei der Fremdleistungskostenberechnung! {0}",new string[]{e.Message}), null, null, null, null, MessageOutput.ResultWindow);
				return 0;
			}
        }

        private static decimal KostenMaterial(KalkMatGrundlagen KalkMatGrundl, decimal MengeAGSoll, WertEinheit Losgroesse, WertEinheit OberMenge, Kalkulation Kalkulation)
        {
			// Cost of one material: its quantity is searched through the step tree, starting from
			// the top-level steps, and multiplied by the material's EK. Real articles use the
			// catalogue quantity for that quantity; direct articles use the PPS quantity.
			// Exceptions are shown in the result window and give 0.
			try
			{

				bool MaterialKalkulieren = Kalkulation == null || (Kalkulation != null && Kalkulation.MaterialKosten);
				WertEinheit MaterialFaktor = KalkMatGrundl.GetMaterialFaktorMitEinheit();

				WertEinheit GesamtMengePPS = new WertEinheit(0, KalkMatGrundl.MengeVar.AktEinheit);
				foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
				{
					if (!KalkAGGrundl.Kalkulationssperre)
					{
						KostenMaterialRekursiv(KalkMatGrundl, KalkAGGrundl, MaterialFaktor, ref GesamtMengePPS, OberMenge);
						// The search stops at the first step tree that yields a positive quantity.
						if (GesamtMengePPS.Wert > 0) break;
					}
				}
				if (KalkMatGrundl.VariantenID > 1)
				{
					if (KalkMatGrundl.KatalogartikelEinheit == null) KalkMatGrundl.SaveKatalogartikelMengeUndEinheit(Kalkulation);
					
					return  KalkMatGrundl.GetKatalogartikelMengeNachMengenstaffel(GesamtMengePPS) * KalkMatGrundl.EK;
				}
				
				return  GesamtMengePPS.Wert * KalkMatGrundl.EK;
			}
			catch (Exception e)
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Fehler bei der Materialkostenberechnung! {0}",new string[]{e.Message}), null, null, null, null, MessageOutput.ResultWindow);
				return 0;
			}
        }

		/// <summary>
		/// Gibt die Kosten zurück, man muss nur die Kag angeben bei der man beginnen will
		/// </summary>
        private static void KostenMaterialRekursiv(KalkMatGrundlagen KalkMatGrundl, KalkAGGrundlagen Kag, WertEinheit MaterialFaktor, ref WertEinheit GesamtMengePPS, WertEinheit OberMenge)
        {
            #region Material
            // Sets GesamtMengePPS through the ref parameter when this step holds the material,
            // matched by both step ID and material ID, and returns. Otherwise it descends into the
            // unblocked steps of planned assemblies and stops as soon as a positive quantity is
            // found. Output-based quantities fall back to OberMenge when the step's output is 0.
            foreach (KalkMatGrundlagen KalkMatGrundl1 in Kag.KalkMaterialien)
            {
                if (KalkMatGrundl1.KalkAGGrundlagenID == Kag.ID && KalkMatGrundl1.ID == KalkMatGrundl.ID)
                {
                    if (KalkMatGrundl.MaterialBezug == PPS.Enumerations.MatBgBezug.BezugAufAusbringgröße)
                    {
                        if (Kag.Ausbringmenge != 0)
                        {
                            GesamtMengePPS = PPSUtils.KalkulationMatrix.BerechneMaterialMenge(Kag.Ausbringmenge, KalkMatGrundl.MengeVar, KalkMatGrundl.MengeFix, MaterialFaktor);
                        }
                        else
                        {
                            GesamtMengePPS = PPSUtils.KalkulationMatrix.BerechneMaterialMenge(OberMenge.Wert, KalkMatGrundl.MengeVar, KalkMatGrundl.MengeFix, MaterialFaktor);
						}

                       
                    }
                    else
                    {
                       GesamtMengePPS = PPSUtils.KalkulationMatrix.BerechneMaterialMenge(Kag.MengeAGSoll, KalkMatGrundl.MengeVar, KalkMatGrundl.MengeFix, MaterialFaktor);
                    }
					return;
                }
            }
            #endregion

            #region Baugruppe
            foreach (KalkBgGrundlagen KalkBGGrundl in Kag.KalkBaugruppen)
            {
                if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.GeplanteBaugruppe)
                {
                    foreach (KalkAGGrundlagen KalkUAGGrundl in KalkBGGrundl.KalkArbeitsgänge)
                    {
						if (!KalkUAGGrundl.Kalkulationssperre)
						{
							KostenMaterialRekursiv(KalkMatGrundl, KalkUAGGrundl, MaterialFaktor, ref GesamtMengePPS, OberMenge);
							if (GesamtMengePPS.Wert > 0) return;
						}
                    }
                }
            }
            #endregion
        }

        private static decimal KostenRessourceBearbeiten(KalkAGGrundlagen KalkAGGrundl, KalkResGrundlagen KalkResGrundl, decimal MengeAGSoll, Kalkulation Kalkulation)
        {
			// Processing cost of one resource: operations times the per-operation time (converted
			// to unit 11) times KostenTS / 60, plus KostenFix. Example: 10 operations of 3 units
			// each with KostenTS 60 give 30 + KostenFix. Human resource types use the wage time
			// and the wage flag; machine, tool and machine-pool types use the machine time and the
			// machine flag. Unknown types throw, and the catch reports that and returns 0.
			try
			{
				decimal Lohn = MengeAGSoll * KalkAGGrundl.TSLohn.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;
				decimal Maschine = MengeAGSoll * KalkAGGrundl.TSMaschine.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;
				decimal TS = KalkResGrundl.KostenTS / 60;
				bool LohnKalkulieren = (Kalkulation == null || (Kalkulation != null && Kalkulation.LohnKosten));
				bool MaschinenKalkulieren = (Kalkulation == null || (Kalkulation != null && Kalkulation.MaschinenKosten));

				if (KalkResGrundl.RessourcenTyp == FapTyp.Arbeitskraft)
				{
					return LohnKalkulieren ? (TS * Lohn) + KalkResGrundl.KostenFix : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Maschine)
				{
					return MaschinenKalkulieren ? (TS * Maschine) + KalkResGrundl.KostenFix : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Werkzeug)
				{
					return MaschinenKalkulieren ? (TS * Maschine) + KalkResGrundl.KostenFix : 0; //hier werden auch die Maschinenkosten genommen mit Absicht
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Arbeitskraftpool)
				{
					return LohnKalkulieren ? (TS * Lohn) + KalkResGrundl.KostenFix : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Maschinenpool)
				{
					return MaschinenKalkulieren ? (TS * Maschine) + KalkResGrundl.KostenFix : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Arbeitskraftgruppe)
				{
					return LohnKalkulieren ? (TS * Lohn) + KalkResGrundl.KostenFix : 0;
				}

				throw new ApplicationException(Sprachtools.Translate("Unbekannter Ressourcentyp in der Rüstkostenberechnung!\r\n\r\n{0}",new string[]{KalkAGGrundl.Position}));
			}
			catch (Exception e)
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Fehler bei der Durchlaufkostenberechnung! {0}",new string[]{e.Message}), null, null, null, null, MessageOutput.ResultWindow);
				return 0;
			}
        }

        private static decimal KostenRessourceRüsten(KalkAGGrundlagen KalkAGGrundl, KalkResGrundlagen KalkResGrundl, Kalkulation Kalkulation)
        {
			// Setup cost of one resource: the step's setup time, converted to unit 11, times
			// KostenTA / 60. It is charged once per step rather than per operation, and without
			// fixed costs. Example: setup time 30 with KostenTA 120 gives 2 × 30 = 60. Flags and
			// type groups follow KostenRessourceBearbeiten.
			try
			{
				decimal Rüsten = (KalkAGGrundl.TA.Convert(EinheitenTabelle.GetEinheitByID(11))).Wert;
				decimal TA = (KalkResGrundl.KostenTA / 60);
				bool LohnKalkulieren = (Kalkulation == null || (Kalkulation != null && Kalkulation.LohnKosten));
				bool MaschinenKalkulieren = (Kalkulation == null || (Kalkulation != null && Kalkulation.MaschinenKosten));

				if (KalkResGrundl.RessourcenTyp == FapTyp.Arbeitskraft)
				{
					return LohnKalkulieren ? TA * Rüsten : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Maschine)
				{
					return MaschinenKalkulieren ? TA * Rüsten : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Werkzeug)
				{
					return MaschinenKalkulieren ? TA * Rüsten : 0; //hier auch die Maschinenkosten
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Arbeitskraftpool)
				{
					return LohnKalkulieren ? TA * Rüsten : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Maschinenpool)
				{
					return MaschinenKalkulieren ? TA * Rüsten : 0;
				}
				if (KalkResGrundl.RessourcenTyp == FapTyp.Arbeitskraftgruppe)
				{
					return LohnKalkulieren ? TA * Rüsten : 0;
				}

				throw new ApplicationException(Sprachtools.Translate("Unbekannter Ressourcentyp in der Rüstkostenberechnung!\r\n\r\n{0}",new string[]{KalkAGGrundl.Position}));
			}
			catch (Exception e)
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Fehler bei der Rüstkostenberechnung! {0}",new string[]{e.Message}), null, null, null, null, MessageOutput.ResultWindow);
				return 0;
			}
            
        }

        private static decimal LohnKostenGesamt(Kalkulation Kalkulation)
        {
            // Sums the setup and processing costs of human resources stored by KalkAG on unblocked
            // steps, recursing into planned assemblies.
            decimal Gesamt = 0.0m;
			if (Kalkulation.LohnKosten)
			{
				foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
				{
					if (!KalkAGGrundl.Kalkulationssperre) 
					Gesamt += LohnKostenPosition(KalkAGGrundl);
				}
			}
            return Gesamt;
			
		}
		
		private static decimal LohnKostenPosition(KalkAGGrundlagen KalkAGGrundl)
        {
            decimal Kosten = 0.0m;

            foreach (KalkResGrundlagen KalkResGrundl in KalkAGGrundl.KalkRessourcen)
            {
                // MaschinenKostenPosition uses the negated test, so every resource counts in
                // exactly one of the two totals.
                if (KalkResGrundl.RessourcenTyp.IsHumanRessource)
                {
                    Kosten += KalkResGrundl.KostenRüsten;
                    Kosten += KalkResGrundl.KostenBearbeiten;
                }
            }

            foreach (KalkBgGrundlagen KalkBGGrundl in KalkAGGrundl.KalkBaugruppen)
            {
                if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.GeplanteBaugruppe)
                {
					foreach (KalkAGGrundlagen KalkUAGGrundl in KalkBGGrundl.KalkArbeitsgänge)
					{
						if (!KalkUAGGrundl.Kalkulationssperre) 
						Kosten += LohnKostenPosition(KalkUAGGrundl);
					}
                }
            }
            return Kosten;
        }
        
		private static decimal MaschinenKostenGesamt(Kalkulation Kalkulation)
        {
			// Counterpart of LohnKostenGesamt for all non-human resources, tools included.
			decimal Gesamt = 0.0m;
			if (Kalkulation.MaschinenKosten)
			{
				foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
				{
					if (!KalkAGGrundl.Kalkulationssperre)
					Gesamt += MaschinenKostenPosition(KalkAGGrundl);
				}
			}
			return Gesamt;
        }
		
		private static decimal MaschinenKostenPosition(KalkAGGrundlagen KalkAGGrundl)
        {
			decimal TempKosten = 0.0m;
            foreach (KalkResGrundlagen KalkResGrundl in KalkAGGrundl.KalkRessourcen)
            {
                if (!KalkResGrundl.RessourcenTyp.IsHumanRessource)
				{
                    TempKosten += KalkResGrundl.KostenRüsten;
					TempKosten += KalkResGrundl.KostenBearbeiten;
                }
            }

            foreach (KalkBgGrundlagen KalkBGGrundl in KalkAGGrundl.KalkBaugruppen)
            {
                if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.GeplanteBaugruppe)
                {
                    foreach (KalkAGGrundlagen KalkUAGGrundl in KalkBGGrundl.KalkArbeitsgänge)
					{
						if (!KalkUAGGrundl.Kalkulationssperre) 
						TempKosten += MaschinenKostenPosition(KalkUAGGrundl);
					}
                }
            }
            return TempKosten;
        }

		private static decimal MaterialGesamtKosten(Kalkulation Kalkulation)
        {
            // Sums the material costs stored by KalkAG on unblocked top-level steps.
            decimal Kosten = 0.0m;
			if (Kalkulation.MaterialKosten)
			{
				foreach (KalkAGGrundlagen KalkAGGrundl in Kalkulation.KalkulationsGrundlagen)
				{
					if (!KalkAGGrundl.Kalkulationssperre)
					Kosten += MaterialKostenPosition(KalkAGGrundl);
				}
			}
			return Kosten;
        }

		private static decimal MaterialKostenPosition(KalkAGGrundlagen KalkAgGrundl)
        {
            decimal Kosten = 0.0m;

            #region Material
            foreach (KalkMatGrundlagen KalkMatGrundl in KalkAgGrundl.KalkMaterialien)
            {
                Kosten += KalkMatGrundl.Kosten;
            }
            #endregion

            #region Baugruppe
            foreach (KalkBgGrundlagen KalkBGGrundl in KalkAgGrundl.KalkBaugruppen)
            {
                // Stock-withdrawal assemblies count with their own Kosten. For planned assemblies,
                // only the materials of their steps are added, since their Kosten also include
                // wages, machines and external services.
                if (KalkBGGrundl.Baugruppenbezugsart == BaugruppenBezugsArt.Lagerentnahme)
                {
                    Kosten += KalkBGGrundl.Kosten;
                }
                else
                { 
                    foreach (KalkAGGrundlagen KalkUAGGrundl in KalkBGGrundl.KalkArbeitsgänge)
					{
						if (!KalkUAGGrundl.Kalkulationssperre)
						Kosten += MaterialKostenPosition(KalkUAGGrundl);
					}
                }
            }
            #endregion
            return Kosten;
        }
        
        #endregion

        #region Private

        public static decimal PPS2EKEinheit(Variante Artikel, WertEinheit MengePPS)
        {
            // Converts a PPS quantity into the article's EK unit. The result of ConvertTo isn't
            // used, so the conversion is expected to act on MengePPS, the object the caller passed
            // in.
            MengePPS.ConvertTo(Artikel.BasisArtikel.PPSEinheit);
            return Artikel.BasisArtikel.PpsEinheitZuEkEinheit(MengePPS.Wert);
		}

		public static decimal PPS2EKEinheitKatalogartikel(Variante Artikel, WertEinheit MengePPS, int Lieferantid, int KatalogartikelID, bool CheckCache)
		{
			// Works like PPS2EKEinheit, then scales the EK quantity into the catalogue unit: 10 EK
			// units with article factor 12 and catalogue factor 4 give 30. The catalogue entry is
			// found as in GetEinheitKatalogartikel; without a matching entry, the EK quantity is
			// returned unchanged.
			MengePPS.ConvertTo(Artikel.BasisArtikel.PPSEinheit);
			decimal ekp = Artikel.BasisArtikel.PpsEinheitZuEkEinheit(MengePPS.Wert);

			Lieferantenkatalog[] lks = new Lieferantenkatalog[1];

			if (CheckCache)
			{
				if (KatalogartikelID > 0)
				{
					lks[0] = KalkulationLieferantenCache.GetLieferantenkatalog(Artikel.ID, Lieferantid, KatalogartikelID);
				}
				else
				{
					lks = KalkulationLieferantenCache.GetLieferantenkatalog(Artikel.ID, Lieferantid);
				}
			}

			if (lks.Length > 0 && lks[0] != null)
			{
				ekp = ekp * Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung / lks[0].FaktorEkZuLagerZurBerechnung;
			}

			if (!CheckCache)
			{
				Lieferantenkatalog[] KATliekatartikel = Lieferantenkatalog.KatalogartikelFürArtikelLaden(Artikel.ID, Lieferantid);

				foreach (Lieferantenkatalog Lkat in KATliekatartikel)
				{
					if (KatalogartikelID != 0 && KatalogartikelID != Lkat.ID)
					{
						break;
					}

					ekp = ekp * Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung / KATliekatartikel[0].FaktorEkZuLagerZurBerechnung;
					break;
				}

			}
			return ekp;
		}

		#endregion

        #endregion
    }
}
