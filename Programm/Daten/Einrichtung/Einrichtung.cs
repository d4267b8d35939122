/*
 * Interfaces through which a profile selection view holds a list of profiles, each with ID,
 * preview image, label and description.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Daten.Einrichtung
{
    public interface IProfilAuswahlFormView
    {
        List<IProfilAuswahlItem> Profile { get; set; }
    }

    public interface IProfilAuswahlItem
    {
        Int32 ProfilID { get; set; }
        Image PreviewBild { get; set; }
        String ProfilBezeichnung { get; set; }
        String ProfilBeschreibung { get; set; }
    }
}
