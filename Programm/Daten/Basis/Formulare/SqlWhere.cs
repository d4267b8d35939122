namespace Daten.Basis.Formulare
{
    /// <summary>
    /// Filterwerte der Formularauswahl (FormularPicker.FormularFilter); None schaltet den
    /// Bereichsfilter ab.
    /// </summary>
    public static class SqlWhere
    {
        public const int None = 0;
    }
}
