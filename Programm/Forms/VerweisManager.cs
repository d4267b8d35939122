/*
 * Binds the logic layer's abstract reference manager to Windows Forms, so that non-UI code can
 * show messages, dialogs and progress dialogs and collect bug-report details. The constructor must
 * run on the GUI thread, where it makes sure a Windows Forms synchronization context exists and
 * captures it for the base class to post work through. Most dialog methods wrap dialog creation in
 * an InvokeHelper delegate aimed at MainWindowHelper.MainWindow, so callers on worker threads are
 * marshalled to the GUI thread. They then turn the DialogResult into a MessageOption with
 * ZuNachrichtOption. Out and ref parameters are copied into locals, changed inside the delegate
 * and written back afterwards. The _OBSOLETE members only forward to the static
 * ProgressDialogAsync_OBSOLETE helpers.
 */
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Logik;
using Mainproject;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BugReporterDialoge;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Notifications;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;
using WindowsControlLibrary.ZephirEinrichtung;
using SyneLin;

namespace Forms
{
   /// <summary>
   /// Shares its simple name with its base class Logik.VerweisManager and overrides its abstract UI
   /// hooks with Windows Forms code.
   /// </summary>
   public class VerweisManager : Logik.VerweisManager
   {
      /// <summary>
      /// Hinweis: Die Verwendung der statischen Methoden <see cref="SendeAusnahme(string, bool, bool)"/>, <see cref="SendeNachricht(string)"/><br />
      ///          sollten vermieden werden, es wird empfohlen die nicht-statischen Versionen von <see cref="SendeAusnahme(Exception, string, string, MessageType, MessageOptions, string, bool, MessageOutput)"/> und
      ///          <see cref="SendeNachricht(string, string, MessageType, MessageOptions, string, MessageOutput)"/> für die Ausgabe zu verwenden.
      /// </summary>
      public VerweisManager(ZephirPaket AktuelleZephirAnwendung)
         : base(AktuelleZephirAnwendung)
      {
         // Treats managed thread 1 as the GUI thread, so construction on any other thread fails at
         // once instead of capturing a context that belongs to a worker thread.
         if (Thread.CurrentThread.ManagedThreadId != 1)
         {
            throw new InvalidOperationException("VerweisManager muss im GUI-Thread erstellt werden!");
         }
         // erzeugt den WindowsFormsSynchronizationContext
         new Button();

         // Creating the Button just before installs the Windows Forms context on this thread, so a
         // null here means that step did not take effect; the captured context is fixed for the
         // object's lifetime.
         this.HauptSynchronisationsInhalt = SynchronizationContext.Current
            ?? throw new InvalidOperationException($"{nameof(SynchronizationContext)} not set");
      }

      /// <summary>
      /// Getter-only auto property, assigned exactly once in the constructor.
      /// </summary>
      public override SynchronizationContext HauptSynchronisationsInhalt { get; }

      /// <summary>
      /// Reads and writes a static on MdiToolbarForm, so the value is shared by every instance and
      /// by every toolbar form.
      /// </summary>
      public override bool Schnelldruck
      {
         get => MdiToolbarForm.Schnelldruck;
         set => MdiToolbarForm.Schnelldruck = value;
      }

      public override bool SchnelldruckVorschauDeaktiv
      {
         get => MdiToolbarForm.SchnelldruckVorschauDeaktiv;
      }

      public override void DisposeProgressbar_OBSOLETE()
      {
         WindowsControlLibrary.SpecialControls.ProgressDialoge.ProgressDialogAsync_OBSOLETE.DisposeProgressbar();
      }

