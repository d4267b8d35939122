namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Art einer Stücklistenposition (Spalte stklst_positionen.Art). Die Stückliste schreibt dort den
    /// <see cref="WindowsControlLibrary.Belege.PositionsTyp"/> der Position; die Werte sind dessen.
    /// </summary>
    public enum eStklstPositionsarten
    {
        Artikel = WindowsControlLibrary.Belege.PositionsTyp.Artikel,
        Stuecklisten = WindowsControlLibrary.Belege.PositionsTyp.Stückliste,
        LieferantenArtikel = WindowsControlLibrary.Belege.PositionsTyp.Lieferantenartikel,

        /// <summary>Name, unter dem Lagerverwaltung (als StuecklistenPositionsArt) die Lieferantenartikel-Position nennt:
        /// ihre ArtikelID ist eine lieferantenartikelstamm-ID.</summary>
        LieferantenartikelStamm = LieferantenArtikel
    }
}
