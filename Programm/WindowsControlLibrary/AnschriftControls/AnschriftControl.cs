/*
 * Edits a postal address (street, PO box, postcode, place, country and state) and binds it to an
 * Anschrift object. Assigning Anschrift copies its values into the fields and clears the modified
 * flag. ValidateAndAcceptChanges writes the fields back and then raises Validating. Changing the
 * country reloads the state list for that country or hides it. A lazily built OrtsauswahlPopup
 * shares the country, state, place, postcode and dial-code fields so a lookup can fill them, and
 * Protected locks every input.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using CallaTia;
using CallaTia.Basis;

namespace WindowsControlLibrary.AnschriftControls
{
	public class AnschriftControl : ZephirUserControl, IValidatableControl, IProtectableControl
	{
		/// <summary>
		/// The bound address. While it is null, ValidateAndAcceptChanges writes nothing back and
		/// succeeds.
		/// </summary>
		private Anschrift anschrift;
		/// <summary>
		/// Built on first use by LoadPopUp and closed when this control's handle is destroyed.
		/// </summary>
		private OrtsauswahlPopup popup;
		private readonly User user;
		private bool isProtected;
		/// <summary>
		/// Set by text changes and reset when a new Anschrift is assigned.
		/// </summary>
		private bool modified;
		private int marginLabelsTextboxen;
		private IContainer components;
		public ZephirLabel laBundesland;
		public ZephirButton buKarte;
		public ZephirLabel label2;
		private ZephirLabel label3;
		private ZephirLabel label4;
		public ZephirLabel label16;
		private ZephirLabel label19;
		public ZephirComboBox cobBundesland;
		public ZephirComboBox cobLand;
		public InputHelperCombo tbVorwahl;
		public InputHelperCombo tbOrt;
		public ZephirTextBox tbStraße;
		public InputHelperCombo tbPLZ;
		public ZephirTextBox tbPostfach;
		private ZephirSuchButton buSuchen;
		protected DbConnection dbConn => user.Datenbankverbindung;

		/// <summary>
		/// Without a current user (for example in the designer), the country list is not loaded and
		/// user stays null.
		/// </summary>
		public AnschriftControl()
		{
			InitializeComponent();
			if (User.Current == null)
				return;
			user = User.Current;
			cobLand.Laden("aLandname", "LandID", "land", "", false, "aISO3166_A3");
			HandleDestroyed += Control1_HandleDestroyed;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public OrtsauswahlPopup PopUp
		{
			// Builds the popup on first access, so callers never see null.
			get
			{
				if (popup == null)
					LoadPopUp();
				return popup;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public Anschrift Anschrift
		{
			// The popup is built before the null check, so assigning null still creates it but
			// leaves the fields and the bound object unchanged.
			set
			{
				if (User.Current == null)
					return;
				if (popup == null)
					LoadPopUp();
				if (value == null)
					return;
				anschrift = value;
				tbPostfach.Text = anschrift.Postfach;
				tbStraße.Text = anschrift.Straße;
				tbOrt.Text = anschrift.Ort;
				tbPLZ.Text = anschrift.Plz;
				int? bundeslandId;
				// A negative LandID leaves the country selection as it was.
				if (anschrift.LandID >= 0)
				{
					cobLand.Laden("aLandname", "LandID", "land", "", false, "aISO3166_A3");
					cobLand.SelectedID = anschrift.LandID;
				}
				cobLand.SelectionLength = 0;
				bundeslandId = anschrift.BundeslandID;
				// A null BundeslandID becomes 0 and so selects ID 0; only a negative ID clears the
				// state selection.
				if (bundeslandId.GetValueOrDefault() < 0)
					cobBundesland.SelectedIndex = -1;
				else
					cobBundesland.SelectedID = bundeslandId.GetValueOrDefault();
				cobBundesland.SelectionLength = 0;
				// This reset comes last because the text assignments above raise TextChanged,
				// which sets the flag.
				modified = false;
			}
			get
			{
				return anschrift;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		[DefaultValue(false)]
		public bool Protected
		{
			get
			{
				return isProtected;
			}
			set
			{
				isProtected = value;
				tbPLZ.Protected = value;
				tbOrt.Protected = value;
				tbStraße.Protected = value;
				tbPostfach.Protected = value;
				cobLand.Protected = value;
				// While ProtectedSperre is set because the country has no states, the state box
				// stays locked even when protection is lifted.
				if (!cobBundesland.ProtectedSperre)
					cobBundesland.Protected = value;
				buSuchen.Enabled = !value;
			}
		}

		[DefaultValue(0), Description("Verschiebt die Textboxen des Anschrift-Controls um die angegebene Anzahl von Pixeln nach rechts. Die Labels bleiben dabei unbewegt")]
		public int MarginLabelsTextboxen
		{
			get
			{
				return marginLabelsTextboxen;
			}
			// Each assignment shifts the fields by the new value from where they currently are.
			// Setting 10 and then 20 moves them 30 pixels in total. Street, place and state also
			// shrink by the same amount, so their right edges stay put. The place and state labels
			// move with their fields, while the left-hand labels stay where they are.
			set
			{
				marginLabelsTextboxen = value;
				Point location = new Point(tbStraße.Location.X + marginLabelsTextboxen, tbStraße.Location.Y);
				Size size = tbStraße.Size;
				size.Width -= marginLabelsTextboxen;
				tbStraße.Location = location;
				tbStraße.Size = size;
				location = new Point(tbOrt.Location.X + marginLabelsTextboxen, tbOrt.Location.Y);
				size = tbOrt.Size;
				size.Width -= marginLabelsTextboxen;
				tbOrt.Location = location;
				tbOrt.Size = size;
				location = new Point(tbPLZ.Location.X + marginLabelsTextboxen, tbPLZ.Location.Y);
				tbPLZ.Location = location;
				location = new Point(label16.Location.X + marginLabelsTextboxen, label16.Location.Y);
				label16.Location = location;
				location = new Point(cobBundesland.Location.X + marginLabelsTextboxen, cobBundesland.Location.Y);
				size = cobBundesland.Size;
				size.Width -= marginLabelsTextboxen;
				cobBundesland.Location = location;
				cobBundesland.Size = size;
				location = new Point(laBundesland.Location.X + marginLabelsTextboxen, laBundesland.Location.Y);
				laBundesland.Location = location;
				location = new Point(cobLand.Location.X + marginLabelsTextboxen, cobLand.Location.Y);
				cobLand.Location = location;
			}
		}

		/// <summary>
		/// Nulling the bound address makes a later ValidateAndAcceptChanges return true without
		/// writing.
		/// </summary>
		public void Clear()
		{
			tbOrt.Text = "";
			tbPLZ.Text = "";
			cobLand.Text = "";
			tbStraße.Text = "";
			tbVorwahl.Text = "";
			tbVorwahl.Text = "";
			tbPostfach.Text = "";
			cobBundesland.Text = "";
			anschrift = null;
		}

		/// <summary>
		/// The selected country's ID comes from the wrapper's ValueMember, and -1 means no country.
		/// The state-designation row only decides whether the state box is shown.
		/// </summary>
		private void Landgewechselt()
		{
			if (cobLand.SelectedItem == null)
				return;
			int id = (int)(cobLand.SelectedItem as EnumWrapper4DataSource).ValueMember;
			System.Collections.IList source = null;
			if (id != -1)
				source = dbConn.getSingleRow_Raw("SELECT IFNULL(b.aBezeichnungEinzahl, '-?-'), IFNULL(b.aBezeichnungMehrzahl, '-?-')\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tFROM land l\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tLEFT JOIN bundeslandbezeichnung b ON l.BundeslandBezeichnungID=b.BundeslandBezeichnungID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE LandID=?", new Parameter("LandID", id));
			if (id != -1 && source != null && source.Count > 0)
			{
				ZJson zjson = new ZJson(User.Current.IsoCode, laBundesland.Text);
				// The state list is limited to the chosen country, and names containing INTRASTAT
				// are excluded.
				cobBundesland.Laden("aBundname", "BundID", "bundesland", "aBundname NOT LIKE '%INTRASTAT%' AND LandID=" + id, true, "");
				laBundesland.Text = zjson.ToString();
				cobBundesland.Protected = isProtected;
				cobBundesland.ProtectedSperre = false;
				cobBundesland.Visible = true;
				laBundesland.Visible = true;
			}
			else
			{
				// ProtectedSperre keeps the hidden state box locked against the Protected setter.
				cobBundesland.SelectedIndex = -1;
				cobBundesland.Protected = true;
				cobBundesland.ProtectedSperre = true;
				cobBundesland.Visible = false;
				laBundesland.Visible = false;
			}
			cobBundesland.Text = "";
			cobBundesland.SelectionLength = 0;
		}

		/// <summary>
		/// Hands the popup the shared fields so it can write a chosen entry into them, positioned
		/// at the country box with no offset.
		/// </summary>
		private void LoadPopUp()
		{
			popup = new OrtsauswahlPopup(user.Datenbankverbindung);
			popup.SetPos(cobLand, 0, 0);
			popup.BundesLand = cobBundesland;
			popup.Land = cobLand;
			popup.Ort = tbOrt;
			popup.PLZ = tbPLZ;
			popup.Vorwahl = tbVorwahl;
		}

		public bool ValidateAndAcceptChanges()
		{
			if (anschrift == null)
				return true;
			// The fields are copied before Validating is raised, so handlers see the new values.
			// If a handler cancels, the method returns false, but the object has already been
			// changed.
			anschrift.Plz = tbPLZ.Text;
			anschrift.Ort = tbOrt.Text;
			anschrift.LandID = cobLand.SelectedID;
			anschrift.Straße = tbStraße.Text;
			anschrift.Postfach = tbPostfach.Text;
			anschrift.BundeslandID = cobBundesland.SelectedID;
			CancelEventArgs e = new CancelEventArgs();
			OnValidating(e);
			return !e.Cancel;
		}

		public void buKarte_Click(object sender, EventArgs e)
		{
			// Opens a map search built from the street, place and country text.
			ExecuteUtil.ExecuteLink(string.Format("http://www.google.de/maps?q=,{0},{1},{2}", tbStraße.Text, tbOrt.Text, cobLand.Text));
		}

		private void buSuchen_Click(object sender, EventArgs e)
		{
			// Without an OrtsauswahlInternational license, the lookup is refused in two cases. The
			// first is when the client's LandID is 4 and the selected country is none of IDs 4,
			// 38, 39, 18 or 37. The second is when the client's LandID is not 4 and the selected
			// country differs from it. For example, client 4 with selected 38 shows the popup.
			if (Lizenzen.GetLicenseCount(LizenzTyp.OrtsauswahlInternational) <= 0 && (cobLand.SelectedID != 4 && cobLand.SelectedID != 38 && cobLand.SelectedID != 39 && cobLand.SelectedID != 18 && cobLand.SelectedID != 37 && Mandant.Current.LandID == 4 || cobLand.SelectedID != Mandant.Current.LandID && Mandant.Current.LandID != 4))
			{
				// The button stays protected while the license message is shown.
				buSuchen.Protected = true;
				LizenzMsgBox.KeineLizenz_MsgBox(LizenzTyp.OrtsauswahlInternational, null, true);
				buSuchen.Protected = false;
			}
			else
				PopUp.Anzeigen();
		}

		private void buSuchen_Paint(object sender, PaintEventArgs e)
		{
			// Draws the button as a combo-box drop-down arrow.
			ControlPaint.DrawComboButton(e.Graphics, 0, 0, buSuchen.Width, buSuchen.Height, ButtonState.Normal);
		}

		private void cobLand_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Lizenzen.GetLicenseCount(LizenzTyp.OrtsauswahlInternational) > 0)
				modified = true;
			Landgewechselt();
			if (Lizenzen.GetLicenseCount(LizenzTyp.OrtsauswahlInternational) <= 0)
			{
				// The same license rule as in buSuchen_Click decides whether F3 in the place field
				// opens the lookup or shows the license message. With a license, suchvariable is
				// left as it is.
				if (cobLand.SelectedID != 4 && cobLand.SelectedID != 38 && cobLand.SelectedID != 39 && cobLand.SelectedID != 18 && cobLand.SelectedID != 37 && Mandant.Current.LandID == 4 || cobLand.SelectedID != Mandant.Current.LandID && Mandant.Current.LandID != 4)
					tbOrt.suchvariable = false;
				else
					tbOrt.suchvariable = true;
			}
		}

		private void Control1_HandleDestroyed(object sender, EventArgs e)
		{
			if (popup == null)
				return;
			// InputHelperPopup cancels closing and only hides itself.
			popup.Close();
		}

		private void control_TextChanged(object sender, EventArgs e)
		{
			// Text changes from a combo with FireDirtyOn off reset the flag to false, and any
			// other change sets it.
			if (sender is ZephirComboBox comboBox && !comboBox.FireDirtyOn)
				modified = false;
			else
				modified = true;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Ctrl+G opens the map, as the button's tooltip says.
			if (keyData == (Keys.G | Keys.Control))
			{
				buKarte_Click(this, new EventArgs());
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AnschriftControl));
			this.laBundesland = new ZephirLabel();
			this.label2 = new ZephirLabel();
			this.cobBundesland = new ZephirComboBox();
			this.cobLand = new ZephirComboBox();
			this.tbOrt = new InputHelperCombo();
			this.label3 = new ZephirLabel();
			this.tbStraße = new ZephirTextBox();
			this.label4 = new ZephirLabel();
			this.tbPLZ = new InputHelperCombo();
			this.tbVorwahl = new InputHelperCombo();
			this.tbPostfach = new ZephirTextBox();
			this.label16 = new ZephirLabel();
			this.label19 = new ZephirLabel();
			this.buSuchen = new ZephirSuchButton();
			this.buKarte = new ZephirButton();
			this.SuspendLayout();

			this.laBundesland.Location = new Point(222, 65);
			this.laBundesland.Name = "laBundesland";
			this.laBundesland.Size = new Size(104, 20);
			this.laBundesland.TabIndex = 11;
			this.laBundesland.Text = "Bundesland";
			this.laBundesland.TextAlign = ContentAlignment.MiddleRight;

			this.label2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.label2.Location = new Point(329, 1);
			this.label2.Name = "label2";
			this.label2.Size = new Size(67, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Postfach";
			this.label2.TextAlign = ContentAlignment.MiddleRight;

			this.cobBundesland.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cobBundesland.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cobBundesland.Location = new Point(329, 64);
			this.cobBundesland.MaxLength = 50;
			this.cobBundesland.Name = "cobBundesland";
			this.cobBundesland.ProtectedHelperMessage = "Für dieses Land sind keine Bundesländer hinterlegt. Bitte wenden Sie sich an Ihren Administrator";
			this.cobBundesland.SelectedID = 0;
			this.cobBundesland.Size = new Size(150, 23);
			this.cobBundesland.Sorted = true;
			this.cobBundesland.TabIndex = 12;
			this.cobBundesland.TextChanged += control_TextChanged;

			this.cobLand.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cobLand.Location = new Point(84, 64);
			this.cobLand.MaxLength = 50;
			this.cobLand.Name = "cobLand";
			this.cobLand.SelectedID = 0;
			this.cobLand.Size = new Size(135, 23);
			this.cobLand.Sorted = true;
			this.cobLand.TabIndex = 10;
			this.cobLand.SelectedIndexChanged += cobLand_SelectedIndexChanged;
			this.cobLand.TextChanged += control_TextChanged;

			this.tbOrt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbOrt.Location = new Point(193, 32);
			this.tbOrt.MaxLength = 32767;
			this.tbOrt.Name = "tbOrt";
			this.tbOrt.Size = new Size(268, 21);
			this.tbOrt.TabIndex = 7;
			this.tbOrt.TextChanged += control_TextChanged;

			this.label3.Location = new Point(0, 0);
			this.label3.Name = "label3";
			this.label3.Size = new Size(81, 20);
			this.label3.TabIndex = 0;
			this.label3.Text = "Straße";
			this.label3.TextAlign = ContentAlignment.MiddleLeft;

			this.tbStraße.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbStraße.Location = new Point(84, 0);
			this.tbStraße.MaxLength = 32767;
			this.tbStraße.Name = "tbStraße";
			this.tbStraße.Size = new Size(244, 21);
			this.tbStraße.TabIndex = 1;
			this.tbStraße.TextChanged += control_TextChanged;

			this.label4.Location = new Point(0, 32);
			this.label4.Name = "label4";
			this.label4.Size = new Size(81, 20);
			this.label4.TabIndex = 4;
			this.label4.Text = "PLZ";
			this.label4.TextAlign = ContentAlignment.MiddleLeft;

			this.tbPLZ.Location = new Point(84, 32);
			this.tbPLZ.MaxLength = 12;
			this.tbPLZ.Name = "tbPLZ";
			this.tbPLZ.Size = new Size(54, 21);
			this.tbPLZ.TabIndex = 5;
			this.tbPLZ.TextChanged += control_TextChanged;

			this.tbVorwahl.Location = new Point(0, 0);
			this.tbVorwahl.MaxLength = 32767;
			this.tbVorwahl.Name = "tbVorwahl";
			this.tbVorwahl.Size = new Size(100, 20);
			this.tbVorwahl.TabIndex = 0;

			this.tbPostfach.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.tbPostfach.Location = new Point(399, 1);
			this.tbPostfach.MaxLength = 8;
			this.tbPostfach.Name = "tbPostfach";
			this.tbPostfach.Size = new Size(56, 21);
			this.tbPostfach.TabIndex = 3;
			this.tbPostfach.TextChanged += control_TextChanged;

			this.label16.Location = new Point(139, 32);
			this.label16.Name = "label16";
			this.label16.Size = new Size(51, 20);
			this.label16.TabIndex = 6;
			this.label16.Text = "Ort";
			this.label16.TextAlign = ContentAlignment.MiddleRight;

			this.label19.Location = new Point(0, 65);
			this.label19.Name = "label19";
			this.label19.Size = new Size(81, 20);
			this.label19.TabIndex = 9;
			this.label19.Text = "Land";
			this.label19.TextAlign = ContentAlignment.MiddleLeft;

			this.buSuchen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buSuchen.Location = new Point(461, 32);
			this.buSuchen.Name = "buSuchen";
			this.buSuchen.Size = new Size(19, 21);
			this.buSuchen.TabIndex = 8;
			this.buSuchen.TabStop = false;
			this.toolTip.SetToolTip(this.buSuchen, "F3 drücken, um Auswahlliste anzuzeigen");
			this.buSuchen.Click += buSuchen_Click;

			this.buKarte.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buKarte.Cursor = Cursors.Hand;
			this.buKarte.Font = new Font("Arial", 9F, FontStyle.Underline, GraphicsUnit.Point, ((byte)(0)));
			this.buKarte.ForeColor = Color.Blue;
			this.buKarte.Image = ((Image)(resources.GetObject("buKarte.Image")));
			this.buKarte.ImageAlign = ContentAlignment.BottomRight;
			this.buKarte.Location = new Point(455, 0);
			this.buKarte.Name = "buKarte";
			this.buKarte.Size = new Size(25, 23);
			this.buKarte.TabIndex = 13;
			this.buKarte.TabStop = false;
			this.buKarte.TextAlign = ContentAlignment.MiddleLeft;
			this.toolTip.SetToolTip(this.buKarte, "Zeigt diese Anschrift auf der Karte in Google Maps an. - STRG + G");
			this.buKarte.Click += buKarte_Click;

			this.Controls.Add(this.buKarte);
			this.Controls.Add(this.buSuchen);
			this.Controls.Add(this.cobBundesland);
			this.Controls.Add(this.cobLand);
			this.Controls.Add(this.tbOrt);
			this.Controls.Add(this.tbStraße);
			this.Controls.Add(this.tbPLZ);
			this.Controls.Add(this.tbPostfach);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label19);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.laBundesland);
			this.Name = "AnschriftsFeld";
			this.Size = new Size(480, 88);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
