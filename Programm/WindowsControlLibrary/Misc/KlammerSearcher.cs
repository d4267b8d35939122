using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using WindowsControlLibrary;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Repairs an RTF string whose font table names fonts missing from the available list: it pairs
    /// braces, reads the table, flags unknown fonts, rebuilds the table and forces a fallback size
    /// on text set in those fonts.
    /// </summary>
    public class KlammerSearcher
    {
        private const string GreekFont = "Greek";

        //--> Prüfe den RTF String und hänge fehlende Fonts an.
        private Dictionary<int, int> fontIndexes = new Dictionary<int, int>(); //--> K,V: Key: Font ID - Value: StartIndex Font Wert
        private Dictionary<int, string> fontTabelle = new Dictionary<int, string>(); //--> K,V: Key: Font ID - Value: Font Name
        /// <summary>
        /// Keyed by the span of each \fN control word in the body, valued with N, so later code can
        /// splice around that span.
        /// </summary>
        private Dictionary<GKlammer, int> f_IndexesInBody = new Dictionary<GKlammer, int>(); //--> K,V: Key = GKalmmerObject - mit Indexe für alle /f Angaben im RTF Body (nach dem letzten Tag).
        private Dictionary<GKlammer, int> fs_IndexesInBody = new Dictionary<GKlammer, int>(); //--> K,V: Key = GKalmmerObject - mit Indexe fpr alle /fs Angaben im RTF Body (nach dem letzten Tag).
        private List<GKlammer> fontSizeIndexes = new List<GKlammer>(); //--> List mit den Indexen der FontBeschreibung.

        /// <summary>
        /// Set twice: first to the end of the rebuilt font table, then to the body start just after
        /// "\viewkind4".
        /// </summary>
        private int indexViewKind; //--> Index, an dem der Body nach "\viewkind" anfängt.
        private List<string> laf = new List<string>();
        private bool repairJust4FalscheFonts = false;
        private List<int> unkownFontListIndex = new List<int>();
        private StringBuilder richtigeRTF = new StringBuilder();
        private int lastLIndex, lastRIndex;
        private int nextBodyIndex; //--> Erster Body-Index, den SetTheFontSize noch nicht kopiert hat.
        private int leftKlammerCount;
        private int rightKlammerCount;

        public StringBuilder RichtigeRTF
        {
            get { return richtigeRTF; }
            set { richtigeRTF = value; }
        }

        public List<GKlammer> FontSizeIndexes
        {
            get { return fontSizeIndexes; }
            set { fontSizeIndexes = value; }
        }

        public Dictionary<int, int> FontIndexes
        {
            get { return fontIndexes; }
            set { fontIndexes = value; }
        }

        public Dictionary<int, string> FontTabelle
        {
            get { return fontTabelle; }
        }

        public Dictionary<GKlammer, int> FontIndexesInBody
        {
            get { return f_IndexesInBody; }
            set { f_IndexesInBody = value; }
        }

        public Dictionary<GKlammer, int> FontSizeIndexesInBody
        {
            get { return fs_IndexesInBody; }
            set { fs_IndexesInBody = value; }
        }

        public List<string> ListAvailableFonts
        {
            set { laf = value; }
        }

        public bool RepairJust4FalscheFonts
        {
            set { repairJust4FalscheFonts = value; }
        }

        public int IndexViewKind
        {
            get { return indexViewKind; }
            set { indexViewKind = value; }
        }

        public int LastLeftIndexFounded
        {
            get { return lastLIndex; }
            set { lastLIndex = value; }
        }

        public int LastRightIndexFounded
        {
            get { return lastRIndex; }
            set { lastRIndex = value; }
        }

        public int LeftKlammerCount
        {
            get { return leftKlammerCount; }
            set { leftKlammerCount = value; }
        }

        public int RightKlammerCount
        {
            get { return rightKlammerCount; }
            set { rightKlammerCount = value; }
        }

        /// <summary>
        /// -1 marks that no brace has been found yet.
        /// </summary>
        public KlammerSearcher()
        {
            lastLIndex = -1;
            lastRIndex = -1;
        }

        //--> hinzufügen die Fonts Infos und hänge fehlende Fonts an.
        /// <summary>
        /// Fügt Font-Informationen in die gefundenen KlammerPaare ein.
        /// </summary>
        public StringBuilder AddFontInfo(StringBuilder RichtigeRTF, int NR, string[] FontInfo)
        {
            // One entry per pair after the first, because LGK[0] is the whole font table and not a
            // single font.
            StringBuilder[] FontInformation = new StringBuilder[NR - 1];
            for (int i = 0; i < NR - 1; i++)
            {
                FontInformation[i] = new StringBuilder("");
                // Every slot gets FontInfo[0] as its name and IDs 0..NR-2, so the original IDs are
                // discarded.
                FontInformation[i].Append("\\f").Append(i).Append("\\fnil\\fcharset0 ").Append(FontInfo[0]).Append(";");
                RichtigeRTF.Append("{").Append(FontInformation[i]).Append("}");
            }
            return RichtigeRTF;
        }
        /// <summary>
        /// Fügt Font-Informationen in die gefundene KlammerPaare ein. Einerseits wird die Font-Info angehängt, anderestis wird
        /// sie repariert, falls nötig.
        /// </summary>
        public StringBuilder AddFontInfoAndRepair(StringBuilder RichtigeRTF, string WRTF, List<GKlammer> LGK, string[] FontInfo)
        {
            int maxLGK = LGK.Count;
            // As in AddFontInfo, slot i stands for pair i+1, since pair 0 spans the whole table.
            StringBuilder[] FontInformation = new StringBuilder[maxLGK - 1];
            for (int i = 0; i < maxLGK - 1; i++)
            {
                bool found = false;
                bool isAfterFix_AGreekFont = false;
                // Slot i is matched against the unknown font IDs, so this assumes the table's IDs
                // run 0,1,2... in order.
                foreach (int it in unkownFontListIndex)
                {
                    if (i == it)
                    {
                        found = true;
                        // Only unknown IDs are in unkownFontListIndex, and ExtractFontTableInfo
                        // added every one of them to fontTabelle, so this lookup finds its key.
                        if (fontTabelle[it].IndexOf(GreekFont) != -1)
                        {
                            isAfterFix_AGreekFont = true;
                        }
                    }
                }
                if (found)
                {
                    if (isAfterFix_AGreekFont)
                    {
                        //--> Format: {\f2\fnil\fprq2\fcharset161 Microsoft Sans Serif Greek;}

                        FontInformation[i] = new StringBuilder("").Append("\\f").Append(i).Append("\\fnil\\fprq2\\fcharset161 ").Append(FontInfo[0]).HinzufügeLeerzeichen_L(GreekFont).Append(";");
                        RichtigeRTF.Append("{").Append(FontInformation[i]).Append("}");
                    }
                    else
                    {
                        FontInformation[i] = new StringBuilder("").Append("\\f").Append(i).Append("\\fnil\\fcharset0 ").Append(FontInfo[0]).Append(";");
                        RichtigeRTF.Append("{").Append(FontInformation[i]).Append("}");
                    }
                }
                else
                {
                    // Known fonts are copied verbatim, braces included, from the original pair.
                    for (int index = LGK[i + 1].LeftIndex; index <= LGK[i + 1].RightIndex; index++)
                    {
                        RichtigeRTF.Append(WRTF[index]);
                    }
                }

            }
            // The rebuilt table ends here; SetTheFontSize later moves this to the body start.
            this.IndexViewKind = RichtigeRTF.Length;

            return RichtigeRTF;
        }
        /// <summary>
        /// Hinzufügen der Greek Fonts an der ganzen Liste der Fonts.
        /// </summary>
        public void AddGreekFonts()
        {
            // With fewer than two entries nothing is added. The loop bound is fixed first so that
            // the appended names are not visited again, which would never end.
            if (this.laf.Count > 1)
            {
                int maxLAF = laf.Count;
                for (int i = 0; i < maxLAF; i++)
                {
                    laf.Add(laf[i] + " " + GreekFont);
                }
            }
        }

        /// <summary>
        /// Answers whether FontName could be the end of a font name in laf, so the caller knows to
        /// keep reading words to the left. Only useful before ExistAnUnkownFont, as the comment
        /// below says.
        /// </summary>
        private bool CouldBeValidFont(string FontName)
        {
            //--> Achtung CouldBeValidFont() ist nur vor der Methode ExistAnUnkownFont() intressant. 
            bool result = false;
            bool isGreek = false;
            foreach (string sLAF in laf)
            {
                string[] sFL = sLAF.EntferneSpezialZeichen().Split(' ');
                string[] sFN = FontName.EntferneSpezialZeichen().Split(' ');

                #region >>> Durchwandele die Liste und schaue, ob der Greek und nicht Greek grundsätzlich stimmen.
                // A name ending in "Greek" is only compared with list entries that also end in
                // "Greek".
                if (String.Equals(sFN[sFN.Length - 1], GreekFont))
                {
                    isGreek = true;
                    if (!String.Equals(sFL[sFL.Length - 1], GreekFont))
                    {
                        continue;
                    }
                }
                #endregion

                #region >>> Schaue Gleichheit und Teilgleichheit (in der Reihe von hinten nach vorne) in die Fonts.
                if (sFL.Length != 0) //--> muss sein!!!!!!!!!!!!!!
                {
                    if (isGreek)
                    {
                        // A lone "Greek" counts as a possible suffix of some Greek name.
                        if (sFN.Length == 1)
                        {
                            return true;

                        }
                        else
                        {
                            // Strips the trailing "Greek" and checks the rest of the name again.
                            StringBuilder sb = new StringBuilder("");
                            for (int i = 0; i < sFN.Length - 1; i++)
                            {
                                sb.Append(sFN[i]).HinzufügeLeerzeichen();
                            }

                            result = CouldBeValidFont(sb.TrimEnd().ToString());
                            return result;

                        }

                    }
                    else
                    {
                        if ((sFL.Length > 1) && (sFN.Length > 1))
                        {
                            // With equal word counts an exact match means the name is complete, so
                            // false tells the caller to stop extending.
                            if (sFL.Length == sFN.Length)
                            {
                                if (String.Equals(sLAF, FontName))
                                {
                                    result = false;
                                    return result;
                                }
                                else
                                {
                                    continue;
                                }

                            }

                            // Counts down once per word of FontName found in the entry; 0 means
                            // every word matched. Example: "Sans Serif" against "Microsoft Sans
                            // Serif" reaches 0.
                            int result2 = sFN.Length;
                            bool b = false;

                            foreach (string zFN in Enumerable.Reverse(sFN))
                            {
                                foreach (string zFL in Enumerable.Reverse(sFL))
                                {
                                    if (String.Equals(zFN, zFL))
                                    {
                                        b = true;
                                        result2--;
                                        break;
                                    }

                                }

                                if (!b)
                                {
                                    break;
                                }
                            }

                            if (b)
                            {
                                if (result2 == 0)
                                {
                                    result = true;
                                    return result;
                                }
                                else
                                {
                                    continue;
                                }

                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // A single word is only a possible start if it equals the entry's last
                            // word and the entry has more than one word.
                            if (sFN.Length <= 1)
                            {
                                foreach (var zFH in Enumerable.Reverse(sFL))
                                {
                                    if (!String.Equals(FontName, zFH))
                                    {
                                        break;
                                    }
                                    return sFL.Length > 1;
                                }
                            }
                        }
                    }
                }
                #endregion
            }


            return result;
        }
        /// <summary>
        /// return true, wenn detektiert!
        /// </summary>
        public bool ExistAnUnkownFont()
        {
            // Results pile up in unkownFontListIndex, so a second call adds the same IDs again.
            foreach (var item in fontTabelle)
            {
                if (!IsFontValid(item.Value))
                {
                    unkownFontListIndex.Add(item.Key);
                }
            }
            return (unkownFontListIndex.Count > 0) ? true : false;
        }

        /// <summary>
        /// Acquire from a RTF string all charcters sequnce which contains "\f" or "\fs" to keep then them in a dictionary,
        /// which key is a GKalmmer object and the value an interger, which refers to fonttabbele index.
        /// </summary>
        private void ExtractFontBodyDictAndFontSizeBodyDict(StringBuilder RichtigeRTF, string WRTF, int EndIndexFontTabelle)
        {
            //--> Bodyanfang - Text ober die Fonttabelle braucht uns nicht zu intrssieren, weil da soll keine ungewöhnliche Fonts liegen,
            //    sonst fallen sie im FontTabelle-Algorithmen auf.
            //--> jetzt alle /f und evtl /fs Angaben aus den Body entnehmen.
            int startBody = this.IndexViewKind; //--> Der Body fängt nach dem TAG '\\viewkind' zu schreiben.
            string Pattern = @"\\f";
            string WrongRTFBody = "";
            // Cuts off the last character, which is usually the closing '}'.
            WrongRTFBody = WRTF.Substring(startBody, WRTF.Length - 1 - startBody);

            foreach (Match item in Regex.Matches(WrongRTFBody, Pattern))
            {
                // Skips "\f"; a digit next means \fN and an 's' means \fsN. Reading can run past
                // the end if a number ends the string.
                int j = item.Index + 2;
                if (Char.IsDigit(WrongRTFBody[j]))
                {
                    int leftIndex = item.Index + startBody;
                    int mZahl = 0;
                    while (Char.IsDigit(WrongRTFBody[j]))
                    {
                        // Builds the number in decimal: "12" gives 1*10+2 = 12.
                        mZahl = mZahl * 10 + WrongRTFBody[j] - 48;
                        j++;
                    }
                    // The span runs from the backslash up to the first character after the digits.
                    GKlammer mGK = new GKlammer(leftIndex, (startBody + j));
                    this.FontIndexesInBody.Add(mGK, mZahl);
                }
                else if (Object.Equals(WrongRTFBody[item.Index], '\\') && Object.Equals(WrongRTFBody[item.Index + 1], 'f') && Object.Equals(WrongRTFBody[item.Index + 2], 's') &&
                    Char.IsDigit(WrongRTFBody[item.Index + 3]))
                {
                    int leftIndex = item.Index + startBody;
                    j++;
                    int nZahl = 0;
                    while (Char.IsDigit(WrongRTFBody[j]))
                    {
                        nZahl = nZahl * 10 + WrongRTFBody[j] - 48;
                        j++;
                    }
                    GKlammer nGK = new GKlammer(leftIndex, (startBody + j));
                    this.FontSizeIndexesInBody.Add(nGK, nZahl);
                }
            }
        }
        /// <summary>
        /// Die font-Tabelle Information aus dem RTF string extrahieren.
        /// </summary>
        public void ExtractFontTableInfo(List<GKlammer> LGK, string WRTF)
        {
            // Used as the ID for entries with no readable \fN, and raised after every entry so
            // repeats do not clash.
            int nullPlane = 0; //--> falls die gleichen Werten der font ID wiederholen können.
            foreach (GKlammer item in LGK)
            {
                // Only pairs ending in ';' hold a single font entry.
                if (WRTF[(item.RightIndex - 1)] == ';') //--> muss sein, weil es soll nur eine font ID. (Macht sinn!) Eine font ID == eine font! :-)
                {
                    StringBuilder fontName = new StringBuilder("");
                    // Walks left from before the ';' and collects the name backwards, one
                    // character at a time.
                    for (int i = item.RightIndex - 2; i > item.LeftIndex; i--)
                    {
                        if (Char.IsWhiteSpace(WRTF[i]))
                        {
                            string reversedFontName = "";
                            reversedFontName = fontName.ReihenfolgeUmkehren().ToString();

                            // At each space, keep going left while the words read so far could
                            // still be the end of a known multi-word name.
                            if (CouldBeValidFont(reversedFontName) == true)
                            {
                                fontName.Append(WRTF[i]);
                                continue;
                            }
                            else
                            {

                                // Reads all digits after \f as the font ID.
                                int IDKey = (((WRTF[item.LeftIndex + 2] == 'f') && (Char.IsDigit(WRTF[item.LeftIndex + 3]))) ? extractNumberFromString(WRTF, item.LeftIndex + 1) : nullPlane);
                                foreach (var font in fontTabelle)
                                {
                                    if (font.Key.Equals(IDKey))
                                    {
                                        // A repeated font ID stops parsing.
                                        throw new ArgumentException();
                                    }
                                }
                                this.fontTabelle.Add(IDKey, (((fontName.Length) > 0) ? (fontName.ReihenfolgeUmkehren().ToString()) : ""));
                                nullPlane++; //--> Falls die gleichen Werte der font ID wiederholen können, so immer ein Kollision auszuweihen
                                break;
                            }

                        }
                        fontName.Append(WRTF[i]);
                    }

                }
            }
        }
        /// <summary>
        /// Liest die Zahl, die zwei Zeichen nach dem Startindex beginnt. Gibt -1 zurück, wenn der String leer ist.
        /// </summary>
        public int extractNumberFromString(string S, int Init)
        {
            if (String.IsNullOrWhiteSpace(S))
            {
                return -1;
            }
            int wvalue = 0;
            // Starts two characters after Init to skip a control word such as "\f"; it stops at
            // the first non-digit and can run past the end.
            for (int k = (Init + 2); (Char.IsNumber(S[k])); k++)
            {
                wvalue = wvalue * 10 + S[k] - 48;
            }
            return wvalue;
        }
        /// <summary>
        /// Der restliche Text wird hier in die Schlussausgabe eingefüht. Der bisherige Text, userlezt des RTFString sonst unvollständig ist !
        /// </summary>
        public StringBuilder FillAllOtherText(StringBuilder RichtigeRTF, string WRTF)
        {
            int TheLastRightIndex = 0;
            // Continues from the first body character that SetTheFontSize has not copied yet.
            TheLastRightIndex = this.nextBodyIndex - 1;
            int WRTFLastIndex = WRTF.Length - 1;
            #region Vermeide ein Leerzeichen am Ende für der Richtigen RTFString
            // A trailing "\r\n" or "\n" is left out of the result.
            if ((WRTF[WRTF.Length - 1]) == '\n')
            {
                WRTFLastIndex--;
                if ((WRTF[WRTF.Length - 2]) == '\r')
                {
                    WRTFLastIndex--;
                }
            }
            #endregion

            for (int i = TheLastRightIndex + 1; i <= WRTFLastIndex; i++)
            {
                RichtigeRTF.Append(WRTF[i]);
            }
            return RichtigeRTF;

        }
        /// <summary>
        /// Finde mit Hilfe des initialen Klammerindex die anderen zugehörigen linken und rechten
        /// Klammern. Mit dieser Methode lassen sich alle geschweiften Klammernamen mit ihre zugehörigen Indexe
        /// finden und in einem List<GKlammer> speichern.
        /// </summary>
        public List<GKlammer> findAllKlammernPairs(int FirstLeftgKlammerIndex, string WrongRtf)
        {
            // Pairs braces from FirstLeftgKlammerIndex to the end of the font table. Entry 0 is
            // the whole table; each font group follows it.
            int wRKlammer = -1;
            List<GKlammer> gKLocationsFinder = new List<GKlammer>();
            // The last few characters are never searched, which also keeps the index+1 check below
            // in range.
            int lastNotNull = WrongRtf.Length - 4;
            gKLocationsFinder.Add(new GKlammer(FirstLeftgKlammerIndex));

            //--> Einfach ersten gefundenen rechts Klammer Labeln.
            #region >>> Einfach gefundenen gefundenen rechte Klammer der Klammern.
            bool isFontTabelEnd = false;
            this.RightKlammerCount = 0;
            this.LeftKlammerCount = 0;
            bool foundLeftKlammerInBetween;
            GKlammer currentGKlammerElem = new GKlammer(-2, -1);
            KlammerSearcher kMSer = new KlammerSearcher();
            int tInit = FirstLeftgKlammerIndex;
            List<int> tList = new List<int>();

            do
            {
                for (int i = tInit; i < lastNotNull; i++)
                {
                    if (WrongRtf[i] == '}')
                    {
                        wRKlammer = i;
                        currentGKlammerElem.RightIndex = wRKlammer;
                        this.RightKlammerCount++;

                        break;

                    }
                }

                //--> prüfe, ob es einen Tabellen-ende gibt ...
                //    ... sehr gut auch, alles was ab dort liegt, wird als Body behandelt.
                if (WrongRtf[currentGKlammerElem.RightIndex + 1] == '}')
                {
                    isFontTabelEnd = true;
                    gKLocationsFinder[0].RightIndex = currentGKlammerElem.RightIndex + 1;
                }
                #endregion

                do
                {
                    foundLeftKlammerInBetween = false;
                    //--> von links suchen, ob nur ein einfach Klammer vorhanden ist, sonst nehmen das Auftauchen vom zweiten
                    if (kMSer.Search4LeftKlammernInBetween(WrongRtf, tInit, currentGKlammerElem.RightIndex))
                    {
                        tList.Add(kMSer.LastLeftIndexFounded);
                        gKLocationsFinder.Add(new GKlammer(kMSer.LastLeftIndexFounded, currentGKlammerElem.RightIndex));
                        currentGKlammerElem.RightIndex++; //--> Wert der Sockel der linken Klammer bestimmen.
                        tInit = currentGKlammerElem.RightIndex;
                        currentGKlammerElem.RightIndex = kMSer.LastLeftIndexFounded;
                        foundLeftKlammerInBetween = true;
                        LeftKlammerCount++;

                    }
                    else if (RightKlammerCount > 1)
                    {
                        gKLocationsFinder.Add(new GKlammer(tInit, currentGKlammerElem.RightIndex));
                        currentGKlammerElem.RightIndex++;
                        tInit = currentGKlammerElem.RightIndex;
                    }
                } while (foundLeftKlammerInBetween);
            } while (!isFontTabelEnd); //--> Ist die nächste rechte Klammer wieder gleich 'TabbelenEnde', dann stoppen(End and only End).

            return gKLocationsFinder;
        }
        private bool IsFontValid(string Font)
        {
            foreach (var item in this.laf)
            {
                if (String.Equals(Font, item)) //--> Achtung: String.Equals zählt top/Top nicht gleich!
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies the text up to the font table and opens a new "{\fonttbl" for the rebuilt
        /// entries.
        /// </summary>
        public StringBuilder PrepareFirstText(List<GKlammer> LGK, string WRTF)
        {
            //--> Die linke erste Klammer wird aus dem RTFString Entfernt!
            if (String.IsNullOrEmpty(WRTF))
            {
                return this.RichtigeRTF;
            }
            for (int i = 0; i < LGK[0].LeftIndex; i++)
            {
                this.richtigeRTF.Append(WRTF[i]);
            }
            this.richtigeRTF.Append("{\\fonttbl");

            return this.RichtigeRTF;
        }

        public bool Search4LeftKlammernInBetween(string WRTF, int Init, int RightLimit)
        {
            for (int k = (Init + 1); (k < RightLimit); k++)
            {
                if (WRTF[k] == '{')
                {
                    this.LastLeftIndexFounded = k;
                    return true;
                }
            }
            return false;
        }
        public bool Search4RightKlammernInBetween(string WRTF, int Init, int RightLimit)
        {
            for (int k = (Init + 1); (k < RightLimit); k++)
            {
                if (WRTF[k] == '}')
                {
                    this.LastRightIndexFounded = k;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Im Folgenden ändern wir den Body irendwie um. Insbesondere die Zeile "\viewkind4" versucht dem RTF zu sagen wie es aussehenn muss. Weil die Fonttabbelle
        /// ist mit der Break im Aufstieg abgeschnitten und die Trennunglinie ist nicht sichtbar, korrigieren wir es mit eine durchsichtige Zeile.
        /// </summary>
        public StringBuilder SetRTFAsNormalView(StringBuilder RichtigeRTF, int Start, string WRTF)
        {
            // Copies from Start up to the first "\viewkind" and writes "\viewkind4". Its number is
            // dropped: "\viewkind0" turns into "\viewkind40".
            int SDC = WRTF.IndexOf("\\viewkind"); //--> einfacher, aber beste Position um den RTF gelesen als Normal View wahrzunehmen
            if (SDC != -1)
            {
                for (int k = Start; k < SDC; k++)
                {
                    RichtigeRTF.Append(WRTF[k]);
                }
                RichtigeRTF.Append("\\viewkind4");
            }
            return RichtigeRTF;

        }

        /// <summary>
        /// Da ich nix besseres haben, gebe ich einfach banale "\fs24" aus.
        /// </summary>
        public StringBuilder SetTheFontSize(StringBuilder RichtigeRTF, string WRTF, string[] FontInfo, int EndIndexFontTabelle)
        {
            string FontSize = FontInfo[1];
            // +10 is the length of "\viewkind4"; the body starts right after it.
            int NIndex = WRTF.IndexOf("\\viewkind4") + 10;
            this.IndexViewKind = NIndex;
            ExtractFontBodyDictAndFontSizeBodyDict(RichtigeRTF, WRTF, EndIndexFontTabelle);

            int fSIndex = 0;
            int nIndex = 0;
            int f4aSIndex = 0;
            // Walks the \f spans and \fs spans together in text order, copying text between them.
            // An unknown font gets the fallback size FontInfo[1].
            foreach (var f4a in this.FontIndexesInBody)
            {
                int nSIndex = 0;
                int nInnerIndex = 0;
                int bIndex = 0;
                foreach (var fSII in this.FontSizeIndexesInBody)
                {
                    // Skips the \fs entries already handled in earlier passes.
                    if (nSIndex < fSIndex)
                    {
                        nSIndex++;
                        continue;
                    }
                    // The \fs comes before this \f.
                    if (f4a.Key.RightIndex > fSII.Key.LeftIndex) //--> f das Normale herausfiltern!
                    {
                        for (int k = NIndex; k <= fSII.Key.LeftIndex; k++)
                        {
                            RichtigeRTF.Append(WRTF[k]);
                        }
                        // nIndex-1 picks the \f before the current one; with nIndex at 0 this
                        // index is -1.
                        int Value = this.FontIndexesInBody.WertVonElementIndex((nIndex - 1));
                        foreach (int item in this.unkownFontListIndex)
                        {
                            if (Value == item)
                            {
                                RichtigeRTF.Append("fs").Append(FontSize);
                                nInnerIndex++;
                                break;
                            }
                        }
                        NIndex = (nInnerIndex > 0) ? fSII.Key.RightIndex : (fSII.Key.LeftIndex + 1);
                        bIndex++;
                    }
                    else if (f4a.Key.RightIndex < fSII.Key.LeftIndex)//--> Die zwei Reihenfügen wo fs kommt offensichtlich vor der f zu kommen.
                    { //--> fs herausfiltern
                        for (int k = NIndex; k <= (f4a.Key.RightIndex - 1); k++)
                        {
                            RichtigeRTF.Append(WRTF[k]);
                        }

                        int previous_ValuefsArray_Not_fArray = this.FontSizeIndexesInBody.WertVonElementIndex((fSIndex - 1));

                        bool found = false;
                        foreach (int item in this.unkownFontListIndex)
                        {
                            if (f4a.Value == (item))
                            {
                                RichtigeRTF.Append(@"\fs").Append(FontSize);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            RichtigeRTF.Append(@"\fs").Append(previous_ValuefsArray_Not_fArray);
                        }
                        NIndex = f4a.Key.RightIndex;
                        f4aSIndex++;
                        break;
                    }
                    else
                    {
                        for (int k = NIndex; k <= f4a.Key.LeftIndex; k++)
                        {
                            RichtigeRTF.Append(WRTF[k]);
                        }
                        bool found = false;
                        //--> hier auch kommt bei der richtige Situation, das gleiche Aufwendinf heraus! Also
                        //    könnte man auch so machen. De facto haben wir hier der Fall von f-Arrays sowie fs-Arrays gegeben.
                        //    Muss also nochmals mit einer Bool-Variabel prüfen!
                        foreach (var item in this.unkownFontListIndex)
                        { 
                            if (f4a.Value == (item)) //--> Dieses Mal vergelichen wir die aktuelle font wert.
                            {                    
                                RichtigeRTF.Append("f").Append(f4a.Value).Append(@"\fs").Append(FontSize);
                                found = true;
                                break;
                            }
                        }
                       if (!found)
                       {
                            //--> Ansonnsten: Bald egal ob ja/nein wurde unsere FontFehler gefunden, so kann ich kanonische Text die RTF wieder einfügen!
                            for (int k = (f4a.Key.LeftIndex + 1); k <= fSII.Key.RightIndex; k++)
                            {
                                RichtigeRTF.Append(WRTF[k]);
                            }
                        }
                        NIndex = (found) ? fSII.Key.RightIndex : (fSII.Key.RightIndex + 1);
                        fSIndex++;
                        // Also skips the \fs entries this \f handled in the first branch.
                        fSIndex += bIndex;
                        break;
                    }
                }
                nIndex++;
            }
            this.nextBodyIndex = NIndex;
            return RichtigeRTF;
        }
    }
}
