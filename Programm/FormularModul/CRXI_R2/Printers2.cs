/*
 * Keeps a static registry of PRINTER_PARAMS2 entries keyed by printer name, each wrapping a
 * Windows PrinterSettings, and answers questions about the default printer, a printer's settings,
 * its paper sizes and its paper sources from that registry. RefreshPrinterList rebuilds the
 * registry from the installed printers and reuses the entries it already knows. GetPrinterParams
 * adds unknown valid printers on demand and repoints entries whose settings have become invalid.
 * Paper-size and paper-source lists are copied into the entry once and served from that copy
 * afterwards. The Fill_ methods load these lists into ComboBoxes and keep the current selection
 * where they can; the name-based lookups go through GetPrinterParams and can therefore add
 * entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Printing;
using CrystalDecisions.CrystalReports.Engine;
using Daten;
using System.Diagnostics;
using WindowsControlLibrary.Globalization;

namespace FormularModul.CRXI_R2
{
    /// <summary>
    /// Process-wide register of printers by name; every member is static and unsynchronized.
    /// </summary>
    public class Printers2
    {        
        /// <summary>
        /// Always true, so every WriteLineIf trace in this class is written.
        /// </summary>
        private static readonly bool logging = true;
        /// <summary>
        /// Keys are printer names in the dictionary's sorted order, and one entry object can sit
        /// under two keys after GetPrinterParams repoints it. RefreshPrinterList replaces the whole
        /// dictionary instead of editing it.
        /// </summary>
        private static SortedDictionary<string,PRINTER_PARAMS2> sl_printers = new SortedDictionary<string, PRINTER_PARAMS2>();

        //---------------------------------------------------------------------------
        public static int Count => sl_printers.Count;
        /// <summary>
        /// If no valid default printer is found, the list is refreshed once and searched again; if
        /// that also fails, the result is null.
        /// </summary>
        public static string StandardPrinterName
        {
            get
            {
                // There are at most two passes: the first searches the current registry and the
                // second searches again after a refresh. When no valid default printer exists,
                // every read of this property therefore enumerates all installed printers again.
                for (int retry = 0; retry < 2; retry++)
                {
                    // Suche nach dem Standarddrucker ..
                    foreach (var Kv in sl_printers)
                    {
                        // Null entries and settings whose IsValid is false are skipped, so an
                        // invalid default printer is never returned.
                        var PP = Kv.Value;
                        if (PP != null)
                        {
                            var PS = PP.PrtSet;
                            if (PS != null && PS.IsValid)
                            {
                                // !!! auch wenn Standard-Drucker nicht am PC aber im Netz, kommt !PS.IsValid ???
                                if (PS.IsDefaultPrinter) return PS.PrinterName;
                            }
                        }
                    }
                    //
                    // .. nicht gefunden
                    // Wenn 1. Durchgang -> Drucker erneut anmelden und suchen, ansonsten bei erstem Retry-Loop
                    // eine weitere Suche nach dem Standard-Drucker
                    //
                    if (retry > 0) return null;
                    // The refresh runs after the foreach has finished and assigns a new
                    // dictionary, so the next pass enumerates the fresh list and does not modify
                    // the one it just walked.
                    RefreshPrinterList();
                }
                return null;
            }
        }
        //---------------------------------------------------------------------------
        public static void RefreshPrinterList(Daten.IProgressDialog ProgressDialog = null)
        {
            // Entries are collected here and swapped in at the end; printers that are no longer
            // installed are dropped this way.
            var SortedPrinterSettingsList = new SortedDictionary<string, PRINTER_PARAMS2>();
            try
            {
#pragma warning disable CA1416
                var Strc = PrinterSettings.InstalledPrinters;
                Trace.WriteLine(Strc.Count.ToString(), "Printers::cctor");
                Trace.WriteLineIf(logging, "Printers::Refresh()", "|\\/|");
                // Without a dialog, ProgressDialogNone.Instanz is used, so the loop needs no null
                // checks; the increment scope is sized to the number of installed printers.
                var PD = ProgressDialog ?? Daten.ProgressDialogNone.Instanz;
                using (var PI = PD.UseIncrement(Strc.Count, Sprachtools.Translate("Drucker"), Sprachtools.Translate("werden initialisiert")))
                {
                    // If enumeration fails partway, the printers read so far still replace the old
                    // list.
                    try
                    {
                        foreach (string PrinterName in Strc)
                        {
                            PI.BeginIncrement(PrinterName);
                            Trace.WriteLine(PrinterName, "Druckername ");
                            // A printer that is already known keeps its PRINTER_PARAMS2 object,
                            // together with its settings and cached paper lists, and only new
                            // names get a fresh PrinterSettings. A name enumerated twice would
                            // make Add throw, which ends the loop through the catch below.
                            if (!sl_printers.TryGetValue(PrinterName, out var PP))
                            {
                                var PS = new PrinterSettings { PrinterName = PrinterName };
                                SortedPrinterSettingsList.Add(PrinterName, new PRINTER_PARAMS2(PS));
                            }
                            else SortedPrinterSettingsList.Add(PrinterName, PP);
                        }
                    } catch (Exception EXL)
                    {
                        Trace.WriteLine(EXL.Message, "Printers::RefreshPrinterList");
                    }
                }
#pragma warning restore CA1416
            } catch (Exception EX)
            {
                // If reading InstalledPrinters itself fails, the new dictionary is still empty and
                // the assignment below leaves the registry empty.
                Trace.WriteLine(EX.Message, "Printers::cctor");
            }
            sl_printers = SortedPrinterSettingsList;
        }
        //==========================================================================
        public static void Fill_PaperSize(PRINTER_PARAMS2 PP, System.Windows.Forms.ComboBox CB)
        {
            Trace.WriteLineIf(logging, "Printers::Fill_PaperSize", "|\\/|");
            // The current text is kept before Items.Clear so the previous paper name can be
            // selected again if the new printer offers it.
            string St0 = CB.Text;

            CB.BeginUpdate();
            // DropDownList allows only listed names to be chosen; BeginUpdate and EndUpdate around
            // the rebuild let the box redraw once.
            if (CB.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList) CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            CB.Items.Clear();

            // When PP or its settings are null, the box stays empty and nothing is selected.
            PrinterSettings.PaperSizeCollection PSzCol = GetPaperSizes(PP);
            if (PSzCol != null)
            {
                foreach (PaperSize PSz in PSzCol)
                {
                    // Blank names are skipped so that no empty entry appears.
                    if (PSz.PaperName != "") CB.Items.Add(PSz.PaperName);
                }
                // Assigning a name that is not in Items leaves SelectedIndex at -1, which triggers
                // the fallback to the printer's default paper. For example, switching to a printer
                // without "A3" selects that printer's default size. If the default name is missing
                // too, nothing is selected.
                CB.SelectedItem = St0;
                // PP.PrtSet is known to be non-null here, because GetPaperSizes returned a
                // collection.
                if (CB.SelectedIndex == -1) CB.SelectedItem = PP.PrtSet.DefaultPageSettings.PaperSize.PaperName;
            }
            CB.EndUpdate();
        }
        //---------------------------------------------------------------------------
        public static void Fill_PaperSource(PRINTER_PARAMS2 PP, System.Windows.Forms.ComboBox CB)
        {
            Trace.WriteLineIf(logging, "Printers::Fill_PaperSource", "|\\/|");
            // Uses the same keep-then-default logic as Fill_PaperSize, applied to paper-source
            // names.
            string St0 = CB.Text;
            CB.BeginUpdate();
            if (CB.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList) CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            CB.Items.Clear();
            
            PrinterSettings.PaperSourceCollection PSrcCol = GetPaperSources(PP);
            if (PSrcCol!=null)
            {
                foreach (PaperSource PSrc in PSrcCol)
                {
                    if (PSrc.SourceName!="") CB.Items.Add(PSrc.SourceName);
                }
                CB.SelectedItem = St0;
                if (CB.SelectedIndex == -1) CB.SelectedItem = PP.PrtSet.DefaultPageSettings.PaperSource.SourceName;
            }
            CB.EndUpdate();
        }
        //---------------------------------------------------------------------------
        public static void Fill_PrinterName(System.Windows.Forms.ComboBox CB, string Value)
        {
            Trace.WriteLine(PrinterSettings.InstalledPrinters.Count.ToString(), "Printers::Fill_PrinterName");
            // A null Value keeps the box's current text as the wanted selection; any other Value
            // is selected instead.
            string St0 = Value==null?CB.Text:Value;
            CB.BeginUpdate();
            if (CB.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList) CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            CB.Items.Clear();
            // Items come from the registry keys in sorted order, not from InstalledPrinters, whose
            // count is only traced; an empty registry leaves the box empty.
            if (sl_printers.Count > 0)
            {
                foreach (string PrintName in sl_printers.Keys)
                {
                     if (PrintName != "") CB.Items.Add(PrintName);
                }
            }
            // If the wanted name is not a registry key, the box ends up with no selection.
            CB.SelectedItem = St0;
            CB.EndUpdate();
        }
        //---------------------------------------------------------------------------
        public static PaperSize GetPaperSize(PRINTER_PARAMS2 PP)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSize(1)", "|\\/|");
            // The match on PP.Papiername is exact and case-sensitive; PP must be non-null because
            // Papiername is read directly, even though GetPaperSizes tolerates null.
            PrinterSettings.PaperSizeCollection PSzC = GetPaperSizes(PP);
            var PName = PP.Papiername;

            Trace.WriteLine(
                "Crystal PaperSize Suche: Drucker='" + PP.Druckername + "', " + "gesucht='" + PName + "'"
            );

            if (PSzC != null)
            {
                foreach (PaperSize PSz in PSzC)
                {
                    if (PSz.PaperName == PName)
                    {
                        Trace.WriteLine(
                            "Crystal PaperSize MATCH: Name='" + PSz.PaperName + "', " +
                            $"Kind={PSz.Kind}, " +
                            $"Width={PSz.Width}, " +
                            $"Height={PSz.Height}"
                        );
                        return PSz;
                    }
                }
            }

            // The fallback is the printer's default paper size, or null when PrtSet is null, so
            // callers can receive null.
            var PS = PP.PrtSet?.DefaultPageSettings.PaperSize;

            Trace.WriteLine(
                "Crystal PaperSize FALLBACK: Name='" + PS?.PaperName + "', " +
                 $"Kind={PS?.Kind}, " +
                 $"Width={PS?.Width}, " +
                 $"Height={PS?.Height}"
            );
            return PS;
        }
        //---------------------------------------------------------------------------
        public static PaperSize GetPaperSize(PrinterSettings PS, string PaperSizeName)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSize(2)", "|\\/|");
            // The lookup goes through the registry by PS.PrinterName, so a valid printer that is
            // not registered yet gets added. For an invalid name the list is null and PS's own
            // default paper size is returned.
            PrinterSettings.PaperSizeCollection PSzC = GetPaperSizes(PS.PrinterName);
            if (PSzC != null)
            {
                foreach (PaperSize PSz in PSzC)
                {
                    if (PSz.PaperName == PaperSizeName) return PSz;
                }
            }
            return PS.DefaultPageSettings.PaperSize;
        }
        //---------------------------------------------------------------------------
        public static PrinterSettings.PaperSizeCollection GetPaperSizes(PRINTER_PARAMS2 PP)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSizes(1)", "|\\/|");
#pragma warning disable CA1416
            // Returns null when there is no entry or no settings to read.
            if (PP == null || PP.PrtSet== null) return null;
            // The first call copies the printer's sizes into an array and stores them in PP.PSzC;
            // later calls return that copy as long as PSzC is set. For example, a printer that
            // reports 12 sizes yields a cached 12-element collection.
            if (PP.PSzC == null)
            {
                var SC = PP.PrtSet.PaperSizes;
                var Sz = new PaperSize[SC.Count];
                SC.CopyTo(Sz, 0);
                PP.PSzC = new PrinterSettings.PaperSizeCollection(Sz);
            }
#pragma warning restore CA1416
            return PP.PSzC;
        }
        //---------------------------------------------------------------------------
        public static PrinterSettings.PaperSizeCollection GetPaperSizes(string Printername)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSizes(2)", "|\\/|");
            // GetPrinterParams trims the name, and a null or blank name leads to a null result
            // here.
            return GetPaperSizes(GetPrinterParams(Printername));
        }
        //---------------------------------------------------------------------------
        public static PaperSource GetPaperSource(PRINTER_PARAMS2 PP)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSource(1)", "|\\/|");
            PrinterSettings.PaperSourceCollection PSrcC = GetPaperSources(PP);
            // The match on PP.Papierquelle is exact and case-sensitive; PP must be non-null
            // because Papierquelle is read directly.
            string PSrcN = PP.Papierquelle;
            if (PSrcC != null)
            {
                foreach (PaperSource PSrc in PSrcC)
                {
                    if (PSrc.SourceName == PSrcN) return PSrc;
                }
            }
#pragma warning disable CA1416
            var PS = PP.PrtSet;
#pragma warning restore CA1416
            // The fallback is the printer's default paper source, or null when PrtSet is null.
            return PS?.DefaultPageSettings.PaperSource;
        }
        //---------------------------------------------------------------------------
        public static System.Drawing.Printing.PaperSource GetPaperSource(PrinterSettings PS, string PaperSourceName)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSource(2)", "|\\/|");
            // Uses the same registry-based lookup as GetPaperSize(PrinterSettings, string),
            // including adding unregistered valid printers.
            PrinterSettings.PaperSourceCollection PSrcC = GetPaperSources(PS.PrinterName);
            if (PSrcC != null)
            {
                foreach (PaperSource PSrc in PSrcC)
                {
                    if (PSrc.SourceName == PaperSourceName) return PSrc;
                }
            }
            return PS.DefaultPageSettings.PaperSource;
        }
        //---------------------------------------------------------------------------
        public static PrinterSettings.PaperSourceCollection GetPaperSources(PRINTER_PARAMS2 PP)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSources(1)", "|\\/|");
#pragma warning disable CA1416
            if (PP == null || PP.PrtSet == null) return null;
            // The source list is cached in PP.PSrcC in the same way that sizes are cached in PSzC.
            if (PP.PSrcC == null)
            {
                var SC = PP.PrtSet.PaperSources;
                PaperSource[] Sz = new PaperSource[SC.Count];
                SC.CopyTo(Sz, 0);
                PP.PSrcC = new PrinterSettings.PaperSourceCollection(Sz);
            }
#pragma warning restore CA1416
            return PP.PSrcC;
        }
        //---------------------------------------------------------------------------
        public static PrinterSettings.PaperSourceCollection GetPaperSources(string Printername)
        {
            Trace.WriteLineIf(logging, "Printers::GetPaperSources(1)", "|\\/|");
            return GetPaperSources(GetPrinterParams(Printername));
        }
        //---------------------------------------------------------------------------
        public static PRINTER_PARAMS2 GetPrinterParams(string Name)
        {
            Trace.WriteLineIf(logging, "Printers::GetPrinterParams(" + Name + ")", "|\\/|");
            PrinterSettings PS = null;
            PRINTER_PARAMS2 PP = null;
            try
            {
                // Null, empty or whitespace-only names give null; because of the trim, " Printer1
                // " finds the key "Printer1".
                if (Name == null) return null;
                Name = Name.Trim();
                if (Name == "") return null;
                if (sl_printers.TryGetValue(Name, out PP))
                {
                    PS = PP.PrtSet;
                    // IsValid can take long for network printers.
                    if (!PS.IsValid) // !! das dauert sehr lange beim Netzwerkdrucker... // bei neuverbindung wird der Drucker zu einem anderem Namen
                    {
                        // A new PrinterSettings targets the system default printer, so the entry
                        // is pointed at the default printer and Name takes that printer's name.
                        PS = new PrinterSettings();
                        Name = PS.PrinterName;
                        PP.PrtSet = PS;

                        // Stores the entry under the default printer's name as well; the old key
                        // stays in the list.
                        sl_printers[Name] = PP;
                        Trace.WriteLine(Name, "Prt REFRESH");
                    }
                }
                else
                {
                    // An unknown name is registered only if its settings are valid, so invalid
                    // names never enter the registry.
                    PS = new PrinterSettings
                    {
                        PrinterName = Name
                    };
                    if (PS.IsValid)
                    {
                        PP = new PRINTER_PARAMS2(PS);
                        sl_printers.Add(Name, PP);
                        Trace.WriteLine(Name, "Prt NEW");
                    }
                }
                // PP is set to null so that the caller never gets an invalid printer.
                if (!PS.IsValid)
                {
                    Trace.WriteLine(Name, "Prt NOT VALID");
                    PP = null;
                }
            }
            catch (Exception EX)          
            {
                // After an exception the method returns whatever PP held at that moment, which can
                // be the registry entry found before the failure.
                Trace.WriteLine(EX.Message + " / " + Name, "Prt EXC");
            }
            return PP;
        }
        //---------------------------------------------------------------------------
        public static PrinterSettings GetPrinterSettings(string Name)
        {
            Trace.WriteLineIf(logging, "Printers::GetPrinterSettings(" + Name + ")", "|\\/|");
            // Returns null whenever GetPrinterParams does, that is, for a null, blank or invalid
            // name.
            PRINTER_PARAMS2 PP = GetPrinterParams(Name);
            if (PP != null) return PP.PrtSet;
            return null;
        }
        //---------------------------------------------------------------------------
        public static void SetDuplex(PrinterSettings PS, object DPX)
        {
            try
            {
                // A Duplex value is used as it is; any other value is cast to string and parsed
                // case-insensitively, e.g. "vertical" gives Duplex.Vertical. Any failure, such as
                // null, a non-string object or an unknown name, falls back to Simplex.
                PS.Duplex = DPX is Duplex ? (Duplex)DPX : (Duplex)Enum.Parse(typeof(Duplex), (string)DPX, true);
            } catch
            {
                PS.Duplex= Duplex.Simplex;
            }
        }
        //---------------------------------------------------------------------------
        public static bool SetPrinterSettings(string Name, PrinterSettings PS)
        {
            Trace.WriteLineIf(logging, "Printers::SetPrinterSettings", "|\\/|");
            // Only names already in the registry are updated, and false is returned without adding
            // anything. Name is not trimmed here, unlike in GetPrinterParams, and must be non-null
            // because SortedDictionary rejects null keys.
            if (sl_printers.ContainsKey(Name))
            {
                var ppar = sl_printers[Name];
                // Update is called on the stored entry object itself, so whatever it changes is
                // seen through every key that holds this object.
                ppar.Update(PS);
                sl_printers[Name] = ppar;
                
                return true;
            }
            return false;
        }
    } // Printers2 class
} // Namespace FormularModul.CRXI_R2
