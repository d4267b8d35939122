/*
 * Kinds of contact, numbered from 1 with Alle as 1, so the default value 0 names no member.
 */
namespace Daten.Wawi._Enumerationen
{
    public enum Kontaktart
    {
        Alle = 1,
        Sonstige = 0x2,
        Besuch = 0x3,
        EMail = 0x4,
        Brief = 0x5,
        Fax = 0x6,
        Angebot = 0x7,
        Rechnung = 0x8,
        Mahnung = 0x9,
        Telefon = 0xA,
        Fernwartung = 0xB,
        Telefonaquise = 0xC,
    }
}
