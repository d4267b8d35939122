/*
 * Derives matching price figures for an article, namely VK, Marge, Rohertrag, Aufschlag and an
 * amount in the second currency (USD), from EK and one given figure. Each static Von… factory
 * builds an instance, whose constructor copies the exchange rate into DollarKurs, then treats zero
 * quantities as 1, computes per-unit prices and rounds any derived VK to the VK decimals from
 * ZephirEinrichtung. The rate sits in static fields shared by all instances and is reused only
 * while CacheDollarKurs is true.
 */
using WindowsControlLibrary;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;

namespace WaWi.Artikel.Artikelstamm
{
	/// <summary>
	/// Eine Klasse in die alle anderen Werte berechnet werden können
	/// </summary>
	public class Ertragswerte
	{
		public Ertragswerte()
		{
			// Without caching the rate is reloaded for every instance; with caching a stored -1
			// still forces one load.
			if ((!cacheDollarKurs) || staticDollarKurs == -1)
			{
                var währung = WindowsControlLibrary.Währungen.Währung.GetByID(WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung().ZweitWaehrungID);
				// If FMath.Wert1GenauerWert2 returns true the client-currency rate is used
				// directly, otherwise the reciprocal of the foreign rate, e.g. a FremdwährungsKurs
				// of 0.8 gives 1.25.
				if (FMath.Wert1GenauerWert2(währung.KursmandantenWährung, währung.FremdwährungsKurs))
				{
					staticDollarKurs = währung.KursmandantenWährung;
				}
				else
				{
					staticDollarKurs = 1 / währung.FremdwährungsKurs;
				}
			}
			this.DollarKurs = staticDollarKurs;
		}

        public static Ertragswerte VonAufschlag(decimal EK, decimal Aufschlag, decimal EKmenge, decimal VKmenge)
        {
            Ertragswerte r = new Ertragswerte();
            // Zero quantities count as 1 so the per-unit divisions cannot divide by zero; every
            // factory repeats this guard.
            if (VKmenge == 0)
                VKmenge = 1;
            if (EKmenge == 0)
                EKmenge = 1;
            r.VK = FMath.Round(FMath.ProzentAufschlagen(EK / EKmenge, Aufschlag) * VKmenge, WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK);
            r.Rohertrag = (r.VK / VKmenge - EK / EKmenge) * VKmenge;
            r.Marge = FMath.Marge(EK / EKmenge, r.VK / VKmenge);
            r.USD = r.VK * r.DollarKurs;
            return r;
        }

        public static Ertragswerte VonMarge(decimal EK, decimal Marge, decimal EKmenge, decimal VKmenge)
        {
            Ertragswerte r = new Ertragswerte();
            if (VKmenge == 0)
                VKmenge = 1;
            if (EKmenge == 0)
                EKmenge = 1;
            // Solves for VK per unit as EK × 100 / (100 − Marge). Example: EK 80, EKmenge 1, Marge
            // 20, VKmenge 1 gives 100, Rohertrag 20 and Aufschlag 25; a Marge of exactly 100 makes
            // the divisor zero and throws DivideByZeroException.
            r.VK = FMath.Round(-(EK * 100 / EKmenge) / (Marge - 100) * VKmenge, WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK);
            r.Rohertrag = (r.VK / VKmenge - EK / EKmenge) * VKmenge;
            r.USD = r.VK * r.DollarKurs;
            // An EK of 0 would make the per-unit EK a zero divisor, so Aufschlag is set to 0
            // instead.
            if (EK == 0)
            {
                r.Aufschlag = 0;
            }
            else
            {
                r.Aufschlag = (100 * (r.VK / VKmenge)) / (EK / EKmenge) - 100;
            }
            return r;
        }

        public static Ertragswerte VonPreis(decimal EK, decimal VK, decimal EKmenge, decimal VKmenge)
        {
            Ertragswerte r = new Ertragswerte();

            if (VKmenge == 0)
                VKmenge = 1;
            if (EKmenge == 0)
                EKmenge = 1;
            // Example: EK 20, EKmenge 2, VK 36, VKmenge 3 give unit prices 10 and 12, Rohertrag 6
            // and Aufschlag 20; the given VK is used without rounding.
            r.Rohertrag = (VK / VKmenge - EK / EKmenge) * VKmenge;
            r.USD = VK * r.DollarKurs;
            r.Marge = FMath.Marge(EK / EKmenge, VK / VKmenge);
            if (EK == 0)
            {
                r.Aufschlag = 0;
            }
            else
            {
                r.Aufschlag = (100 * (VK / VKmenge)) / (EK / EKmenge) - 100;
            }
            return r;
        }

        public static Ertragswerte VonRohertrag(decimal EK, decimal Rohertrag, decimal EKmenge, decimal VKmenge)
        {
            Ertragswerte r = new Ertragswerte();
            if (VKmenge == 0)
                VKmenge = 1;
            if (EKmenge == 0)
                EKmenge = 1;
            // Spreads Rohertrag over VKmenge and adds it to EK per unit: EK 10, EKmenge 1,
            // Rohertrag 6, VKmenge 2 give (10 + 3) × 2 = 26 and Aufschlag 30.
            r.VK = FMath.Round(((EK / EKmenge) + (Rohertrag / VKmenge)) * VKmenge, WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK);
            r.Marge = FMath.Marge(EK / EKmenge, r.VK / VKmenge);
            r.USD = r.VK * r.DollarKurs;
            if (EK == 0)
            {
                r.Aufschlag = 0;
            }
            else
            {
                r.Aufschlag = (100 * (r.VK / VKmenge)) / (EK / EKmenge) - 100;
            }
            return r;
        }

        public static Ertragswerte VonUSD(decimal EK, decimal Usd, decimal EKmenge, decimal VKmenge)
        {
            Ertragswerte r = new Ertragswerte();
            if (VKmenge == 0)
                VKmenge = 1;
            if (EKmenge == 0)
                EKmenge = 1;
            // The given second-currency amount is divided by the same DollarKurs that the other
            // methods use to derive USD from VK, so this is the inverse of that conversion.
            r.VK = FMath.Round(Usd / r.DollarKurs, WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK);
            r.Rohertrag = (r.VK / VKmenge - EK / EKmenge) * VKmenge;
            r.Marge = FMath.Marge(EK / EKmenge, r.VK / VKmenge);
            if (EK == 0)
            {
                r.Aufschlag = 0;
            }
            else
            {
                r.Aufschlag = (100 * (r.VK / VKmenge)) / (EK / EKmenge) - 100;
            }
            return r;
        }

        public static bool CacheDollarKurs
        {
            get { return cacheDollarKurs; }
            // Switching caching off resets the rate to -1 so the next constructor loads it again;
            // switching it on keeps whatever rate is stored.
            set
            {
                cacheDollarKurs = value;
                if (!value)
                    staticDollarKurs = -1;
            }
        }

        /// <summary>
        /// Each factory leaves the field of its own input figure at 0, e.g. VonMarge sets no Marge
        /// and VonPreis sets no VK.
        /// </summary>
        public decimal VK;
		public decimal Marge;
		public decimal Rohertrag;
		public decimal Aufschlag;
		public decimal USD;
		public decimal DollarKurs;
        static decimal staticDollarKurs = -1;
        static bool cacheDollarKurs = false;
    }
}
