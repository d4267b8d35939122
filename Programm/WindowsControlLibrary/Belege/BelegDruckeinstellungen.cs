/*
 * Defines print options for documents as bit flags on an EnumWrapper subclass. Each named option
 * other than KeineAnsicht holds a single power-of-two ID, so several options combine into one
 * Int32 mask through the implicit conversions, and IsFlagSet tests a mask for bits. Labels depend
 * on the document type: BelegSpezifischeBezeichnungIntern walks an ordered chain of rules that
 * returns a relabelled text, the plain label, or null when the option does not apply.
 * BelegSpezifischeBezeichnung and BelegDruckeinstellungenMitBelegSpezifischeBezeichnung both build
 * on that chain; the latter adds a few overrides and wraps the result in a new instance with the
 * same ID.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using CallaTia;
using CallaTia.Basis;
namespace WindowsControlLibrary.Belege
{
	public class BelegDruckeinstellungen : EnumWrapper
	{
		/// <summary>
		/// Each label is computed by Translate() once, when the static fields are first
		/// initialized, not on each access. The IDs run as single bits up to 536870912 (2^29),
		/// which still fits in a positive Int32.
		/// </summary>
		public static readonly BelegDruckeinstellungen OhnePreise = new BelegDruckeinstellungen((1), "Ohne Preise".Translate());
		public static readonly BelegDruckeinstellungen InBelegwährungDrucken = new BelegDruckeinstellungen((2), "In Belegwährung drucken".Translate());
		/// <summary>
		/// The ID is 8 (4 + 4), so no option here holds the value 4.
		/// </summary>
		public static readonly BelegDruckeinstellungen AuftragsadresseAnzeigen = new BelegDruckeinstellungen((4 + 4), "Auftragsadresse".Translate()); 
		/// <summary>
		/// Uses the four-argument constructor to pass the untranslated text to the base as
		/// GenericName, next to the translated label; every other option leaves GenericName null.
		/// </summary>
		public static readonly BelegDruckeinstellungen ManuellePositionsnummern = new BelegDruckeinstellungen((16), "Alternative Pos.-Nummern".Translate(), true, "Alternative Pos.-Nummern"); 
		public static readonly BelegDruckeinstellungen EndgültigerDruck = new BelegDruckeinstellungen((32), "Endgültiger Druck".Translate());
		public static readonly BelegDruckeinstellungen MinikopfAufFolgeseiten = new BelegDruckeinstellungen((64), "Auf Folgeseiten kein Kopf".Translate());
		public static readonly BelegDruckeinstellungen Gesamtgewicht = new BelegDruckeinstellungen((128), "Gesamtgewicht".Translate());
		public static readonly BelegDruckeinstellungen Lieferantennummer = new BelegDruckeinstellungen((256), "Lieferantennummer".Translate());
		public static readonly BelegDruckeinstellungen Belegnummer2 = new BelegDruckeinstellungen((512), "Belegnummer 2".Translate());
		public static readonly BelegDruckeinstellungen BelegNr2 = new BelegDruckeinstellungen((1024), "Kundenauftr. Nr. für RE/LS".Translate());
		public static readonly BelegDruckeinstellungen GAEB_Historie = new BelegDruckeinstellungen((2048), "GAEB Historie pro Positionen".Translate());
		public static readonly BelegDruckeinstellungen Belegnummer2Alternativ = new BelegDruckeinstellungen((4096), "Belegnummer 2 Alternativ".Translate());
		public static readonly BelegDruckeinstellungen LeistungsempfängerDrucken = new BelegDruckeinstellungen((8192), "Leistungsempfänger drucken".Translate());
		public static readonly BelegDruckeinstellungen Warerest_lt_Abrufvertrag = new BelegDruckeinstellungen((16384), "Warenrest laut Abrufvertrag".Translate());
		public static readonly BelegDruckeinstellungen FA_Bemerkung = new BelegDruckeinstellungen((32768), "Bemerkung aus FA".Translate());
		public static readonly BelegDruckeinstellungen Rechnungsadresse = new BelegDruckeinstellungen((65536), "Rechnungsadresse".Translate());
		public static readonly BelegDruckeinstellungen Liefertermine_in_KW = new BelegDruckeinstellungen((131072), "Liefertermine in KW".Translate());
		public static readonly BelegDruckeinstellungen Rohs = new BelegDruckeinstellungen((262144), "Konformität".Translate());
		public static readonly BelegDruckeinstellungen Nachtragsangebot = new BelegDruckeinstellungen((524288), "Nachtragsangebot".Translate());
		public static readonly BelegDruckeinstellungen LagerDrucken = new BelegDruckeinstellungen((1048576), "Lager drucken".Translate());
		public static readonly BelegDruckeinstellungen Belastungsanzeige = new BelegDruckeinstellungen((2097152), "Belastungsanzeige".Translate());
		public static readonly BelegDruckeinstellungen Rechnungskorrektur = new BelegDruckeinstellungen((4194304), "Rechnungskorrektur".Translate());
		public static readonly BelegDruckeinstellungen Rabattierte_Preise = new BelegDruckeinstellungen((8388608), "Rabattierte Preise".Translate());
		public static readonly BelegDruckeinstellungen GAEB_Kumuliert = new BelegDruckeinstellungen((16777216), "GAEB Kumulierte ABR".Translate());
		public static readonly BelegDruckeinstellungen GAEB_Kumuliert_Splittung = new BelegDruckeinstellungen((33554432), "GAEB Kum. gesplit. ABR".Translate());
		public static readonly BelegDruckeinstellungen Drucke_Unterdrückte_Artikel = new BelegDruckeinstellungen((67108864), "Unterdrückte Artikel drucken".Translate());
		public static readonly BelegDruckeinstellungen Positionen_Kumuliert = new BelegDruckeinstellungen((134217728), "Belegpositionen zusammenfassen".Translate());
		public static readonly BelegDruckeinstellungen Text_Ohne_Position = new BelegDruckeinstellungen((268435456), "Texte ohne Positionsnummer drucken".Translate());
		public static readonly BelegDruckeinstellungen Werkszeugnis = new BelegDruckeinstellungen((536870912), "Werkszeugnis".Translate());
		/// <summary>
		/// Keine Option gesetzt (leere Maske 0): Startwert der Belegtyp-Druckparameter, nicht in der Optionsliste (AutoAdd false).
		/// </summary>
		public static readonly BelegDruckeinstellungen KeineAnsicht = new BelegDruckeinstellungen((0), "Keine Ansicht".Translate(), false);
		#region Konstruktoren
		/// <summary>
		/// Chains to the full constructor with AutoAdd true. Both constructors are private, so
		/// instances come only from this class's fields, the Int32 conversion and the relabelling
		/// method.
		/// </summary>
		private BelegDruckeinstellungen(Int32 ID, string Bez) : this(ID, Bez, true)
		{
		}
		private BelegDruckeinstellungen(Int32 ID, string Bez, bool AutoAdd, string GenericName = null) : base(ID, Bez, AutoAdd, GenericName)
		{
		}
		#endregion
		#region Statische Member
		public static new BelegDruckeinstellungen GetByID(Int32 Val)
		{
			return (BelegDruckeinstellungen)EnumWrapper.GetByID(typeof(BelegDruckeinstellungen), Val);
		}
		public static new BelegDruckeinstellungen[] GetValues()
		{
			return (BelegDruckeinstellungen[])EnumWrapper.GetValues(typeof(BelegDruckeinstellungen));
		}
		/// <summary>
		/// Yields the ID, and 0 for a null reference, so a missing option acts as the empty mask.
		/// </summary>
		public static implicit operator Int32(BelegDruckeinstellungen A)
		{
			return A?.ID ?? 0;
		}
		/// <summary>
		/// Wraps any Int32, such as a mask ORed from several options, in a new instance labelled
		/// "combined" with AutoAdd false; e.g. OhnePreise | EndgültigerDruck gives 1 + 32 = 33.
		/// </summary>
		public static implicit operator BelegDruckeinstellungen(Int32 A)
		{
			return new BelegDruckeinstellungen(A, "combined", false);
		}
		/// <summary>
		/// Returns a new instance with Original's ID and a label fitted to Belegtyp, or null when
		/// the option does not apply to that type. Typschlüssel is passed on to the rule chain,
		/// where only the Positionen_Kumuliert rule reads it.
		/// </summary>
		public static BelegDruckeinstellungen BelegDruckeinstellungenMitBelegSpezifischeBezeichnung(BelegDruckeinstellungen Original, BelegTyp Belegtyp, TypSchlüssel Typschlüssel = TypSchlüssel.Standard)
		{
			var Bezeichnung = Original.BelegSpezifischeBezeichnungIntern(Belegtyp, Typschlüssel);

			// These overrides run after the rule chain and replace its result whatever it was. For
			// example, Belegnummer2 on Bestellung gets "Ref. Lieferant" from the chain, and that
			// text is replaced here.
			if (Belegtyp == BelegTyp.Bestellung && Original == BelegDruckeinstellungen.Belegnummer2)
			{
				Bezeichnung = "Ref. als Lief.-AN-Nr.".Translate();
			}
			if (Belegtyp == BelegTyp.Angebot && Original == BelegDruckeinstellungen.Nachtragsangebot)
			{
				Bezeichnung = "Nachtragsangebot".Translate();
			}
			if (Belegtyp == BelegTyp.Warenrückgabe && Original == BelegDruckeinstellungen.Belastungsanzeige)
			{
				Bezeichnung = "Belastungsanzeige".Translate();
			}
			if (Belegtyp == BelegTyp.GutschriftEK || Belegtyp == BelegTyp.GutschriftVK)
			{
				if (Original == BelegDruckeinstellungen.Rechnungskorrektur)
				{
					Bezeichnung = "Rechnungskorrektur".Translate();
				}
			}
			if (Bezeichnung == null)
			{
				return null;
			}
			else
			{
				// AutoAdd is false and Original's ID is kept, so flag tests with the new instance
				// match those with Original.
				return new BelegDruckeinstellungen(Original.ID, Bezeichnung, false);
			}
		}

		#endregion
		#region Member
		/// <summary>
		/// Runs the rule chain with TypSchlüssel.Standard and applies none of the overrides of the
		/// relabelling method, so Belegnummer2 on Bestellung keeps the chain's text here.
		/// </summary>
		public string BelegSpezifischeBezeichnung(BelegTyp BelegTyp)
		{
			string Einstellung = BelegSpezifischeBezeichnungIntern(BelegTyp);
			if (Einstellung == null) return null;
			return Einstellung.TranslateVar();
		}
		/// <summary>
		/// Ordered if-else chain in which the first rule whose condition holds decides, and null
		/// means the option is not offered for BelegTyp. Some rules only exclude types
		/// (Positionen_Kumuliert and the GAEB options). When they do not exclude, they leave the
		/// chain and reach the plain label at the end, as does any option that no rule names.
		/// </summary>
		private string BelegSpezifischeBezeichnungIntern(BelegTyp BelegTyp, TypSchlüssel Typschlüssel = TypSchlüssel.Standard)
		{
			// This check comes first, so the customer statistics type gets the plain label for
			// every option and none of the exclusions below apply.
			if (BelegTyp == BelegTyp.Kundenstatistik)
			{
				return Bezeichnung;
			}
			else
			if (this == BelegDruckeinstellungen.OhnePreise && BelegTypen.IstRechnungsbeleg(BelegTyp))
			{
				return null;
			}
			else
			if (this == BelegDruckeinstellungen.Positionen_Kumuliert)
			{
				// Excluded where IstHauptbeleg accepts the type or IstGAEB_Rechnung accepts the
				// key; otherwise the branch ends without returning, and the plain label follows.
				if (BelegTypen.IstHauptbeleg(BelegTyp) || BelegTypen.IstGAEB_Rechnung(Typschlüssel))
				{
					return null;
				}
			}
			else
			if (this == BelegDruckeinstellungen.LagerDrucken && BelegTyp != global::WindowsControlLibrary.Belege.BelegTyp.Lieferschein && BelegTyp != global::WindowsControlLibrary.Belege.BelegTyp.Rüstschein)
			{
				// The type test is part of the condition, so LagerDrucken on Lieferschein or
				// Rüstschein moves on down the chain and ends at the plain label.
				return null;
			}
			else
			if (this == BelegDruckeinstellungen.AuftragsadresseAnzeigen && BelegTyp != global::WindowsControlLibrary.Belege.BelegTyp.Lieferschein)
			{
				return null;
			}
			else
			if ((this == BelegDruckeinstellungen.Werkszeugnis && BelegTyp != global::WindowsControlLibrary.Belege.BelegTyp.Lieferschein) ||
				(this == BelegDruckeinstellungen.Werkszeugnis && BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Lieferschein && Lizenzen.GetLicenseCount(LizenzTyp.WerkszeugnisDrucken) == 0))
			{
				// Werkszeugnis survives only on a Lieferschein with a non-zero WerkszeugnisDrucken
				// license count; every other case for this option gets null.
				return null;
			}
			else
			if (this == BelegDruckeinstellungen.Belegnummer2)
			{
				// Relabels the second document number per type, e.g. Auftrag gives "Kundenauftrag"
				// and Bestellung gives "Ref. Lieferant"; a type with no case falls to the null
				// below.
				switch (BelegTyp)
				{
					case global::WindowsControlLibrary.Belege.BelegTyp.Angebot:
						return "Anfrage".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Auftrag:
						return "Kundenauftrag".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.AbrufAuftrag:
						return "Kd. Abrufauftr. Nr.".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Preisanfrage:
						return "Angebot".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Bestellung:
						return "Ref. Lieferant".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragHB:
					case global::WindowsControlLibrary.Belege.BelegTyp.RückgabeauftragFB:
						return "RMA-Nummer".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung:
						return "Lf. Abrufauftr. Nr.".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Wareneingang:
						return "Lieferschein".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Einlagerung:
						return "Lieferschein".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Beistelllieferschein:
						return "Lief. Auftrag".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung:
						return "Rechnung Lieferant".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Warenrückgabe:
						return "RMA-Nummer".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.GutschriftEK:
						return "Gutschrift".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.ProformarechnungEK:
						return "Rechnung".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.VerschrottungEK:
						return "Verschrottung".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung:
						return "Kundenauftrag".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.AbrufKKL:
						return "Kundenauftrag".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Lieferschein:
						return "Kundenauftrag".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Rüstschein:
						return "Kundenauftrag".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.Warenrücknahme:
						return "Lieferschein".Translate();
					case global::WindowsControlLibrary.Belege.BelegTyp.VerschrottungVK:
						return "Verschrottung".Translate();
				}
				return null;
			}
			else
			if (this == BelegDruckeinstellungen.EndgültigerDruck && BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Auftrag)
			{
				return "Als Auftragsbestätigung".Translate();
			}
			else
			if (this == BelegDruckeinstellungen.Lieferantennummer)
			{
				if (!BelegTypen.IstEinkaufbeleg(BelegTyp)) return "Lieferantennummer".Translate();
				return "Kundennummer".Translate();
			}
			else
			if (this == BelegDruckeinstellungen.BelegNr2)
			{
				// The explicit type checks come before the general purchase and sales tests, so
				// those types get their fixed result first. A type that is neither purchase nor
				// sales ends at null.
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Angebot) return null;
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Auftrag || BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung || BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Lieferschein)
				{
					return "Kundenabrufauftragsnr.".Translate();
				}
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.AbrufAuftrag) return null;
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung) return null;
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Preisanfrage) return null;
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Bestellung) return null;
				if (BelegTypen.IstEinkaufbeleg(BelegTyp)) return "Ref. Lief.".Translate();
				if (BelegTypen.IstVerkaufbeleg(BelegTyp)) return "Kundenauftr.-Nr.".Translate();
				return null;
			}
			else
			if (this == BelegDruckeinstellungen.GAEB_Historie || this == BelegDruckeinstellungen.GAEB_Kumuliert || this == BelegDruckeinstellungen.GAEB_Kumuliert_Splittung)
			{
				// All three GAEB options are kept only on Ausgangsrechnung and Eingangsrechnung;
				// when kept, the branch ends without returning, and the plain label follows.
				if (!(BelegTyp.Equals(BelegTyp.Ausgangsrechnung) || BelegTyp.Equals(BelegTyp.Eingangsrechnung)))
				{
					return null;
				}
			}
			else
			if (this == BelegDruckeinstellungen.Belegnummer2Alternativ)
			{
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Bestellung)
				{
					return "Ref. als Lief.-AB-Nr.".Translate();
				}
				return null;
			}
			else
			if (this == BelegDruckeinstellungen.LeistungsempfängerDrucken)
			{
				if (BelegTyp != global::WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung)
				{
					return null;
				}
				return base.Bezeichnung;
			}
			else
			if (this == BelegDruckeinstellungen.Warerest_lt_Abrufvertrag)
			{
				// Auftrag and Bestellung keep the plain label, Rüstschein gets the order-based
				// wording, and every other type gets null.
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Auftrag || BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Bestellung)
				{
					return base.Bezeichnung;
				}
				else
				if (BelegTyp == global::WindowsControlLibrary.Belege.BelegTyp.Rüstschein)
				{
					return "Warenrest laut Auftrag".Translate();
				}
				return null;
			}
			return base.Bezeichnung;
		}

		/// <summary>
		/// ANDs the two IDs and is true if they share any bit, so a mask argument matches when any
		/// one of its options is set. For example, 33 (OhnePreise | EndgültigerDruck) with
		/// EndgültigerDruck gives 33 &amp; 32 = 32, true; with InBelegwährungDrucken it gives 33
		/// &amp; 2 = 0, false. A null argument converts to 0 and gives false.
		/// </summary>
		public bool IsFlagSet(BelegDruckeinstellungen Einstellungen)
		{
			return ((Int32)this & (Int32)Einstellungen) != 0;
		}
		#endregion
	}
}
