/*
 * Loads one key-figure record by KZID, with its text in four languages and one image per language,
 * and writes edits back. The constructor reads Kennzahlen left-joined with kennzahlen_bilder,
 * creates a BilderListe, and adds four typed images built from the same reader row. The ImageData
 * properties find an image in that list by its type. Save updates the texts, marks the record as
 * edited and saves the images in one transaction. On any exception it rolls back and rethrows.
 */
using System;
using System.Data;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Text;

namespace AuswertungModul.Kennzahlen
{
	public class Kennzahlen : IDatensatz, IDatabaseRow
	{
		public DbConnection dbConn;
		public User user;
		public static DataSet ds;

		public BilderListe Bilderliste;
		public bool isNew;
		public bool modified;

		/// <summary>
		/// The getter returns the bytes of the first KennzahlenDeutschImage, or null when
		/// Bilderliste is null, empty or holds none. The setter passes the bytes to that image's
		/// Bildsetzen and does nothing if no such image exists. The setter reads Bilderliste
		/// without a null check, so it relies on the constructor having set it.
		/// </summary>
		public byte[] ImageDataDeutsch
		{
			get
			{
				byte[] returnImageData = null;
				if (this.Bilderliste != null && this.Bilderliste.Bildersammlung.Count > 0)
				{
					foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
					{
						if (image is KennzahlenDeutschImage)
						{
							returnImageData = image.ImageData;
							break;
						}
					}
				}
				return returnImageData;
			}
			set
			{
				foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
				{
					if (image is KennzahlenDeutschImage)
					{
						image.Bildsetzen(value);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Same lookup and write as ImageDataDeutsch, keyed on KennzahlenEngliImage.
		/// </summary>
		public byte[] ImageDataEngli
		{
			get
			{
				byte[] returnImageData = null;
				if (this.Bilderliste != null && this.Bilderliste.Bildersammlung.Count > 0)
				{
					foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
					{
						if (image is KennzahlenEngliImage)
						{
							returnImageData = image.ImageData;
							break;
						}
					}
				}
				return returnImageData;
			}
			set
			{
				foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
				{
					if (image is KennzahlenEngliImage)
					{
						image.Bildsetzen(value);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Same lookup and write as ImageDataDeutsch, keyed on KennzahlenFranzImage.
		/// </summary>
		public byte[] ImageDataFranz
		{
			get
			{
				byte[] returnImageData = null;
				if (this.Bilderliste != null && this.Bilderliste.Bildersammlung.Count > 0)
				{
					foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
					{
						if (image is KennzahlenFranzImage)
						{
							returnImageData = image.ImageData;
							break;
						}
					}
				}
				return returnImageData;
			}
			set
			{
				foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
				{
					if (image is KennzahlenFranzImage)
					{
						image.Bildsetzen(value);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Same lookup and write as ImageDataDeutsch, keyed on KennzahlenSpanImage.
		/// </summary>
		public byte[] ImageDataSpan
		{
			get
			{
				byte[] returnImageData = null;
				if (this.Bilderliste != null && this.Bilderliste.Bildersammlung.Count > 0)
				{
					foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
					{
						if (image is KennzahlenSpanImage)
						{
							returnImageData = image.ImageData;
							break;
						}
					}
				}
				return returnImageData;
			}
			set
			{
				foreach (ZephirImage image in this.Bilderliste.Bildersammlung)
				{
					if (image is KennzahlenSpanImage)
					{
						image.Bildsetzen(value);
						return;
					}
				}
			}
		}

		public string Bezeichnung;
		public string KZBezeichnung;
		public string TextDeutsch;
		public string TextEnglisch;
		public string TextSpanisch;
		public string TextFranzösisch;
		private int kzID;

		/// <summary>
		/// Values stored in eBearbeitungsstatus. Save writes bearbeitert (1) on every call, whether
		/// or not anything changed.
		/// </summary>
		private enum Status : int
		{
			unverändert = 0,
			bearbeitert = 1,
		}

		public Kennzahlen(User User, int KZID)
		{
			this.user = User;
			this.dbConn = user.Datenbankverbindung;
			this.kzID = KZID;

			// The LEFT JOIN keeps a key figure that has no image row, so the image columns may be
			// null. Only the first row read is used.
			using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM Kennzahlen k " +
				"LEFT JOIN kennzahlen_bilder kb ON kb.KZID = k.KZID " +
				" WHERE k.KZID = " + this.kzID.ToString()))
			{
				// An unknown KZID produces no row and raises a translated ApplicationException, so
				// no half-filled instance is returned.
				if (!dr.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", this.kzID));
				}

				this.KZBezeichnung = dr.GetString("aDetailliert");
				this.Bezeichnung = dr.GetString("aBezeichnung");
				this.TextDeutsch = dr.GetString("aText");
				this.TextEnglisch = dr.GetNullsafeString("aTextENG");
				this.TextSpanisch = dr.GetNullsafeString("aTextSPA");
				this.TextFranzösisch = dr.GetNullsafeString("aTextFRE");
				// Gives 0 when no kennzahlen_bilder row was joined. For example, a key figure with
				// no image yields BilderListe(kzID, 0, user).
				int bildID = dr.GetNullsafeInt("KennzahlenBildID", 0);
				this.Bilderliste = new BilderListe(this.kzID, bildID, this.user);

				// All four images are built from the current reader row, so this must happen
				// before the reader is disposed. They are added in the order German, English,
				// French, Spanish.
				KennzahlenDeutschImage deutsch = new KennzahlenDeutschImage(this.kzID, dr);
				this.Bilderliste.Bildersammlung.Add(deutsch);
				KennzahlenEngliImage engl = new KennzahlenEngliImage(this.kzID, dr);
				this.Bilderliste.Bildersammlung.Add(engl);
				KennzahlenFranzImage franz = new KennzahlenFranzImage(this.kzID, dr);
				this.Bilderliste.Bildersammlung.Add(franz);
				KennzahlenSpanImage span = new KennzahlenSpanImage(this.kzID, dr);
				this.Bilderliste.Bildersammlung.Add(span);

			}
		}

		public int ID { get { return this.kzID; } }		

		public bool IsNew { get { return this.isNew; } }
		public bool Modified { get { return this.modified; } set { this.modified = value; } }

		public void Delete()
		{
		}

		public void Discard()
		{
		}

		public void Save()
		{
			try
			{
				// The text update and the image save share one transaction. modified is cleared
				// just before Commit.
				this.dbConn.BeginTransaction_OBSOLETE();
				this.dbConn.UpdateValues("Kennzahlen", "KZID=" + this.kzID.ToString(),
					new Parameter("eBearbeitungsstatus", Status.bearbeitert),
					new Parameter("aText", this.TextDeutsch),
					new Parameter("aTextENG", DbConnection.NullsafeString(TextEnglisch)),
					new Parameter("aTextFRE", DbConnection.NullsafeString(TextFranzösisch)),
					new Parameter("aTextSPA", DbConnection.NullsafeString(TextSpanisch)));

				if (this.Bilderliste != null) { this.Bilderliste.Save(); }

				this.modified = false;
				this.dbConn.Commit_OBSOLETE();
			}
			catch (Exception)
			{
				// The rollback goes through DbConnection.Current rather than dbConn. The original
				// exception is then rethrown unchanged.
				DbConnection.Current.Rollback_OBSOLETE();
				throw;
			}
		}

		public void SetModified()
		{
			this.modified = true;
		}
	}
}
