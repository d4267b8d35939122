/*
 * Carries the unit conversion factors, purchase prices, price-per-quantity values, unit names and
 * display text for one catalog article or variant. Factor and price-per-quantity properties store
 * any value but read back 1 in place of an unusable one, so callers can divide or multiply by them
 * without checking for zero. The catalog currency defaults to the client's currency, and
 * Fremdwährung compares against it.
 */
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;

namespace WaWi.Artikel.Rabatte
{
    public class ArtikelfaktorenInfo
    {
        /// <summary>
        /// Taken from the client at construction. The getter still falls back to the client's
        /// current currency if this field is set to null.
        /// </summary>
        private Währung währungKat = Mandant.Current.Währung;
        /// <summary>
        /// Delivery time starts at zero in the unit that the unit table returns for that ID.
        /// </summary>
        public WertEinheit Lieferzeit = new WertEinheit(0, EinheitenTabelle.LadeEinheitDurchID(14));
        public Einheit EinheitPPS = EinheitenTabelle.StückEinheit;
        public decimal PreisEkKatInKW;
        public decimal PreisEkStammInMW;

        private decimal faktorEkZuLagerKatZurAnzeige = 1;
        private decimal faktorEkZuLagerKatZurBerechnung = 1;
        private decimal faktorEkZuLagerStammZurAnzeige = 1;
        private decimal faktorEkZuLagerStammZurBerechnung = 1;
        private decimal faktorLagerZuPPS = 1;
        private decimal preisProEkStamm = 1;
        private decimal preisProKat = 1;
        private decimal preisProVkStamm = 1;
        public string EinheitEkStamm = EinheitenTabelle.StückEinheit.Bezeichnung;
        public string EinheitKat = EinheitenTabelle.StückEinheit.Bezeichnung;
        public string EinheitVkStamm = EinheitenTabelle.StückEinheit.Bezeichnung;
        public string NummerUndBezeichnung = string.Empty;
        public int KatalogartikelID;
        public int VariantenID;

        public Währung WährungKat
        {
            get
            {
                return währungKat ?? Mandant.Current.Währung;
            }
            set
            {
                währungKat = value;
            }
        }

        public bool Fremdwährung
        {
            get
            {
                // A null catalog currency counts as the client's own, so the result is false.
                // Otherwise it is true only when the two currency IDs differ.
                return währungKat != null && (währungKat.ID != Mandant.Current.Währung.ID);
            }
        }

        public decimal FaktorEkZuLagerKatZurAnzeige
        {
            get
            {
                // Zero or negative values read as 1: a stored 0 or -2 gives 1, while a stored 2.5
                // gives 2.5. The other factor properties follow the same rule.
                return faktorEkZuLagerKatZurAnzeige > 0 ? faktorEkZuLagerKatZurAnzeige : 1;
            }
            set
            {
                faktorEkZuLagerKatZurAnzeige = value;
            }
        }

        public decimal FaktorEkZuLagerKatZurBerechnung
        {
            get
            {
                return faktorEkZuLagerKatZurBerechnung > 0 ? faktorEkZuLagerKatZurBerechnung : 1;
            }
            set
            {
                faktorEkZuLagerKatZurBerechnung = value;
            }
        }

        public decimal FaktorEkZuLagerStammZurAnzeige
        {
            get
            {
                return faktorEkZuLagerStammZurAnzeige > 0 ? faktorEkZuLagerStammZurAnzeige : 1;
            }
            set
            {
                faktorEkZuLagerStammZurAnzeige = value;
            }
        }

        public decimal FaktorEkZuLagerStammZurBerechnung
        {
            get
            {
                return faktorEkZuLagerStammZurBerechnung > 0 ? faktorEkZuLagerStammZurBerechnung : 1;
            }
            set
            {
                faktorEkZuLagerStammZurBerechnung = value;
            }
        }

        public decimal FaktorLagerZuPPS
        {
            get
            {
                return faktorLagerZuPPS > 0 ? faktorLagerZuPPS : 1;
            }
            set
            {
                faktorLagerZuPPS = value;
            }
        }

        public decimal PreisProEkStamm
        {
            get
            {
                // Unlike the factors, only exactly 0 is replaced by 1, so a stored -2 is returned
                // as -2. PreisProKat and PreisProVkStamm behave the same way.
                return preisProEkStamm != 0 ? preisProEkStamm : 1;
            }
            set
            {
                preisProEkStamm = value;
            }
        }

        public decimal PreisProKat
        {
            get
            {
                return preisProKat != 0 ? preisProKat : 1;
            }
            set
            {
                preisProKat = value;
            }
        }

        public decimal PreisProVkStamm
        {
            get
            {
                return preisProVkStamm != 0 ? preisProVkStamm : 1;
            }
            set
            {
                preisProVkStamm = value;
            }
        }
    }
}
