using WindowsControlLibrary.Belege;

namespace WaWi.Belege.ImportExport
{
    /// <summary>
    /// Positionsarten, die der Belegaustausch unterscheidet (Werte wie <see cref="PositionsTyp"/>).
    /// Jede andere Art wird als Artikelposition importiert.
    /// </summary>
    public enum Positionstyp
    {
        Artikelposition = PositionsTyp.Artikel,
        Stückliste = PositionsTyp.Stückliste,
        PositionsInformation = PositionsTyp.PositionsInformation,
        Positionsrabatt = PositionsTyp.Positionsrabatt,
        Positionsaufschlag = PositionsTyp.Positionsaufschlag,
    }
}
