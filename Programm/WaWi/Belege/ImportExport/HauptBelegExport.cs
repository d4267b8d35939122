/*
 * Builds an XML export of a main document by filling one DataSet in the constructor with data from
 * several XML helper classes: tenant data, the tenant's and the document's addresses, the document
 * header, payment terms, the weight unit and the positions. SpeichereXML then writes that DataSet
 * to a file, so construction must finish before saving.
 */
namespace WaWi.Belege.ImportExport
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;

    using FiBuModul.FiBuEinrichtung;
    using FiBuModul.Zahlungsbedingungen;


    using WaWi.Belege.Base;
    using WaWi.Belege.Interfaces;
    using WaWi.Belege.Serials;
    using WindowsControlLibrary.AnschriftControls;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Belege;
    using WindowsControlLibrary.Globalization;
    using WindowsControlLibrary.Mandanten;
    using WindowsControlLibrary.SpecialControls.Einheiten;

    public class HauptBelegExport
    {
        #region Private Fields

        /// <summary>
        /// Holds everything collected in the constructor and is never replaced afterwards, so
        /// repeated SpeichereXML calls write the same data.
        /// </summary>
        private DataSet ds;

        #endregion Private Fields

        #region Public Constructors

        public HauptBelegExport(BelegBase Beleg)
        {
            // Other document types are rejected before any data is collected, so no partial
            // DataSet is created.
            if (!Beleg.BelegTyp.IstHauptbeleg())
                throw new System.ApplicationException(Sprachtools.Translate("Es können nur Hauptbelege exportiert werden."));

            ds = new DataSet();

            // A document without a business partner passes an empty string instead of the
            // partner's own number.
            MandantXML.AddMandant(ds, Mandant.Current, Beleg.Geschäftspartner == null ? "" : Beleg.Geschäftspartner.EigeneNummer, FiBuParameter.GetFibuParameter().SKR.ID);

            // The tenant's address is added before the document's address, and both go into the
            // same DataSet.
            AnschriftXML.AddAnschrift(ds, Mandant.Current.Anschrift);
            AnschriftXML.AddAnschrift(ds, Beleg.Anschrift);

            BelegBaseXML.AddBelegBase(ds, Beleg, false);

            ZahlungsbedingungXML.AddZahlungsbedingung(ds, Beleg.Zahlungsbedingung);

            // The unit is added only when both the total weight and its current unit exist.
            if (Beleg.Gesamtgewicht != null && Beleg.Gesamtgewicht.AktEinheit != null)
                EinheitXML.AddEinheit(ds, Beleg.Gesamtgewicht.AktEinheit);

            foreach (IPosition p in Beleg.Positionen)
            {
                if (p is BasisArtikelPosition)
                {
                    // Article positions of any other type are skipped, as are positions that are
                    // neither article nor text positions.
                    if (p.PositionsTyp == PositionsTyp.Artikel ||
                        p.PositionsTyp == PositionsTyp.Dienstleistung ||
                        p.PositionsTyp == PositionsTyp.Handelsgut ||
                        p.PositionsTyp == PositionsTyp.Sonstiges ||
                        p.PositionsTyp == PositionsTyp.Produktion ||
                        p.PositionsTyp == PositionsTyp.Rohstoff)
                    {
                        var Pos = p as BasisArtikelPosition;
                        BasisArtikelPositionXML.AddBestellungArtikelPosition(ds, Pos, true, true);

                        // Single objects are linked to their position through the position ID and
                        // article ID passed along.
                        foreach (IPositionsEinzelObjekt eo in Pos.EinzelObjekte)
                        {
                            if (eo is PositionsEinzelObjekt)
                                PositionsEinzelObjektXML.AddPositionsEinzelObjekt(ds, eo as PositionsEinzelObjekt, Pos.ID, Pos.ArtikelID);
                        }
                    }
                }
                else if (p is BestellungTextPosition)
                {
                    BestellungTextPositionXML.AddBestellungTextPosition(ds, p as BestellungTextPosition);
                }
            }
        }

        #endregion Public Constructors

        #region Public Methods

        public void SpeichereXML(string FileName)
        {
            // WriteSchema embeds the DataSet schema in the file together with the data.
            ds.WriteXml(FileName, XmlWriteMode.WriteSchema);
        }

        #endregion Public Methods
    }
}
