using System;
using System.Collections.Specialized;
using System.Drawing;

using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Stellt die Daten eines Bildes dar.
	/// </summary>
	public class ZephirImage
	{
		byte[] imageData;

		private bool modified;

		/// <summary>
		/// Start value 4 means the webshop flag (mask 4) is set on new instances, while the
		/// standard (1) and print (2) flags are clear.
		/// </summary>
		BitVector32 bv = new BitVector32( 4 );

		private string bildIDCol;
		private string table;

		private string spaltefk;

		private string name;

		private string typ;

		private string parentIDCol;

		private string imgCol;

		private int parentID;

		private int bildID;

		private int? rahmenID;

		private decimal zoomFaktor;

		Point? imageOffset;

		Size? scaledImageSize;

		/// <summary>
		/// Erstellt ein neues ZephirImage, die <see cref="bildID"/> und der Name müssen festgelegt werden. Wird nur für Standardbilder unterstützt!
		/// 
		/// </summary>
		/// <param name="Table">Ursprungstabelle(ohne ID usw.), muss ein Bild Blob enthalten</param>
		/// <param name="IDCol">Spalte in der ID in der Tabelle liegt, z.b "artikel_ID"</param>
		/// <param name="ImgCol">Spalte mit dem binärem Bild, z.b "fBild"</param>
		/// <param name="ID">Idetifikator auf den das Bild in der Tabelle verweist, z.b. Artikelnummer</param>
		protected ZephirImage(string Table, string IDCol, string ImgCol, int ID)
		{
			// This constructor sets no parent ID column, no image ID and no name, so those must be
			// set before Save is used on the "basisartikel_bilder" branch.
			this.table=Table;
			this.bildIDCol=IDCol;
			this.imgCol=ImgCol;
			this.parentID=ID;
		}

		/// <summary>
		/// Erstellt ein neues ZephirImage Instanz, opzional wird das Image gleich aus der Datenbank geladen (ImageDataReadNoDB/ ImageData).
		/// </summary>
		/// <param name="Table">Ursprungstabelle(ohne ID usw.), muss ein Bild Blob enthalten.</param>
		/// <param name="BildIDCol">Spalte in der ID in der Tabelle liegt, z.b "id_basis_bild"</param>
		/// <param name="ParentIDCol">Spalte in der ID in der Tabelle liegt, z.b "id_parent"</param>
		/// <param name="ImgCol">Spalte mit dem binärem Bild, z.b "fBild"</param>
		/// <param name="BildID">Eindeutige ID des Bildes in der Tabelle.</param>
		/// <param name="ParentID">Idetifikator auf den das Bild in der Tabelle verweist, z.b. Artikelnummer.</param>
		/// <param name="Name">Der Name des Bildes.</param>
		/// <param name="IsStandard">Gibt an ob das Bild ein Standardbild ist.</param>
		/// <param name="RahmenID">gibt die ID des Rahmens an.</param>
		protected ZephirImage(string Table, string BildIDCol, string ParentIDCol, string ImgCol, int BildID,
			int ParentID, string Name, bool IsStandard, int? RahmenID, string Typ = null)
		{
			this.table=Table;
			this.bildIDCol=BildIDCol;
			this.parentIDCol=ParentIDCol;
			this.imgCol=ImgCol;
			this.bildID=BildID;
			this.parentID=ParentID;
			this.name=Name;
			this.typ=Typ;
			this.IsStandard=IsStandard;
			this.rahmenID=RahmenID;
		}

		/// <summary>
		/// Konstruiert eine neue Instanz der <see cref="ZephirImage"/> Klasse für einen Fremdschlüssel
		/// </summary>
		/// <param name="Table">Name der Tabelle (ohne ID usw.), muss ein Bild Blob enthalten</param>
		/// <param name="IDCol">Spalte in der ID in der Tabelle liegt, z.b "artikel_ID"</param>
		/// <param name="ImgCol">Name der Bilddaten Spalte.</param>
		/// <param name="ID">ther identifier that this picture is referencing to, i.e. article number</param>
		/// <param name="SpalteFK">Name des Fremdschlüssels</param>
		protected ZephirImage(string Table, string IDCol, string ImgCol, int ID, string SpalteFK)
		{
			this.table=Table;
			this.bildIDCol=IDCol;
			this.imgCol=ImgCol;
			this.parentID=ID;
			this.spaltefk=SpalteFK;
		}

		/// <summary>
		/// Erstellt ein neues ZephirImage, muss noch ID zugewiesen bekommen und nur falls ZephirDB.ID valide ist gespeichert.
		/// </summary>
		/// <param name="Table">Ursprungstabelle(ohne ID usw.), muss ein Bild Blob enthalten</param>
		/// <param name="IDCol">Spalte in der ID in der Tabelle liegt, z.b "artikel_ID"</param>
		/// <param name="ImgCol">Spalte mit dem binärem Bild, z.b "fBild"</param>
		protected ZephirImage(string Table, string IDCol, string ImgCol)
		{
			this.table=Table;
			this.bildIDCol=IDCol;
			this.imgCol=ImgCol;
		}

		public bool LeeresBild
		{
			get { return imageData==null; }
		}

		/// <summary>
		/// Gibt die Daten des Bildes ohne die aktuellen Daten in der Datenbank zu prüfen.
		/// </summary>
		public byte[] ImageDataReadNoDB
		{
			get { return this.imageData; }
		}

		/// <summary>
		/// Verschiebung vom linken oberen Rand des Bildbereichs zum Bild
		/// </summary>
		public Point? ImageOffset
		{
			get { return this.imageOffset; }
			set { this.imageOffset=value; }
		}

		public Size? ScaledImageSize
		{
			get { return this.scaledImageSize; }
			set { this.scaledImageSize=value; }
		}

		/// <summary>
		/// Die Bilddaten. Beim Zugriff auf das Feld wird es automatisch aus der Datenbank geladen, dh. man muss an dieser Stelle <code>MarkAsModified()</code> nicht aufrufen.
		/// </summary>
		public byte[] ImageData
		{
			get
			{
				// For "basisartikel_bilder" the blob row is keyed by the image's own ID. For every
				// other table it is keyed by the parent ID. In both cases a load only happens
				// while nothing is cached and the parent ID is valid.
				if(this.imageData==null
					&& DatensatzToolkit.IsValidID(this.parentID)
					&& this.table=="basisartikel_bilder")
				{
					// The result is cached in imageData, so later reads skip the database until
					// the field is reset.
					this.imageData=DatabaseLibrary.DbConnection.Current.ReadBlob( this.table, this.imgCol, this.bildIDCol, this.bildID );
				}
				else if(this.imageData==null&&DatensatzToolkit.IsValidID(this.parentID))
				{
					this.imageData=DatabaseLibrary.DbConnection.Current.ReadBlob( this.table, this.imgCol, this.bildIDCol, this.parentID );
				}
				return this.imageData;
			}

			set
			{
				// This is a reference comparison. Assigning a different array with the same bytes
				// still marks the image as modified.
				if(imageData != value)
				{
					this.modified=true;
					this.imageData=value;
				}
			}
		}

		/// <summary>
		/// Die ID des Rahmens in der Datenbank.
		/// </summary>
		public int? RahmenID
		{
			get { return this.rahmenID; }
			set
			{
				this.rahmenID=value;
				this.modified=true;
			}
		}

		/// <summary>
		/// Gibt an wie stark das Bild gezoomed wurde.
		/// </summary>
		public decimal Zoomfaktor
		{
			get { return this.zoomFaktor; }
			set { this.zoomFaktor=value; }
		}

		/// <summary>
		/// gibt die Daten zurück ohne diese vorher neu zu laden.
		/// </summary>
		public byte[] ImageDataOhneNeuladen
		{
			get { return this.imageData; }
		}

		#region Properties

		/// <summary>
		/// Fremdschlüssel der ID, auf die das Bild der Datensätze zeigt (z.b. Artikelnummer)
		/// </summary>
		public int ParentID
		{
			get { return this.parentID; }
		}

		/// <summary>
		/// Die Bezeichnung der Datenbankspalte, in der das Bild abgelegt ist.
		/// </summary>
		public string Spalte
		{
			get { return this.imgCol; }
		}

		/// <summary>
		/// Gibt den Fremdschlüssel zur zugehörigen Datenzeile an.
		/// </summary>
		public string SpalteFK
		{
			get { return this.spaltefk; }
		}

		/// <summary>
		/// Den Schlüssel, mit dem das Bild in der Datenbank identifiziert wird (Bildzuordnung)
		/// </summary>
		public string SpaltePK
		{
			get { return this.bildIDCol; }
		}

		/// <summary>
		/// Die Bezeichnung der Datenbanktabelle, in der das Bild enthalten ist.
		/// </summary>
		public string Tabelle
		{
			get { return this.table; }
		}

		/// <summary>
		/// Die Kennung des Bildes.
		///  </summary>
		public int BildID
		{
			get { return this.bildID; }
			set { this.bildID=value; }
		}

		/// <summary>
		/// Der Name des Bildes.
		/// </summary>
		/// <remarks>
		/// Kann im System selbst angegeben und verwendet werden, bleibt also ungenutzt, wenn nicht verwendet.
		/// </remarks>
		public string Name
		{
			get { return this.name; }
			set { this.name=value; }
		}

		/// <summary>
		/// Der Typ des Bildes. Ist kein Typ gesetzt, wird ein leerer String zurückgegeben.
		/// </summary>
		public string Typ
		{
			// Null is normalised to an empty string both when reading and when writing, so callers
			// never see null here.
			get { return this.typ==null?"":this.typ; }
			set { this.typ=value==null?"":value; }
		}


		/// <summary>
		/// Setzt die Flags.
		/// </summary>
		public int Flags
		{
			// The raw value is written as bStandard on save. It must keep the bit layout 1 =
			// standard, 2 = print image, 4 = webshop.
			get { return this.bv.Data; }
			set { this.bv=new BitVector32( value ); }
		}

		/// <summary>
		/// Gibt an oder legt fest, ob das Bild ein Standardbild ist (im Falle von Bildern für Artikel oder Grafiken).<br/>
		/// Es dürfen nur jeweils ein Standardbild pro Tabelle in der Datenbank vorhanden sein.
		/// </summary>
		public bool IsStandard
		{
			// BitVector32's indexer takes a bit mask, not a bit position. That is why the masks
			// are 1, 2 and 4.
			get { return this.bv[1]; }
			set { this.bv[1]=value; }
		}

		/// <summary>
		/// Ob das Bild als Druckbild markiert ist.
		/// </summary>
		public bool IsDruckbild
		{
			get { return this.bv[2]; }
			set { this.bv[2]=value; }
		}

		/// <summary>
		/// Ob das Bild für einen Webshop markiert ist.
		/// </summary>
		public bool IsWebshop
		{
			get { return this.bv[4]; }
			set { this.bv[4]=value; }
		}

		#endregion //Properties

		/// <summary>
		/// Setzt die im Speicher gehaltenen Bilddaten, ohne das Bild als geändert zu markieren.
		/// </summary>
		public void Bildsetzen(byte[] Daten)
		{
			this.imageData=Daten;
		}

		/// <summary>
		/// Markiert das Bild als geändert (zum Speichern in der Datenbank).
		/// </summary>
		public void MarkAsModified()
		{
			this.modified=true;
		}

		/// <summary>
		/// Legt die ID fest; eine bereits gültige ID darf nicht verändert werden.
		/// </summary>
		/// <param name="ID">neue ID.</param>
		public void SetID(int ID)
		{
			// Reassigning the same ID is always allowed. A different ID is only accepted while the
			// current one is still invalid, such as for a record that has not been saved yet.
			if(ID!=this.parentID)
			{
				if(DatensatzToolkit.IsValidID(this.parentID))
				{
					throw new InvalidOperationException(Globalization.Sprachtools.Translate("die ID wurde verändert"));
				}
			}
			this.parentID=ID;
		}

		/// <summary>
		/// Speichert das Bild in der Datenbank (neu oder ersetzt ein vorhandenes Bild).
		/// </summary>
		public void Save()
		{
			// The parent ID check comes before the modified check, so an invalid ID throws even
			// when there is nothing to save.
			if(!DatensatzToolkit.IsValidID(this.parentID))
			{
				throw new InvalidOperationException( WindowsControlLibrary.Globalization.Sprachtools.Translate( "die ID ist ungültig" ) );
			}
			if(!this.modified)
			{
				return;
			}

			if( this.table == "basisartikel_bilder" )
			{
				// The UPDATE clears bit 1 (& 0xFE) on all other images of the same parent. This
				// keeps a single standard image per parent and leaves their other flag bits
				// untouched.
				if( this.IsStandard )
				{
					DbConnection.Current.nonquery( "UPDATE " + this.table + " SET bStandard=bStandard&0xFE WHERE " +
						string.Format( "{0}={1} AND {2}<>{3}", this.parentIDCol, parentID, bildIDCol, bildID ) );
				}

				ParameterArray para=new ParameterArray();
				para.Add( new Parameter( "aName", this.name ) );
				para.Add( new Parameter( "aTyp", Typ ) );
				para.Add( new Parameter( "bStandard", this.Flags ) );
				// A frame ID that is null, zero or negative is stored as DBNull.
				para.Add( new Parameter( "RahmenID", this.rahmenID > 0 ? this.rahmenID : DBNull.Value ) );

				// An image ID of 0 means the row does not exist yet. Only then is the parent
				// column written, and the new ID returned by the insert is kept in bildID.
				if( this.bildID == 0 )
				{
					para.Add( new Parameter( this.parentIDCol, this.parentID ) );

					this.bildID = DbConnection.Current.InsertValues_ID( this.table, para );
				}
				else
				{
					BasisartikelImage BaImage = this as BasisartikelImage;

					// Position is only written on updates, and only for BasisartikelImage
					// instances.
					if( BaImage != null )
						para.Add( new Parameter( "Position", BaImage.Position ) );

					DbConnection.Current.UpdateValues( this.table, string.Format( "{0}={1}", this.bildIDCol, this.bildID ), para );
				}

				// An empty or missing blob leaves the stored image as it is instead of overwriting
				// it with nothing.
				if( imageData != null && imageData.Length > 0 )
					DbConnection.Current.WriteBlob( this.table, this.imgCol, this.bildIDCol, this.bildID, this.imageData );

				this.modified=false;
			}

			else
			{
				// Other tables store only the blob, in the row whose ID column equals the parent
				// ID. Name, type, flags and frame are not written here.
				DbConnection.Current.WriteBlob( this.table, this.imgCol, this.bildIDCol, this.parentID, this.imageData );
			}
		}
	}
}
