/*
 * Tests the Shopware connection of the client setup form using the values typed into it. The click
 * handler disables the test button and takes the client ID and secret from the profile fields when
 * those are filled, otherwise from the plain fields. It checks the URL and the credentials, then
 * runs the request inside a marquee progress dialog. Inside the dialog it clears cached OAuth data
 * for the URL, builds a ShopwareService, reads the server version from the _info/version endpoint
 * and shows the result on the LED and the status label. Failures at either level switch the LED
 * off and report a message, and the finally block enables the button again.
 */
using Daten;
using System;
using System.Xml.Serialization;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Mandanten
{
    public partial class MandantEinrichtungFormular : Base.MdiToolbarForm
    {
        /// <summary>
        /// Makes the connection test available again after something has disabled the button.
        /// </summary>
        private void VerbindungstestAktivieren()
        {
            buShopwareVerbindungstest.Enabled = true;
        }

        /// <summary>
        /// Asynchrone Methode zum Testen der Verbindung zum Shopware-Server.
        /// Zeigt während des Tests einen ZephirProgressDialog an und wertet das Testergebnis aus.
        /// Bei Erfolg wird die angeforderte Versionsabfrage durchgeführt und die LED (shopwareLED)
        /// sowie das Status-Label (laShopwareStatus) aktualisiert. Fehler werden als Nachricht im Dialog angezeigt.
        /// </summary>
        private async void buShopwareVerbindungstest_Click(object sender, EventArgs e)
        {
            try
            {
                // The button is disabled first so the test cannot be started twice while it runs;
                // the finally block below undoes this on every exit path, including the early
                // returns.
                buShopwareVerbindungstest.Enabled = false;
                laShopwareStatus.Text = Sprachtools.Translate("Verbindungstest läuft...");

                // Werte aus den UI-Controls auslesen
                var url = tbShopwareUrl.Text;
                // Bevorzuge ein mandantenspezifisches OAuth-Profil, wenn eines angegeben ist.
                string clientId = !string.IsNullOrWhiteSpace(tbShopwareClientIDProfil.Text)
                    ? tbShopwareClientIDProfil.Text
                    : tbShopwareClientID.Text;
                // Each credential is chosen on its own, so a filled profile ID can be combined
                // with a plain secret if only one profile field is filled.
                string clientSecret = !string.IsNullOrWhiteSpace(tbShopwareClientSecretProfil.Text)
                    ? tbShopwareClientSecretProfil.Text
                    : tbShopwareClientSecret.Text;

                // An empty or whitespace-only URL ends the test before any request is made.
                if (string.IsNullOrWhiteSpace(url))
                {
                    VerweisManager.SendeNachricht(
                        Sprachtools.Translate("Bitte geben Sie eine Shop-URL ein."),
                        Sprachtools.S_Fehler, MessageType.Error);

                    // The label still shows the running text set above, so the status display is
                    // refreshed before leaving.
                    UpdateShopwareStatus();
                    // The return still passes through finally, so the button is re-enabled.
                    return;
                }
                if (!url.EndsWith("/"))
                {
                    // A URL without a trailing slash gets one, so the relative path _info/version
                    // is appended after a separator.
                    url += "/";
                    // The corrected URL is written back into the text box, so the user sees the
                    // form the test actually used.
                    tbShopwareUrl.Text = url;
                }
                // Both the ID and the secret must be non-blank after the profile fallback;
                // otherwise no request is sent.
                if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(clientSecret))
                {
                    VerweisManager.SendeNachricht(
                        Sprachtools.Translate("Bitte geben Sie Client ID und Client Secret ein."),
                        Sprachtools.S_Fehler, MessageType.Error);

                    UpdateShopwareStatus();
                    return;
                }

                // The dialog is owned by this form and shows an indeterminate marquee, because the
                // request reports no progress steps.
                var progress = new ZephirProgressDialog(this, ProgressDialogTyp.Marquee, Sprachtools.Translate("Verbindung zu Shopware testen"));

                progress.Run(() =>
                {
                    // Errors inside the dialog work are handled here, so the user sees a message
                    // that names the failure.
                    try
                    {
                        // Clears cached OAuth data for this URL, so the test does not reuse state
                        // from an earlier call against the same URL.
                        Shopware_6.OAuth2.OAuth2Security.ClearCache(url, null);

                        // Shopware-spezifische Objekte initialisieren
                        var shopware = new Shopware_6.Data.Singular.ShopwareService(url, clientId, clientSecret);

                        (_, object response) = Shopware_6.Base.HttpHelper2<string>.AllObjects(@"_info/version", null);

                        // Serverversion extrahieren
                        string serverVersion;
                        try
                        {
                            // Expects a JSON object with a "version" entry. If the response is not
                            // a JObject, or the entry is missing, the cast or the null access
                            // throws and the catch below takes over.
                            serverVersion = ((Newtonsoft.Json.Linq.JValue)(response as Newtonsoft.Json.Linq.JObject).GetValue("version")).Value.ToString();
                        }
                        catch
                        {
                            // A missing version does not fail the test; the connection still
                            // counts as successful, and "???" is shown in place of the version.
                            serverVersion = "???";
                        }

                        // Erfolgsmeldung im UI-Thread verarbeiten
                        InvokeHelper.InvokeIfRequired_OBSOLETE(this, () =>
                        {
                            // Controls are changed through the invoke helper because this code
                            // runs inside the progress dialog's work and may not be on the UI
                            // thread.
                            shopwareLED.Activated = true;
                            laShopwareStatus.Text = Sprachtools.Translate("Es liegt Shopware-Version {0} vor", serverVersion);
                        }, false);

                        VerweisManager.SendeNachricht(Sprachtools.Translate("Die Verbindung zu Shopware wurde erfolgreich hergestellt.") + "\n" + Sprachtools.Translate("Server-Version: {0}", serverVersion),
                            Sprachtools.S_Hinweis, MessageType.Information);
                    }
                    catch (TimeoutException tex)
                    {
                        // Timeouts are caught before the general catch so they get their own
                        // status text and message.
                        InvokeHelper.InvokeIfRequired_OBSOLETE(this, () =>
                        {
                            shopwareLED.Activated = false;
                            laShopwareStatus.Text = Sprachtools.Translate("Verbindung fehlgeschlagen (Timeout)");
                        }, false);

                        VerweisManager.SendeAusnahme(tex,
                            Sprachtools.Translate("Beim Verbindungsaufbau ist ein Timeout aufgetreten.") + "\n\n" + tex.Message);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure switches the LED off, and the exception text is
                        // appended to the message.
                        InvokeHelper.InvokeIfRequired_OBSOLETE(this, () =>
                        {
                            shopwareLED.Activated = false;
                            laShopwareStatus.Text = Sprachtools.Translate("Verbindungsfehler");
                        }, false);

                        VerweisManager.SendeAusnahme(ex,
                            Sprachtools.Translate("Beim Verbindungsaufbau ist ein Fehler aufgetreten.") + "\n\n" + ex.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                // This catch covers failures outside the dialog work and runs on the handler's own
                // thread, so it sets the controls directly.
                shopwareLED.Activated = false;
                laShopwareStatus.Text = Sprachtools.Translate("Verbindungsfehler");

                VerweisManager.SendeAusnahme(ex);
            }
            finally
            {
                // The finally block goes through the invoke helper, like the dialog code, so the
                // button is enabled on the UI thread.
                InvokeHelper.InvokeIfRequired_OBSOLETE(this, () =>
                {
                    buShopwareVerbindungstest.Enabled = true;
                }, false);
            }
        }
    }
}
