/*
 * Values for IVDAabrufdatum.Typ: new, changed or unchanged, numbered implicitly from 0.
 */
namespace WaWi.Belege.Interfaces
{
    public enum VDAabrufdatumTyp
    {
        Neu,
        Änderung,
        KeineÄnderung
    }
}
