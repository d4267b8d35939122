/*
 * Plain data holder for one document type's print parameters (text IDs, print and article view
 * modes, sender details, a print label and footer RTF), each field taking its default when an
 * instance is created.
 */
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.WaWiEinrichtung;
public class BelegtypDruckparameter
{
    /// <summary>
    /// The ID fields have no initializer, so they stay zero until assigned.
    /// </summary>
    public int BelegBezTextID;
    public int BelegfussTextID;
    public BelegDruckeinstellungen BelegDruckeinstellungen = BelegDruckeinstellungen.KeineAnsicht;
    public ArtikelDruckAnsicht ArtikelDruckAnsicht = WindowsControlLibrary.Belege.ArtikelDruckAnsicht.SpaltenAnsicht;
    public int ID;
    public ArtikelDruckAnsicht ArtikelDruckAnsichtVorbeleg = WindowsControlLibrary.Belege.ArtikelDruckAnsicht.SpaltenAnsicht;
    public string AbsenderEMail = "";
    public string AbsenderName = "";
    public string Belegdruckbezeichnung = "";
    public string BelegfussRtf = RichTextConverter.EmptyRtf;
}
