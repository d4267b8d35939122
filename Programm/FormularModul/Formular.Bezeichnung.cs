/*
 * Keeps the form's multilingual name in two forms, the JSON string bezeichnungJson and a
 * MehrsprachenText object. The getter builds the object from the JSON on first read, with one
 * entry per language key. SetBezeichnung edits the object one language at a time.
 * BezeichnungÜbernehmen writes the object back as JSON, so edits reach bezeichnungJson only after
 * that call.
 */
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;

namespace FormularModul
{
    /// <summary>
    /// Die mehrsprachige Bezeichnung des Formulars (aName, JSON) als MehrsprachenText.
    /// </summary>
    public partial class Formular
    {
        /// <summary>
        /// Null until it is first read or set. Once built, it is the only source used, and
        /// bezeichnungJson is not parsed again.
        /// </summary>
        private MehrsprachenText bezeichnungSprachText;

        public MehrsprachenText BezeichnungSprachText
        {
            get
            {
                // If the JSON is empty, the getter returns null instead of an empty object, so
                // callers must check for null.
                if (bezeichnungSprachText == null && !string.IsNullOrEmpty(bezeichnungJson))
                {
                    bezeichnungSprachText = new MehrsprachenText(false) { JsonModus = true };
                    ZJson json = new ZJson(IsoCode.GER, bezeichnungJson);
                    foreach (IsoCode iso in json.IsoCodeKeys)
                        bezeichnungSprachText[Sprache.GetSprachId(iso)] = json.GetString(iso);
                }
                return bezeichnungSprachText;
            }
            set => bezeichnungSprachText = value;
        }

        /// <summary>
        /// Setzt die Bezeichnung in der Sprache SprachID.
        /// </summary>
        public void SetBezeichnung(string Bezeichnung, int SprachID)
        {
            // Builds an empty text in JSON mode when none exists yet, so the first language can be
            // set even if the form had no name.
            if (BezeichnungSprachText == null)
                BezeichnungSprachText = new MehrsprachenText(false) { JsonModus = true };
            BezeichnungSprachText[SprachID] = Bezeichnung;
        }

        /// <summary>
        /// Does nothing if the text was never read or set, which leaves bezeichnungJson unchanged.
        /// </summary>
        partial void BezeichnungÜbernehmen()
        {
            if (bezeichnungSprachText != null)
                bezeichnungJson = bezeichnungSprachText.JSON_String;
        }
    }
}
