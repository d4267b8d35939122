using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WindowsControlLibrary.Globalization;

namespace DatabaseLibrary.JSON
{
    /// <summary>
    /// Mehrsprachiger Text, in der Datenbank als JSON-Objekt je Sprache gespeichert, z. B.
    /// {"ger":"Schraube","eng":"screw"}. Ein Text, der kein solches JSON ist, gilt für alle Sprachen.
    /// Dazu die JSON-Helfer des Programms (Newtonsoft.Json).
    /// </summary>
    public class ZJson
    {
        private readonly Dictionary<IsoCode, string> texte = new Dictionary<IsoCode, string>();
        private string einfacherText;
        private readonly IsoCode isoCode;

        public ZJson(IsoCode IsoCode)
        {
            isoCode = IsoCode;
        }

        /// <summary>Liest den gespeicherten Text (JSON oder einfacher Text).</summary>
        public ZJson(IsoCode IsoCode, string Json) : this(IsoCode)
        {
            JSON = Json;
        }

        /// <summary>Ein Text in der Sprache.</summary>
        public ZJson(string Text, IsoCode IsoCode) : this(IsoCode)
        {
            SetString(IsoCode, Text);
        }

        /// <summary>Ein Text für alle Sprachen, wenn eine Sprache keinen eigenen hat.</summary>
        public static bool HasJoker { get; set; } = true;

        public static IsoCode Joker => IsoCode.ALL;

        /// <summary>Der gespeicherte Text: das JSON-Objekt, oder "" wenn leer.</summary>
        public string JSON
        {
            get
            {
                if (texte.Count == 0)
                    return einfacherText ?? "";
                var o = new JObject();
                foreach (var t in texte)
                    o[t.Key.Code] = t.Value;
                return o.ToString(Formatting.None);
            }
            set
            {
                texte.Clear();
                einfacherText = null;
                if (IsJSON(value, out var t))
                {
                    foreach (var e in t)
                        texte[e.Key] = e.Value;
                }
                else
                    einfacherText = string.IsNullOrEmpty(value) ? null : value;
            }
        }

        public bool IsEmpty => texte.Count == 0 && string.IsNullOrEmpty(einfacherText);

        public List<IsoCode> IsoCodeKeys => texte.Keys.ToList();

        public List<string> Values => texte.Count == 0 && einfacherText != null ? new List<string> { einfacherText } : texte.Values.ToList();

        /// <summary>Der Text in der Sprache des Objekts.</summary>
        public string GetString() => GetString(isoCode) ?? (HasJoker ? GetString(Joker) : null) ?? "";

        /// <summary>Der Text in der Sprache, oder null wenn es keinen gibt.</summary>
        public string GetString(IsoCode IsoCode)
        {
            if (texte.Count == 0)
                return einfacherText;
            return IsoCode != null && texte.TryGetValue(IsoCode, out var t) ? t : null;
        }

        public void SetString(string Text) => SetString(isoCode, Text);

        public void SetString(IsoCode IsoCode, string Text)
        {
            if (einfacherText != null && texte.Count == 0 && Joker != IsoCode && HasJoker)
                texte[Joker] = einfacherText;
            einfacherText = null;
            if (string.IsNullOrEmpty(Text))
                texte.Remove(IsoCode);
            else
                texte[IsoCode] = Text;
        }

        public ZJson Clone() => new ZJson(isoCode, JSON);

        /// <summary>Entfernt alle Texte.</summary>
        public void Clear() => JSON = null;

        /// <summary>Ersatztext, wenn die Sprache keinen eigenen hat: der Text für alle Sprachen, sonst der erste vorhandene.</summary>
        public string GetTempString() => GetString(Joker) ?? Values.FirstOrDefault() ?? "";

        /// <summary>
        /// ID der Zeile der Tabelle, deren mehrsprachiger Text in der Sprache (oder als Text für alle Sprachen)
        /// gleich dem Text ist; 0, wenn es keine gibt.
        /// </summary>
        public static int FindID(DbConnection Db, IsoCode IsoCode, string Tabelle, string IdSpalte, string TextSpalte, string Text)
        {
            if (string.IsNullOrEmpty(Text))
                return 0;
            using (var dr = Db.getResultReaderEx("SELECT " + IdSpalte + ", " + TextSpalte + " FROM " + Tabelle))
            {
                while (dr.Read())
                {
                    var z = new ZJson(IsoCode, dr.GetNullsafeString(TextSpalte));
                    if (z.GetString(IsoCode) == Text || z.GetString(Joker) == Text)
                        return dr.GetInt32(IdSpalte);
                }
            }
            return 0;
        }

        /// <summary>Der Text in der Sprache des Objekts (wie GetString); gespeichert wird JSON.</summary>
        public override string ToString() => GetString();

        /// <summary>Ist der Text ein mehrsprachiges JSON-Objekt?</summary>
        public static bool IsJSON(string Text) => IsJSON(Text, out _);

        public static bool IsJSON(string Text, out Dictionary<IsoCode, string> Texte)
        {
            Texte = null;
            if (string.IsNullOrWhiteSpace(Text) || !Text.TrimStart().StartsWith("{"))
                return false;
            try
            {
                var o = JObject.Parse(Text);
                var erg = new Dictionary<IsoCode, string>();
                foreach (var p in o.Properties())
                {
                    var iso = IsoCode.GetByCode(p.Name, true);
                    if (iso == IsoCode.Invalid || p.Value.Type != JTokenType.String)
                        return false;
                    erg[iso] = (string)p.Value;
                }
                Texte = erg;
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// LIKE-Muster, das den Suchtext im Text der Sprache findet (ohne Sprache in irgendeinem),
        /// z. B. %"ger":"%müller%"%. Die Klammern des Objekts setzt der Aufrufer.
        /// </summary>
        public static string SubSearchString(IsoCode IsoCode, string Suchtext)
        {
            string wert = JsonConvert.ToString(Suchtext ?? "");
            wert = wert.Substring(1, wert.Length - 2).Replace("%", "\\%").Replace("_", "\\_");
            return IsoCode == null ? $"%\"%{wert}%\"%" : $"%\"{IsoCode.Code}\":\"%{wert}%\"%";
        }

        public static string SerializeObject(object Objekt, bool Eingerückt = true)
            => JsonConvert.SerializeObject(Objekt, Eingerückt ? Formatting.Indented : Formatting.None);

        public static T DeserializeObject<T>(string Json) => JsonConvert.DeserializeObject<T>(Json);

        public static string Reformat_Indented(string Json) => JToken.Parse(Json).ToString(Formatting.Indented);

        public static string Reformat_NoIndented(string Json) => JToken.Parse(Json).ToString(Formatting.None);
    }
}
