namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Belegarten (einkaufbeleg.BelegTyp), deren offene Zeilen die Prüfung als verfügt zählt: Text/Lager bei Menge &gt;= 0,
    /// die beiden anderen bei Menge &lt; 0 (und für die Lieferantenbeistellung). Werte des
    /// <see cref="WindowsControlLibrary.Belege.BelegTyp"/>: die Gegenliste der Bestellt-Prüfung, die dieselben Zahlen
    /// vertauscht nimmt (Bestellung, Abrufbestellung bei Menge &gt;= 0; Int32.MinValue+1/+2 bei Menge &lt; 0).
    /// </summary>
    public enum eBestellungartikelpositionenTypen
    {
        Text = WindowsControlLibrary.Belege.BelegTyp.Angebot,
        Lager = WindowsControlLibrary.Belege.BelegTyp.Auftrag,
        BestellungArtikelPositionenStokTexte = WindowsControlLibrary.Belege.BelegTyp.Bestellung,
        LagerBestellscheinArtikelTexte = WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung
    }
}
