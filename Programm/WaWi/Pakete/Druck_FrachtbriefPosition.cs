/*
 * Holds the fields of one print position and decides whether another position may be merged with
 * it, by matching Lieferschein, Abladestelle, Verpackung, Stapelfaktor, Inhalt and s3pLevel.
 */
using Daten.Basis;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Pakete
{
    public class Druck_FrachtbriefPosition
    {
        public int Anzahl;
        internal int s3pIndex;
        internal int s3pLevel = 0;
        public int Stapelfaktor = 0;
        public decimal GewichtBrutto = 0;
        public decimal GewichtLM = 0;
        internal decimal summenVolumen = 0;
        public string Abladestelle;
        public string Inhalt;
        public string Lieferschein;
        public string Verpackung;

        public bool KannZusammengefasstWerden(Druck_FrachtbriefPosition FBP)
        {
            // Anzahl, the weights, summenVolumen and s3pIndex are not compared, so positions that
            // differ only in these still count as mergeable; a null FBP throws.
            return 
                (FBP.Lieferschein == Lieferschein &&
                FBP.Abladestelle == Abladestelle &&
                FBP.Verpackung == Verpackung &&
                FBP.Stapelfaktor == Stapelfaktor &&
                FBP.Inhalt == Inhalt &&
                FBP.s3pLevel == s3pLevel);
        }
    }
}
