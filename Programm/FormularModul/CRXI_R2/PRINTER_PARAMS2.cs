/*
 * Holds one set of print options for a form: printer, paper name and source, orientation, margins,
 * page range, copies, duplex and collation. It can also hold copies of a PrinterSettings object
 * and its paper size and source lists. The parameterless constructor gives empty names and a
 * margin of 100 on every side. The PrinterSettings constructor reads the printer's default page
 * settings into the fields. Clone builds a separate copy, and Update swaps in a new
 * PrinterSettings reference.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;

namespace FormularModul.CRXI_R2
{
    public class PRINTER_PARAMS2 : ICloneable
    {
        //==========================================================================
        // Drucker/Papier-Info
        public PrinterSettings PrtSet;
        public PrinterSettings.PaperSizeCollection PSzC;
        public PrinterSettings.PaperSourceCollection PSrcC;
        //==========================================================================
        // Parameter fuer die weitere Formularverwaltung
        public int FormID, SeiteEnde, SeiteAnfang;
        // Duplex = Enum-Wert  aus Printerclass
        public Duplex Dplx = Duplex.Simplex;
        public bool Faxmodus, AlleSeiten, Benutzerdef, Schnelldruck, Dateidruck, Querformat;
        /// <summary>
        /// System.Drawing margins are in hundredths of an inch, so 100 means one inch on each side.
        /// The PrinterSettings constructor overwrites these values.
        /// </summary>
        public int RandOben = 100;
        public int RandLinks = 100;
        public int RandRechts = 100;
        public int RandUnten = 100;
        public bool Sortieren = true;
        public string Druckername, Papiername, PapiernameLP, Papierquelle, Parameter;
        public short Kopien = 1;
        //--------------------------------------------------------------------------
        public PRINTER_PARAMS2()
        {
            Druckername = "";
            Papiername = "";
            PapiernameLP = "";
            Papierquelle = "";
        }

        public PRINTER_PARAMS2(PrinterSettings PS)
        {
            try
            {
                // A clone is stored here rather than PS itself. Update, by contrast, keeps the
                // caller's reference.
                PrtSet = (PrinterSettings)PS.Clone();
                Druckername = PS.PrinterName;

                // The numbered trace lines mark each step, so a trace shows which property read
                // failed.
                Trace.WriteLine("PS0");
                PageSettings PSet = PS.DefaultPageSettings;

                Trace.WriteLine("PS1");
                Papierquelle = PSet.PaperSource.SourceName;

                Trace.WriteLine("PS2");
                Papiername = PSet.PaperSize.PaperName;

                Trace.WriteLine("PS3");
                PapiernameLP = Papiername;

                Querformat = PSet.Landscape;
                Margins M = PSet.Margins;
                RandOben = M.Top;
                RandLinks = M.Left;
                RandRechts = M.Right;
                RandUnten = M.Bottom;

            } catch (InvalidPrinterException IPE)
            {
                // Only the three names are reset here. Fields read before the failure keep their
                // values. Exceptions other than InvalidPrinterException are not caught and reach
                // the caller.
                Druckername = "";
                Papiername = "";
                Papierquelle = "";
                Trace.WriteLine(IPE.Message, "FormularModul::PRINTER_PARAMS");
            }
        }

        //- - Interface
        //--------------------------------------------------------------------------
        public object Clone()
        {
            // Strings are immutable, so sharing them between the original and the clone cannot tie
            // the two objects together.
            var PP = new PRINTER_PARAMS2
            {
                Dplx = Dplx,
                FormID = FormID,
                Kopien = Kopien,
                Parameter = Parameter,
                Dateidruck = Dateidruck,
                Querformat = Querformat,
                Papiername = Papiername,
                Benutzerdef = Benutzerdef,
                Druckername = Druckername,
                Papierquelle = Papierquelle,
                PapiernameLP = PapiernameLP,
                Schnelldruck = Schnelldruck,
                RandOben = RandOben,
                RandUnten = RandUnten,
                RandLinks = RandLinks,
                RandRechts = RandRechts,
                SeiteAnfang = SeiteAnfang,
                SeiteEnde = SeiteEnde,
                Faxmodus = Faxmodus,
                AlleSeiten = AlleSeiten,
                Sortieren = Sortieren
            };

            // Each list is copied into a new array and wrapped in a new collection, so the clone's
            // lists are separate from the original's. A null collection stays null in the clone.
            if (PSrcC != null)
            {
                PaperSource[] PSrc = new PaperSource[PSrcC.Count];
                PSrcC.CopyTo(PSrc, 0);
                PP.PSrcC = new PrinterSettings.PaperSourceCollection(PSrc);
            }
            if (PSzC != null)
            {
                PaperSize[] PSz = new PaperSize[PSzC.Count];
                PSzC.CopyTo(PSz, 0);
                PP.PSzC = new PrinterSettings.PaperSizeCollection(PSz);
            }
            if (PrtSet != null)
            {
                PP.PrtSet = (PrinterSettings)PrtSet.Clone();
            }

            return PP;
        }    
        //--------------------------------------------------------------------------
        public void Update(PrinterSettings PS)
        {
            // Stores the given object itself, so later changes made by the caller show up here.
            // PSzC, PSrcC and the name fields are not refreshed from it.
            PrtSet = PS;
        }
    }
}
