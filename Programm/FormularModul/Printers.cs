/*
 * Keeps a sorted cache of the installed printers, keyed by name, whose values start empty and
 * receive PrinterSettings objects on first request. GetPrinterSettings hands out clones of cached
 * entries and rebuilds entries that are no longer valid. Refresh rebuilds the name list or a
 * single entry, and SetPrinterSettings replaces an entry. The other methods fill combo boxes, look
 * up paper sizes and sources with the printer default as fallback, and set duplex mode.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using System.Windows.Forms;

using Daten;

namespace FormularModul
{
    public class Printers
    {
        /// <summary>
        /// Sorted by name; a null value means either that no settings have been created yet or that
        /// the last check found them invalid.
        /// </summary>
        static private System.Collections.SortedList sl_printers;
        /// <summary>
        /// Runs once before the class is first used; the name list read here stays fixed until
        /// Refresh is called.
        /// </summary>
        static Printers()
        {
            int count = PrinterSettings.InstalledPrinters.Count;
            System.Diagnostics.Trace.WriteLine(count.ToString(), "FormularModul::Printers");

            sl_printers = new SortedList(count);
            if (count > 0)
            {
                foreach (string PrtName in PrinterSettings.InstalledPrinters)
                    sl_printers.Add(PrtName, null);
            }
        }

        /// <summary>
        /// Wert if Die Anzahl der Druckerinfos, die verfügbar sind.
        /// </summary>
        static public int Count
        {
            get
            {
                return sl_printers.Count;
            }
        }


        /// <summary>
        /// Wert if Der Standarddrucker auf dem Rechner.
        /// </summary>
        static public string DefaultPrinter
        {
            get
            {
                // A new PrinterSettings refers to the system default printer, so its PrinterName
                // is returned; with no printers in the cache the result is an empty string.
                if (Count <= 0)
                    return "";
                return (new System.Drawing.Printing.PrinterSettings()).PrinterName;
            }
        }


        /// <summary>
        /// Keeps the current choice if the printer offers it and forces DropDownList so that no
        /// free text is possible. For example, current text "A4" on a printer without A4 leaves
        /// SelectedIndex at -1, so the printer's default size is selected instead.
        /// </summary>
        static public void Fill_PaperSize(System.Drawing.Printing.PrinterSettings PS, ComboBox CB)
        {
            String S = CB.Text;
            CB.BeginUpdate();
            if (CB.DropDownStyle != ComboBoxStyle.DropDownList)
                CB.DropDownStyle = ComboBoxStyle.DropDownList;
            CB.Items.Clear();

            foreach (PaperSize PgSz in PS.PaperSizes)
            {
                if (PgSz.PaperName != "")
                    CB.Items.Add(PgSz.PaperName);
            }
            CB.SelectedItem = S;

            if (CB.SelectedIndex == -1)
                CB.SelectedItem = PS.DefaultPageSettings.PaperSize.PaperName;

            CB.EndUpdate();
        }


        /// <summary>
        /// Works like Fill_PaperSize for paper sources, falling back to the default source name.
        /// </summary>
        static public void Fill_PaperSource(System.Drawing.Printing.PrinterSettings PS, ComboBox CB)
        {
            String S = CB.Text;
            CB.BeginUpdate();
            if (CB.DropDownStyle != ComboBoxStyle.DropDownList)
                CB.DropDownStyle = ComboBoxStyle.DropDownList;
            CB.Items.Clear();

            foreach (PaperSource PrSo in PS.PaperSources)
            {
                if (PrSo.SourceName != "")
                    CB.Items.Add(PrSo.SourceName);
            }
            CB.SelectedItem = S;

            if (CB.SelectedIndex == -1)
                CB.SelectedItem = PS.DefaultPageSettings.PaperSource.SourceName;

            CB.EndUpdate();
        }




        /// <summary>
        /// A null Value keeps the current text as the wanted selection; unlike the paper lists
        /// there is no fallback, so a name that is not installed leaves nothing selected.
        /// </summary>
        static public void Fill_PrinterName(ComboBox CB, string Value)
        {
            String S = (Value == null ? CB.Text : Value);
            CB.BeginUpdate();
            if (CB.DropDownStyle != ComboBoxStyle.DropDownList)
                CB.DropDownStyle = ComboBoxStyle.DropDownList;
            CB.Items.Clear();

            if (sl_printers.Count > 0)
            {
                foreach (string K in sl_printers.Keys)
                {
                    if (K != "")
                        CB.Items.Add(K);
                }
            }

            CB.SelectedItem = S;
            CB.EndUpdate();
        }


        /// <summary>
        /// Matches names exactly and case-sensitively and returns the first hit; an unknown or null
        /// name gives the printer's default size.
        /// </summary>
        static public PaperSize GetPaperSize(PrinterSettings PS, string PaperSizeName)
        {
            foreach (PaperSize PgSz in PS.PaperSizes)
            {
                if (PgSz.PaperName == PaperSizeName)
                    return PgSz;
            }
            return PS.DefaultPageSettings.PaperSize;
        }

        static public PaperSource GetPaperSource(PrinterSettings PS, string PaperSourceName)
        {
            foreach (PaperSource PrSo in PS.PaperSources)
            {
                if (PrSo.SourceName == PaperSourceName)
                    return PrSo;
            }
            return PS.DefaultPageSettings.PaperSource;
        }



        /// <summary>
        /// Returns a clone of the cached settings, so callers can change it without affecting the
        /// cache. A newly created entry is stored in the cache and a clone of it is returned. The
        /// result is null if an exception occurs.
        /// </summary>
        static public System.Drawing.Printing.PrinterSettings GetPrinterSettings(string Name)
        {
            System.Drawing.Printing.PrinterSettings PS = null;

            try
            {
                object printer;
                PS = null;
                if (sl_printers.ContainsKey(Name))
                    printer = sl_printers[Name];
                else
                    printer = null;

                if (printer == null)
                {
                    PS = new System.Drawing.Printing.PrinterSettings();
                    PS.PrinterName = Name;

                    if (Name != "" && sl_printers.ContainsKey(Name))
                    {
                        sl_printers[Name] = PS;
                        PS = PS.Clone() as System.Drawing.Printing.PrinterSettings;
                        System.Diagnostics.Trace.WriteLine(Name, "Prt NEW");
                    }

                }
                else
                {
                    PS = printer as System.Drawing.Printing.PrinterSettings;
                    // A cached entry that has become invalid is replaced by fresh settings for the
                    // same name before cloning.
                    if (PS.IsValid == false)
                    {
                        PS = new System.Drawing.Printing.PrinterSettings();
                        PS.PrinterName = Name;
                        sl_printers[Name] = PS;
                        System.Diagnostics.Trace.WriteLine(Name, "Prt REFRESH");

                    }

                    PS = PS.Clone() as System.Drawing.Printing.PrinterSettings;
                }

                // Invalid settings are still returned; only a trace line marks them.
                if (PS.IsValid == false)
                    System.Diagnostics.Trace.WriteLine(Name, "Prt NOT VALID");
            }
            catch (Exception Exc)
            {
                System.Diagnostics.Trace.WriteLine(Exc.Message + " / " + Name, "Prt EXC");
            }

            return PS;
        }


        /// <summary>
        /// Keeps cached settings for names that are still installed and drops names that are gone;
        /// the new list replaces the old one in a single assignment.
        /// </summary>
        static public void Refresh()
        {
            SortedList SL = new SortedList(PrinterSettings.InstalledPrinters.Count);

            foreach (string PrtName in PrinterSettings.InstalledPrinters)
            {
                if (sl_printers.ContainsKey(PrtName))
                    SL.Add(PrtName, sl_printers[PrtName]);
                else
                    SL.Add(PrtName, null);
            }
            sl_printers = SL;
        }


        static public void Refresh(String Name)
        {
            // Does nothing when the cache is empty, when Name is not installed, or when it is
            // installed but missing from the cache.
            if (sl_printers.Count <= 0) return;
            foreach (String PrtName in PrinterSettings.InstalledPrinters)
            {
                if (PrtName == Name)
                {
                    if (sl_printers.ContainsKey(PrtName) == false) break;

                    PrinterSettings PS = new PrinterSettings();
                    PS.PrinterName = PrtName;

                    // Storing null for invalid settings makes the next GetPrinterSettings call
                    // create fresh ones.
                    if (PS.IsValid)
                        sl_printers[PrtName] = PS;
                    else
                        sl_printers[PrtName] = null;
                    break;
                }
            }
        }


        /// <summary>
        /// Accepts a Duplex value or its name in any letter case; for example, "vertical" sets
        /// Duplex.Vertical. A null value, an unknown name or any other type ends in the catch and
        /// sets Simplex.
        /// </summary>
        static public void SetDuplex(PrinterSettings PS, object Dpx)
        {
            try
            {
                if (Dpx is Duplex)
                    PS.Duplex = (Duplex)Dpx;
                else
                    PS.Duplex = (Duplex)Enum.Parse(typeof(Duplex), (string)Dpx, true);
            }
            catch
            {
                PS.Duplex = Duplex.Simplex;
            }
        }


        /// <summary>
        /// Stores the given object itself without cloning, so later changes made by the caller
        /// reach the cache; for names not in the cache, nothing is stored and false is returned.
        /// </summary>
        static public bool SetPrinterSettings(string Name, System.Drawing.Printing.PrinterSettings PS)
        {
            if (sl_printers.ContainsKey(Name))
            {
                sl_printers[Name] = PS;
                return true;
            }
            return false;
        }
    }
}
