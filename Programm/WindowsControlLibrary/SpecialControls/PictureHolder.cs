using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.SpecialControls
{
	/// <summary>
	/// Bildfeld mit Überschrift für ein Bild, das als Bytes gespeichert wird (Benutzerfoto, Firmenlogo).
	/// Ein Klick oder das Kontextmenü lädt ein Bild aus einer Datei, das bei Größeändern auf höchstens
	/// Maxbreite × Maxhöhe verkleinert wird; "Bild entfernen" leert es. Jede Änderung meldet ContentChanged;
	/// geschützt (Protected) lässt sich das Bild nur ansehen.
	/// </summary>
	public class PictureHolder : UserControl, IZephirControl, IProtectableControl, IContentChangeableControl, IEmptyableControl
	{
		/// <summary>Wofür das Bild steht.</summary>
		public enum PictureContext
		{
			None,
			Artikel,
			Benutzer,
			Mandant
		}

		private readonly GroupBox gbRahmen;
		private readonly PictureBox pbBild;
		private readonly MenuItem miLaden;
		private readonly MenuItem miEntfernen;
		private byte[] imageData;
		private bool isProtected;

		public event EventHandler ContentChanged;

		public PictureHolder()
		{
			gbRahmen = new GroupBox { Dock = DockStyle.Fill, Text = "Bild" };
			pbBild = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
			gbRahmen.Controls.Add(pbBild);
			Controls.Add(gbRahmen);

			miLaden = new MenuItem("Bild laden...", (s, e) => BildLaden());
			miEntfernen = new MenuItem("Bild entfernen", (s, e) => BildEntfernen());
			ContextMenu = new ContextMenu(new[] { miLaden, miEntfernen });
			ContextMenu.Popup += (s, e) =>
			{
				miLaden.Enabled = !isProtected;
				miEntfernen.Enabled = !isProtected && imageData != null;
			};
			pbBild.ContextMenu = ContextMenu;
			pbBild.Click += (s, e) => BildLaden();
		}

		#region Eigenschaften

		/// <summary>Das Bild als Bytes der Bilddatei; null ohne Bild.</summary>
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ImageData
		{
			get { return imageData; }
			set
			{
				imageData = value == null || value.Length == 0 ? null : value;
				Anzeigen();
			}
		}

		/// <summary>Die Überschrift des Rahmens.</summary>
		[DefaultValue("Bild")]
		public string Title
		{
			get { return gbRahmen.Text; }
			set { gbRahmen.Text = value; }
		}

		[DefaultValue(false)]
		public bool Protected
		{
			get { return isProtected; }
			set
			{
				isProtected = value;
				pbBild.Cursor = value ? Cursors.Default : Cursor;
			}
		}

		[DefaultValue(PictureContext.None)]
		public PictureContext Context { get; set; }

		/// <summary>Der Artikel, zu dem das Bild gehört (bei Context Artikel).</summary>
		[DefaultValue(0)]
		public int ArtikelID { get; set; }

		/// <summary>Der Bilderrahmen, in dem das Bild gedruckt wird; null ohne.</summary>
		[DefaultValue(null)]
		public int? RahmenID { get; set; }

		/// <summary>Geladene Bilder werden auf Maxbreite × Maxhöhe verkleinert.</summary>
		[DefaultValue(false)]
		public bool Größeändern { get; set; }

		/// <summary>Das Bild wird auf die Größe des Feldes gestreckt statt im Seitenverhältnis eingepasst.</summary>
		[DefaultValue(false)]
		public bool GrößeAnpassen
		{
			get { return pbBild.SizeMode == PictureBoxSizeMode.StretchImage; }
			set { pbBild.SizeMode = value ? PictureBoxSizeMode.StretchImage : (Zentrieren ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.Normal); }
		}

		/// <summary>Das Bild steht in der Mitte des Feldes (sonst oben links in Originalgröße).</summary>
		[DefaultValue(true)]
		public bool Zentrieren
		{
			get { return pbBild.SizeMode != PictureBoxSizeMode.Normal; }
			set
			{
				if (!GrößeAnpassen)
					pbBild.SizeMode = value ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.Normal;
			}
		}

		[DefaultValue(0)]
		public int Maxbreite { get; set; }

		[DefaultValue(0)]
		public int Maxhöhe { get; set; }

		#endregion

		#region Methoden

		public void Empty()
		{
			ImageData = null;
		}

		private void Anzeigen()
		{
			Image alt = pbBild.Image;
			pbBild.Image = null;
			alt?.Dispose();
			if (imageData == null)
				return;
			try
			{
				using (var ms = new MemoryStream(imageData))
				using (var bild = Image.FromStream(ms))
					pbBild.Image = new Bitmap(bild);
			}
			catch (ArgumentException)
			{
				// Keine lesbare Bilddatei: das Feld bleibt leer, die Bytes bleiben erhalten.
			}
		}

		private void BildLaden()
		{
			if (isProtected)
				return;
			using (var dlg = new OpenFileDialog())
			{
				dlg.Title = Title;
				dlg.Filter = "Bilder|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|Alle Dateien|*.*";
				if (dlg.ShowDialog(FindForm()) != DialogResult.OK)
					return;
				ImageData = BildBytes(File.ReadAllBytes(dlg.FileName));
			}
			ContentChanged?.Invoke(this, EventArgs.Empty);
		}

		private void BildEntfernen()
		{
			if (isProtected || imageData == null)
				return;
			ImageData = null;
			ContentChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Die zu speichernden Bytes einer Bilddatei: bei Größeändern und zu großem Bild auf Maxbreite × Maxhöhe
		/// verkleinert (Seitenverhältnis bleibt) und als PNG gespeichert, sonst unverändert.
		/// </summary>
		public byte[] BildBytes(byte[] Datei)
		{
			if (!Größeändern || Maxbreite <= 0 || Maxhöhe <= 0)
				return Datei;
			using (var ms = new MemoryStream(Datei))
			using (var bild = Image.FromStream(ms))
			{
				if (bild.Width <= Maxbreite && bild.Height <= Maxhöhe)
					return Datei;
				double faktor = Math.Min((double)Maxbreite / bild.Width, (double)Maxhöhe / bild.Height);
				int breite = Math.Max(1, (int)(bild.Width * faktor)), höhe = Math.Max(1, (int)(bild.Height * faktor));
				using (var klein = new Bitmap(breite, höhe))
				{
					using (Graphics g = Graphics.FromImage(klein))
					{
						g.InterpolationMode = InterpolationMode.HighQualityBicubic;
						g.DrawImage(bild, 0, 0, breite, höhe);
					}
					using (var aus = new MemoryStream())
					{
						klein.Save(aus, ImageFormat.Png);
						return aus.ToArray();
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				pbBild.Image?.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
