/*
 * Carries one currency's fetched data as plain public fields: name, short code, country and rates
 * against the Euro and the client currency. The constructor takes the short code first, in a
 * different order from the fields.
 */
namespace WindowsControlLibrary.Währungen
{
    /// <summary>
    /// Hilfsklasse um eine Fremdwährung online zu aktualisieren
    /// </summary>
    public class UpdateWährung
    {
        public string WährungBezeichnung;
        public string Kurzbezeichnung;
        public decimal KursEuro;
        public decimal KursMandantenwährung;
        public string WährungsLand;

        public UpdateWährung(string Kürzel, decimal KursneuEuro, string Bezeichnung, string Land, decimal KursneuMandantenwährung)
        {
            this.WährungBezeichnung = Bezeichnung;
            this.Kurzbezeichnung = Kürzel;
            this.KursEuro = KursneuEuro;
            this.WährungsLand = Land;
            this.KursMandantenwährung = KursneuMandantenwährung;
        }
    }
}
