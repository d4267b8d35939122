namespace WaWi.Stückliste
{
    /// <summary>
    /// Art der Objektnummern einer Stücklistenposition im Seriennummern-Druck (Spalte eType): die Bits, die
    /// SerialDruck.Checker setzt (1 = Charge, 2 = Seriennummer, beide = 3).
    /// </summary>
    public enum SerialChargenType
    {
        Charge = 1,
        Serial = 2,
        ChargeSerial = 3
    }
}
