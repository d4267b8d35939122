namespace FormularModul
{
    /// <summary>
    /// Strichcode-Art eines Barcodebildes (BarcodeHelper.Barcode2Grafik); die Etiketten-Drucke der WaWi
    /// (Lagerplatz-, Warenanhänger-Etiketten) nennen Code 128 und Code 39.
    /// </summary>
    public enum BarcodeTyp
    {
        Code_128,
        Code_39
    }
}