      /// <summary>
      /// Builds one diagnostic line for a form, used by the bug-report text. A null form yields
      /// "NULL". Any exception while reading properties is caught and appended, so the text
      /// gathered up to that point is kept.
      /// </summary>
      private String FormZuString(Form Form)
      {
         if (Form == null) return "NULL";

         String temp = String.Empty;
         try
         {
            String formText = "[InvokeRequired]";
            // Text is read only when no invoke is required; from another thread the placeholder
            // "[InvokeRequired]" is written instead of touching the control.
            if (!Form.InvokeRequired)
            {
               formText = Form.Text;
            }

            temp += String.Format("{0} /Name: {1} /Text: {2} /IsMdiChild: {3} /Visible: {4} /IsDisposed: {5} ",
                                   Form.GetType().Name, Form.Name, formText, Form.IsMdiChild,
                                   Form.Visible, Form.IsDisposed);

            // Record details (ID, Modified, IsNew) are added only when the form is an
            // MdiToolbarForm whose DatabaseRow implements IDatensatz. Editiermodus is added only
            // for lockable records.
            if (Form is MdiToolbarForm toolbarForm && toolbarForm.DatabaseRow is IDatensatz iDatensatz)
            {
               temp += String.Format("/ID: {0} /Modified: {1} /IsNew: {2} ",
                              iDatensatz.ID, iDatensatz.Modified, iDatensatz.IsNew);

               if (iDatensatz is ILockableDatensatz iSperrbarerDatensatz)
               {
                  temp += String.Format("/Editiermodus: {0} ", iSperrbarerDatensatz.Editiermodus);
               }
            }
         }
         catch (Exception ex)
         {
            // The error text is appended after whatever fields were already formatted, so a
            // failure half-way still reports the leading parts.
            temp += Sprachtools.Translate(" /Fehler beim Auslesen der Informationen: {0}", ex.Message);
         }
         return temp;
      }

      /// <summary>
      /// Führt eine Funktion im Haupt-Thread aus, falls nötig.<br/>
      /// <b>Verwendung siehe <see cref="Control.Invoke"/></b>
      /// </summary>
      public override void InvokeIfRequired(Delegate Funktion, Boolean SuspendProgressManager = false)
      {
         // The main window is the target control whose thread decides whether an invoke is needed.
         InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, Funktion, SuspendProgressManager);
      }

      /// <summary>
      /// Sammelt Informationen über das System und die geöffneten Forms für den Bug-Reporter
      /// </summary>
      public override String LadeBugReporterAnwendungsinformationen()
      {
         // Sections are a translated "System:" header, an optional terminal-server session ID, the
         // active form, and, only if a main window exists, handle counters, the open forms and the
         // per-session form counts.
         StringBuilder temp = new StringBuilder();

         temp.AppendLine(Sprachtools.Translate("System:"));

         if (SystemInformation.TerminalServerSession)
         {
            // Written only inside a terminal-server session, where several users' processes run
            // side by side and the session ID tells them apart.
            temp.AppendFormat(Sprachtools.Translate("Terminalserver SessionID: {0:N0}\r\n"), Process.GetCurrentProcess().SessionId);
         }

         temp.AppendFormat("Form.ActiveForm: {0}\r\n", FormZuString(Form.ActiveForm));

         //Offene Forms in MainWindow
         if (MainWindowHelper.MainWindow != null)
         {
            // Without a main window the report stops after the active form, because the counters
            // and the session statistics both read from MainWindowHelper.
            temp.AppendLine();
            temp.Append(HC_Support.Format(HC_Support.GetAllCounters(MainWindowHelper.MainWindow)));
            temp.AppendLine();

            temp.AppendLine($@"**{Sprachtools.Translate("Offene Forms")}**");

            // Application.OpenForms holds every open form, including hidden ones, so Visible and
            // IsDisposed in each line tell them apart.
            foreach (var f in Application.OpenForms.Cast<Form>())
            {
               temp.AppendLine(FormZuString(f));
            }

            temp.AppendLine();

            temp.AppendLine($@"**{Sprachtools.Translate("Geöffnete Forms während Sitzung")}**");

            // Entries are sorted by count, highest first. The key's Item1 is a type whose Name is
            // printed, and a true Item2 adds " /suchModus". For example, a count of 3 with a true
            // flag prints "3 x\tName /suchModus".
            foreach (var p in MainWindowHelper.formCounter.OrderByDescending(o => o.Value))
            {
               temp.AppendLine(p.Value.ToString() + " x\t" + p.Key.Item1.Name + (p.Key.Item2 ? " /suchModus" : null));
            }
         }


         return temp.ToString();
      }

