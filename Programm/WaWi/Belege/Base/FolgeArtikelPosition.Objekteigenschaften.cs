/*
 * Exposes the data of a follow-up document line that refers back to an order line
 * (BestellungsPosition). Most item, unit, flag and tax-reporting properties read from that order
 * line, which is fetched through the document's controller. Their setters either throw or ignore
 * the value, so those values stay tied to the order line. Accounts, tax key, representatives and
 * the linked position are loaded lazily from stored IDs, and the object and its ID are kept in
 * step. The document type (purchase, sales, return and so on) decides which accounts and tax keys
 * apply and how quantities count. Most getters reach through the beleg field, so it must be set
 * before they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using FiBuModul;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using OleDbParameter = DatabaseLibrary.Parameter;
using ProjektModul;
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WaWi.Belege.Base
{
	public partial class FolgeArtikelPosition : IArtikelPosition, ILagerplanung, IDisposable
	{
		/// <summary>
		/// Loads the cost account through the document's controller on the first read when
		/// kostenkontoID is valid, then returns the cached object. With an invalid ID it returns
		/// whatever is cached, possibly null.
		/// </summary>
		public virtual IKontoInterface FiBuKonto
		{
			get
			{
				if ((null == fibukonto) && DatensatzToolkit.IsValidID(kostenkontoID))
				{
					fibukonto = beleg.Belegcontroller.SachkontoLaden(kostenkontoID);
				}
				return fibukonto;
			}
			set
			{
				// Logs to the document history only when a non-null account differs by reference
				// from the current one. Assigning null is not logged, and GetNullSafeID clears the
				// stored ID.
				if (null != value && value != fibukonto)
				{
					beleg.History.LogPositionGeändert(Sprachtools.Translate("Artikelpositionskonto"), value.ToString());
				}
				fibukonto = value;
				kostenkontoID = DatensatzToolkit.GetNullSafeID(value);
			}
		}
		/// <summary>
		/// Purchase documents use the EK collective account and all others the VK one. The setter
		/// fills only the matching side and nulls the other. The other side's ID then becomes 0, so
		/// its getter will later fall back to the default account from the FiBu parameters.
		/// </summary>
		public virtual IKontoInterface Sammelkonto
		{
			get
			{
				if (!BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
				{
					return SammelkontoVK;
				}
				return SammelkontoEK;
			}
			set
			{
				if (value == null)
				{
					SammelkontoEK = null;
					SammelkontoVK = null;
				}
				else if (BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
				{
					SammelkontoEK = value;
					SammelkontoVK = null;
				}
				else
				{
					SammelkontoVK = value;
					SammelkontoEK = null;
				}
			}
		}
		/// <summary>
		/// An ID of 0 means no account was chosen. The getter then takes the payables account from
		/// the FiBu parameters and writes its ID back, so later reads and saves see a concrete ID.
		/// A non-zero ID is loaded through the controller, and an object that has no ID yet gets
		/// its ID filled in.
		/// </summary>
		public virtual IKontoInterface SammelkontoEK
		{
			get
			{
				if (null == sammelkontoEK)
				{
					if (sammelkontoEKID == 0)
					{
						sammelkontoEK = fibuParameter.Verbindlichkeitenkonto;
						sammelkontoEKID = sammelkontoEK.ID;
					}
					else
					{
						sammelkontoEK = beleg.Belegcontroller.SachkontoLaden(sammelkontoEKID);
					}
				}
				else if (sammelkontoEKID == 0)
				{
					sammelkontoEKID = sammelkontoEK.ID;
				}
				return sammelkontoEK;
			}
			set
			{
				// The object is stored first. Null resets the ID to 0 and returns before the
				// history entry, so clearing is never logged. Any non-null value is logged, even
				// if it is unchanged.
				sammelkontoEK = value;
				if (null == sammelkontoEK)
				{
					sammelkontoEKID = 0;
					return;
				}
				sammelkontoEKID = sammelkontoEK.ID;
				beleg.History.LogPositionGeändert(Sprachtools.Translate("ArtikelpositionssammelEKkonto"), value.ToString());
			}
		}
		/// <summary>
		/// Same pattern as the EK account, but the default when the ID is 0 is the receivables
		/// account.
		/// </summary>
		public virtual IKontoInterface SammelkontoVK
		{
			get
			{
				if (null == sammelkontoVK)
				{
					if (sammelkontoVKID == 0)
					{
						sammelkontoVK = fibuParameter.Forderungenkonto;
						sammelkontoVKID = sammelkontoVK.ID;
					}
					else
					{
						sammelkontoVK = beleg.Belegcontroller.SachkontoLaden(sammelkontoVKID);
					}
				}
				else if (sammelkontoVKID == 0)
				{
					sammelkontoVKID = sammelkontoVK.ID;
				}
				return sammelkontoVK;
			}
			set
			{
				sammelkontoVK = value;
				if (null == sammelkontoVK)
				{
					sammelkontoVKID = 0;
					return;
				}
				sammelkontoVKID = sammelkontoVK.ID;
				beleg.History.LogPositionGeändert(Sprachtools.Translate("ArtikelpositionssammelVKkonto"), value.ToString());
			}
		}
		/// <summary>
		/// A representative is constructed from vertreterID1 only when the ID is non-zero and
		/// nothing is cached yet. The setter updates the object and the ID only when
		/// DatensatzToolkit.Vergleich reports a difference.
		/// </summary>
		public virtual Vertreter Vertreter1
		{
			get
			{
				if (vertreter1 == null && vertreterID1 != 0)
				{
					vertreter1 = new Vertreter(user, vertreterID1);
				}
				return vertreter1;
			}
			set
			{
				if (!DatensatzToolkit.Vergleich(vertreter1, value))
				{
					vertreter1 = value;
					vertreterID1 = DatensatzToolkit.GetNullSafeID(vertreter1);
				}
			}
		}
		/// <summary>
		/// Same lazy loading and change check as the first representative, using the second ID.
		/// </summary>
		public virtual Vertreter Vertreter2
		{
			get
			{
				if (vertreter2 == null && vertreterID2 != 0)
				{
					vertreter2 = new Vertreter(user, vertreterID2);
				}
				return vertreter2;
			}
			set
			{
				if (!DatensatzToolkit.Vergleich(vertreter2, value))
				{
					vertreter2 = value;
					vertreterID2 = DatensatzToolkit.GetNullSafeID(vertreter2);
				}
			}
		}
		/// <summary>
		/// The unit always comes from the order line. Writing throws, so the follow-up line can
		/// never carry a different unit.
		/// </summary>
		public virtual WaWiEinheit WaWiEinheit
		{
			get
			{
				return BestellungsPosition.WaWiEinheit;
			}
			set
			{
				throw new NotSupportedException("FolgeArtikelPosition.set_WaWiEinheit");
			}
		}
		public virtual Variante Artikel
		{
			get
			{
				return BestellungsPosition.Artikel;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}
		/// <summary>
		/// Returns null when the order line has no item, so callers need not check Artikel first.
		/// </summary>
		public virtual Basisartikel BasisArtikel
		{
			get
			{
				if (null != Artikel)
				{
					return Artikel.BasisArtikel;
				}
				return null;
			}
		}
		public virtual Lieferantenkatalog Lieferantenartikel
		{
			get
			{
				return BestellungsPosition.Lieferantenartikel;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}
		public virtual WaWi.Artikel.Kundenkatalog.Kundenkatalog Kundenartikel
		{
			get
			{
				return BestellungsPosition.Kundenartikel;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}
		public virtual SerienNrVerw SerienNrVerw
		{
			get
			{
				return BestellungsPosition.SerienNrVerw;
			}
		}
		public virtual SerienNrVerw SerienNrVerwOhneArtikelLaden
		{
			get
			{
				return BestellungsPosition.SerienNrVerwOhneArtikelLaden;
			}
			set
			{
				serienNrVerwOhneArtikelLaden = value;
			}
		}
		public virtual ChargenNrVerw ChargenNrVerw
		{
			get
			{
				return BestellungsPosition.ChargenNrVerw;
			}
		}
		public virtual ChargenNrVerw ChargenNrVerwOhneArtikelLaden
		{
			get
			{
				return BestellungsPosition.ChargenNrVerwOhneArtikelLaden;
			}
			set
			{
				chargenNrVerwOhneArtikelLaden = value;
			}
		}
		public virtual ZeichnungsNrVerw ZeichnungsNrVerw
		{
			get
			{
				return BestellungsPosition.ZeichnungsNrVerw;
			}
		}
		/// <summary>
		/// Recomputed on every read from the document type, the order line's serial-number mode and
		/// its storage and picking-slip flags. The charge and drawing-number handling below follow
		/// the same scheme.
		/// </summary>
		public virtual SerialBehandlung SerialBehandlung
		{
			get
			{
				return Belege.GetSerialBehandlung(this.beleg.BelegTyp,
										   this.SerienNrVerw,
										   this.EinlagerungErzeugen,
										   this.RüstscheinErzeugen);
			}
		}
		public virtual ChargenBehandlung ChargenBehandlung
		{
			get
			{
				return Belege.GetChargenBehandlung(this.beleg.BelegTyp,
										     this.ChargenNrVerw,
										     this.EinlagerungErzeugen,
										     this.RüstscheinErzeugen);
			}
		}
		public virtual ZeichnungsnummerBehandlung ZeichnungsnummerBehandlung
		{
			get
			{
				return Belege.GetZeichnungsnummerBehandlung(this.beleg.BelegTyp,
													   this.ZeichnungsNrVerw,
													   this.EinlagerungErzeugen,
													   this.RüstscheinErzeugen);
			}
		}
		/// <summary>
		/// With a valid predecessor ID, the predecessor follow-up line is loaded from its document.
		/// Otherwise the order line itself counts as the predecessor.
		/// </summary>
		public virtual IArtikelPosition VorgängerPosition
		{
			get
			{
				if (DatensatzToolkit.IsValidID(vorgängerPositionID))
				{
					return beleg.Belegcontroller.Lade_FolgebelegArtikelPosition(vorgängerBelegID, vorgängerPositionID);
				}
				return BestellungsPosition;
			}
		}
		/// <summary>
		/// Kept on this position, unlike GaebHauptPos below, which always reads the order line and
		/// ignores writes.
		/// </summary>
		public IArtikelPosition GaebABRPos
		{
			get
			{
				return gaebABRPos;
			}
			set
			{
				gaebABRPos = value;
			}
		}
		public IPosition GaebHauptPos
		{
			get
			{
				return BestellungsPosition.GaebHauptPos;
			}
			set
			{
			}
		}
		public virtual IBeleg Beleg
		{
			get
			{
				// Lazy reload for a position whose document reference was lost. The order line
				// cannot be reached without a document, so the document is loaded standalone.
				if (null == beleg)
				{
					// The trace line marks that the document had to be reloaded.
					Trace.WriteLine("FolgeArtikelPosition.Beleg == null !!!", "><<°>");
					IBeleg hauptBeleg = null;
					if (null == hauptBeleg || null == hauptBeleg.Belegcontroller)
					{
						beleg = BelegController.BelegLaden(belegID, false);
						// Only the first position with the same ID is synced with this instance.
						// If none matches, the loaded document is still kept, but this instance is
						// not synced into it.
						foreach (IArtikelPosition iFolgePos in beleg.ArtikelPositionen)
						{
							FolgeArtikelPosition folgeAPos = iFolgePos as FolgeArtikelPosition;
							if (null != folgeAPos && folgeAPos.ID == ID)
							{
								((BelegBase) beleg).SyncPosition(this);
								break;
							}
						}
					}
					else
					{
						beleg = hauptBeleg.Belegcontroller.Lade_Beleg(belegID, false);
					}
				}
				return beleg;
			}
		}
		public virtual Projekt Projekt
		{
			get
			{
				return BestellungsPosition.Projekt;
			}
			set
			{
				// BestellungsPosition is read once into a local, because each read of it goes back
				// to the controller.
				BasisArtikelPosition quellPos = BestellungsPosition;
				if (!DatensatzToolkit.Vergleich(quellPos.Projekt, value))
				{
					// When the project changes, it is set on the order line's object and the
					// ProjektID column of the order line is written as well.
					quellPos.Projekt = value;
					Setze_BestellungsPosition(hauptBelegTable.ProjektID, value);
				}
			}
		}
		public virtual AlternativPosition AlternativPosition
		{
			get
			{
				return BestellungsPosition.AlternativPosition;
			}
			set
			{
			}
		}
		public virtual List<ArtikelObjekt> listPositionsCache
		{
			get
			{
				return list_PositionsCache;
			}
		}
		public virtual VerbrauchsobjektListe Verbrauchsliste
		{
			get
			{
				return verbrauchsliste;
			}
			set
			{
				verbrauchsliste = value;
			}
		}
		public SuperPosition GehörtZuSuperPosition
		{
			get
			{
				return superPosition;
			}
			set
			{
				superPosition = value;
			}
		}
		private List<Lagerplanung> LagerplanungsListe
		{
			get
			{
				// An empty list counts like a missing one, so an empty result is fetched again on
				// the next read.
				if (lagerPlanungen == null || 0 == lagerPlanungen.Count)
				{
					if (null == Stückliste)
					{
						string str = bestellungsPositionID.ToString() + "," + ID.ToString();
						if (vorgängerPositionID != 0)
						{
							str = str + ", " + vorgängerPositionID.ToString();
						}
						lagerPlanungen = Lagerplanung.GetLagerplanungen2(str, false);
					}
					else if (null == lagerPlanungen)
					{
						lagerPlanungen = new List<Lagerplanung>();
					}
				}
				return lagerPlanungen;
			}
		}
		public virtual Steuerschlüssel QStSchlüsselGewinn
		{
			get
			{
				return BestellungsPosition.QStSchlüsselGewinn;
			}
			set
			{
			}
		}
		public virtual Steuerschlüssel QStSchlüsselGwSt
		{
			get
			{
				return BestellungsPosition.QStSchlüsselGwSt;
			}
			set
			{
			}
		}
		public virtual Steuerschlüssel QStSchlüsselMwSt
		{
			get
			{
				return BestellungsPosition.QStSchlüsselMwSt;
			}
			set
			{
			}
		}
		/// <summary>
		/// Resolution order: the cached key, then a valid stSchlID through
		/// beleg.SteuerschlüsselTest. Otherwise purchase documents use the base item's EK key, or
		/// the document's first key when there is no item, and sales use the VK key. A result that
		/// is null, has ID 0, or is the FiBu null tax key is replaced by the current user's
		/// standard key. The resolved ID is stored back.
		/// </summary>
		public virtual Steuerschlüssel Steuerschlüssel
		{
			get
			{
				if (null == steuerschlüssel)
				{
					if (DatensatzToolkit.IsValidID(stSchlID))
					{
						steuerschlüssel = beleg.SteuerschlüsselTest(stSchlID);
					}
					else
					{
						if (BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
						{
							steuerschlüssel = null == Artikel ? beleg.Steuerschlüssel[0] : Artikel.BasisArtikel.SteuerschlüsselEK;
							if (null == steuerschlüssel || steuerschlüssel.ID == 0 || steuerschlüssel.ID == FiBuParameter.NullSteuerschlüssel.ID)
							{
								steuerschlüssel = Steuerschlüssel.GetStandardSchlüsselEK(User.Current);
							}
						}
						else
						{
							steuerschlüssel = null == Artikel ? beleg.Steuerschlüssel[0] : Artikel.BasisArtikel.SteuerschlüsselVK;
							if (null == steuerschlüssel || steuerschlüssel.ID == 0 || steuerschlüssel.ID == FiBuParameter.NullSteuerschlüssel.ID)
							{
								steuerschlüssel = Steuerschlüssel.GetStandardSchlüsselVK(User.Current);
							}
						}
						if (null != steuerschlüssel)
						{
							stSchlID = steuerschlüssel.ID;
						}
					}
				}
				return steuerschlüssel;
			}
			set
			{
				// The ID is updated before the comparison. History is written only for a non-null
				// key that differs by reference from the cached one.
				stSchlID = DatensatzToolkit.GetNullSafeID(value);
				if (null != value && value != steuerschlüssel)
				{
					beleg.History.LogPositionGeändert(Sprachtools.Translate("Artikelpositionssteuerschlüssel"), value.ToString());
				}
				steuerschlüssel = value;
			}
		}
		public virtual WertEinheit GewichtEinzel
		{
			get
			{
				return gewichtEinzel;
			}
			set
			{
				gewichtEinzel = value;
			}
		}
		public virtual WertEinheit GewichtGesamt
		{
			get
			{
				return gewichtGesamt;
			}
			set
			{
				gewichtGesamt = value;
			}
		}
		public virtual Lieferanschrift Lieferanschrift
		{
			get
			{
				// Computed by Lieferanschriftladen on every read. Writes are ignored.
				return Lieferanschriftladen();
			}
			set
			{
			}
		}
		public virtual ReadOnlyCollection<Lagerplanung> Lagerplanungen
		{
			get
			{
				// Return-order documents use this line's own storage plans, and all others use the
				// order line's plans.
				if (BelegTypen.IstRücknahmeauftrag(beleg.BelegTyp))
				{
					return LagerplanungsListe.AsReadOnly();
				}
				return BestellungsPosition.Lagerplanungen;
			}
		}
		public virtual ExportType StücklistenImportType
		{
			get
			{
				return BestellungsPosition.StücklistenImportType;
			}
			set
			{
			}
		}
		public virtual PositionsTyp PositionsTyp
		{
			get
			{
				return BestellungsPosition.PositionsTyp;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}
		public virtual PositionsTyp Positionstyp
		{
			get
			{
				return BestellungsPosition.PositionsTyp;
			}
		}
		public virtual LagerPlatz Ausgangslager
		{
			get
			{
				return ausgangslager;
			}
			set
			{
				ausgangslager = value;
			}
		}
		public virtual LagerPlatz ZielLager
		{
			get
			{
				return zielLager;
			}
			set
			{
				zielLager = value;
			}
		}
		public virtual VDAverwendungsschlüssel VDAverwSchl
		{
			get
			{
				return BestellungsPosition.VDAverwSchl;
			}
			set
			{
			}
		}
		public virtual BasisArtikelPosition BestellungsPosition
		{
			get
			{
				// An invalid order-line ID yields null. If the order document's ID is known, the
				// line is loaded directly from it. The property keeps no reference of its own, so
				// every delegating property repeats this lookup.
				if (DatensatzToolkit.IsValidID(bestellungsPositionID))
				{
					if (DatensatzToolkit.IsValidID(bestellungID))
					{
						return beleg.Belegcontroller.Lade_HauptbelegArtikelPosition(bestellungID, bestellungsPositionID);
					}
					// Without a document ID, the line is found by position ID alone. Its document
					// is registered as a main document on this document, its document-dependent
					// values are loaded, and bestellungID is remembered so later reads take the
					// direct path.
					BasisArtikelPosition postions = beleg.Belegcontroller.Lade_HauptbelegArtikelPosition(bestellungsPositionID);
					if (null != postions)
					{
						((BelegBase) beleg).AddHauptBeleg(postions.BelegID);
						postions.BelegAbhängigeWerteLaden(beleg);
						bestellungID = postions.BelegID;
						return postions;
					}
				}
				return null;
			}
		}
		public virtual FolgeArtikelPosition VerknuepfteFolgeArtikelPosition
		{
			get
			{
				// Built through the Beleg property, which may reload the document, and only when a
				// non-zero ID is stored and nothing is cached.
				if (verknuepfteFolgeArtikelPosition == null && verknuepfteFolgeArtikelPositionID != 0)
				{
					verknuepfteFolgeArtikelPosition = new FolgeArtikelPosition(Beleg, verknuepfteFolgeArtikelPositionID);
				}
				return verknuepfteFolgeArtikelPosition;
			}
			set
			{
				verknuepfteFolgeArtikelPosition = value;
				// The ID follows the object. Null gives the null-safe ID.
				verknuepfteFolgeArtikelPositionID = DatensatzToolkit.GetNullSafeID(verknuepfteFolgeArtikelPosition);
			}
		}
		public virtual IArtikelPosition VerknuepftePosition
		{
			get
			{
				return VerknuepfteFolgeArtikelPosition;
			}
		}
		public SuperPosTagEnum SuperPosTag
		{
			get
			{
				return superPosTag;
			}
			set
			{
				superPosTag = value;
			}
		}
		public virtual byte TeilsummenZugehörigkeit
		{
			get
			{
				return BestellungsPosition.TeilsummenZugehörigkeit;
			}
			set
			{
				// Unlike most delegated values, this one is written through to the order line.
				BestellungsPosition.TeilsummenZugehörigkeit = value;
			}
		}
		public virtual decimal ÜberführbareMenge
		{
			get
			{
				// The quantity still open for transfer. For example, menge 10 with 4 called off
				// gives 6. In the cases where AbgerufeneMenge reports the full quantity, the
				// result is 0.
				return menge - AbgerufeneMenge;
			}
		}
		public virtual bool BeistellungOhneHilfslagerVerkauf
		{
			get
			{
				return BestellungsPosition.BeistellungOhneHilfslagerVerkauf;
			}
			set
			{
			}
		}
		public virtual bool BelegGeladen
		{
			get
			{
				return (null != beleg);
			}
		}
		public virtual bool bEkVkEinheitenUnterschiedlich
		{
			get
			{
				// Only purchase documents with an item and a base item can report different units.
				// Sales documents or a missing document give false.
				if (Artikel != null && beleg != null)
				{
					Basisartikel ba = this.Artikel.BasisArtikel;
					if (ba != null && BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
					{
						Lieferantenkatalog lieferantenartikel = Lieferantenartikel;
						if (lieferantenartikel != null)
						{
							// With a supplier catalog item, its unit is compared to the base
							// item's sales unit. Otherwise the base item's purchase and sales
							// units are compared, both by reference.
							return lieferantenartikel.WaWiEinheit != ba.VkEinheit;
						}
						return ba.EkEinheit != ba.VkEinheit;
					}
				}
				return false;
			}
		}
		public virtual bool Bestandsführung
		{
			get
			{
				return BestellungsPosition.Bestandsführung;
			}
			set
			{
			}
		}
		public virtual bool bFaktorLagerZuEk
		{
			get
			{
				return BestellungsPosition.bFaktorLagerZuEk;
			}
			set
			{
			}
		}
		public virtual bool bLieferantenartikelMitBasisartikelVerkauf
		{
			get
			{
				return beleg != null && BelegTypen.IstVerkaufbeleg(beleg.BelegTyp) && BasisArtikel != null && Lieferantenartikel != null;
			}
		}
		public virtual bool bVerkaufseinheitAusgewählt
		{
			get
			{
				// Compares by ID whether the line's unit is the sales unit, given that the units
				// differ.
				return bEkVkEinheitenUnterschiedlich && WaWiEinheit.ID == BasisArtikel.VkEinheit.ID;
			}
		}
		public virtual bool Deleted
		{
			get
			{
				return deleted;
			}
			set
			{
				deleted = value;
			}
		}
		public virtual bool Direktlieferung
		{
			get
			{
				return BestellungsPosition.Direktlieferung;
			}
			set
			{
			}
		}
		public virtual bool Einkaufbedarfsliste
		{
			get
			{
				return BestellungsPosition.Einkaufbedarfsliste;
			}
			set
			{
			}
		}
		public virtual bool EinkaufKonsignation
		{
			get
			{
				return BestellungsPosition.EinkaufKonsignation;
			}
			set
			{
			}
		}
		public virtual bool Einlagerung
		{
			get
			{
				// The global setup flag, as opposed to EinlagerungErzeugen below, which reads the
				// order line.
				return WawiEinrichtung.EinlagerungErzeugen;
			}
		}
		// abhängig von WirdGelöscht
		private bool einlagerung_Erzeugen
		{
			get
			{
				// During deletion only the order line's flag counts. Otherwise the global setup
				// flag can also switch storage creation on.
				return wirdGelöscht ? EinlagerungErzeugen : EinlagerungErzeugen || WawiEinrichtung.EinlagerungErzeugen;
			}
		}
		public virtual bool EinlagerungErzeugen
		{
			get
			{
				return BestellungsPosition.EinlagerungErzeugen;
			}
		}
		public bool ExistiertSRE
		{
			get
			{
				return existiertTSROderSRE;
			}
			set
			{
				existiertTSROderSRE = value;
			}
		}
		public bool Folgeartikel { get; set; }
		public bool FolgePositionsTypIstRechnung
		{
			get
			{
				BelegTyp belegTyp = beleg.BelegTyp;
				// Purchase: a demand request, an order without consignment, or an inquiry without
				// storage creation. Sales: a delivery note, or a sales order without consignment.
				// Reads the beleg field, so the document must be loaded.
				if ((BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) && (belegTyp == BelegTyp.Bedarfsanfrage || (belegTyp == BelegTyp.Bestellung && !EinkaufKonsignation) || (belegTyp == BelegTyp.Anfrage && !EinlagerungErzeugen))) ||
					(BelegTypen.IstVerkaufbeleg(beleg.BelegTyp) && (belegTyp == BelegTyp.Lieferschein || (belegTyp == BelegTyp.Auftrag && !VerkaufKonsignation))))
				{
					return true;
				}
				return false;
			}
		}
		public virtual bool HatFolgeposition
		{
			get
			{
				BelegTyp belegTyp = Beleg.BelegTyp;

				// The first test: some quantity was called off or returned, or invoiced on a line
				// that is not a stock movement, on a document that is not an invoice, credit note
				// or proforma.
				bool return1 = (abgerufeneMenge != 0m || retoureMenge != 0m || (inRechnung != 0m && PositionsTyp != PositionsTyp.Lagerbewegung)) && (!BelegTypen.IstRechnungsbeleg(belegTyp) && !BelegTypen.IstGutschriftbeleg(belegTyp) && !BelegTypen.IstProformarechnung(belegTyp));
				// Only when the first test holds and some quantity was invoiced does a database
				// query decide the result. For example, inRechnung 5 on a sales order leads to the
				// lookup.
				if (!return1 || inRechnung == 0m)
				{
					return return1;
				}
				// True when any purchase position names this ID as its predecessor.
				return dbConn.getScalar(string.Format("SELECT EinkaufArtikelPositionenID FROM einkaufartikelpositionen WHERE VorgaengerPositionID={0} LIMIT 1", id)) != null;
			}
		}
		public virtual bool IstDirektartikel
		{
			get
			{
				return BestellungsPosition.IstDirektartikel;
			}
		}
		public virtual bool IstFix
		{
			get
			{
				return BestellungsPosition.IstFix;
			}
			set
			{
			}
		}
		public virtual bool IstRetourePos
		{
			get
			{
				return istRetourePos;
			}
			set
			{
				istRetourePos = value;
			}
		}
		public virtual bool IstSuperPosition
		{
			get
			{
				return false;
			}
		}
		public virtual bool KonditionsArtikel
		{
			get
			{
				return BestellungsPosition.KonditionsArtikel;
			}
			set
			{
			}
		}
		public virtual bool Lagerbebucht
		{
			get
			{
				return lagerbebucht;
			}
			set
			{
				lagerbebucht = value;
			}
		}
		private bool lebenslauf_Erzeugen
		{
			get
			{
				return false;
			}
		}
		public virtual bool LebenslaufErzeugen
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
		public virtual bool Markiert
		{
			get
			{
				return markiert;
			}
			set
			{
				markiert = value;
			}
		}
		public bool NichtEnthalten
		{
			get
			{
				return nichtEnthalten;
			}
			set
			{
				nichtEnthalten = value;
			}
		}
		public bool Nummernpflicht
		{
			get
			{
				// True when any of the serial, charge or drawing-number modes is something other
				// than Keine.
				if (ChargenNrVerw == ChargenNrVerw.Keine && SerienNrVerw == SerienNrVerw.Keine)
				{
					return ZeichnungsNrVerw != ZeichnungsNrVerw.Keine;
				}
				return true;
			}
		}
		public virtual bool Nummernverwaltung
		{
			get
			{
				// True when any of the three modes is LagerPlusVerkauf.
				if (SerienNrVerw != SerienNrVerw.LagerPlusVerkauf && ChargenNrVerw != ChargenNrVerw.LagerPlusVerkauf)
				{
					return ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf;
				}
				return true;
			}
		}
		/// <summary>
		/// Static, so the flag is shared by every instance.
		/// </summary>
		public static bool Only4Import_0_Menge_zulassen
		{
			get
			{
				return only4Import_0_Menge_zulassen;
			}
			set
			{
				only4Import_0_Menge_zulassen = value;
			}
		}
		public static bool Only4Import_Ignore_ProformaMenge
		{
			get
			{
				return only4Import_Ignore_ProformaMenge;
			}
			set
			{
				only4Import_Ignore_ProformaMenge = value;
			}
		}
		public virtual bool PositionsCache
		{
			get
			{
				return positionsCache;
			}
			set
			{
				positionsCache = value;
			}
		}
		public virtual bool PositionReservieren
		{
			get
			{
				return BestellungsPosition.PositionReservieren;
			}
			set
			{
			}
		}
		public bool RechnungVollständig
		{
			get
			{
				// Exact decimal equality. For example, menge 10 with 9.5 invoiced gives false, and
				// so does an invoiced quantity above menge.
				return Menge == InRechnung;
			}
		}
		public virtual bool RohstoffpreisAbfragen
		{
			get
			{
				return rohstoffpreisAbfragen;
			}
			set
			{
				rohstoffpreisAbfragen = value;
			}
		}
		public virtual bool Provisionierbar
		{
			get
			{
				return BestellungsPosition.Provisionierbar;
			}
			set
			{
			}
		}
		public virtual bool RechnungsrestGeändert
		{
			get
			{
				return rechnungsrestGeändert;
			}
			set
			{
				rechnungsrestGeändert = value;
			}
		}
		public virtual bool Rüstschein
		{
			get
			{
				return WawiEinrichtung.RüstscheinErzeugen;
			}
		}
		public virtual bool RüstscheinErzeugen
		{
			get
			{
				return BestellungsPosition.RüstscheinErzeugen;
			}
		}
		// abhängig von WirdGelöscht
		private bool RüstscheinErzeugenEx
		{
			get
			{
				// Same rule as einlagerung_Erzeugen, applied to picking slips.
				return wirdGelöscht ? RüstscheinErzeugen : RüstscheinErzeugen || WawiEinrichtung.RüstscheinErzeugen;
			}
		}
		public virtual bool Skontierbar
		{
			get
			{
				return BestellungsPosition.Skontierbar;
			}
			set
			{
			}
		}
		public virtual bool TeilabrufZulässig
		{
			get
			{
				return BestellungsPosition.TeilabrufZulässig;
			}
		}
		public virtual bool VerkaufKonsignation
		{
			get
			{
				return BestellungsPosition.VerkaufKonsignation;
			}
			set
			{
			}
		}
		public virtual bool WirdGelöscht
		{
			get
			{
				return wirdGelöscht;
			}
		}
		public virtual decimal Ab2ReMenge
		{
			get
			{
				return ab2reMenge;
			}
			set
			{
				ab2reMenge = value;
			}
		}
		public virtual decimal AbgerufeneMenge
		{
			get
			{
				// Without a document, the default BelegTyp is used for the checks below.
				BelegTyp belegtyp = ((beleg == null) ? default(BelegTyp) : beleg.BelegTyp);
				// Three cases report the full quantity as called off. A provision line on a sales
				// order. A provision line without helper-store sales, on a return without storage
				// creation or on a RücknahmeauftragHB. A stock movement on an order, or on an
				// inquiry whose einlagerung_Erzeugen is false.
				if ((BestellungsPosition.PositionsTyp == PositionsTyp.Beistellung && belegtyp == BelegTyp.Auftrag)
					|| (BestellungsPosition.PositionsTyp == PositionsTyp.Beistellung && BeistellungOhneHilfslagerVerkauf && ((belegtyp == BelegTyp.Retoure && !EinlagerungErzeugen) || belegtyp == BelegTyp.RücknahmeauftragHB))
					|| (BestellungsPosition.PositionsTyp == PositionsTyp.Lagerbewegung && (belegtyp == BelegTyp.Bestellung || (belegtyp == BelegTyp.Anfrage && !einlagerung_Erzeugen))))
				{
					return menge;
				}
				return abgerufeneMenge;
			}
			set
			{
				// Stored unconditionally, so in the cases above the getter reports menge instead
				// of the stored value.
				abgerufeneMenge = value;
			}
		}
		public virtual decimal Abschlagsmenge
		{
			get
			{
				return abschlagMenge;
			}
			set
			{
				abschlagMenge = value;
			}
		}
		public virtual decimal Abschlagswert
		{
			get
			{
				decimal retParam = abschlagswert;
				if (beleg.IstAbschlagsrechnung)
				{
					// For down-payment invoices, the value is derived from the total price. For
					// example, 200 with a 10% document discount and a 5% energy surcharge gives
					// 200 × 0.9 × 1.05 = 189. Any stored value is then not used.
					retParam = GesamtPreis * (1 - beleg.BelegRabatt / 100) * (1 + beleg.EnergiekostenZuschlag / 100);
				}
				return retParam;
			}
			set
			{
				abschlagswert = value;
			}
		}
		/// <summary>
		/// A write-only property whose value is ignored.
		/// </summary>
		public virtual decimal EinheitUmrechnungsFaktor
		{
			set
			{
			}
		}
	}
}
