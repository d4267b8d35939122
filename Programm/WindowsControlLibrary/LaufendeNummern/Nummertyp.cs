/*
 * Lists the designations under which running numbers are kept, as NummerTyp instances whose
 * ToString returns a fixed key string. LaufnummerAlpha's NummerTyp constructor passes that string
 * on as the aBez value it looks up in laufendenummern. So the string, not the field name, selects
 * the counter.
 */
namespace WindowsControlLibrary.LaufendeNummern
{
	/// <summary>
	/// This class is not an EnumWrapper, so it has no GetByID or GetValues. The private constructor
	/// means only the static fields below provide instances.
	/// </summary>
	public class NummerTyp
	{
        private int id;
        private string bez;

        private NummerTyp(int ID, string Bez)
        {
            id = ID;
            bez = Bez;
        }

        public override string ToString()
        {
            // The bez string is the only data exposed. Two fields with equal strings would share
            // one counter row.
            return bez;
        }

		/// <summary>
		/// Some keys carry an a prefix, like column names ("aArtikelNr"), while others are plain
		/// words. Each string must match the aBez value stored in the database exactly.
		/// </summary>
		public static NummerTyp Sendungsnummer			 = new NummerTyp(1, "aSendungsnummer");
		public static NummerTyp Artikelnummer			 = new NummerTyp(1, "aArtikelNr");
		public static NummerTyp Chargennummer			 = new NummerTyp(1, "aChargenNr");
		public static NummerTyp Textnummer				 = new NummerTyp(1, "aTextNr");
		/// <summary>
		/// Stücklistennummer and Stueckliste use different strings, "Stückliste" and "Stueckliste",
		/// so they address two separate counters.
		/// </summary>
		public static NummerTyp Stücklistennummer		 = new NummerTyp(1, "Stückliste");
		public static NummerTyp Optionsnummer			 = new NummerTyp(1, "aOptionsNr");

		public static NummerTyp Personalnummer			 = new NummerTyp(1, "Personalnummer");
		public static NummerTyp Kunde					 = new NummerTyp(1, "Kunde");
		public static NummerTyp Lieferant				 = new NummerTyp(1, "Lieferant");
		public static NummerTyp Lagernummer				 = new NummerTyp(1, "aLagerortNr");
		public static NummerTyp Fremdpersonalnummer		 = new NummerTyp(1, "Fremdpersonalnummer");
		public static NummerTyp Personal				 = new NummerTyp(1, "Personal");
		public static NummerTyp Projekte		    	 = new NummerTyp(1, "Projekte");
		public static NummerTyp Provisionsgruppen		 = new NummerTyp(1, "Provisionsgruppen");
		public static NummerTyp StaffeldefinitionsNummer = new NummerTyp(1, "StaffeldefinitionsNummer");
		public static NummerTyp Verkaufsgebiete			 = new NummerTyp(1, "Verkaufsgebiete");
		public static NummerTyp Vertreter				 = new NummerTyp(1, "Vertreter");

        public static NummerTyp Preisanfrage = new NummerTyp(1, "Preisanfrage");
        public static NummerTyp Bestellung = new NummerTyp(1, "Bestellung");
        public static NummerTyp Eingangsrechnung = new NummerTyp(1, "Eingangsrechnung");
        public static NummerTyp Wareneingang = new NummerTyp(1, "Wareneingang");
        public static NummerTyp Einlagerung = new NummerTyp(1, "Einlagerung");
        public static NummerTyp Angebot = new NummerTyp(1, "Angebot");
        public static NummerTyp Auftrag = new NummerTyp(1, "Auftrag");
        public static NummerTyp Lieferschein = new NummerTyp(1, "Lieferschein");
        public static NummerTyp Ausgangsrechnung = new NummerTyp(1, "Ausgangsrechnung");
        public static NummerTyp Gutschrift = new NummerTyp(1, "Gutschrift");
        public static NummerTyp Warenrücknahme = new NummerTyp(1, "Warenrücknahme");

		/// <summary>
		/// Here the keys differ from the field names: Schicht uses "Betriebskalender", Schichtplan
		/// uses "Schichtmodell", and Schichtabweichung uses "Abweichung". Renaming a field keeps
		/// its counter, but changing a string points at a different laufendenummern row.
		/// </summary>
		public static NummerTyp Schicht					 = new NummerTyp(1, "Betriebskalender");
		public static NummerTyp Schichtplan				 = new NummerTyp(1, "Schichtmodell");
		public static NummerTyp Schichtabweichung		 = new NummerTyp(1, "Abweichung");

		public static NummerTyp Arbeitsgang				 = new NummerTyp(1, "Arbeitsgang");
		public static NummerTyp Technologie				 = new NummerTyp(1, "Technologie");
		public static NummerTyp Stueckliste				 = new NummerTyp(1, "Stueckliste");

		public static NummerTyp Maschine				 = new NummerTyp(1, "Maschine");
		public static NummerTyp Arbeitskraft			 = new NummerTyp(1, "Arbeitskraft");
		public static NummerTyp Werkzeug				 = new NummerTyp(1, "Werkzeug");
		public static NummerTyp Arbeitskraftgruppe		 = new NummerTyp(1, "Arbeitskraftgruppe");
		/// <summary>
		/// The key is "PoolRessourcen", with the words in the reverse order of the field name.
		/// </summary>
		public static NummerTyp RessourcenPool			 = new NummerTyp(1, "PoolRessourcen");

		public static NummerTyp Werkbereich				 = new NummerTyp(1, "Werkbereich");
		public static NummerTyp Arbeitsplatz		     = new NummerTyp(1, "Arbeitsplatz");
		public static NummerTyp Arbeitsplatzgruppe		 = new NummerTyp(1, "Arbeitsplatzgruppe");

        public static NummerTyp Kondition                = new NummerTyp(1, "Kondition");
        public static NummerTyp Kalkulation              = new NummerTyp(1, "Kalkulation");

        public static NummerTyp User                     = new NummerTyp(1, "User");

        public static NummerTyp VertragsNr = new NummerTyp(1, "aVertragsNr");
        public static NummerTyp WiederkehrendeBuchungsNr = new NummerTyp(1, "aWiederkehrendeBuchungsNr");

        public static NummerTyp Pruefplan = new NummerTyp(1, "Pruefplan");
        public static NummerTyp Pruefmittel = new NummerTyp(1, "Pruefmittel");
        public static NummerTyp Pruefauftrag = new NummerTyp(1, "Pruefauftrag");
        public static NummerTyp KategorieNr = new NummerTyp(1, "KategorieNr");

		#region sonstige
		/// <summary>
		/// Nummer für irgendwas
		/// </summary>
		public static NummerTyp Nummer                   = new NummerTyp(1, "aNummer");
		#endregion
    }
}