      public override void PerfLogger(Object Obj, Char Tag)
      {
         MainWindowHelper.PerfLogger(Obj, Tag);
      }

      public override void ResumeProgressbar_OBSOLETE(Form Parent)
      {
         WindowsControlLibrary.SpecialControls.ProgressDialoge.ProgressDialogAsync_OBSOLETE.ResumeProgressbar(Parent);
      }

      public override void ResumeProgressbar_OBSOLETE(Form Parent, String Titel)
      {
         WindowsControlLibrary.SpecialControls.ProgressDialoge.ProgressDialogAsync_OBSOLETE.ResumeProgressbar(Parent, Titel);
      }

      /// <summary>
      /// Picks the output channel from Ausgabe. Protokoll and both bug-report kinds show modal
      /// dialogs owned by MainParent, SofortVersenden queues a popup and returns None at once, and
      /// everything else falls back to a MessageBox.
      /// </summary>
      protected override MessageOption SendeNachricht(ZephirMessage Nachricht, MessageOutput Ausgabe)
      {
         return InvokeHelper.InvokeIfRequired<MessageOption>(delegate ()
         {
            switch (Ausgabe)
            {
               case MessageOutput.Protokoll:
                  using (ProtokollDialog pd = new ProtokollDialog(Nachricht))
                  {
                     return pd.ShowDialog(MainWindowHelper.MainParent)
                        .ZuNachrichtOption();
                  }

               //die Meldung wird als Benachrichtigungs-Popup angezeigt
               case MessageOutput.SofortVersenden:
                  var fp = new MeldungPopup(new MessagePopupForm(Nachricht), 8000);
                  // If no popup queue exists, the null-conditional call skips it and the message
                  // is not shown, yet None is still returned.
                  MainWindowHelper.NotificationPopupQueue?.FügeHinuzMeldung(fp);

                  return MessageOption.None;

               case MessageOutput.BugReport:
               case MessageOutput.SofortBugReport:
                  // The two bug-report kinds share one dialog; SofortBugReport only differs by the
                  // true passed as the second constructor argument.
                  using (BugDialog bd = new BugDialog(Nachricht, Ausgabe == MessageOutput.SofortBugReport))
                  {
                     return bd.ShowDialog(MainWindowHelper.MainParent)
                        .ZuNachrichtOption();
                  }

               //bei allen weiteren wird eine normale MessageBox verwendet
               default:
                  // The message is written to the trace before the box is shown. A null text or
                  // caption is replaced by an empty string, and buttons, icon and default button
                  // are mapped from the message's options and type.
                  Trace.WriteLine($"Anzeige einer MessageBox:\r\n{Nachricht.ToString(false, false)}");

                  return MessageBox.Show(
                              MainWindowHelper.MainParent, Nachricht.AnzeigeNachricht ?? String.Empty, Nachricht.AnzeigeÜberschrift ?? String.Empty,
                              Nachricht.Optionen.ZuNachrichtBoxButtons(), Nachricht.Typ.ZuNachrichtBoxIcon(), Nachricht.Optionen.ZuNachrichtBoxStandardButton()
                           )
                           .ZuNachrichtOption();
            }
         }, Ausgabe != MessageOutput.SofortVersenden);
      }

