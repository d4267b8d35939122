/*
 * Builds a plain-text bug report mail from a BugReporter and sends it. The sender name comes from
 * the current user. The sender address starts as a fixed default and is replaced when the user's
 * transformed address ends in one of several fixed transformed suffixes. The subject is a fixed
 * prefix, an optional priority and the short description folded onto one line. The body and any
 * screenshot or file attachments follow, and the body is also written to the trace before sending.
 */
using Daten;

using MapiSupport.SmtpMail;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SmtpMail;

namespace WindowsControlLibrary.BugReporterDialoge
  {
  public static class BugSender
    {
    /// <summary>
    /// Senden des automatisch erstellten Bugberichtes über FENVITO.
    /// </summary>
    /// <param name="BugReporter">Der Bugreport.</param>
    public static void Senden(BugReporter BugReporter, bool MitScreenShot)
      {
      // With no current user, the name is empty and the address check below is skipped, so the
      // default sender stays.
      var vollName = User.Current?.VollName.Trim() ?? "";
      var absender = "info@hersteller.example";
      if(User.Current?.EMail != null)
        {
        // The address is trimmed and lower-cased before it is transformed, so case and surrounding
        // spaces do not affect the suffix match. The first group of suffixes keeps the user's own
        // address as sender; the last one uses another transformed constant instead.
        var wurschdel = Wurschdel(User.Current.EMail.Trim().ToLower());
        if(wurschdel.EndsWith("/qvmgvxs^wv") || wurschdel.EndsWith("/qvmwzgz^wv") || wurschdel.EndsWith("/jhhlofgrlmh^xln^xl"))
          {
          absender = User.Current.EMail;
          }
        else if(wurschdel.EndsWith("/zwzn-zkkzizgvyzf^wv"))
          {
          absender = Wurschdel("avksri/xlmufgfiv^xln");
          }
        }
      var message = new ZephirMailMessage(new EMailAdresse(vollName, absender));
      message.AsHtml = false;
      message.Empfänger = new List<EMailAdresse> { new EMailAdresse("bugbuster@hersteller.example") };
      message.Priority = System.Net.Mail.MailPriority.Normal;
      // A subject must stay on one line, so '\n' becomes a space and '\r' is dropped. Example:
      // priority "Hoch" and description "Absturz\r\nbeim Start" give "Hoch: Absturz beim Start"
      // after the prefix. A null description gives an empty subject part.
      var betreff = BugReporter.KurzBeschreibung?.Replace('\n', ' ').Replace("\r", "") ?? string.Empty;
      var tag = string.IsNullOrEmpty(BugReporter.Priority) ? "" : $"{BugReporter.Priority}: ";
      message.Betreff = $"[FENVITO_Avenue] {tag}{betreff}";
      message.Nachricht = BugReporter.GetBody();
      if(MitScreenShot && BugReporter.Screenshot != null)
        {
        var screenShotDocuments = new Dictionary<string, IEcoDmsDokument>();
        // The screenshot string is the single key, paired with no document.
        screenShotDocuments.Add(BugReporter.Screenshot, null);
        message.Anhänge.Add(new MailAttachment(screenShotDocuments));
        }
      if(BugReporter.Dateianhang != null)
        {
        message.Anhänge.AddRange(EmailHelper.ExtractMailAttachments(BugReporter.Dateianhang));
        }
      Trace.WriteLine(message.Nachricht, "BugReport");
      message.SendMessage(false);
      }

    /// <summary>
    /// Maps each character on its own. Letters and digits are mirrored within their range, five
    /// symbol pairs are swapped through the table, and anything else is copied. Each mapping is its
    /// own inverse, so applying the method twice returns the input.
    /// </summary>
    private static string Wurschdel(string Email)
      {
      Dictionary<char, char> zeichenTabelle = new Dictionary<char, char>();
      zeichenTabelle.Add('@', '/');
      zeichenTabelle.Add('/', '@');

      zeichenTabelle.Add('.', '^');
      zeichenTabelle.Add('^', '.');

      zeichenTabelle.Add('<', ';');
      zeichenTabelle.Add(';', '<');

      zeichenTabelle.Add('>', '$');
      zeichenTabelle.Add('$', '>');

      zeichenTabelle.Add(' ', '&');
      zeichenTabelle.Add('&', ' ');

      StringBuilder sb = new StringBuilder();
      var email = Email;
      for(int i = 0; i < email.Length; i++)
        {
        var zeichen = email[i];
        if(zeichen >= 'A' && zeichen <= 'Z')
          {
          // Example: 'B' (66) becomes 65 + 90 − 66 = 89, which is 'Y'. The same formula with
          // 97/122 and 48/57 mirrors lowercase letters and digits, for example '2' (50) becomes
          // 55, which is '7'.
          sb.Append(Convert.ToChar((-Convert.ToByte(zeichen)) + 65 + 90));
          continue;
          }
        if(zeichen >= 'a' && zeichen <= 'z')
          {
          sb.Append(Convert.ToChar((-Convert.ToByte(zeichen)) + 97 + 122));
          continue;
          }
        if(zeichen >= '0' && zeichen <= '9')
          {
          sb.Append(Convert.ToChar((-Convert.ToByte(zeichen)) + 48 + 57));
          continue;
          }
        if(zeichenTabelle.ContainsKey(zeichen))
          {
          sb.Append(zeichenTabelle[zeichen]);
          continue;
          }
        sb.Append(zeichen);
        }
      return sb.ToString();
      }
    }
  }
