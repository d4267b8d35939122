/*
 * Builds a print preview for one shipment and returns it without showing it. It passes the
 * shipment ID and the current user's full name as form parameters, then loads the shipping mask
 * with its HTML header sub-mask from the logistics module.
 */
using System.Collections;
using System.Windows.Forms;
using Tools;
using Daten;
using WindowsControlLibrary;
using DatabaseLibrary;

namespace WaWi.Pakete
{
	internal class VersandDruck
	{
		#region Drucken
		public static FormularModul.PreviewForm Drucken(Sendung Sendung)
		{
            // Parameters are gathered as FormParam entries and handed to Laden as its last
            // argument.
            ArrayList FormParameterList = new ArrayList();
            FormParameterList.Add(new FormularModul.FormParam("ID", Sendung.ID));
            FormParameterList.Add(new FormularModul.FormParam("Benutzer", global::WindowsControlLibrary.Benutzerverwaltung.User.Current.VollName));
            FormularModul.PreviewForm PF;
            PF = new FormularModul.PreviewForm();
            PF.DatenbankAnmeldung = true;
            PF.Laden(FormularModul.ModulNummer.LogistikModul, FormularModul.Formularmasken.Maske.Versand, FormularModul.Formularmasken.SubMaske.Htmlkopfzeile, 1, null, -1, 0, false, true, FormParameterList);
            return PF;
        }
        #endregion
    }
}
