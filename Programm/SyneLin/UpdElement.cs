/*
 * Describes one entry of an update listing. The constructor matches the element name against a
 * regex pattern that must succeed, reads the optional named groups "lng" and "version", and rounds
 * the timestamp to the minute. It then builds the download URL from the parent URL.
 */
using System;
using System.Linq;
using System.Data;

using Tools;

using Daten;


using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Base;
using System.Web;
using System.Text.RegularExpressions;

namespace SyneLin
{
    public class UpdElement
    {
        /// <summary>
        /// The lng group must equal the CodeUpper of exactly one IsoCode, or Single throws. Names
        /// with the Formular key prefix are URL-encoded with win1252Encoding, and '+' becomes "%20"
        /// because UrlEncode writes spaces as '+', so "a b" becomes "a%20b". Other names are
        /// appended unencoded.
        /// </summary>
        public UpdElement(String ElterUrl, String ElementName, DateTime Zeitstempel, String Muster)
        {
            this.ElementName = ElementName;
            this.Zeitstempel = Util.RoundMinute(Zeitstempel);
            Treffer = Regex.Match(this.ElementName, Muster);

            if (!Treffer.Success)
            {
                throw new Exception("Invalider Elementname");
            }
            if (Treffer.Groups.Cast<Group>().Any(a => a.Name == "lng"))
                IsoCode = EnumWrapper.GetValues<IsoCode>().Where(w => w.CodeUpper == Treffer.Groups["lng"].Value).Single();

            if (Treffer.Groups.Cast<Group>().Any(a => a.Name == "version"))
                Version = VersionHelper.Parse(Treffer.Groups["version"].Value, true);

            if (ElementName.StartsWith(ZephirPaket.Formular.UniqueKey + "_"))
            {
                Url = ElterUrl + "/" + HttpUtility.UrlEncode(ElementName, UpdHelper.win1252Encoding).Replace("+", "%20");
            }
            else
            {
                Url = ElterUrl + "/" + ElementName;
            }
        }

        public DateTime Zeitstempel { get; }
        public IsoCode IsoCode { get; }
        public Version Version { get; }
        public Match Treffer { get; set; }
        public String ElementName { get; set; }
        public String Url { get; internal set; }
    }
}
