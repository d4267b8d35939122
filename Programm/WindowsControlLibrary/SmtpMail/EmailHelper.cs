/*
 * Parses recipient strings and recipient objects into name/address pairs, checks them, and turns a
 * ';'-separated file list into attachments. Every parser first runs each entry through
 * TobitAdresskorrektur, which masks '@@' pairs as '§§' so that only real '@' signs drive the '@'
 * tests, then restores '@@' in the stored address. An entry is read either as 'Name <address>' or
 * as 'Name address', where the last space separates the address. Anything else is kept with Error
 * set to the original entry. CheckValidAddress and ValidateAddresses build on ExtractAddresses and
 * ExtractMailAddresses and add character rules, with extrazeichen holding the characters that may
 * not start or end an address.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.SmtpMail;

public static class EmailHelper
{
    public static string TobitAdresskorrektur(string adresse)
    {
        var intStart = adresse.IndexOf("@@");
        if (intStart > -1)
        {
            var intStart2 = adresse.LastIndexOf("@@");
            if (intStart2 > intStart)
                adresse = adresse.Replace("@@VON ", "§§§").Replace("@@", "§§");
        }

        return adresse;
    }

    /// <summary>
    /// Deferred: nothing is corrected until the result is enumerated, and enumerating twice runs
    /// the correction again over the source.
    /// </summary>
    public static IEnumerable<string> TobitKorrektur(IEnumerable<string> adressen)
    {
        foreach (var adresse in adressen)
            yield return TobitAdresskorrektur(adresse);
    }

    #region Extrahieren

    private static readonly char[] semicolon = [';'];
    private static readonly char[] colons = [',', ';'];
    private static readonly char[] brackets = ['<', '>'];
    /// <summary>
    /// Matches two words, a space and an address in angle brackets; the address needs '@' followed
    /// by either a domain whose final label has two to four letters or four dot-separated groups of
    /// one to three digits.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex defaultEmailFormatRegex = new(@"([\w\d,.-_~]+) ([\w\d,.-_~]+) <([\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3})))>");
    /// <summary>
    /// Anchored to the whole string, unlike defaultEmailFormatRegex, and allows a final domain
    /// label of 2 to 63 letters.
    /// </summary>
    public static readonly System.Text.RegularExpressions.Regex EmailRegex = new("^[\\w!#$%&'*+\\-/=?\\^_`{|}~]+(\\.[\\w!#$%&'*+\\-/=?\\^_`{|}~]+)*@((([\\-\\w]+\\.)+[a-zA-Z]{2,63})|(([0-9]{1,3}\\.){3}[0-9]{1,3}))$");

    public static MapiSupport.SmtpMail.AdressObjekt ExtractAddress(string adresse)
    {
        if (string.IsNullOrWhiteSpace(adresse))
            return null;

        adresse = adresse.Trim();

        defaultEmailFormatRegex.Match(adresse);
        return null;
    }

    public static MapiSupport.SmtpMail.AdressObjekt ExtractAddress(MapiSupport.SmtpMail.EMailAdresse adresse)
    {
        if (adresse == null) return null;
        defaultEmailFormatRegex.Match(adresse.Address);
        return null;
    }

    /// <summary>
    /// Splits on both ',' and ';', so a display name containing a comma ends up as two entries.
    /// Returns null for blank input; otherwise it returns one AdressObjekt per non-empty piece, in
    /// input order, with Error holding the uncorrected piece when it cannot be parsed.
    /// </summary>
    public static List<MapiSupport.SmtpMail.AdressObjekt> ExtractAddresses(string adresse)
    {
        if (string.IsNullOrWhiteSpace(adresse))
            return null;

        adresse = adresse.Trim();
        var adressen = new List<MapiSupport.SmtpMail.AdressObjekt>();
        var adrListe = adresse.Split(colons, System.StringSplitOptions.RemoveEmptyEntries);
        char[] charTrim = [' ', '"'];

        foreach (var bishher in adrListe)
        {
            var adr = bishher;
            var neu = new MapiSupport.SmtpMail.AdressObjekt();
            // 1. Tobit-Adressen korrigieren
            adr = TobitAdresskorrektur(bishher);
            // Only the first '<' and the first '>' decide the form, and '<' must come before '>'
            // for the bracket form.
            var intStart = adr.IndexOf('<');
            var intStop = adr.IndexOf('>');

            if (intStart != -1 && intStart < intStop) // Name <mail@adresse>
            {
                var adreine = adr.Split(brackets, System.StringSplitOptions.RemoveEmptyEntries);
                if (adreine.Length >= 2)
                {
                    // The '@' must sit after position 0, so '@ex.de' is rejected; the test runs on
                    // the corrected text, where '@@' pairs no longer count as '@'.
                    if (adreine[1].IndexOf('@') > 0)
                    {
                        // Non-blank text after '>' makes the whole entry an error.
                        if (adreine.Length > 2 && adreine[2].Trim() != "")
                            neu.Error = bishher;
                        else
                        {
                            // Restores the '@@' pairs masked by TobitAdresskorrektur.
                            neu.Adresse = adreine[1].Trim().Replace("§§", "@@");
                            if (neu.Adresse == "")
                                neu.Adresse = null;

                            neu.Name = adreine[0].Trim(charTrim);
                            if (neu.Name.IndexOfAny(colons) != -1)
                                neu.Name = "\"" + neu.Name + "\"";
                        }
                    }
                    else
                        neu.Error = bishher;
                }
                else if (adreine.Length == 1)
                {
                    if (adreine[0].IndexOf('@') > 0)
                    {
                        neu.Adresse = adreine[0].Trim().Replace("§§", "@@");
                        if (neu.Adresse == "")
                            neu.Adresse = null;

                        neu.Name = "";
                    }
                    else
                        neu.Error = bishher;
                }
                else
                    neu.Error = bishher;
            }
            else if (intStart == -1 && intStop == -1 && adr.IndexOf('@') > 0) // Name mail@adre sse
            {
                // Letztes Leerzeichen ist das vor der Adresse
                var vorSpace = "";
                var nachSpace = "";
                var adresse1 = "";
                neu.Adresse = adr.Trim(charTrim).Replace("§§", "@@");
                var intErste = neu.Adresse.IndexOf(" ");
                var intLetzte = neu.Adresse.LastIndexOf(" ");
                if (neu.Adresse == "")
                {
                    neu.Adresse = null;
                    neu.Error = bishher;
                }
                if (intErste != -1 && intLetzte != -1)
                {
                    vorSpace = neu.Adresse[..intErste];
                    nachSpace = neu.Adresse.Substring(intErste, intLetzte - intErste);
                    adresse1 = neu.Adresse.Substring(intLetzte, neu.Adresse.Length - intLetzte);
                    if (adresse1.IndexOf("@") > 0)
                    {
                        adresse1 = adresse1.TrimStart();
                        neu.Adresse = adresse1.Replace("§§", "@@");
                        neu.Name = vorSpace + nachSpace;
                    }
                    else
                        neu.Error = bishher;
                }
                else
                {
                    // With no space, the whole text becomes the address with an empty name; it is
                    // taken from adr, so surrounding quotes and spaces are kept.
                    neu.Name = "";
                    neu.Adresse = adr.Replace("§§", "@@");
                }
            }
            else
                neu.Error = bishher;

            // Every piece adds one entry, errors included; RemoveEmptyAdresses drops those without
            // an address.
            adressen.Add(neu);
        }

        return adressen;
    }

    /// <summary>
    /// Uses the same parsing as the string overload, but on each object's Address without splitting
    /// it, and Error holds that Address. Returns null for a null or empty sequence. The bracket
    /// form needs exactly two pieces, and a bare address without spaces takes DisplayName as its
    /// name.
    /// </summary>
    public static List<MapiSupport.SmtpMail.AdressObjekt> ExtractAddresses(IEnumerable<MapiSupport.SmtpMail.EMailAdresse> adressen)
    {
        if (adressen == null || !adressen.Any()) 
            return null;

        var adressobjekte = new List<MapiSupport.SmtpMail.AdressObjekt>();
        char[] charTrim = [' ', '"'];

        foreach (var adresse in adressen)
        {
            var zuAnalysieren = adresse.Address;
            // 1. Tobit-Adressen korrigieren
            var neu = new MapiSupport.SmtpMail.AdressObjekt();


            // A null Address throws inside TobitAdresskorrektur, because it calls IndexOf on its
            // argument.
            zuAnalysieren = TobitAdresskorrektur(adresse.Address);
            var intStart = zuAnalysieren.IndexOf('<');
            var intStop = zuAnalysieren.IndexOf('>');

            if (intStart != -1 && intStart < intStop) // Name <mail@adresse>
            {
                var adreine = zuAnalysieren.Split(brackets, System.StringSplitOptions.RemoveEmptyEntries);
                if (adreine.Length == 2)
                {
                    if (adreine[1].IndexOf('@') > 0)
                    {
                        if (adreine.Length > 2 && adreine[2].Trim() != "")
                            neu.Error = adresse.Address;
                        else
                        {
                            neu.Adresse = adreine[1].Trim().Replace("§§", "@@");
                            if (neu.Adresse == "")
                                neu.Adresse = null;

                            neu.Name = adreine[0].Trim(charTrim);
                            if (neu.Name.IndexOfAny(colons) != -1)
                                neu.Name = "\"" + neu.Name + "\"";
                        }
                    }
                    else
                        neu.Error = adresse.Address;
                }
                else if (adreine.Length == 1)
                {
                    if (adreine[0].IndexOf('@') > 0)
                    {
                        neu.Adresse = adreine[0].Trim().Replace("§§", "@@");
                        if (neu.Adresse == "")
                            neu.Adresse = null;

                        neu.Name = "";
                    }
                    else
                        neu.Error = adresse.Address;
                }
            }
            else if (intStart == -1 && intStop == -1 && zuAnalysieren.IndexOf('@') > 0) // Name mail@adre sse
            {
                // Letztes Leerzeichen ist das vor der Adresse
                var erstesleer = "";
                var mittleerleer = "";
                var letztesleer = "";
                neu.Adresse = zuAnalysieren.Trim(charTrim).Replace("§§", "@@");
                var intErste = neu.Adresse.IndexOf(" ");
                var intLetzte = neu.Adresse.LastIndexOf(" ");
                if (neu.Adresse == "")
                {
                    neu.Adresse = null;
                    neu.Error = adresse.Address;
                }
                if (intErste != -1 && intLetzte != -1)
                {
                    erstesleer = neu.Adresse[..intErste];
                    mittleerleer = neu.Adresse.Substring(intErste, intLetzte - intErste);
                    letztesleer = neu.Adresse.Substring(intLetzte, neu.Adresse.Length - intLetzte);
                    if (letztesleer.IndexOf("@") > 0)
                    {
                        letztesleer = letztesleer.TrimStart();
                        neu.Adresse = letztesleer.Replace("§§", "@@");
                        neu.Name = erstesleer + mittleerleer;
                    }
                    else
                        neu.Error = adresse.Address;
                }
                else
                {
                    // Falls back to the source object's DisplayName, or '' when that is null.
                    neu.Name = adresse.DisplayName ?? "";
                    neu.Adresse = zuAnalysieren.Replace("§§", "@@");
                }
            }
            else
                neu.Error = adresse.Address;

            adressobjekte.Add(neu);
        }
        return adressobjekte;
    }

    /// <summary>
    /// Splits on ';' only, so commas stay inside an entry. Each entry becomes an EMailAdresse built
    /// from the name and address, with Error left as '' when parsing succeeds.
    /// </summary>
    public static List<MapiSupport.SmtpMail.EMailAdresse> ExtractMailAddresses(string adresse)
    {
        if (string.IsNullOrWhiteSpace(adresse))
            return null;

        adresse = adresse.Trim();
        var adressen = new List<MapiSupport.SmtpMail.EMailAdresse>();
        var adrListe = adresse.Split(semicolon, System.StringSplitOptions.RemoveEmptyEntries);
        char[] charTrim = [' ', '"'];

        foreach (var bishher in adrListe)
        {
            var adr = string.Empty;
            var name = string.Empty;
            var error = string.Empty;
            var adrString = bishher;
            // 1. Tobit-Adressen korrigieren
            adrString = TobitAdresskorrektur(bishher);
            var intStart = adrString.IndexOf('<');
            var intStop = adrString.IndexOf('>');

            MapiSupport.SmtpMail.EMailAdresse neu;
            if (intStart != -1 && intStart < intStop) // Name <mail@adresse>
            {
                var adreine = adrString.Split(brackets, System.StringSplitOptions.RemoveEmptyEntries);
                if (adreine.Length >= 2)
                {
                    if (adreine[1].IndexOf('@') > 0)
                    {
                        if (adreine.Length > 2 && adreine[2].Trim() != "")
                            error = bishher;
                        else
                        {
                            adr = adreine[1].Trim().Replace("§§", "@@");
                            if (adr == "")
                                adr = null;

                            name = adreine[0].Trim(charTrim);
                            if (name.IndexOfAny(colons) != -1)
                                name = "\"" + name + "\"";
                        }
                    }
                    else
                        error = bishher;
                }
                else if (adreine.Length == 1)
                {
                    if (adreine[0].IndexOf('@') > 0)
                    {
                        adr = adreine[0].Trim().Replace("§§", "@@");
                        if (adr == "")
                            adr = null;

                        name = "";
                    }
                    else
                        error = bishher;
                }
                else
                    error = bishher;
            }
            else if (intStart == -1 && intStop == -1 && adrString.IndexOf('@') > 0) // Name mail@adre sse
            {
                // Letztes Leerzeichen ist das vor der Adresse
                var vorSpace = "";
                var nachSpace = "";
                var adreBmitNAch = "";
                // Same last-space rule as in ExtractAddresses.
                adr = adrString.Trim(charTrim).Replace("§§", "@@");
                var intErste = adr.IndexOf(" ");
                var intLetzte = adr.LastIndexOf(" ");
                if (adr == "")
                {
                    adr = null;
                    error = bishher;
                }
                if (intErste != -1 && intLetzte != -1)
                {
                    vorSpace = adr[..intErste];
                    nachSpace = adr.Substring(intErste, intLetzte - intErste);
                    adreBmitNAch = adr.Substring(intLetzte, adr.Length - intLetzte);
                    if (adreBmitNAch.IndexOf("@") > 0)
                    {
                        adreBmitNAch = adreBmitNAch.TrimStart();
                        adr = adreBmitNAch.Replace("§§", "@@");
                        name = vorSpace + nachSpace;
                    }
                    else
                        error = bishher;
                }
                else
                {
                    name = "";
                    adr = adrString.Replace("§§", "@@");
                }
            }
            else
                error = bishher;

            // On error, adr is '' except when the last-space split fails, where it holds the whole
            // trimmed text; a blank bracketed address gives null.
            neu = new(name, adr) {Error = error};
            adressen.Add(neu);
        }

        return adressen;

    }

    /// <summary>
    /// Anhang must not be null. Each ';'-separated piece becomes its own MailAttachment holding one
    /// path mapped to no document, with the default content type and location; each construction
    /// also raises the static attachCount through the Location setter.
    /// </summary>
    public static List<MailAttachment> ExtractMailAttachments(string Anhang)
    {
        var AnhangsListe = new List<MailAttachment>();
        var hängt = Anhang.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var anhängsel in hängt)
        {
            var liste = new Dictionary<string, IEcoDmsDokument> { { anhängsel, null } };
            AnhangsListe.Add(new MailAttachment(liste));
        }
        return AnhangsListe;
    }

    /// <summary>
    /// Returns a new list and leaves the input untouched; null input gives null.
    /// </summary>
    public static List<MapiSupport.SmtpMail.AdressObjekt> RemoveEmptyAdresses(List<MapiSupport.SmtpMail.AdressObjekt> liste)
    {
        return liste == null ? null : [..liste.Where(na => !string.IsNullOrEmpty(na.Adresse))];
    }

    #endregion Extrahieren

    #region Prüfen

    /// <summary>
    /// Returns null when the text is empty or every entry passes. Otherwise it returns a text
    /// describing the first failing entry, or the input itself when parsing throws or yields
    /// nothing.
    /// </summary>
    public static string CheckValidAddress(string Adressen)
    {
        if (string.IsNullOrEmpty(Adressen))
            return null;

        List<MapiSupport.SmtpMail.AdressObjekt> adrlist;
        try { adrlist = ExtractAddresses(Adressen); }
        catch { return Adressen; }
        if (adrlist == null || adrlist.Count == 0) return Adressen;

        foreach (var eadr in adrlist)
        {
            var adresse = eadr.Adresse;
            // Because ?? binds looser than +, this returns Error if it is set, else the name, a
            // space and the address.
            if (string.IsNullOrEmpty(adresse) || adresse.IndexOf("..") != -1) 
                return eadr.Error ?? eadr.Name + " " + adresse;

            var enthältEinAt = false;
            string tobitKorrigierteAdresse = null;

            // ExtractAddresses restored the '@@' pairs, so they are masked again here.
            // tobitKorrigierteAdresse keeps the unmasked text and stays null when nothing was
            // masked, which makes the failure texts below just the name plus '_'.
            var tobit = adresse.IndexOf("@@");
            if (tobit > -1)
            {
                var tobit2 = adresse.LastIndexOf("@@");

                if (tobit2 > tobit)
                {
                    tobitKorrigierteAdresse = adresse;
                    adresse = adresse.Replace("@@VON ", "§§§").Replace("@@", "§§");
                }
            }

            foreach (var ezei in extrazeichen)
            {
                if (adresse.StartsWith(ezei.ToString()) || adresse.EndsWith(ezei.ToString()))
                    return eadr.Name + "_" + tobitKorrigierteAdresse;
            }

            // A space after the first character returns the address itself.
            if (adresse.IndexOf(" ") > 0)
                return adresse;

            foreach (var s in adresse.ToCharArray())
            {
                if (s == '@')
                {
                    if (enthältEinAt)
                        return eadr.Name + "_" + tobitKorrigierteAdresse;
                    enthältEinAt = true;
                }
                else if (!char.IsLetterOrDigit(s) && !s.IstIn('.', '-', '_', '~'))
                    if (tobitKorrigierteAdresse == null || s != '§')
                        return eadr.Name + "_" + tobitKorrigierteAdresse;
            }
            if (!enthältEinAt)
                return eadr.Name + "_" + tobitKorrigierteAdresse;
        }
        return null;
    }

    /// <summary>
    /// Prüft die Email Adressen auf gültigkeit und gibt alle ungültigen Adressen zurück.
    /// </summary>
    public static IEnumerable<string> ValidateAddresses(IEnumerable<string> adressen)
    {
        if (adressen == null || !adressen.Any())
            return [];

        var ungültig = new Collection<string>();
        // The entries are joined and re-split by ExtractMailAddresses, so an input string that
        // itself holds several ';'-separated addresses is checked address by address.
        var addressList = string.Join(";", adressen);
        var extrahierteAdressen = ExtractMailAddresses(addressList)?.Select(adr => adr.Address) ?? Enumerable.Empty<string>();
        foreach (var adresse in extrahierteAdressen)
        {
            // Unlike CheckValidAddress, this collects failures instead of stopping, so every
            // failing address is returned.
            if (string.IsNullOrEmpty(adresse) || adresse.Contains(".."))
            {
                ungültig.Add(adresse);
                continue;
            }

            // The first- and last-character test runs on the corrected text. A single '@@' is left
            // untouched by TobitAdresskorrektur, so 'a@@b.de' fails the '@@' test below.
            var tobitKorrigierteAdresse = TobitAdresskorrektur(adresse);

            if (extrazeichen.Any(c => c == tobitKorrigierteAdresse[0] || c == tobitKorrigierteAdresse[^1]))
            {
                ungültig.Add(adresse);
                continue;
            }

            if (tobitKorrigierteAdresse.Contains("@@"))
            {
                ungültig.Add(adresse);
                continue;
            }

            // Checks the uncorrected address and, unlike CheckValidAddress, neither counts '@' nor
            // requires one; break keeps it to one entry per address.
            foreach (var s in adresse.ToCharArray())
            {
                if (!char.IsLetterOrDigit(s) && !s.IstIn('.', '-', '_', '~') && !(s == '§') && !(s == '@'))
                {
                    ungültig.Add(adresse); break;
                }
            }
        }

        return ungültig;
    }

    /// <summary>
    /// Characters that may not begin or end an address in either check.
    /// </summary>
    private static readonly char[] extrazeichen = ['@', '.', '-', '_', '~'];

    #endregion Prüfen
}
