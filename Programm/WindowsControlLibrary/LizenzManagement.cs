/*
 * Shows, per license feature, the count stored in the database next to the count reported by the
 * license key, and lets authorized users bring the two in line. MaskenLaden fills the list and the
 * shared map sl with the key's counts. Speichern acts as a Refresh button: it writes sl to the
 * database and then reloads the list. Neu produces a request file from the key. The programming
 * button loads a license XML file onto the key after user, active-session and counter checks, then
 * writes the new counts through Speichern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Daten;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using CallaTia;
using CallaTia.Basis;

namespace WindowsControlLibrary
  {
  public class LizenzManagement : Base.MdiToolbarForm
    {
    /// <summary>
    /// Maps each feature's full enum value (as uint) to the count the license key reports.
    /// MaskenLaden rebuilds it on every load, and Speichern hands the whole map to UpdateLicenseDB,
    /// so it always mirrors the last load, including rows hidden by the active-only filter.
    /// </summary>
    readonly SortedList sl = new SortedList(128);

    #region Konstruktor

    /// <summary>
    /// License handle passed in by the caller. MaskenLaden reads its counts and KeyType, and
    /// C2V_Speichern reads its Owner. It stays null when no user is logged in.
    /// </summary>
    readonly Lizenz liz;

    readonly ToolStripButton tsProgramming;

    public LizenzManagement() : base( LizenzTyp._Undefiniert, Rolle.System_Mandant_Admin )
      {
      InitializeComponent();
      }

    public LizenzManagement( Lizenz Lizenz ) : base( LizenzTyp._Undefiniert, Rolle.System_Mandant_Admin )
      {
      InitializeComponent();
      InitForm( null, null, false );

      // Without a logged-in user the form stays bare: liz remains null and the list is never
      // loaded.
      if( User.Current == null )
        return;

      liz = Lizenz;

      tsHilfe.Visible = false;
      tsLöschen.Visible   = false;
      tsVerwerfen.Visible = false;
      tsBearbeiten.Visible = false;

      tsNeu.Text = Sprachtools.Translate( "C2V" );
      tsNeu.ToolTipText = Sprachtools.Translate( "Lizenzanforderungsdatei erzeugen" );
      tsNeu.Enabled = PermSet.Create;

      // The Save button becomes Refresh, which writes the key's counts to the database. It starts
      // disabled, and MaskenLaden enables it only when some row differs.
      tsSpeichern.Image = Forms.Properties.Resources.reload;
      tsSpeichern.Text = Sprachtools.Translate( "Refresh" );
      tsSpeichern.ToolTipText = Sprachtools.Translate( "Daten der Datenbank aktualisieren" );
      tsSpeichern.Enabled = false;

      // Einfügen und neu konfigurieren
      tsProgramming = new ToolStripButton( Sprachtools.S_Speichern )
        {
        AutoSize = false,
        Enabled = PermSet.Create && User.Current.Username == "boss",
        Image = Forms.Properties.Resources.Diskette_grau,
        ImageAlign = System.Drawing.ContentAlignment.TopCenter,
        ImageScaling = ToolStripItemImageScaling.None,
        ImageTransparentColor = System.Drawing.Color.Magenta,
        Size = new System.Drawing.Size( 70, 36 ),
        TextAlign = System.Drawing.ContentAlignment.BottomCenter,
        TextImageRelation = TextImageRelation.Overlay,
        ToolTipText = Sprachtools.Translate( "Neue Lizenzkonfiguration programmieren." )
        };
      tsProgramming.Click += new System.EventHandler( tsProgramming_Click );
      // The click handler repeats the user-name check, because Enabled is set only once, here.
      toolStripBase.Items.Insert( 5, tsProgramming );

      // For key type PRO the wait hint text is replaced, and MaskenLaden hides three production
      // rows for that type.
      if( liz.KeyType == "PRO" )
        lbHinweis.Text = Sprachtools.Translate( "Bitte 3 Sekunden warten, die Daten werden geladen." );

      MaskenLaden();
      }
    #endregion

    protected override DatabaseLibrary.Base.IDatensatz Datensatz => null;

    /// <summary>
    /// Erzeugt und speichert eine Anforderungsdatei, die an den Provider versandt werden muss
    /// </summary>
    void C2V_Speichern()
      {
      Cursor = Cursors.WaitCursor;

      // Captured before the buttons are disabled, so the finally block can restore Refresh to its
      // prior state.
      bool saveEnabled = tsSpeichern.Enabled && PermSet.Write;

      tsNeu.Enabled = false;
      tsBeenden.Enabled = false;
      tsSpeichern.Enabled = false;
      fenvitoListView1.Protected = true;
      lbHinweis.Visible = true;
      lbHinweis.Refresh();
      // DoEvents lets the hint label and the disabled buttons paint before the blocking key calls.
      Application.DoEvents();

      try
        {
        Lizenz lic = CallaTia.Lizenzen.OpenLicense( LizenzTyp._Undefiniert );
        string c2v = CallaTia.Lizenzen.Get_C2V( lic );
        CallaTia.Lizenzen.CloseLicense( lic );

        // An empty request means the key delivered nothing. A hint dialog is shown, and unless the
        // user cancels, the device page on the KeyServer host is opened in the browser.
        if( string.IsNullOrEmpty( c2v ) )
          {
          using( C2V_HinweisDlg dlg = new C2V_HinweisDlg() )
            if( dlg.ShowDialog( this ) == DialogResult.Cancel )
              return;

          ExecuteUtil.ExecuteLink( "http://" + CallaTia.Lizenzen.KeyServer + ":1947/_int_/devices.html" );
          return;
          }

        // Builds the default file name from the owner: trailing NUL characters are cut and spaces
        // and slashes become underscores, so owner "A B/C" gives "A_B_C.c2v". An empty owner falls
        // back to the translated default.
        string s = liz.Owner.TrimEnd( '\0' );
        s = s == "" ? Sprachtools.Translate( "Lizenzanforderung" ) : s.Replace( ' ', '_' ).Replace( '/', '_' );

        Application.DoEvents();

        SaveFileDialog sfd = new SaveFileDialog();
        sfd.FileName = s + ".c2v";

        using( sfd )
          if( sfd.ShowDialog( this ) == DialogResult.OK )
            {
            try
              {
              using( StreamWriter w = new StreamWriter( sfd.FileName ) )
                {
                w.WriteLine( c2v );
                }
              }
            catch
              {
              // A failed write ends silently; the finally block still restores the form.
              return;
              }
            }
        }
      finally
        {
        // Runs on every exit, including the early returns above, so the list and toolbar are not
        // left locked.
        lbHinweis.Visible = false;
        fenvitoListView1.Protected = false;

        tsNeu.Enabled = PermSet.Create;
        tsSpeichern.Enabled = saveEnabled;
        tsBeenden.Enabled = true;

        Cursor = Cursors.Default;
        }
      }


    protected override void MaskenLaden()
      {
      Trace.WriteLine( "Maske laden", "_LIZ" );

      sl.Clear();
      fenvitoListView1.Items.Clear();

      bool diff = false;
      ListViewItem lvi;

      bool bprodPC = liz.KeyType == "PRO";
      bool bAktUser = ckbAktiveLizenzen.Checked;

      // Walks every LizenzTyp value except the two placeholder members _Alle and _Undefiniert.
      foreach( LizenzTyp feature in Enum.GetValues( typeof( LizenzTyp ) ) )
        {
        if( feature != LizenzTyp._Alle && feature != LizenzTyp._Undefiniert )
          {
          if( bprodPC // Infozeilen evtl. nicht anzeigen.
            && ( feature == LizenzTyp.ProduktionsPC || feature == LizenzTyp.Produktionslizenz || feature == LizenzTyp.Produktionsarbeitsplatz ) )
            continue;

          uint LizFeature = (uint)feature;
          // Only the low 16 bits are passed to the key query, so a feature value 0x00020005
          // queries 5. sl and the friendly name keep the full value.
          uint LizEnum = ( LizFeature ) & 0xFFFF;
          Trace.WriteLine( LizEnum, "LizEnum" );
          // quantity10 comes from the license key (Soll column); quantity20 comes from the
          // database (Ist column).
          int quantity10 = CallaTia.Lizenzen.Get_LicCount( liz, LizEnum );
          int quantity20 = CallaTia.Lizenzen.GetLicenseCount( feature );

          // Added before the visibility filter, so hidden rows are still written to the database
          // on Refresh.
          sl.Add( LizFeature, quantity10 );

          lvi = new ListViewItem( FeatureNames.GetFriendlyName( LizFeature, true ) );
          // With the active-only box checked, a row is listed only if either count is above zero.
          // The item is still built, and its difference still counts.
          if( !bAktUser || ( bAktUser && ( quantity20 > 0 || quantity10 > 0 ) ) )
            fenvitoListView1.Items.Add( lvi );

          lvi.SubItems.Add( quantity20.ToString() );
          lvi.SubItems.Add( quantity10.ToString() );

          // A mismatch colours the row and sets diff. Once set, diff stays set, so after the loop
          // Refresh is enabled if at least one feature differs and the user has write permission.
          if( quantity20 != quantity10 )
            {
            lvi.BackColor = ZephirColors.SelectionColor_A;
            diff = true;
            }

          tsSpeichern.Enabled = diff && PermSet.Write;
          }
        }

      if( fenvitoListView1.Items.Count > 0 )
        fenvitoListView1.Items[ fenvitoListView1.Items.Count - 1 ].Focused = true;

      fenvitoListView1.SortBy( 0, true );
      }


    protected override void Neu()
      {
      if( PermSet.Create )
        C2V_Speichern();
      }


    /// <summary>
    /// Writes the key counts held in sl to the database; a failed write only shows a warning. The
    /// list is reloaded either way and true is always returned, so the caller sees success even
    /// after a refused write.
    /// </summary>
    protected override bool Speichern()
      {
      if( PermSet.Write )
        {
        try
          {
          CallaTia.Lizenzen.UpdateLicenseDB( sl );
          }
        catch( Exception )
          {
          VerweisManager.SendeNachricht_OBSOLETE( Sprachtools.Translate( "Der Schreib-Zugriff auf die Datenbank wurde verweigert." ),
            Sprachtools.Translate( "Lizenzen" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );
          }

        MaskenLaden();
        }

      return true;
      }


    protected override void UpdateButtons()
      {
      }


    protected override void Verwerfen()
      {
      }

    private void tsProgramming_Click( object sender, EventArgs e )
      {
      if( User.Current.Username != "boss" )
        {
        VerweisManager.SendeNachricht_OBSOLETE( Sprachtools.Translate( "Nur der Benutzer boss darf eine Programmierung der Lizenzen durchführen." ), Sprachtools.S_Hinweis,
          MessageBoxButtons.OK, MessageBoxIcon.Information );
        return;
        }

      // Counts sessions with a nonzero license code whose last sign of life lies within the past
      // 600 seconds. A null result counts as zero.
      object liveusers = DbConn.getScalar( "SELECT COUNT(*) FROM mandanten.aktive_lizenzen_v4" +
        string.Format( " WHERE LizenzCode<>0 AND dateAlive>SUBDATE(NOW(),INTERVAL {0} SECOND)", 600 ) );
      int iLiveUsers = liveusers == null ? 0 : Convert.ToInt32( liveusers );

      // With active sessions the user must confirm, and No is the default button, so pressing
      // Enter aborts.
      if( iLiveUsers > 0 &&
        VerweisManager.SendeNachricht_OBSOLETE( Sprachtools.Translate( "Es sind noch {0} Lizenz(en) aktiv und es könnten nachfolgend Lizenzprobleme auftreten.\r\n" +
        "Es wird empfohlen, das sich vor der Programmierung alle anderen Benutzer ausloggen.\r\n\r\n" +
        "Möchten sie den Vorgang trotzdem fortsetzen?", iLiveUsers ),
        Sprachtools.S_Hinweis, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) == DialogResult.No )
        return;

      WarteWin_OBSOLETE wdlg = null;

      try
        {
        // This local hides the field liz: the counter check and the programming use a freshly
        // opened license, which is closed at the end of the outer try.
        Lizenz liz = CallaTia.Lizenzen.OpenLicense( LizenzTyp._Undefiniert );
        try
          {
          string lic_file = null;

          Application.DoEvents();

          using( OpenFileDialog dlg = new OpenFileDialog() )
            {
            dlg.Multiselect = false;
            dlg.Filter = "Lizenzdateien (*.lizenz.xml)|*.lizenz.xml|Alle Dateien (*.*)|*.*";

            if( dlg.ShowDialog( this ) == DialogResult.OK )
              lic_file = dlg.FileName;
            }

          if( lic_file != null )
            {
            string info;

            using( FileStream fs = File.OpenRead( lic_file ) ) // Lizenzdatei öffnen, um Counter auszulesen
              {
              XmlParserContext context = new XmlParserContext( null, null, null, XmlSpace.Default, Encoding.UTF8 );
              using( XmlReader xr = XmlReader.Create( fs, new XmlReaderSettings(), context ) )
                {
                // A file whose root element is not fenvito_avenue_license throws here, and the
                // outer catch reports it.
                xr.ReadStartElement( "fenvito_avenue_license" );
                // Only the first counter element is read. It must parse as an unsigned 16-bit
                // value, or the catch below reports the exception.
                xr.ReadToFollowing( "counter" );
                ushort counter = Convert.ToUInt16( xr.ReadElementString( "counter" ) );
                // A file is accepted only if its counter is greater than the key's master counter;
                // a master counter of 7 rejects a file counter of 7 and accepts 8.
                if( liz.MasterCounter >= counter ) // Veraltet!
                  {
                  VerweisManager.SendeNachricht_OBSOLETE( Sprachtools.Translate( "Diese Lizenzdatei ist zu veraltet. Bitte überprüfen sie, ob eine neuere " +
                    "Datei vorhanden ist oder wenden sie sich an ihren Händer.\r\n\r\nDie Lizenzprogrammierung wird nun abgebrochen." ),
                    Sprachtools.Translate( "Lizenzen" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
                  return;
                  }
                }
              }

            if( VerweisManager.SendeNachricht_OBSOLETE( Sprachtools.Translate( "Möchten sie die Programmierung jetzt starten?" ),
              Sprachtools.Translate( "Sicherheitsfrage" ), MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No )
              return;

            // The wait window is shown and pumped once before the blocking ProgramLicenseFile
            // call.
            wdlg = new WarteWin_OBSOLETE( Sprachtools.Translate( "Die Programmierung erfolgt ..." ), true );
            wdlg.timer1.Start();
            wdlg.Show();
            Application.DoEvents();

            bool success = CallaTia.Lizenzen.ProgramLicenseFile( liz, lic_file );

            // BDenyClosing is cleared before each Close. wdlg is then set to null so the catch and
            // finally blocks do not close the window again.
            wdlg.BDenyClosing = false;
            wdlg.Close();
            wdlg = null;

            if( success )
              {
              info = Sprachtools.Translate( "Die Programmierung wurde erfolgreich abgeschlossen." );

              // After a successful programming the form is reloaded, and Speichern writes the
              // key's new counts into the database.
              MaskeNeuladen();
              Speichern();
              }
            else
              {
              string fenvito_err = CallaTia.Lizenzen.Get_LastError();
              info = Sprachtools.Translate( "Während der Programmierung ist ein Fehler aufgetreten:\r\n\r\n" +
                "  {0}", string.IsNullOrEmpty( fenvito_err ) ? Sprachtools.Translate( "Unbekannter Fehler" ) : fenvito_err );
              }

            VerweisManager.SendeNachricht( info );
            }
          }
        catch( Exception ex )
          {
          if( wdlg != null )
            {
            wdlg.BDenyClosing = false;
            wdlg.Close();
            wdlg = null;
            }

          VerweisManager.SendeAusnahme( ex );
          }

        CallaTia.Lizenzen.CloseLicense( liz );
        }
      finally
        {
        if( wdlg != null )
          {
          wdlg.BDenyClosing = false;
          wdlg.Close();
          }

        // Resets the toolbar and the list lock on every path, including the early returns after
        // the counter check and the confirmations.
        tsNeu.Enabled = PermSet.Create;
        tsBeenden.Enabled = true;
        fenvitoListView1.Protected = false;
        lbHinweis.Visible = false;
        Cursor = Cursors.Default;
        }
      }

    #region Dispose

    protected override void Dispose( bool disposing )
      {
      if( disposing && ( components != null ) )
        {
        components.Dispose();
        }
      base.Dispose( disposing );
      }


    #endregion

    #region Vom Windows Form-Designer generierter Code

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private BaseListView fenvitoListView1;

    /// <summary>
    /// Designer layout: the Ist column shows the database count and the Soll column shows the key
    /// count, matching the SubItems order in MaskenLaden.
    /// </summary>
    private void InitializeComponent()
      {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( LizenzManagement ) );
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.fenvitoListView1 = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
      this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.fenvitoLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.ckbAktiveLizenzen = new System.Windows.Forms.CheckBox();
      this.lbHinweis = new System.Windows.Forms.Label();
      this.buttonpanel.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // buAbbrechen
      // 
      this.buAbbrechen.Location = new System.Drawing.Point(221, 379);
      this.buAbbrechen.Size = new System.Drawing.Size(86, 25);
      // 
      // imageList
      // 
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.Images.SetKeyName( 0, "" );
      this.imageList.Images.SetKeyName( 1, "" );
      this.imageList.Images.SetKeyName( 2, "" );
      this.imageList.Images.SetKeyName( 3, "" );
      this.imageList.Images.SetKeyName( 4, "" );
      this.imageList.Images.SetKeyName( 5, "" );
      this.imageList.Images.SetKeyName( 6, "" );
      this.imageList.Images.SetKeyName( 7, "" );
      this.imageList.Images.SetKeyName( 8, "" );
      this.imageList.Images.SetKeyName( 9, "" );
      this.imageList.Images.SetKeyName( 10, "" );
      this.imageList.Images.SetKeyName( 11, "" );
      this.imageList.Images.SetKeyName( 12, "" );
      this.imageList.Images.SetKeyName( 13, "" );
      this.imageList.Images.SetKeyName( 14, "" );
      this.imageList.Images.SetKeyName( 15, "Info2.gif" );
      this.imageList.Images.SetKeyName( 16, "" );
      this.imageList.Images.SetKeyName( 17, "" );
      this.imageList.Images.SetKeyName( 18, "Historie.gif" );
      this.imageList.Images.SetKeyName( 19, "reload.gif" );
      this.imageList.Images.SetKeyName( 20, "lkw2.gif" );
      // 
      // buOK
      // 
      this.buOK.Location = new System.Drawing.Point(125, 379);
      this.buOK.Size = new System.Drawing.Size(86, 25);
      // 
      // buttonpanel
      // 
      this.buttonpanel.Location = new System.Drawing.Point(0, 520);
      this.buttonpanel.Size = new System.Drawing.Size(983, 36);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Lizenztyp";
      this.columnHeader1.Width = 166;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Ist-Lizenzen";
      this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader2.Width = 79;
      // 
      // columnHeader3
      // 
      this.columnHeader3.Text = "Soll-Lizenzen";
      this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader3.Width = 87;
      // 
      // fenvitoListView1
      // 
      this.fenvitoListView1.AllowColumnReorder = true;
      this.fenvitoListView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.fenvitoListView1.AutoSaveUserSettings = false;
      this.fenvitoListView1.BackColor = System.Drawing.SystemColors.Window;
      this.fenvitoListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
      this.fenvitoListView1.ForeColor = System.Drawing.SystemColors.ControlText;
      this.fenvitoListView1.FullRowSelect = true;
      this.fenvitoListView1.GridLines = true;
      this.fenvitoListView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.fenvitoListView1.HideSelection = false;
      this.fenvitoListView1.Location = new System.Drawing.Point(5, 56);
      this.fenvitoListView1.MultiSelect = true;
      this.fenvitoListView1.Name = "fenvitoListView1";
      this.fenvitoListView1.Protected = false;
      this.fenvitoListView1.RecoverBackgroundColor = System.Drawing.Color.Empty;
      this.fenvitoListView1.RecoverConditions = new bool[] {
        false,
        false,
        false,
        false,
        false};
      this.fenvitoListView1.RecoverIndexes = new int[] {
        -1,
        -1};
      this.fenvitoListView1.RecoverText = "";
      this.fenvitoListView1.Size = new System.Drawing.Size(373, 458);
      this.fenvitoListView1.SpalteAnpassen = true;
      this.fenvitoListView1.SpaltenGeschützt = new int[] {
        0,
        0,
        0};
      this.fenvitoListView1.SucheErmöglichen = false;
      this.fenvitoListView1.TabIndex = 1;
      this.fenvitoListView1.UseCompatibleStateImageBehavior = false;
      this.fenvitoListView1.View = System.Windows.Forms.View.Details;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(171, 24);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(410, 16);
      this.label1.TabIndex = 46;
      this.label1.Text = "in der Datenbank gespeicherte Lizenzen";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(171, 56);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(410, 16);
      this.label2.TabIndex = 47;
      this.label2.Text = "vom Lizenzserver (Dongle) gemeldete Lizenzen";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label3
      // 
      this.label3.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
      this.label3.Location = new System.Drawing.Point(16, 24);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(146, 16);
      this.label3.TabIndex = 48;
      this.label3.Text = "Ist-Lizenzen:";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label4
      // 
      this.label4.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
      this.label4.Location = new System.Drawing.Point(16, 56);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(146, 16);
      this.label4.TabIndex = 49;
      this.label4.Text = "Soll-Lizenzen:";
      this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.fenvitoLabel1);
      this.groupBox1.Controls.Add(this.ckbAktiveLizenzen);
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Location = new System.Drawing.Point(384, 56);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(592, 122);
      this.groupBox1.TabIndex = 50;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = " Hinweis";
      // 
      // fenvitoLabel1
      // 
      this.fenvitoLabel1.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
      this.fenvitoLabel1.Location = new System.Drawing.Point(16, 88);
      this.fenvitoLabel1.Name = "fenvitoLabel1";
      this.fenvitoLabel1.Size = new System.Drawing.Size(264, 16);
      this.fenvitoLabel1.TabIndex = 51;
      this.fenvitoLabel1.Text = "Nur aktive Lizenzen anzeigen:";
      this.fenvitoLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // ckbAktiveLizenzen
      // 
      this.ckbAktiveLizenzen.AutoSize = true;
      this.ckbAktiveLizenzen.Checked = true;
      this.ckbAktiveLizenzen.CheckState = System.Windows.Forms.CheckState.Checked;
      this.ckbAktiveLizenzen.Location = new System.Drawing.Point(300, 90);
      this.ckbAktiveLizenzen.Name = "ckbAktiveLizenzen";
      this.ckbAktiveLizenzen.Size = new System.Drawing.Size(15, 14);
      this.ckbAktiveLizenzen.TabIndex = 50;
      this.ckbAktiveLizenzen.UseVisualStyleBackColor = true;
      this.ckbAktiveLizenzen.CheckedChanged += new System.EventHandler(this.ckbAktiveLizenzen_CheckedChanged);
      // 
      // lbHinweis
      // 
      this.lbHinweis.BackColor = System.Drawing.SystemColors.Info;
      this.lbHinweis.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lbHinweis.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
      this.lbHinweis.Location = new System.Drawing.Point(558, 223);
      this.lbHinweis.Name = "lbHinweis";
      this.lbHinweis.Size = new System.Drawing.Size(176, 48);
      this.lbHinweis.TabIndex = 51;
      this.lbHinweis.Text = "Bitte 10 Sekunden warten, die Daten werden geladen.";
      this.lbHinweis.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lbHinweis.Visible = false;
      // 
      // LizenzManagement
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
      this.ClientSize = new System.Drawing.Size(983, 556);
      this.Controls.Add(this.lbHinweis);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.fenvitoListView1);
      this.MinimumSize = new System.Drawing.Size(999, 594);
      this.Name = "LizenzManagement";
      this.Text = "Lizenzverwaltung";
      this.Controls.SetChildIndex(this.buttonpanel, 0);
      this.Controls.SetChildIndex(this.fenvitoListView1, 0);
      this.Controls.SetChildIndex(this.groupBox1, 0);
      this.Controls.SetChildIndex(this.lbHinweis, 0);
      this.buttonpanel.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      }
    #endregion

    private ZephirLabel label1;
    private ZephirLabel label2;
    private ZephirLabel label3;
    private ZephirLabel label4;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label lbHinweis;
    private ZephirLabel fenvitoLabel1;
    private System.Windows.Forms.CheckBox ckbAktiveLizenzen;

    /// <summary>
    /// Toggling the active-only filter rebuilds both the list and sl from scratch.
    /// </summary>
    private void ckbAktiveLizenzen_CheckedChanged( object sender, EventArgs e )
      {
      MaskenLaden();
      }
    }
  }
