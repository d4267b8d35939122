namespace FiBuModul.Base
{
    /// <summary>
    /// Welche Buchungen eine Buchungsperiode zulässt; der Standardwert lässt keine zu.
    /// </summary>
    public enum BuchungsArt
    {
        keineBuchung = 0,
        nurUmbuchung = 1,
        alleBuchungen = 2,
        JahresabschlussErforderlich = 3
    }
}
