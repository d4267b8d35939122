/*
 * Shows an error message, offers to send a bug report, and can end the process once the dialog
 * closes. The constructor builds the shown text from the message, prepares a BugReporter with a
 * short description and sets the close button's label. The send button opens SendBugDialog with
 * that reporter, then closes. OnClosed exits with code 1 when MustExit is set.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Daten;
using System.Diagnostics;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BugReporterDialoge
{ public partial class BugDialog : Form
       { BugReporter bugReporter;
              /// <summary>
              /// Set only in the constructor; it picks the close button's label and decides whether
              /// closing ends the process.
              /// </summary>
              public bool MustExit
                     { get;
                     }
              public BugDialog(
                     ZephirMessage Message,
                                   bool MustExit = false)
                     { Trace.WriteLine("BugDialog\r\n" + Message.ToString());
                     InitializeComponent();
                     this.MustExit = MustExit;
                     this.Text = Message.AnzeigeÜberschrift ?? Sprachtools.Translate("Fehler");
                     lMessage.Text = Message.AnzeigeNachricht ?? Sprachtools.Translate("Die Anwendung hat einen internen Fehler entdeckt.");
                     lMessage.Text += "\n";
                     lMessage.Text += MustExit ? Sprachtools.Translate("Die Anwendung muss beendet werden.") : Sprachtools.Translate("Sie können gegebenenfalls weiterarbeiten.");
                     bugReporter = new BugReporter(
                            ReportTyp.Bug,
                                          Message);
                     // Uses the exception's message if there is one, else the heading; with
                     // MustExit the suffix is appended, otherwise adding null appends nothing.
                     bugReporter.KurzBeschreibung = (Message.LogException?.Message ?? Message.AnzeigeÜberschrift) + (MustExit ? " (Anwendung beendet)" : null);

                     this.buSenden.NotifyDefault(true);
                     this.buSchließen.Text = MustExit ? Sprachtools.Translate("Beenden") : Sprachtools.Translate("Ignorieren");
                     }
              private void buSenden_Click(object sender, EventArgs e)
                     { using (SendBugDialog frm = new SendBugDialog(bugReporter))
                            { frm.ShowDialog();
                            }
                     // Closing here still passes through OnClosed, so a must-exit dialog ends the
                     // process after the report dialog returns.
                     this.Close();
              }
              private void buSchließen_Click(object sender, EventArgs e)
                     { this.Close();
                     }
              protected override void OnClosed(EventArgs e)
                     { base.OnClosed(e);
              // The finally block makes Environment.Exit(1) run even if Application.Exit throws.
              if (MustExit)
                     { try
                            { System.Windows.Forms.Application.Exit();
                            }
                     finally
                            { System.Environment.Exit(1);
                            }
                     }
       }
       }
}
