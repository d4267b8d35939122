/*
 * Immutable description of one scanner device, set once through the constructor; as a record,
 * instances with equal property values compare equal.
 */
namespace Daten.Geraete
{
    public record ScannerDeviceInfo
    {
        public string HardwareID { get; init; }
        public ScannerTreiberTyp TreiberTyp { get; init; }
        public string Bezeichnung { get; init; }
        public string ScannerNummer { get; init; }

        public ScannerDeviceInfo(string HardwareID, ScannerTreiberTyp TreiberTyp, string Bezeichnung, string ScannerNummer)
        {
            this.HardwareID = HardwareID;
            this.TreiberTyp = TreiberTyp;
            this.Bezeichnung = Bezeichnung;
            this.ScannerNummer = ScannerNummer;
        }

        /// <summary>
        /// Vollständige ID bestehend aus HardwareID und ScannerNummer für eindeutige Zuordnung
        /// </summary>
        public string FullID => $"{HardwareID}\\{ScannerNummer}";

        /// <summary>
        /// Allows var (id, typ, name, nr) = info; the out parameters follow the constructor's
        /// order.
        /// </summary>
        public void Deconstruct(out string HardwareID, out ScannerTreiberTyp TreiberTyp, out string Bezeichnung, out string ScannerNummer)
        {
            HardwareID = this.HardwareID;
            TreiberTyp = this.TreiberTyp;
            Bezeichnung = this.Bezeichnung;
            ScannerNummer = this.ScannerNummer;
        }
    }
}