      /// <summary>
      /// Returns the chosen file path, or null when the dialog is not confirmed with OK. The dialog
      /// is created inside two nested invoke calls on the main window, with true on the outer call
      /// and false on the inner one.
      /// </summary>
      public override String ShowDateiDialog(String Titel, String StandardExt, String Filter, String DateiName, String InitialOrdner)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
            {
               using (OpenFileDialog odialog = new OpenFileDialog())
               {
                  odialog.Title = Titel;
                  odialog.DefaultExt = StandardExt;
                  odialog.Filter = Filter;
                  odialog.FileName = DateiName;
                  odialog.InitialDirectory = InitialOrdner;

                  // The owner is MainParent, while the invoke target is MainWindow.
                  if (odialog.ShowDialog(MainWindowHelper.MainParent) == DialogResult.OK)
                  {
                     return odialog.FileName;
                  }
                  else
                  {
                     return null;
                  }
               }
            }, false);
         }, true);
      }

      /// <summary>
      /// Returns the mapped dialog result together with the two checkbox states as a named tuple.
      /// The tuple is filled even on cancel, so callers should check the option first.
      /// </summary>
      public override MessageResult<(Boolean dateienVerzeichnisseKopieren, Boolean vorlagenVerzeichnisKopieren)> ShowDokKopierDialog()
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE<MessageResult<(Boolean, Boolean)>>(MainWindowHelper.MainWindow, delegate ()
         {
            using (DokKopierDialog dialog = new DokKopierDialog())
            {
               return new MessageResult<(bool dateienVerzeichnisseKopieren, bool vorlagenVerzeichnisKopieren)>(
                  dialog.ShowDialog(MainWindowHelper.MainWindow).ZuNachrichtOption(), (dialog.DateienVerzeichnisseKopieren, dialog.VerzeichnisseKopieren)
               );
            }
         });
      }

      /// <summary>
      /// Shows the NewsDialog without a version argument. The result is true whenever cancelling is
      /// not allowed; otherwise it is true only for OK.
      /// </summary>
      public override Boolean ShowHandbücherecoDMS(Boolean ErlaubeAbbrechen, Boolean IstAdminConsole)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            try
            {
               using (NewsDialog nd = new NewsDialog(ErlaubeAbbrechen, IstAdminConsole))
               {
                  var erg = nd.ShowDialog();
                  // For example, with ErlaubeAbbrechen false a closed or cancelled dialog still
                  // returns true; with it true only DialogResult.OK does.
                  return !ErlaubeAbbrechen || erg == DialogResult.OK;
               }
            }
            catch (Exception ex)
            {
               // When cancelling is allowed, a failure turns into a Yes/No question and Yes means
               // continue. When it is not allowed, the exception is reported in a message box and
               // the method still returns true.
               if (ErlaubeAbbrechen)
               {
                  return Daten.VerweisManager.SendeNachricht(ex.Message + "\n\n" + Sprachtools.Translate("Fortfahren?"),
                     null, MessageType.Question, MessageOptions.YesNo, null, MessageOutput.MessageBox) == MessageOption.Yes;
               }
               else
               {
                  Daten.VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
                  return true;
               }
            }
         }, false);
      }

      public override MessageOption ShowKeineFreieSpracheDialog(String Überschrift, String Nachricht1)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            using (KeineFreieSpracheForm fs = new KeineFreieSpracheForm())
            {
               fs.Text = Überschrift;
               // The message goes into the dialog's placeholder label; the heading becomes the
               // window title.
               fs.lbPlatzhalter.Text = Nachricht1;

               return fs.ShowDialog(MainWindowHelper.MainWindow).ZuNachrichtOption();
            }
         });
      }

      public override MessageOption ShowMandantenEintragAbfrageForm(String Text)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            using (MandEntryQueryForm frm = new MandEntryQueryForm())
            {
               frm.label2.Text = Text;

               // Shown without an explicit owner, unlike the dialogs that pass MainWindow.
               return frm.ShowDialog().ZuNachrichtOption();
            }
         });
      }

      /// <summary>
      /// Out parameters cannot be captured by an anonymous method, so the results are gathered in
      /// the locals zephirPasswort and meNeu and copied out after the dialog closes.
      /// </summary>
      public override Boolean ShowNeuerMandantDialog(String Titel, MandantenEintrag MeVorlage, out MandantenEintrag MeNeu, out String ZephirPasswort, Boolean ErlaubeDefinitionZumImport, Boolean NurLesen = false)
      {
         String zephirPasswort = null;
         MandantenEintrag meNeu = null;
         Boolean erg = InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            using (var ndlg = new NeuerMandantDialog(NurLesen, ErlaubeDefinitionZumImport))
            {
               ndlg.Text = Titel;
               // When not read-only and the field is non-empty, the fields are marked as a copy:
               // "Test" becomes "Test (Kopie)", database "db" becomes "db_kopie", and the
               // description names the source connection and today's date. Empty values or
               // NurLesen keep the template value unchanged.
               ndlg.tbBezeichnung.Text = (String.IsNullOrEmpty(MeVorlage.Bezeichnung) || NurLesen) ? MeVorlage.Bezeichnung : (MeVorlage.Bezeichnung + " (Kopie)");
               ndlg.tbBeschreibung.Text = (String.IsNullOrEmpty(MeVorlage.Beschreibung) || NurLesen) ? MeVorlage.Beschreibung : "Kopie von '" + MeVorlage.ToStringVerbindung(false) + "' am " + DateTime.Now.ToString("dd.MM.yyyy");
               ndlg.tbHost.Text = MeVorlage.Host;
               // The template's UInt32 port is cast to Int32 for the input control and cast back
               // to UInt32 when the entry is built.
               ndlg.itbPort.Value = (Int32)MeVorlage.Port;
               ndlg.cobInterfaces.SelectedValue = MeVorlage.Schnittstelle;
               ndlg.tbDatenbank.Text = (String.IsNullOrEmpty(MeVorlage.Datenbank) || NurLesen) ? MeVorlage.Datenbank : (MeVorlage.Datenbank + "_kopie");

               if (ndlg.ShowDialog() == DialogResult.OK)
               {
                  // The password is taken on every OK, even when no new entry is built below.
                  zephirPasswort = ndlg.tbZephirPassword.Text ?? String.Empty;

                  // es werden nicht alle Felder genutzt, wird nur für den Entry gebraucht
                  // und muss sowieso noch neu gefunden werden
                  if (!ErlaubeDefinitionZumImport || !ndlg.cbDefineOnImport.Checked)
                  {
                     // If import-time definition is allowed and its checkbox is ticked, MeNeu
                     // stays null although the method returns true. Otherwise the entry uses login
                     // "root", falls back to the default interface when SelectedValue is not a
                     // DB_INTERFACE, and copies the three version fields from the template.
                     meNeu = new MandantenEintrag(ndlg.tbHost.Text, (UInt32)ndlg.itbPort.Value, ndlg.cobInterfaces.SelectedValue as DB_INTERFACE? ?? default,
                        ndlg.tbDatenbank.Text, ndlg.tbBezeichnung.Text, "root", null, false, ndlg.tbWartungsname.Text)
                     {
                        Beschreibung = ndlg.tbBeschreibung.Text,
                        DatenbankVersion = MeVorlage.DatenbankVersion,
                        AvenueZielVersion = MeVorlage.AvenueZielVersion,
                        AvenueMinVersion = MeVorlage.AvenueMinVersion
                     };
                  }

                  return true;
               }
               else
               {
                  // On cancel both out values stay null.
                  return false;
               }
            }
         });
         ZephirPasswort = zephirPasswort;
         MeNeu = meNeu;

         return erg;
      }

      /// <summary>
      /// Same flow as ShowHandbücherecoDMS, except that the current main version is passed to the
      /// NewsDialog.
      /// </summary>
      public override Boolean ShowNewsDialog(Version AktuelleHauptversion, Boolean ErlaubeAbbrechen, Boolean IstAdminConsole)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            try
            {
               using (NewsDialog nd = new NewsDialog(AktuelleHauptversion, ErlaubeAbbrechen, IstAdminConsole))
               {
                  var erg = nd.ShowDialog();
                  return !ErlaubeAbbrechen || erg == DialogResult.OK;
               }
            }
            catch (Exception ex)
            {
               if (ErlaubeAbbrechen)
               {
                  return Daten.VerweisManager.SendeNachricht(ex.Message + "\n\n" + Sprachtools.Translate("Fortfahren?"),
                     null, MessageType.Question, MessageOptions.YesNo, null, MessageOutput.MessageBox) == MessageOption.Yes;
               }
               else
               {
                  Daten.VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
                  return true;
               }
            }
         }, false);
      }

      /// <summary>
      /// Returns the mapped dialog result together with the state of the "don't show again"
      /// checkbox. ButtonLocation moves the buttons only when a value is given.
      /// </summary>
      public override MessageResult<Boolean> ShowNichtMehrAnzeigenDialog(String AnzeigeNachricht, String AnzeigeÜberschrift, String NichtNochmalAnzeigeText,
         MessageOptions NachrichtenOptionen, Boolean NichtNochmalStandard, Boolean GroßesFenster, Point? ButtonLocation)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            using (ZephirCustomButtonDlg inputlg = new ZephirCustomButtonDlg(GroßesFenster, AnzeigeNachricht, AnzeigeÜberschrift,
               NachrichtenOptionen.ZuNachrichtBoxButtons(), NichtNochmalAnzeigeText, NichtNochmalStandard))
            {
               if (ButtonLocation.HasValue)
               {
                  inputlg.SetButtonLocation(ButtonLocation.Value);
               }

               return new MessageResult<Boolean>((inputlg.ShowDialog()).ZuNachrichtOption(), inputlg.IsCheckboxChecked);
            }
         });
      }

      /// <summary>
      /// Returns the entered password on OK, otherwise null, so null means cancelled.
      /// </summary>
      public override String ShowPasswortEingabeDialog(String Überschrift)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            using (PasswordEingabeDialog pserv = new PasswordEingabeDialog(Überschrift))
            {
               if (pserv.ShowDialog() == DialogResult.OK)
               {
                  return pserv.Password;
               }
               else
               {
                  return null;
               }
            }
         }, false);
      }

      /// <summary>
      /// Fills up to five radio buttons from the language table and returns the dialog result with
      /// the dialog's SpracheID. Errors while translating the dialog's controls are swallowed, so
      /// the dialog still opens untranslated.
      /// </summary>
      public override MessageResult<Int32?> ShowSprachwahlDialog(String Nachricht1, ZephirDataTable ZdtSprache, Sprache Sprache, IsoCode IsoCode)
      {
         return InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, delegate ()
         {
            using (var sp = new SprachwahlDlg())
            {
               try
               {
                  sp.ControlÜbersetzen(Sprache);
               }
               catch
               {

               }

               sp.label1.Text = Nachricht1;
               // Resets the table cursor to the first row, so earlier reads of ZdtSprache do not
               // shift which rows become buttons.
               ZdtSprache.First();

               while (!ZdtSprache.EOF)
               {
                  var mSpracheID = ZdtSprache.GetInt32("MandantenspracheID");
                  // The display name is read from the aBezeichnung JSON value for the given
                  // IsoCode; the row's MandantenspracheID is stored in the button's Tag.
                  var mSpracheText = new ZJson(IsoCode, ZdtSprache.GetString("aBezeichnung")).GetString();

                  switch (ZdtSprache.Cursor)
                  {
                     case 0:
                        sp.radioButton1.Tag = mSpracheID;
                        sp.radioButton1.Text = mSpracheText;
                        sp.radioButton1.Visible = true;
                        break;

                     case 1:
                        sp.radioButton2.Tag = mSpracheID;
                        sp.radioButton2.Text = mSpracheText;
                        sp.radioButton2.Visible = true;
                        break;

                     case 2:
                        sp.radioButton3.Tag = mSpracheID;
                        sp.radioButton3.Text = mSpracheText;
                        sp.radioButton3.Visible = true;
                        break;

                     case 3:
                        sp.radioButton4.Tag = mSpracheID;
                        sp.radioButton4.Text = mSpracheText;
                        sp.radioButton4.Visible = true;
                        break;

                     case 4:
                        sp.radioButton5.Tag = mSpracheID;
                        sp.radioButton5.Text = mSpracheText;
                        sp.radioButton5.Visible = true;
                        break;
                  }

                  // Rows at cursor 0 to 4 fill radioButton1 to radioButton5. At cursor 5 the
                  // switch matches nothing and the loop ends, so with seven rows the last two are
                  // ignored.
                  if (ZdtSprache.Cursor > 4)
                  {
                     break;
                  }

                  ZdtSprache.Next();
               }

               var result = sp.ShowDialog(MainWindowHelper.MainWindow).ZuNachrichtOption();

               return new MessageResult<Int32?>(result, sp.SpracheID);
            }
         });
      }

      /// <summary>
      /// Ref parameters cannot be captured by the delegate, so they are copied to locals first.
      /// Unless the password is editable, the dialog only ever sees a fixed mask and never the real
      /// value.
      /// </summary>
      public override Boolean ShowVerbindungsFehlerDialog(Exception Ex, String Bemerkung, ref String Server, ref UInt32 Port, ref String User,
         ref String Passwort, ref String Datenbank, Boolean ServerPortEditieren, Boolean DatenbankEditieren, Boolean UserPasswortEditieren)
      {
         String server = Server;
         UInt32 port = Port;
         String user = User;
         String passwort = UserPasswortEditieren ? Passwort : "*******";
         String datenbank = Datenbank;

         Boolean erg = InvokeHelper.InvokeIfRequired(delegate ()
         {
            using (ConnectionErrorDialog ced = new ConnectionErrorDialog(Ex, Bemerkung, server, port, user, passwort, datenbank, ServerPortEditieren, DatenbankEditieren, UserPasswortEditieren))
            {
               if (ced.ShowDialog() == DialogResult.OK)
               {
                  //bei keinem änderbaren Wert ist im Dialog die Eingabe deaktiviert
                  server = ced.Server;
                  // UInt32.Parse throws if the dialog's port text is not a valid unsigned number,
                  // and that exception leaves the method before any ref value is written.
                  port = UInt32.Parse(ced.Port);
                  user = ced.Login;
                  passwort = ced.Password;
                  datenbank = ced.Database;

                  return true;
               }
               else
               {
                  return false;
               }
            }
         });

         // Report Änderungen
         if (ServerPortEditieren)
         {
            Server = server;
            Port = port;
         }
         if (UserPasswortEditieren)
         {
            User = user;
            Passwort = passwort;
         }
         if (DatenbankEditieren)
         {
            Datenbank = datenbank;
         }

         return erg;
      }

      /// <summary>
      /// On the GUI thread, waiting and the action run inside a marquee progress dialog showing
      /// Text, so the window is not blocked while the semaphore is awaited. On other threads both
      /// run inline. In both cases Release happens in the finally block, after the action has
      /// finished or thrown.
      /// </summary>
      public override void StarteMitSemaphore(SemaphoreSlim Semaphore, Action Aktion, String Text = null)
      {
         try
         {
            if (Thread.CurrentThread.ManagedThreadId == 1)
            {
               ZephirProgressDialog pdlg = new ZephirProgressDialog(MainWindowHelper.MainParent, ProgressDialogTyp.Marquee, Text);

               pdlg.Run(delegate ()
               {
                  Semaphore.Wait();

                  Aktion();
               });
            }
            else
            {
               Semaphore.Wait();

               Aktion();
            }
         }
         finally
         {
            Semaphore.Release();
         }
      }

      public override void StartProgressbar_OBSOLETE(Form Elter, String Titel)
      {
         WindowsControlLibrary.SpecialControls.ProgressDialoge.ProgressDialogAsync_OBSOLETE.ResumeProgressbar(Elter, Titel);
      }

      /// <summary>
      /// The progress dialog passes itself to the work delegate, which reports progress through the
      /// IProgressDialog interface; the dialog type is chosen by the caller.
      /// </summary>
      public override void StarteProgressManager(Action<IProgressDialog> TueArbeit, ProgressDialogTyp ProgressDialogTyp)
      {
         ZephirProgressDialog pdlg = new ZephirProgressDialog(MainWindowHelper.MainWindow, ProgressDialogTyp);
         pdlg.Run(() => TueArbeit(pdlg));
      }

      public override Form SuspendProgressbar_OBSOLETE()
      {
         return WindowsControlLibrary.SpecialControls.ProgressDialoge.ProgressDialogAsync_OBSOLETE.SuspendProgressbar();
      }
   }
}
