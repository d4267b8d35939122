/*
 * Classifies document types (BelegTyp) through static predicates and bit masks, and attaches
 * translated display names to them for selection lists. Some tests read high flag bits: the
 * purchase, main-document and invoice masks declared at the top. Others compare against fixed sets
 * of enum members. BelegTypen is stateless apart from two public static fields. BelegTypWrapper
 * builds its translated wrappers when the type is initialised. It fills its lookup dictionary
 * lazily on the first GetWrapper or GetWrappers call, and that call must come after the wrapper
 * fields have been set. GetWrappers filters that dictionary by the purchase bit and returns the
 * wrappers sorted by display name.
 */
using System;
using System.Collections.Generic;

using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Belege
{
	public static class BelegTypen
	{
		#region Member

		#region public

		/// <summary>
		/// Single-bit masks in the high nibble of the stored value: 0x80000000 main document,
		/// 0x40000000 purchase, 0x20000000 invoice, 0x10000000 auxiliary flag. IstRechnungsbeleg,
		/// IstHauptbeleg and GetWrappers test these bits.
		/// </summary>
		public const Int32 Einkaufbeleg = 0x40000000;
		/// <summary>
		/// 0x80000000 is larger than Int32.MaxValue, so the unchecked cast gives Int32.MinValue
		/// (-2147483648). As a mask it selects the sign bit, so any BelegTyp carrying this flag is
		/// negative when read as an int.
		/// </summary>
		public const Int32 Hauptbeleg = unchecked((Int32) 0x80000000);
		public const Int32 Hilfsflag_A = 0x10000000;
		public const Int32 Rechnungsbeleg = 0x20000000;
		/// <summary>
		/// Stored values of the column Belegtyp in einkaufbeleg, for SQL text.
		/// </summary>
		public const Int32 Einkaufsrechnung = (Int32)BelegTyp.Eingangsrechnung;
		/// <summary>
		/// Each constant repeats an enum member's numeric value as a compile-time Int32, so it can
		/// be written straight into SQL text without a cast at the call site.
		/// </summary>
		public const Int32 Einkaufsgutschrift = (Int32)BelegTyp.GutschriftEK;
		public const Int32 Storno_Lieferschein = (Int32)BelegTyp.StornoLieferschein;
		public const Int32 Storno_SchlussausgangsrechnungFürEin = (Int32)BelegTyp.StornoSchlussausgangsrechnungFürEin;
		/// <summary>
		/// Unlike the Int32 constants above, this one keeps the enum type. Formatting it into a
		/// string gives the member name, not its number.
		/// </summary>
		public const BelegTyp dbBestandsRetoure = BelegTyp.BestandsRetoure;

		#endregion public

		/// <summary>
		/// Public mutable static field that starts as true. A change made anywhere in the process
		/// is seen by every later reader.
		/// </summary>
		public static Boolean PrüfungGaebModus = true;

		/// <summary>
		/// Translated once, when the type initialises. A language switch after that is not
		/// reflected here, whereas GetRechnungKurzzeichen translates on every call. The array is
		/// public and its elements can be overwritten.
		/// </summary>
		public static String[] ReKürzel =
		[
			Sprachtools.Translate("RE"),    // BelegTyp.Ausgangsrechnung
			Sprachtools.Translate("ER"),    // BelegTyp.Eingangsrechnung
			Sprachtools.Translate("TSR"),
			Sprachtools.Translate("SRE"),
			Sprachtools.Translate("ABR")
		];

		#endregion Member

		#region GetRechnungKurzzeichen()

		/// <summary>
		/// Only Eingangsrechnung and Ausgangsrechnung are accepted, and every other BelegTyp throws
		/// ArgumentOutOfRangeException. Within those two, the key chooses the abbreviation, and
		/// unlisted keys fall back to the plain invoice code. For example, (Ausgangsrechnung,
		/// Schlussrechnung) gives Translate("SRE"), and (Eingangsrechnung, an unlisted key) gives
		/// Translate("ER").
		/// </summary>
		public static String GetRechnungKurzzeichen(BelegTyp belegTyp, TypSchlüssel typSchlüssel)
		{
			switch (belegTyp)
			{
				case BelegTyp.Eingangsrechnung:
					return typSchlüssel switch
					{
						TypSchlüssel.Standard => Sprachtools.Translate("ER"),
						TypSchlüssel.Teilschlussrechnung => Sprachtools.Translate("TSR"),
						TypSchlüssel.Schlussrechnung => Sprachtools.Translate("SRE"),
						TypSchlüssel.Abschlagsrechnung => Sprachtools.Translate("ABR"),
						_ => Sprachtools.Translate("ER"),
					};

				case BelegTyp.Ausgangsrechnung:
					return typSchlüssel switch
					{
						TypSchlüssel.Standard => Sprachtools.Translate("RE"),
						TypSchlüssel.Teilschlussrechnung => Sprachtools.Translate("TSR"),
						TypSchlüssel.Schlussrechnung => Sprachtools.Translate("SRE"),
						TypSchlüssel.Abschlagsrechnung => Sprachtools.Translate("ABR"),
						_ => Sprachtools.Translate("RE"),
					};

				default:
					throw new ArgumentOutOfRangeException(nameof(belegTyp), belegTyp, "Der Belegtyp ist kein Rechnungstyp.");
			}
		}

		#endregion GetRechnungKurzzeichen()

		#region BelegTypen lokalisieren

		#region GleicherWaWiBereich()

		/// <summary>
		/// For a non-zero T2, IstVerkaufbeleg(T2) is the negation of IstEinkaufbeleg(T2), so the
		/// XOR is true when both types are on the same side. For example, purchase plus purchase
		/// gives true ^ false = true, and purchase plus sales gives true ^ true = false. When T2 is
		/// 0, IstVerkaufbeleg is false and the result equals IstEinkaufbeleg(T1).
		/// </summary>
		public static Boolean GleicherWaWiBereich(BelegTyp T1, BelegTyp T2)
		{
			return IstEinkaufbeleg(T1) ^ IstVerkaufbeleg(T2);
		}

		#endregion GleicherWaWiBereich()

		#region HatZolldokument()

		/// <summary>
		/// Delivery notes and goods returns qualify explicitly. Every other type qualifies only if
		/// its invoice bit (0x20000000) is set.
		/// </summary>
		public static Boolean HatZolldokument(BelegTyp Belegtyp)
		{
			switch (Belegtyp)
			{
				case BelegTyp.Lieferschein:
				case BelegTyp.Warenrückgabe:
					return true;
			}

			return IstRechnungsbeleg(Belegtyp);
		}

		#endregion HatZolldokument()

		#region IstAbrufbeleg()

		public static bool IstAbrufbeleg(BelegTyp Typ)
		{
			return
				Typ == BelegTyp.AbrufBestellung ||
				Typ == BelegTyp.AbrufAuftrag;
		}

		#endregion IstAbrufbeleg()

		#region IstAktualisierungsbelegKonsignation()

		/// <summary>
		/// Shares most of its set with IstAktualisierungsbelegNichtKonsignation. Only this one
		/// contains VerbrauchsmeldungLKL and AbrufKKL, and only the other contains Wareneingang,
		/// Lieferschein and Einlagerung.
		/// </summary>
		public static Boolean IstAktualisierungsbelegKonsignation(BelegTyp Typ)
		{
			return Typ == BelegTyp.VerbrauchsmeldungLKL
				|| Typ == BelegTyp.AbrufKKL
				|| Typ == BelegTyp.Warenrückgabe
				|| Typ == BelegTyp.Warenrücknahme
				|| Typ == BelegTyp.EinlagerungWR
				|| Typ == BelegTyp.RüstscheinWR
				|| Typ == BelegTyp.RückgabeauftragFB
				|| Typ == BelegTyp.RücknahmeauftragFB
				|| Typ == BelegTyp.Eingangsrechnung
				|| Typ == BelegTyp.Ausgangsrechnung
				|| Typ == BelegTyp.GutschriftEK
				|| Typ == BelegTyp.GutschriftVK;
		}

		#endregion IstAktualisierungsbelegKonsignation()

		#region IstAktualisierungsbelegNichtKonsignation()

		public static Boolean IstAktualisierungsbelegNichtKonsignation(BelegTyp Typ)
		{
			return Typ == BelegTyp.Wareneingang
				|| Typ == BelegTyp.Lieferschein
				|| Typ == BelegTyp.Einlagerung
				|| Typ == BelegTyp.Warenrückgabe
				|| Typ == BelegTyp.Warenrücknahme
				|| Typ == BelegTyp.EinlagerungWR
				|| Typ == BelegTyp.RüstscheinWR
				|| Typ == BelegTyp.RückgabeauftragFB
				|| Typ == BelegTyp.RücknahmeauftragFB
				|| Typ == BelegTyp.Eingangsrechnung
				|| Typ == BelegTyp.Ausgangsrechnung
				|| Typ == BelegTyp.GutschriftEK
				|| Typ == BelegTyp.GutschriftVK;
		}

		#endregion IstAktualisierungsbelegNichtKonsignation()

		#region IstBeistellbeleg()

		public static bool IstBeistellbeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.EinlagerungKBS ||
				Typ == BelegTyp.RüstscheinLBS ||
				Typ == BelegTyp.Beistelleingang ||
				Typ == BelegTyp.Beistelllieferschein ||
				Typ == BelegTyp.VerbrauchsmeldungKBS ||
				Typ == BelegTyp.VerbrauchsmeldungLBS;
		}

		#endregion IstBeistellbeleg()

		#region IstEinkaufbeleg()

		/// <summary>
		/// True when Typ shares at least one bit with the numeric value of
		/// BelegTyp.Beistelllieferschein. IstVerkaufbeleg is its complement for every non-zero
		/// value.
		/// </summary>
		public static bool IstEinkaufbeleg(this BelegTyp Typ)
		{
			return (Typ & BelegTyp.Beistelllieferschein) != 0;
		}

		#endregion IstEinkaufbeleg()

		#region IstEinlagerungsbeleg()

		public static Boolean IstEinlagerungsbeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.Einlagerung
				|| Typ == BelegTyp.EinlagerungKBS
				|| Typ == BelegTyp.EinlagerungWR;
		}

		#endregion IstEinlagerungsbeleg()

		#region IstGAEB_Beleg()

		/// <summary>
		/// Both main-document keys are decided explicitly. Any other key is tested by numeric
		/// range, so the result depends on which TypSchlüssel values lie between Abschlagsrechnung
		/// and Schlussrechnung in the enum's numbering.
		/// </summary>
		public static Boolean IstGAEB_Beleg(this TypSchlüssel Schlüssel)
		{
			switch (Schlüssel)
			{
				case TypSchlüssel.GEAB_Hauptbeleg:
					return true;

				case TypSchlüssel.Standard_Hauptbeleg:
					return false;
			}

			return Schlüssel >= TypSchlüssel.Abschlagsrechnung
				&& Schlüssel <= TypSchlüssel.Schlussrechnung;
		}

		#endregion IstGAEB_Beleg()

		#region IstGAEB_Rechnung()

		public static Boolean IstGAEB_Rechnung(this TypSchlüssel Schlüssel)
		{
			switch (Schlüssel)
			{
				case TypSchlüssel.Abschlagsrechnung: return true;
				case TypSchlüssel.Teilschlussrechnung: return true;
				case TypSchlüssel.Schlussrechnung: return true;
			}

			return false;
		}

		#endregion IstGAEB_Rechnung()

		#region IstGAEB_RechnungOhneABR()

		/// <summary>
		/// Same as IstGAEB_Rechnung but without Abschlagsrechnung, so a down-payment invoice
		/// returns false here.
		/// </summary>
		public static Boolean IstGAEB_RechnungOhneABR(this TypSchlüssel Schlüssel)
		{
			switch (Schlüssel)
			{
				case TypSchlüssel.Teilschlussrechnung:
				case TypSchlüssel.Schlussrechnung:
					return true;
			}

			return false;
		}

		#endregion IstGAEB_RechnungOhneABR()

		#region IstGutschriftbeleg()

		public static bool IstGutschriftbeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.GutschriftEK || Typ == BelegTyp.GutschriftVK;
		}

		#endregion IstGutschriftbeleg()

		#region IstHauptbeleg()

		/// <summary>
		/// Tests the sign bit through the Hauptbeleg mask. It is true for any value with that bit
		/// set, whatever its other bits are.
		/// </summary>
		public static Boolean IstHauptbeleg(this BelegTyp Typ)
		{
			return (Typ & (BelegTyp)Hauptbeleg) != 0;
		}

		#endregion IstHauptbeleg()

		#region IstHauptbelegOhneRetourenFB()

		/// <summary>
		/// Lists the main documents by member, naming only the HB return and take-back orders. The
		/// FB variants, which Map folds onto HB, are left out.
		/// </summary>
		public static bool IstHauptbelegOhneRetourenFB(BelegTyp Typ)
		{
			return Typ == BelegTyp.AbrufBestellung ||
				Typ == BelegTyp.Bestellung ||
				Typ == BelegTyp.Preisanfrage ||
				Typ == BelegTyp.VorlageBelegEK ||
				Typ == BelegTyp.AbrufAuftrag ||
				Typ == BelegTyp.Angebot ||
				Typ == BelegTyp.Auftrag ||
				Typ == BelegTyp.VorlageBelegVK ||
				Typ == BelegTyp.RückgabeauftragHB ||
				Typ == BelegTyp.RücknahmeauftragHB;
		}

		#endregion IstHauptbelegOhneRetourenFB()

		#region IstLieferschein()

		public static bool IstLieferschein(BelegTyp Typ)
		{
			return Typ == BelegTyp.Lieferschein ||
				Typ == BelegTyp.Beistelllieferschein;
		}

		#endregion IstLieferschein()

		#region IstMandantenSprachBeleg()

		public static Boolean IstMandantenSprachBeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.RüstscheinLBS
				|| Typ == BelegTyp.Rüstschein
				|| Typ == BelegTyp.RüstscheinWR
				|| Typ == BelegTyp.Einlagerung
				|| Typ == BelegTyp.EinlagerungKBS
				|| Typ == BelegTyp.EinlagerungWR;
		}

		#endregion IstMandantenSprachBeleg()

		#region IstProformarechnung()

		public static bool IstProformarechnung(BelegTyp Typ)
		{
			return Typ == BelegTyp.ProformarechnungEK || Typ == BelegTyp.ProformarechnungVK;
		}

		#endregion IstProformarechnung()

		#region IstRechnungsbeleg()

		/// <summary>
		/// Tests the 0x20000000 invoice mask, so any type carrying that bit counts, not only
		/// Eingangsrechnung and Ausgangsrechnung.
		/// </summary>
		public static Boolean IstRechnungsbeleg(this BelegTyp Typ)
		{
			return (Typ & (BelegTyp)Rechnungsbeleg) != 0;
		}

		#endregion IstRechnungsbeleg()

		#region IstRechnungsrestbeleg()

		/// <summary>
		/// Combines credit notes, every type with the invoice bit, and a fixed set of warehouse and
		/// delivery types. EinlagerungWR appears twice in the chain, and the result is the same as
		/// with one entry.
		/// </summary>
		public static bool IstRechnungsrestbeleg(BelegTyp Typ)
		{
			return IstGutschriftbeleg(Typ) ||
				IstRechnungsbeleg(Typ) ||
				Typ == BelegTyp.Einlagerung ||
				Typ == BelegTyp.VerbrauchsmeldungLKL ||
				Typ == BelegTyp.EinlagerungWR ||
				Typ == BelegTyp.Warenrückgabe ||
				Typ == BelegTyp.Warenrücknahme ||
				Typ == BelegTyp.Lieferschein ||
				Typ == BelegTyp.AbrufKKL ||
				Typ == BelegTyp.EinlagerungWR;
		}

		#endregion IstRechnungsrestbeleg()

		#region IstRetoureauftrag()

		/// <summary>
		/// True for both HB and FB variants of return and take-back orders.
		/// </summary>
		public static bool IstRetoureauftrag(BelegTyp Typ)
		{
			return IstRückgabeauftrag(Typ) || IstRücknahmeauftrag(Typ);
		}

		#endregion IstRetoureauftrag()

		#region IstRetourebeleg()

		/// <summary>
		/// The union of the purchase and sales return sets, which include the two credit-note
		/// types.
		/// </summary>
		public static bool IstRetourebeleg(BelegTyp Typ)
		{
			return IstRetourebelegEK(Typ) || IstRetourebelegVK(Typ);
		}

		#endregion IstRetourebeleg()

		#region IstRetourebelegEK()

		public static Boolean IstRetourebelegEK(BelegTyp Typ)
		{
			return Typ == BelegTyp.RückgabeauftragHB
				|| Typ == BelegTyp.RückgabeauftragFB
				|| Typ == BelegTyp.Warenrückgabe
				|| Typ == BelegTyp.GutschriftEK;
		}

		#endregion IstRetourebelegEK()

		#region IstRetourebelegVK()

		public static Boolean IstRetourebelegVK(BelegTyp Typ)
		{
			return Typ == BelegTyp.RücknahmeauftragHB
				|| Typ == BelegTyp.RücknahmeauftragFB
				|| Typ == BelegTyp.Warenrücknahme
				|| Typ == BelegTyp.GutschriftVK;
		}

		#endregion IstRetourebelegVK()

		#region IstRückgabeauftrag()

		public static bool IstRückgabeauftrag(BelegTyp Typ)
		{
			return Typ == BelegTyp.RückgabeauftragHB || Typ == BelegTyp.RückgabeauftragFB;
		}

		#endregion IstRückgabeauftrag()

		#region IstRücknahmeauftrag()

		public static bool IstRücknahmeauftrag(BelegTyp Typ)
		{
			return Typ == BelegTyp.RücknahmeauftragHB || Typ == BelegTyp.RücknahmeauftragFB;
		}

		#endregion IstRücknahmeauftrag()

		#region IstRüstbeleg()

		public static bool IstRüstbeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.Rüstschein ||
				Typ == BelegTyp.RüstscheinLBS ||
				Typ == BelegTyp.RüstscheinWR;
		}

		#endregion IstRüstbeleg()

		#region IstStornobeleg()

		public static Boolean IstStornobeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.Stornoauftrag || Typ == BelegTyp.Stornobestellung;
		}

		#endregion IstStornobeleg()

		#region IstVerbrauchsbeleg()

		public static bool IstVerbrauchsbeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.VerbrauchsmeldungKBS || Typ == BelegTyp.VerbrauchsmeldungLBS;
		}

		#endregion IstVerbrauchsbeleg()

		#region IstVerkaufbeleg()

		/// <summary>
		/// Zero is excluded, so a BelegTyp of 0 is neither a purchase nor a sales document.
		/// </summary>
		public static bool IstVerkaufbeleg(this BelegTyp Typ)
		{
			return Typ != 0 && (Typ & BelegTyp.Beistelllieferschein) == 0;
		}

		#endregion IstVerkaufbeleg()

		#region IstVerschrottungsbeleg()

		public static bool IstVerschrottungsbeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.VerschrottungEK || Typ == BelegTyp.VerschrottungVK;
		}

		#endregion IstVerschrottungsbeleg()

		#region IstVorlagebeleg()

		public static bool IstVorlagebeleg(BelegTyp Typ)
		{
			return Typ == BelegTyp.VorlageBelegEK || Typ == BelegTyp.VorlageBelegVK;
		}

		#endregion IstVorlagebeleg()

		#region IstWarenrücknahme()

		public static Boolean IstWarenrücknahme(BelegTyp Typ)
		{
			return Typ == BelegTyp.Warenrücknahme;
		}

		#endregion IstWarenrücknahme()

		#region IstWarenrücknahmerückgabe()

		public static Boolean IstWarenrücknahmerückgabe(BelegTyp Typ)
		{
			return Typ == BelegTyp.Warenrücknahme || Typ == BelegTyp.Warenrückgabe;
		}

		#endregion IstWarenrücknahmerückgabe()

		#region Map()

		/// <summary>
		/// Folds the FB variants of return and take-back orders onto their HB counterparts. Every
		/// other value is passed back unchanged, so Map(RückgabeauftragFB) gives RückgabeauftragHB.
		/// </summary>
		public static BelegTyp Map(BelegTyp Belegtyp)
		{
			if (Belegtyp == BelegTyp.RückgabeauftragFB)
				return BelegTyp.RückgabeauftragHB;

			if (Belegtyp == BelegTyp.RücknahmeauftragFB)
				return BelegTyp.RücknahmeauftragHB;

			return Belegtyp;
		}

		#endregion Map()

		#region VerschiedeneWaWiBereiche()

		/// <summary>
		/// True when exactly one of the two types passes IstEinkaufbeleg. Unlike
		/// GleicherWaWiBereich, a zero type simply counts as not a purchase document.
		/// </summary>
		public static Boolean VerschiedeneWaWiBereiche(BelegTyp T1, BelegTyp T2)
		{
			return IstEinkaufbeleg(T1) ^ IstEinkaufbeleg(T2);
		}

		#endregion VerschiedeneWaWiBereiche()

		#endregion BelegTypen lokalisieren
	}

	#region BelegTypWrapper

	/// <summary>
	/// Pairs a BelegTyp with a display name and keeps one shared static wrapper per type. Every use
	/// outside the class produces an obsolete warning at compile time.
	/// </summary>
	[Obsolete("Bitte nur noch BelegTypenEnum verwenden")]
	public class BelegTypWrapper
	{
		#region BelegTypWrapper()

		/// <summary>
		/// Used by every static wrapper field below, with an already translated name.
		/// </summary>
		public BelegTypWrapper(BelegTyp ImportTyp, String Bezeichner)
		{
			this.BelegTyp = ImportTyp;
			this.Bezeichner = Bezeichner;
		}

		/// <summary>
		/// Uses the enum member name, untranslated, as the display text.
		/// </summary>
		public BelegTypWrapper(BelegTyp BelegTyp)
		{
			this.BelegTyp = BelegTyp;
			Bezeichner = BelegTyp.ToString();
		}

		#endregion BelegTypWrapper()

		#region BelegTypAsInt()

		/// <summary>
		/// Plain cast with no range check.
		/// </summary>
		public static int BelegTypAsInt(BelegTyp Typ)
		{
			return (int)Typ;
		}

		#endregion BelegTypAsInt()

		#region public

		public BelegTyp BelegTyp;
		public String Bezeichner = "";

		#endregion public

		#region ToString()

		/// <summary>
		/// Returns the display text instead of the type name, so that text appears wherever the
		/// wrapper is turned into a string.
		/// </summary>
		public override string ToString()
		{
			return Bezeichner;
		}

		#endregion ToString()

		#region GetWrapper() | GetWrappers()

		/// <summary>
		/// Stays null until the first GetWrapper or GetWrappers call, then maps the int value of
		/// each BelegTyp to its shared wrapper.
		/// </summary>
		private static Dictionary<int, BelegTypWrapper> typen;

		private static void CreateTypen()
		{
			// The collection initializer calls Add for each entry, so two wrappers with the same
			// BelegTyp value would throw ArgumentException here. Kassenbon has no entry, so
			// GetWrapper(BelegTyp.Kassenbon) returns null and GetWrappers never lists it.
			typen = new Dictionary<int, BelegTypWrapper> {
				{(int)AbrufBestellung.BelegTyp, AbrufBestellung},
				{(int)Beistelllieferschein.BelegTyp, Beistelllieferschein},
				{(int)Bestellung.BelegTyp, Bestellung},
				{(int)Einlagerung.BelegTyp, Einlagerung},
				{(int)Eingangsrechnung.BelegTyp, Eingangsrechnung},
				{(int)GutschriftEK.BelegTyp, GutschriftEK},
				{(int)Preisanfrage.BelegTyp, Preisanfrage},
				{(int)ProformarechnungEK.BelegTyp, ProformarechnungEK},
				{(int)RückgabeauftragHB.BelegTyp, RückgabeauftragHB},
				{(int)RüstscheinLBS.BelegTyp, RüstscheinLBS},
				{(int)RüstscheinRA.BelegTyp, RüstscheinRA},
				{(int)Stornobestellung.BelegTyp, Stornobestellung},
				{(int)VerbrauchsmeldungLKL.BelegTyp, VerbrauchsmeldungLKL},
				{(int)VerbrauchsmeldungLBS.BelegTyp, VerbrauchsmeldungLBS},
				{(int)VerschrottungEK.BelegTyp, VerschrottungEK},
				{(int)VorlagebelegEK.BelegTyp, VorlagebelegEK},
				{(int)Wareneingang.BelegTyp, Wareneingang},
				{(int)Warenrückgabe.BelegTyp, Warenrückgabe},
				{(int)RückgabeauftragFB.BelegTyp, RückgabeauftragFB},
				{(int)AbrufAuftrag.BelegTyp, AbrufAuftrag},
				{(int)AbrufKKL.BelegTyp, AbrufKKL},
				{(int)Angebot.BelegTyp, Angebot},
				{(int)Auftrag.BelegTyp, Auftrag},
				{(int)Ausgangsrechnung.BelegTyp, Ausgangsrechnung},
				{(int)Beistelleingang.BelegTyp, Beistelleingang},
				{(int)EinlagerungKBS.BelegTyp, EinlagerungKBS},
				{(int)EinlagerungWR.BelegTyp, EinlagerungWR},
				{(int)GutschriftVK.BelegTyp, GutschriftVK},
				{(int)Lieferschein.BelegTyp, Lieferschein},
				{(int)ProformarechnungVK.BelegTyp, ProformarechnungVK},
				{(int)RücknahmeauftragHB.BelegTyp, RücknahmeauftragHB},
				{(int)Rüstschein.BelegTyp, Rüstschein},
				{(int)Stornoauftrag.BelegTyp, Stornoauftrag},
				{(int)VerbrauchsmeldungKBS.BelegTyp, VerbrauchsmeldungKBS},
				{(int)VerschrottungVK.BelegTyp, VerschrottungVK},
				{(int)VorlagebelegVK.BelegTyp, VorlagebelegVK},
				{(int)Warenrücknahme.BelegTyp, Warenrücknahme},
				{(int)RücknahmeauftragFB.BelegTyp, RücknahmeauftragFB}
			};
		}

		/// <summary>
		/// An ID that is not in the dictionary returns null. The lazy check has no lock.
		/// </summary>
		public static BelegTypWrapper GetWrapper(int ID)
		{
			// The static wrapper fields are set by the type initializer before this method can
			// read typen, so CreateTypen never stores null wrappers.
			if (typen == null) { CreateTypen(); }
			return typen.TryGetValue(ID, out BelegTypWrapper W) ? W : null;
		}

		public static BelegTypWrapper GetWrapper(BelegTyp BelegTyp)
		{
			// Casts the enum to its int value and looks it up with the overload above.
			return GetWrapper((int)BelegTyp);
		}

		/// <summary>
		/// This calls GetWrapper, so an unknown ID gives an empty string.
		/// </summary>
		public static string GetWrapperBezeichner(int ID)
		{
			BelegTypWrapper Wrap = GetWrapper(ID);
			if (Wrap != null) return Wrap.Bezeichner;
			return "";
		}

		public static string GetWrapperBezeichner(BelegTyp BelegTyp)
		{
			return GetWrapperBezeichner((int)BelegTyp);
		}

		public static BelegTypWrapper[] GetWrappers(Boolean Einkaufbelege)
		{
			// This local list shadows the static dictionary, so the dictionary has to be named as
			// BelegTypWrapper.typen below. The list sorts by Bezeichner with the default string
			// comparer.
			SortedList<String, BelegTypWrapper> typen = new SortedList<string, BelegTypWrapper>();
			if (BelegTypWrapper.typen == null) { CreateTypen(); }

			BelegTypWrapper W;

			foreach (int i in BelegTypWrapper.typen.Keys)
			{
				try
				{
					// == binds tighter than ^, so the test reads Einkaufbelege ^ (purchase bit
					// clear). With true, only keys with 0x40000000 set pass (true ^ false). With
					// false, only keys without that bit pass (false ^ true).
					if (Einkaufbelege ^ (i & BelegTypen.Einkaufbeleg) == 0)
					{
						W = BelegTypWrapper.typen[i];
						// Two wrappers on the chosen side with the same Bezeichner make Add throw.
						// The catch below drops the later one, so RückgabeauftragHB and
						// RückgabeauftragFB, both "Rückgabeauftrag", would keep only whichever the
						// dictionary yields first.
						typen.Add(W.Bezeichner, W);
					}
				}
				catch (Exception) { W = null; }
			}

			typen.TrimExcess();
			BelegTypWrapper[] Result = new BelegTypWrapper[typen.Count];
			// Values come out in key order, so the array is sorted alphabetically by display name.
			typen.Values.CopyTo(Result, 0);
			return Result;
		}

		#endregion GetWrapper() | GetWrappers()

		// Einkaufbelege

		public static BelegTypWrapper AbrufBestellung = new BelegTypWrapper(BelegTyp.AbrufBestellung, Sprachtools.Translate("Abrufbestellung"));
		public static BelegTypWrapper Beistelllieferschein = new BelegTypWrapper(BelegTyp.Beistelllieferschein, Sprachtools.Translate("Beistelllieferschein"));
		public static BelegTypWrapper Bestellung = new BelegTypWrapper(BelegTyp.Bestellung, Sprachtools.Translate("Bestellung"));
		public static BelegTypWrapper Einlagerung = new BelegTypWrapper(BelegTyp.Einlagerung, Sprachtools.Translate("Einlagerung"));
		/// <summary>
		/// Shares the display text "Rechnung" with Ausgangsrechnung. Only the purchase bit tells
		/// the two apart in GetWrappers.
		/// </summary>
		public static BelegTypWrapper Eingangsrechnung = new BelegTypWrapper(BelegTyp.Eingangsrechnung, Sprachtools.Translate("Rechnung"));
		public static BelegTypWrapper GutschriftEK = new BelegTypWrapper(BelegTyp.GutschriftEK, Sprachtools.Translate("Gutschrift"));
		public static BelegTypWrapper Preisanfrage = new BelegTypWrapper(BelegTyp.Preisanfrage, Sprachtools.Translate("Preisanfrage"));
		public static BelegTypWrapper ProformarechnungEK = new BelegTypWrapper(BelegTyp.ProformarechnungEK, Sprachtools.Translate("Proformarechnung"));
		public static BelegTypWrapper RückgabeauftragHB = new BelegTypWrapper(BelegTyp.RückgabeauftragHB, Sprachtools.Translate("Rückgabeauftrag"));
		public static BelegTypWrapper RückgabeauftragFB = new BelegTypWrapper(BelegTyp.RückgabeauftragFB, Sprachtools.Translate("Rückgabeauftrag"));
		public static BelegTypWrapper RüstscheinLBS = new BelegTypWrapper(BelegTyp.RüstscheinLBS, Sprachtools.Translate("Rüstschein LB"));
		/// <summary>
		/// The field name ends in RA, but the wrapped value is BelegTyp.RüstscheinWR, and the
		/// dictionary key comes from that value.
		/// </summary>
		public static BelegTypWrapper RüstscheinRA = new BelegTypWrapper(BelegTyp.RüstscheinWR, Sprachtools.Translate("Rüstschein WG"));
		public static BelegTypWrapper Stornobestellung = new BelegTypWrapper(BelegTyp.Stornobestellung, Sprachtools.Translate("Stornierung"));
		public static BelegTypWrapper VerbrauchsmeldungLBS = new BelegTypWrapper(BelegTyp.VerbrauchsmeldungLBS, Sprachtools.Translate("Verbrauchsmeldung LB"));
		public static BelegTypWrapper VerbrauchsmeldungLKL = new BelegTypWrapper(BelegTyp.VerbrauchsmeldungLKL, Sprachtools.Translate("Konsignationsverbrauch"));
		public static BelegTypWrapper VerschrottungEK = new BelegTypWrapper(BelegTyp.VerschrottungEK, Sprachtools.Translate("Verschrottung EK"));
		public static BelegTypWrapper VorlagebelegEK = new BelegTypWrapper(BelegTyp.VorlageBelegEK, Sprachtools.Translate("Vorlagebeleg"));
		public static BelegTypWrapper Wareneingang = new BelegTypWrapper(BelegTyp.Wareneingang, Sprachtools.Translate("Wareneingang"));
		public static BelegTypWrapper Warenrückgabe = new BelegTypWrapper(BelegTyp.Warenrückgabe, Sprachtools.Translate("Warenrückgabe"));

		// Verkaufbelege

		public static BelegTypWrapper AbrufAuftrag = new BelegTypWrapper(BelegTyp.AbrufAuftrag, Sprachtools.Translate("Abrufauftrag"));
		public static BelegTypWrapper AbrufKKL = new BelegTypWrapper(BelegTyp.AbrufKKL, Sprachtools.Translate("Abruf KKL"));
		public static BelegTypWrapper Angebot = new BelegTypWrapper(BelegTyp.Angebot, Sprachtools.Translate("Angebot"));
		public static BelegTypWrapper Auftrag = new BelegTypWrapper(BelegTyp.Auftrag, Sprachtools.Translate("Auftrag"));
		public static BelegTypWrapper Ausgangsrechnung = new BelegTypWrapper(BelegTyp.Ausgangsrechnung, Sprachtools.Translate("Rechnung"));
		public static BelegTypWrapper Beistelleingang = new BelegTypWrapper(BelegTyp.Beistelleingang, Sprachtools.Translate("Beistelleingang"));
		public static BelegTypWrapper EinlagerungKBS = new BelegTypWrapper(BelegTyp.EinlagerungKBS, Sprachtools.Translate("Einlagerung KB"));
		public static BelegTypWrapper EinlagerungWR = new BelegTypWrapper(BelegTyp.EinlagerungWR, Sprachtools.Translate("Einlagerung WN"));
		public static BelegTypWrapper GutschriftVK = new BelegTypWrapper(BelegTyp.GutschriftVK, Sprachtools.Translate("Gutschrift"));
		/// <summary>
		/// Created here but not added to the lookup dictionary, so it can be reached only through
		/// this field.
		/// </summary>
		public static BelegTypWrapper Kassenbon = new BelegTypWrapper(BelegTyp.Kassenbon, Sprachtools.Translate("Kassenbon"));
		public static BelegTypWrapper Lieferschein = new BelegTypWrapper(BelegTyp.Lieferschein, Sprachtools.Translate("Lieferschein"));
		public static BelegTypWrapper ProformarechnungVK = new BelegTypWrapper(BelegTyp.ProformarechnungVK, Sprachtools.Translate("Proformarechnung"));
		public static BelegTypWrapper RücknahmeauftragHB = new BelegTypWrapper(BelegTyp.RücknahmeauftragHB, Sprachtools.Translate("Rücknahmeauftrag"));
		public static BelegTypWrapper RücknahmeauftragFB = new BelegTypWrapper(BelegTyp.RücknahmeauftragFB, Sprachtools.Translate("Rücknahmeauftrag"));
		public static BelegTypWrapper Rüstschein = new BelegTypWrapper(BelegTyp.Rüstschein, Sprachtools.Translate("Rüstschein"));
		public static BelegTypWrapper Stornoauftrag = new BelegTypWrapper(BelegTyp.Stornoauftrag, Sprachtools.Translate("Stornierung"));
		public static BelegTypWrapper VerbrauchsmeldungKBS = new BelegTypWrapper(BelegTyp.VerbrauchsmeldungKBS, Sprachtools.Translate("Verbrauchsmeldung KB"));
		public static BelegTypWrapper VerschrottungVK = new BelegTypWrapper(BelegTyp.VerschrottungVK, Sprachtools.Translate("Verschrottung VK"));
		public static BelegTypWrapper VorlagebelegVK = new BelegTypWrapper(BelegTyp.VorlageBelegVK, Sprachtools.Translate("Vorlagebeleg"));
		public static BelegTypWrapper Warenrücknahme = new BelegTypWrapper(BelegTyp.Warenrücknahme, Sprachtools.Translate("Warenrücknahme"));
	}

	#endregion BelegTypWrapper
}
