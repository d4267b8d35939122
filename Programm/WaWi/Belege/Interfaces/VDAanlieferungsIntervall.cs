/*
 * Interval values are numbered explicitly 0 to 3, so reordering members keeps their numbers.
 */
namespace WaWi.Belege.Interfaces
{
    public enum VDAanlieferungsIntervall
    {
        Gemäß_Lieferdatum = 0,
        Täglich = 1,
        Wöchentlich = 2,
        Monatlich = 3
    }
}
