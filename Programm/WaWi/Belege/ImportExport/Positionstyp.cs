using WindowsControlLibrary.Belege;

namespace WaWi.Belege.ImportExport
{
    /// <summary>
    /// Positionsarten, die der Belegaustausch unterscheidet (Werte wie <see cref="PositionsTyp"/>).
    /// Jede andere Art wird als Artikelposition importiert.
    /// </summary>
    public enum Positionstyp
    {
        Artikelposition = (int)PositionsTyp.Artikel,
        Stückliste = (int)PositionsTyp.Stückliste,
        PositionsInformation = (int)PositionsTyp.PositionsInformation,
        Positionsrabatt = (int)PositionsTyp.Positionsrabatt,
        Positionsaufschlag = (int)PositionsTyp.Positionsaufschlag,
    }
}
