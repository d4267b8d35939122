using Daten;

using System;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Utility class for opening e-mail addresses and links.
    /// </summary>
    public static class ExecuteUtil
    {

        /// <summary>
        /// Open a new e-mail at the default program with the given e-mail address.
        /// </summary>
        /// <param name="S">
        /// String containg the e-mail address
        /// </param>
        public static void ExecuteEmail(string S)
        {
            // An empty or whitespace address does nothing and opens no mail client.
            if (String.IsNullOrWhiteSpace(S))
            {
                return;
            }
            try
            {
                S = S.Trim();
                // The check is case-sensitive, so "MAILTO:" gets a second prefix.
                if (!S.StartsWith("mailto:"))
                {
                    S = "mailto:" + S;
                }

                System.Diagnostics.Process.Start(S);
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
        }

        /// <summary>
        /// Open the default browser with the given URL.
        /// </summary>
        /// <param name="S">
        /// String containg the URL.
        /// </param>
        public static void ExecuteLink(string S)
        {
            if (String.IsNullOrWhiteSpace(S))
                return;
            try
            {
                S = S.Trim();
                // Anything without an http or https scheme is opened as https, including other
                // schemes such as ftp.
                if (!S.StartsWith("http://") && !S.StartsWith("https://"))
                    S = "https://" + S;
                System.Diagnostics.Process.Start(S);
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
        }
    }
}
