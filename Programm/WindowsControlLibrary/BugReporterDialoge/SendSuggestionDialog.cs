/*
 * Shows a non-modal form where the current user enters a suggestion: a short and a detailed
 * description, an optional attachment path, a priority and whether to add a screenshot. The static
 * Open method and OnClosed keep at most one instance alive. A BugReporter is created in the
 * constructor and filled from the controls only when the form closes with DialogResult OK.
 * OnClosing checks both descriptions and then hands the report to BugSender.Senden; a failed check
 * or a failed send cancels the close. The validiertpositiv flag links OnClosing back to the OK
 * handler.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BugReporterDialoge
{ public class SendSuggestionDialog : ZephirDialog
       { private System.ComponentModel.IContainer components;
              private ZephirLabel label1;
              private ZephirTextBox tbZusatzInfo;
              private ZephirTextBox tbKurzbeschreibung;
              private ZephirLabel label2;
              private ZephirLabel label3;
              private ZephirTextBox tbAnhang;
              private System.Windows.Forms.Button buAnhang;
              private System.Windows.Forms.GroupBox groupBox1;
              private ZephirLabel label4;
              private System.Windows.Forms.Panel paPriority;
              private ZephirComboBox cobPriority;
              /// <summary>
              /// Set by Open and cleared by OnClosed, so it is non-null only while a dialog exists.
              /// </summary>
              private static SendSuggestionDialog sendSuggestionDialog;
              private System.Windows.Forms.CheckBox cbxScreenShot;
              /// <summary>
              /// One report object per dialog. Its properties are overwritten on every OK close
              /// attempt, so a retry after a failed send reuses it with the current field values.
              /// </summary>
              BugReporter reporter;
              /// <summary>
              /// Written by OnClosing: set to true at the start of each OK validation and to false
              /// when a check fails. Read by OkButton_Click.
              /// </summary>
              bool validiertpositiv = true;
              public SendSuggestionDialog()
                     { InitializeComponent();
                     // Without a current user the constructor stops here, so the reporter stays
                     // null and the OK and Cancel handlers are never attached.
                     if( User.Current == null ) return;
                     // Input focus starts in the short description, the first field that is
                     // validated.
                     ActiveControl = tbKurzbeschreibung;
                     reporter = new BugReporter(
                            ReportTyp.Vorschlag, null);
                     OkButton.Click += new EventHandler(OkButton_Click);
                     AbbrechenButton.Click += new EventHandler(AbbrechenButton_Click);
                     // The entries are translated at runtime, so the combo's Text depends on the
                     // current language.
                     cobPriority.Items.AddRange( new string[]
                     { Sprachtools.Translate("Sehr Hoch"),
                               Sprachtools.Translate("Hoch"),
                        Sprachtools.Translate("Normal"),
                        Sprachtools.Translate("Niedrig")
                     } );
                     // Index 2 is "Normal", the third of the four entries added above; changing
                     // the list order or count changes the default priority.
                     cobPriority.SelectedIndex = 2;
              }
              private string KurzBeschreibung
                     { get
                            { return this.tbKurzbeschreibung.Text;
                            }
                     }
              private string Dateianhang
                     { get
                            { return this.tbAnhang.Text;
                            }
                     }
              /// <summary>
              /// Reads tbZusatzInfo, the multiline detailed description, not the short description
              /// box.
              /// </summary>
              private string Beschreibung
                     { get
                            { return this.tbZusatzInfo.Text;
                            }
                     }
              private void AbbrechenButton_Click(object sender, EventArgs e)
                     { Close();
                     }
              /// <summary>
              /// The attachment is only a path string. The user may also type it by hand, and
              /// nothing here checks that the file exists.
              /// </summary>
              private void buAnhang_Click(object sender, EventArgs e)
                     { using (OpenFileDialog openFileDialog = new OpenFileDialog())
                            { openFileDialog.FileName = this.tbAnhang.Text;
                            // The file dialog opens with the current path already filled in.
                            // Cancelling it leaves tbAnhang unchanged.
                            if( openFileDialog.ShowDialog() == DialogResult.OK )
                                   { this.tbAnhang.Text = openFileDialog.FileName;
                            }
                     }
              }
              /// <summary>
              /// validiertpositiv starts true, so the first OK always tries to close and OnClosing
              /// decides whether the close goes through.
              /// </summary>
              private void OkButton_Click(object sender, EventArgs e)
                     { if( this.validiertpositiv )
                            { this.Close();
                            }
                     }
              protected override void OnClosed(EventArgs e)
                     { base.OnClosed(e);
                     // Clearing the static instance lets the next Open create a fresh dialog,
                     // since a closed form cannot be shown again.
                     SendSuggestionDialog.sendSuggestionDialog = null;
                     }
              /// <summary>
              /// Validation runs only when closing with DialogResult OK; any other close skips both
              /// checks and the send.
              /// </summary>
              protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
                     { if( this.DialogResult == DialogResult.OK )
                            { this.validiertpositiv = true;
                                   // The short description is checked first, so an attempt with
                                   // both fields empty shows only this message. Whitespace-only
                                   // text passes, because IsNullOrEmpty does not trim.
                                   if( string.IsNullOrEmpty( this.tbKurzbeschreibung.Text ) )
                                   { VerweisManager.SendeNachricht( Sprachtools.Translate( "Die Kurzbeschreibung ist leer." ), null, null, null, null, MessageOutput.Dialog );
                                   this.tbKurzbeschreibung.Focus();
                                   // Cancelling keeps the form open with focus on the empty field,
                                   // and clearing validiertpositiv stops OkButton_Click from
                                   // calling Close again.
                                   e.Cancel = true;
                                   this.validiertpositiv = false;
                                   return;
                            }
                     // Reached only when the short description is filled, so each attempt produces
                     // at most one validation message.
                     if( string.IsNullOrEmpty( this.tbZusatzInfo.Text ) )
                            { VerweisManager.SendeNachricht( Sprachtools.Translate( "Die ausführliche Beschreibung ist leer." ), null, null, null, null, MessageOutput.Dialog );
                            this.tbZusatzInfo.Focus();
                            e.Cancel = true;
                            this.validiertpositiv = false;
                            return;
                     }
              }
              // Reached only when both fields are filled or the result is not OK; the reporter is
              // filled from the controls just before sending, so edits up to this moment are
              // included.
              base.OnClosing(e);
              // DialogResult is checked again because the block above runs only for OK. Any other
              // close skips filling and sending the report.
              if( this.DialogResult == DialogResult.OK )
                     { this.reporter.Priority = cobPriority.Text;
                     // Values are copied from the controls at close time, so the report matches
                     // what the user sees at that moment.
                     this.reporter.KurzBeschreibung = this.KurzBeschreibung;
                     this.reporter.BenutzerBeschreibung = this.Beschreibung;
                     this.reporter.Dateianhang = this.Dateianhang;
                     // Priority is stored as the translated display text, not as an index.
                     try
                            { BugSender.Senden( this.reporter, this.cbxScreenShot.Checked );
                            }
                     catch( Exception ex )
                            { e.Cancel = true;
                            // Cancelling here keeps the form open with all input intact, and
                            // validiertpositiv stays true, so OK can retry the send. The report
                            // body is attached to the message, which goes to dialog, log, trace
                            // and report outputs.
                            VerweisManager.SendeAusnahme(ex,
                                          Sprachtools.Translate( "Senden des Vorschlag-Reports fehlgeschlagen" ) + ": " + ex.Message,
                                          null, null, null,
                                          "Report:\r\n" + this.reporter.GetBody(),
                                          false,
                                          MessageOutput.Dialog | MessageOutput.Log | MessageOutput.Trace | MessageOutput.Report );
                     }
              }
              }
              /// <summary>
              /// Keeps at most one non-modal suggestion dialog; a second call brings the existing
              /// one to the front instead of opening another.
              /// </summary>
              public static void Open()
                     { if( sendSuggestionDialog == null )
                            { sendSuggestionDialog = new SendSuggestionDialog();
                     }
                     // Show does nothing visible for a form that is already shown, so Activate is
                     // called as well to bring an existing instance to the front. Because the form
                     // is non-modal, Open returns at once.
                     sendSuggestionDialog.Show();
                     sendSuggestionDialog.Activate();
                     }
              /// <summary>
              /// Disposes the designer's components container only when called from Dispose, then
              /// lets the base class release the form and its controls.
              /// </summary>
              protected override void Dispose(bool disposing)
                     { if( disposing && this.components != null )
                            { this.components.Dispose();
                            }
                     base.Dispose(disposing);
              }
              #region Vom Designer generierter Code
              /// <summary>
              /// Erforderliche Methode für die Designerunterstützung. 
              /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
              /// </summary>
              private void InitializeComponent()
              {
                     System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendSuggestionDialog));
                     this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
                     this.tbZusatzInfo = new WindowsControlLibrary.BaseControls.ZephirTextBox();
                     this.groupBox1 = new System.Windows.Forms.GroupBox();
                     this.cbxScreenShot = new System.Windows.Forms.CheckBox();
                     this.paPriority = new System.Windows.Forms.Panel();
                     this.cobPriority = new WindowsControlLibrary.BaseControls.ZephirComboBox();
                     this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
                     this.buAnhang = new System.Windows.Forms.Button();
                     this.tbAnhang = new WindowsControlLibrary.BaseControls.ZephirTextBox();
                     this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
                     this.tbKurzbeschreibung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
                     this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
                     this.buttonPanel.SuspendLayout();
                     this.groupBox1.SuspendLayout();
                     this.paPriority.SuspendLayout();
                     this.SuspendLayout();
                     // 
                     // AbbrechenButton
                     // 
                     this.buAbbrechen.Location = new System.Drawing.Point(482, 8);
                     this.kp.SetToolTip(this.buAbbrechen, "Escape");
                     // 
                     // OkButton
                     // 
                     this.buOK.Location = new System.Drawing.Point(394, 8);
                     this.kp.SetToolTip(this.buOK, "F2 oder StrgEnter");
                     // 
                     // buttonPanel
                     // 
                     this.buttonPanel.Location = new System.Drawing.Point(0, 402);
                     this.buttonPanel.Size = new System.Drawing.Size(568, 40);
                     // 
                     // label1
                     // 
                     this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                     this.label1.Location = new System.Drawing.Point(16, 18);
                     this.label1.Name = "label1";
                     this.label1.Size = new System.Drawing.Size(536, 39);
                     this.label1.TabIndex = 0;
                     this.label1.Text = "Bitte geben Sie hier eine zusammenfassende Beschreibung des Fehlers, Problems ode" +
    "r Verbesserungsvorschlags ein:";
                     this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                     // 
                     // tbZusatzInfo
                     // 
                     this.tbZusatzInfo.AcceptsReturn = true;
                     this.tbZusatzInfo.AcceptsTab = true;
                     this.tbZusatzInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                     this.tbZusatzInfo.BackColor = System.Drawing.SystemColors.Window;
                     this.tbZusatzInfo.ForeColor = System.Drawing.SystemColors.ControlText;
                     this.tbZusatzInfo.Location = new System.Drawing.Point(16, 114);
                     this.tbZusatzInfo.MaxLength = 65000;
                     this.tbZusatzInfo.Multiline = true;
                     this.tbZusatzInfo.Name = "tbZusatzInfo";
                     this.tbZusatzInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
                     this.tbZusatzInfo.Size = new System.Drawing.Size(536, 122);
                     this.tbZusatzInfo.TabForwardHandling = false;
                     this.tbZusatzInfo.TabIndex = 3;
                     // 
                     // groupBox1
                     // 
                     this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                     this.groupBox1.Controls.Add(this.cbxScreenShot);
                     this.groupBox1.Controls.Add(this.paPriority);
                     this.groupBox1.Controls.Add(this.buAnhang);
                     this.groupBox1.Controls.Add(this.tbAnhang);
                     this.groupBox1.Controls.Add(this.label3);
                     this.groupBox1.Controls.Add(this.tbKurzbeschreibung);
                     this.groupBox1.Controls.Add(this.label1);
                     this.groupBox1.Controls.Add(this.tbZusatzInfo);
                     this.groupBox1.Controls.Add(this.label2);
                     this.groupBox1.Location = new System.Drawing.Point(0, 0);
                     this.groupBox1.Name = "groupBox1";
                     this.groupBox1.Size = new System.Drawing.Size(568, 403);
                     this.groupBox1.TabIndex = 0;
                     this.groupBox1.TabStop = false;
                     // 
                     // cbxScreenShot
                     // 
                     this.cbxScreenShot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                     this.cbxScreenShot.Checked = true;
                     this.cbxScreenShot.CheckState = System.Windows.Forms.CheckState.Checked;
                     this.cbxScreenShot.Location = new System.Drawing.Point(19, 376);
                     this.cbxScreenShot.Name = "cbxScreenShot";
                     this.cbxScreenShot.Size = new System.Drawing.Size(500, 19);
                     this.cbxScreenShot.TabIndex = 8;
                     this.cbxScreenShot.Text = "Aktuellen Bildschirm-Schnappschuss (Screenshot) mit senden";
                     this.cbxScreenShot.UseVisualStyleBackColor = true;
                     // 
                     // paPriority
                     // 
                     this.paPriority.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                     this.paPriority.Controls.Add(this.cobPriority);
                     this.paPriority.Controls.Add(this.label4);
                     this.paPriority.Location = new System.Drawing.Point(16, 311);
                     this.paPriority.Name = "paPriority";
                     this.paPriority.Size = new System.Drawing.Size(544, 62);
                     this.paPriority.TabIndex = 7;
                     // 
                     // cobPriority
                     // 
                     this.cobPriority.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                     this.cobPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                     this.cobPriority.Location = new System.Drawing.Point(416, 8);
                     this.cobPriority.Name = "cobPriority";
                     this.cobPriority.SelectedID = 0;
                     this.cobPriority.Size = new System.Drawing.Size(121, 23);
                     this.cobPriority.Tabelle = null;
                     this.cobPriority.TabIndex = 1;
                     // 
                     // label4
                     // 
                     this.label4.Location = new System.Drawing.Point(0, 0);
                     this.label4.Name = "label4";
                     this.label4.Size = new System.Drawing.Size(416, 40);
                     this.label4.TabIndex = 0;
                     this.label4.Text = "Bitte vergeben Sie eine Priorität für Ihren Feedback, damit wir die Bearbeitung Ih" +
    "rer Berichte besser koordinieren können:";
                     this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                     // 
                     // buAnhang
                     // 
                     this.buAnhang.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                     this.buAnhang.Location = new System.Drawing.Point(470, 266);
                     this.buAnhang.Name = "buAnhang";
                     this.buAnhang.Size = new System.Drawing.Size(82, 25);
                     this.buAnhang.TabIndex = 6;
                     this.buAnhang.Text = "Datei";
                     this.buAnhang.Click += new System.EventHandler(this.buAnhang_Click);
                     // 
                     // tbAnhang
                     // 
                     this.tbAnhang.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                     this.tbAnhang.BackColor = System.Drawing.SystemColors.Window;
                     this.tbAnhang.ForeColor = System.Drawing.SystemColors.ControlText;
                     this.tbAnhang.Location = new System.Drawing.Point(16, 268);
                     this.tbAnhang.MaxLength = 65000;
                     this.tbAnhang.Name = "tbAnhang";
                     this.tbAnhang.Size = new System.Drawing.Size(448, 21);
                     this.tbAnhang.TabIndex = 5;
                     // 
                     // label3
                     // 
                     this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                     this.label3.Location = new System.Drawing.Point(16, 242);
                     this.label3.Name = "label3";
                     this.label3.Size = new System.Drawing.Size(336, 23);
                     this.label3.TabIndex = 4;
                     this.label3.Text = "Hier können Sie einen Dateianhang hinzufügen:";
                     this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                     // 
                     // tbKurzbeschreibung
                     // 
                     this.tbKurzbeschreibung.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                     this.tbKurzbeschreibung.BackColor = System.Drawing.SystemColors.Window;
                     this.tbKurzbeschreibung.ForeColor = System.Drawing.SystemColors.ControlText;
                     this.tbKurzbeschreibung.Location = new System.Drawing.Point(16, 58);
                     this.tbKurzbeschreibung.MaxLength = 120;
                     this.tbKurzbeschreibung.Name = "tbKurzbeschreibung";
                     this.tbKurzbeschreibung.Size = new System.Drawing.Size(536, 21);
                     this.tbKurzbeschreibung.TabIndex = 1;
                     // 
                     // label2
                     // 
                     this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                     this.label2.Location = new System.Drawing.Point(16, 84);
                     this.label2.Name = "label2";
                     this.label2.Size = new System.Drawing.Size(536, 24);
                     this.label2.TabIndex = 2;
                     this.label2.Text = "Ausführliche Beschreibung:";
                     this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                     // 
                     // SendSuggestionDialog
                     // 
                     this.ClientSize = new System.Drawing.Size(568, 442);
                     this.Controls.Add(this.groupBox1);
                     this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                     this.FormSize = new System.Drawing.Size(584, 481);
                     this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
                     this.Location = new System.Drawing.Point(0, 0);
                     this.MaximizeBox = true;
                     this.MinimumSize = new System.Drawing.Size(576, 424);
                     this.Name = "SendSuggestionDialog";
                     this.ShowInTaskbar = true;
                     this.Text = "Anwenderfeedback senden";
                     this.Controls.SetChildIndex(this.buttonPanel, 0);
                     this.Controls.SetChildIndex(this.groupBox1, 0);
                     this.buttonPanel.ResumeLayout(false);
                     this.groupBox1.ResumeLayout(false);
                     this.groupBox1.PerformLayout();
                     this.paPriority.ResumeLayout(false);
                     this.ResumeLayout(false);

              }

              #endregion
       }
}
