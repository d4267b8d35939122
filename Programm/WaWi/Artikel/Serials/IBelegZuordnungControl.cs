using DatabaseLibrary.Base;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Globalization;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege;

namespace WaWi.Artikel.Serials
{
    /// <summary>
    /// Changes are recorded as a new match code and old entries are kept, so existing LEO_LOID
    /// references remain valid.
    /// </summary>
    public interface IBelegZuordnungControl
    {
        /// <summary>
        ///  Dieses Steuerelement wird zum ändern bestehender Lagerbuchungen verwendet.
        ///  Ursprünglich als reines Serien-Chargen-Nr-Zuordnungsfeld an FA angehängt.
        /// 
        /// ! Änderungen werden als neuer Matcode erfasst wobei die alten erhalten bleiben.
        /// ! Die Machinärlesbare Referenz "LEO_LOID" im zu zuordnenden. LE-Objekt bleibt erhalten.
        /// 
        /// Info FA LEO und LE heißen bei seriell geführte Artikel auch "Lieferobjekt"
        /// </summary>
        /// <param name="FAID">Primärschlüssel Tabelle WaWi_FA_Kopf</param>
        void Init(int FAID);
    }
}
