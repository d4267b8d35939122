/*
 * Holds one row of the globalewerte table: a selectable value of a GlobaleOption with name,
 * description, short code, six price-list amounts, a percent flag and an optional follow-up
 * option. Each instance registers itself in its owning option's value list when constructed and
 * removes itself on Delete. The picture lives in a separate optionswerticon row keyed by the same
 * ID; it is read lazily through ImageData and written by Save only after ImageData was assigned.
 * Load, Discard and Save keep the fields, the change flag and the image caches in step with the
 * database row.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

namespace WaWi.Artikel.GlobaleOptionen
{
	public class GlobalerWert : IDatensatz, IDatabaseRow
    {
        #region Konstruktoren

        protected GlobalerWert() { }

        /// <summary>
        /// Legt den neuen Option an.
        /// </summary>
        public GlobalerWert(User User, GlobaleOption GlobaleOption)
        {
            user = User;
            // The connection is captured once here, whereas GlobaleOption reads the user's
            // connection on every access.
            dbConn = user.Datenbankverbindung;
            globaleOptionID = GlobaleOption.ID;

            globaleOption = GlobaleOption;

            this.nummer = string.Empty;
            this.bezeichnung = Sprachtools.Translate("(neuer Wert)");
            this.beschreibung = string.Empty;
            this.addOn = string.Empty;

            this.PL = new decimal[6];

            // The running number is scoped to values whose OptionenID matches this option, so
            // numbering continues per option; the number is held in memory and written to aNummer
            // only by Save.
            this.lNummer = new LaufendeNummer(dbConn, true, "globalewerte", "aNummer", "OptionenID=" + this.globaleOptionID, false);
            this.nummer = this.lNummer.Nummer;


            #region Datensatz erzeugen
            // The row is inserted right away with empty text and NULL icon and follow-up
            // references, so ID is usable before Save; isnew remains true so Discard can delete
            // the row again.
            this.globalerWertID = dbConn.InsertValues_ID("globalewerte",
                new Parameter("WerteID", null),
                new Parameter("OptionenID", this.globaleOptionID),
                new Parameter("OptionsWertIconID", null),
                new Parameter("aWert", ""),
                new Parameter("folgeoptionenid", null),
                new Parameter("aKuerzel", ""));
            #endregion Datensatz erzeugen

            // Preisliste anlegen
            this.PL = new decimal[6];

			// Registration goes through the OptionsWerte property, which first loads the option's
			// value list from the database if it has not been loaded.
			this.globaleOption.OptionsWerte.Add(this);
            this.isnew = true;
        }

        /// <summary>
        /// Lädt einen korespondieren Wert aus der DB.
        /// </summary>
        public GlobalerWert(User User, GlobaleOption GlobaleOption, int GlobalerWertID)
        {
            this.user = User;
            this.dbConn = this.user.Datenbankverbindung;
            this.globaleOptionID = GlobaleOption.ID;
            this.globaleOption = GlobaleOption;
            this.globalerWertID = GlobalerWertID;

            // Load runs before registration, so a value whose stored OptionenID differs from the
            // given option is rejected before it reaches the list.
            this.Load();

			// Appends to the field directly: when this constructor is called from the OptionsWerte
			// getter, the field is already assigned and the getter is still filling it.
			this.globaleOption.optionsWerte.Add(this);
		}
        #endregion

        #region Member

        protected User user;
        protected DbConnection dbConn;

        protected LaufendeNummer lNummer;
        private Image image;
        protected GlobaleOption folgeOption,
							    globaleOption;

        protected bool isnew; // Bestimmt ob das Objekt noch nie in der DB gespeichert wurde.
        protected bool isProzent;// bestimmt ob der Wert in Prozent angegeben ist.
        protected bool modified; // bestimmt ob das Objekt modifiziert wurde.
        private byte[] bild;
        /// <summary>
        /// Save writes the image only when this is true; reading ImageData alone never sets it.
        /// </summary>
        private bool bildGesetzt; // bestimmt ob das Bild über ImageData gesetzt wurde.

        /// <summary>
        /// Price-list amounts, with index 0 to 5 mapping to columns fpPL1 to fpPL6.
        /// </summary>
        protected decimal[] PL;

        protected int folgeOptionID,
                    globaleOptionID,
                    globalerWertID;
        protected string
            addOn,
            beschreibung,
            bezeichnung,
            nummer;
        #endregion Member

        #region Felder
        /// <summary>
        /// The follow-up option is created without a parent reference, so GlobaleOption's cycle
        /// check starts anew from that option.
        /// </summary>
        public GlobaleOption FolgeOption
        {
            get
            {
                // Falls die Folgeoption schon geladen wurde, dieselbe wiedergeben.
                if (this.folgeOption != null)
                    return folgeOption;

                // Ist keine Folgeoption hinterlegt, geben wir auch keine zurück.
                if (this.folgeOptionID == 0)
                    return null;

                // Ansosnten die Folgeoption laden, eintragen und zurückgeben.
                this.folgeOption = new GlobaleOption(this.user, this.folgeOptionID);
                return this.folgeOption;
            }
            set
            {
                this.folgeOption = value;
                this.folgeOptionID = this.folgeOption == null ? 0 : this.folgeOption.ID;
            }
        }

        public LaufendeNummer Nummer
        {
            get { return lNummer; }
        }
        public System.Drawing.Image Image
        {
            get
            {
                // Without stored image data, a new 48×48 white placeholder bitmap with translated
                // text is drawn on every call and is not cached.
                if (this.ImageData == null)
                {
                    System.Drawing.Bitmap bOut = new System.Drawing.Bitmap(48, 48);
                    Graphics gr = Graphics.FromImage(bOut);

                    // Bereich füllen
                    gr.Clear(Color.White);

                    // Noimage Text reinschreiben
                    gr.DrawString(Sprachtools.Translate("kein\nBild\nvorhanden"), new System.Drawing.Font("Arial", 6.8f), new SolidBrush(Color.Green), new RectangleF(0, 7.5f, 48, 40.5f));

                    gr.Flush();
                    gr.Dispose();

                    return bOut;
                }
                else
                {
                    // Stored data is decoded once and kept in image until Discard clears it.
                    if (image == null)
                    {
                        this.image = Image.FromStream(new MemoryStream(this.bild));
                    }

                    return this.image;
                }
            }
        }
        public Color TransparentColor
        {
            get
            {
                // White matches the placeholder's background colour, and a stored image gets
                // Transparent.
                if (this.ImageData != null)
                    return Color.Transparent;
                else
                    return Color.White;
            }
        }

        public GlobaleOption Option
        {
            get
            {
                // Loads the owning option by its stored ID when no instance is held, and keeps it.
                if (this.globaleOption == null)
                {
                    this.globaleOption = new GlobaleOption(this.user, this.globaleOptionID);
                }

                return this.globaleOption;
            }
        }

        #region Properties

        public bool IsNew
        {
            get { return this.isnew; }
        }

        public bool IsProzent
        {
            get { return this.isProzent; }
            set
            {
                if (this.isProzent != value)
                {
                    this.isProzent = value;
                    this.SetModified();
                }
            }
        }

        public bool Modified
        {
            get { return this.modified; }
        }

        /// <summary>
        /// Gibt die Bilddatei zurück oder setzt eine neue.
        /// </summary>
        public byte[] ImageData
        {
            get
            {
                // A missing image reads as null, and null is not cached, so each access without an
                // image queries the database again.
                if (this.bild == null)
                    this.bild = this.LoadBild();
                return this.bild;
            }
            set
            {
                // Assigning null marks the image for removal: Save then calls SaveBild, which
                // deletes the icon row.
                this.bild = value;
                this.bildGesetzt = true;
                this.SetModified();
            }

        }

        public decimal[] Preisliste
        {
            get
            {
                // Returns the array itself, so callers change the prices in place without
                // SetModified being called.
                return this.PL;
            }
        }
        public int ID
        {
            get { return this.globalerWertID; }
        }

        /// <summary>
        /// Gets or sets the kürzzelangabe.
        /// </summary>
        /// <value>The kürzzelangabe.</value>
        public string AddOn
        {
            get { return this.addOn; }
            set
            {
                if (this.addOn != value)
                {
                    this.addOn = value;
                    this.SetModified();
                }
            }
        }

        public string Beschreibung
        {
            get { return this.beschreibung; }
            set
            {
                if (this.beschreibung != value)
                {
                    this.beschreibung = value;
                    this.SetModified();
                }
            }

        }

        public string Bezeichnung
        {
            get { return this.bezeichnung; }
            set
            {
                if (this.bezeichnung != value)
                {
                    this.bezeichnung = value;
                    this.SetModified();
                }
            }
        }





        #endregion //Properties
        #endregion //Felder

        #region Methoden
        /// <summary>
        /// Löscht den OptionsWert physikalisch und aus dem referenziertem Options-Objekt.
        /// </summary>
        public void Delete()
        {
            // Deletes the value row and its icon row, which shares the same ID, then removes this
            // instance from the owning option's list.
            this.dbConn.DeleteRow("globalewerte", "WerteID=" + this.globalerWertID);
            this.dbConn.DeleteRow("optionswerticon", "OptionsWertIconID=" + this.globalerWertID);

			this.globaleOption.OptionsWerte.Remove(this);
        }

        #region Überschreibungen aus Object
        /// <summary>
        /// Gleicht überprüft ob die beiden Objekte gleich sind.
        /// </summary>
        /// <param name="Obj">Das andere Objekt... klar!</param>
        /// <returns>Gibt true zurück wenn sie gleich sind, ansonsten false</returns>
        public override bool Equals(object Obj)
        {
            GlobalerWert obj = Obj as GlobalerWert;
            if (obj == null)
                return false;

            // Two instances are equal when they share a database ID, which is what List.Remove
            // relies on in Delete and in Load.
            return this.ID == obj.ID;
        }
        /// <summary>
        /// Gibt den HashCode zurück.
        /// </summary>
        /// <returns>Gibt den errechneten HashCode zurück.</returns>
        public override int GetHashCode()
        {
            return this.ID;
        }
        #endregion //Überschreibungen aus Object

        /// <summary>
        /// Lädt die Bezeichnungen und Preislisten des Values aus der DB.
        /// </summary>
        private void Load()
        {
            try
            {
                // Reads the whole row; when no row exists, ZephirRecordNotFoundException is
                // thrown.
                using (IDataReaderEx readEx = this.dbConn.getResultReaderEx(string.Format("SELECT {0} FROM {1} WHERE {2}", "gw.*",
                    "globalewerte gw", "WerteID=" + this.globalerWertID)))
                {
                    if (readEx.Read())
                    {
                        this.globaleOptionID = readEx.GetInt32("OptionenID");
                        // Checked against the option passed to the constructor; the exception
                        // thrown here is caught below and rewrapped.
                        if (this.globaleOption != null && this.globaleOption.ID != this.globaleOptionID)
                            throw new InvalidOperationException(Sprachtools.Translate("Der Wert gehört nicht zu der angegebenen Option."));

                        this.addOn = readEx.GetString("aKuerzel");
                        this.nummer = readEx.GetString("aNummer");
                        this.bezeichnung = readEx.GetString("aWert");
                        this.beschreibung = readEx.GetString("aBeschreibung");
                        this.folgeOptionID = readEx.GetNullsafeInt("FolgeOptionenID");

                        this.PL = new decimal[6];
                        // Columns fpPL1 to fpPL6 go into PL[0] to PL[5]; for example, fpPL3 fills
                        // PL[2].
                        for (int i = 0; i < 6; i++)
                        {
                            this.PL[i] = readEx.GetDecimal("fpPL" + (i + 1).ToString());
                        }

                        this.isProzent = readEx.GetBoolean("AufschlagInProzent");
                    }
                    else
                        throw new ZephirRecordNotFoundException(Sprachtools.Translate("Dieser Datensatz existiert nicht. GlobaleWerte: ID={0}", this.globalerWertID));
                }

                // The number object is rebuilt from the stored number with the same per-option
                // scope as in the new-value constructor, and nummer takes the number it reports.
                this.lNummer = new LaufendeNummer(this.dbConn, true, "globalewerte", "aNummer", "OptionenID=" + this.globaleOptionID,
                    this.nummer);
                this.nummer = this.lNummer.Nummer;
            }
            catch (InvalidOperationException ex)
            {
                // Removes the first list entry with the same ID, then rethrows with the original
                // exception wrapped in a general Exception.
                this.globaleOption.OptionsWerte.Remove(this);
                throw new Exception(Sprachtools.Translate("Der zu ladende Optionswert gehört nicht zur angegebenen Option."), ex);
            }
        }

        /// <summary>
        /// Speichert das Bild
        /// </summary>
        /// <param name="Data">Das Bild, null zum Löschen</param>
        private void SaveBild(byte[] Data)
        {
            // Tests this.bild rather than Data; Save passes this.bild, so both refer to the same
            // array.
            if (this.bild == null)
            {
                this.dbConn.DeleteRow("optionswerticon", "OptionswertIconID=" + this.globalerWertID);
            }
            else
            {
                // Stores the bytes in column blobIcon of the optionswerticon row that has this
                // value's ID.
                this.dbConn.WriteBlob("optionswerticon", "blobIcon", "OptionsWertIconID", this.globalerWertID, Data);
            }
        }

        /// <summary>
        /// Lädt das Bild aus der Datenbank
        /// </summary>
        /// <returns>Gibt das Bild als Byte-Array zurück bzw. null, wenn nicht vorhanden</returns>
        private byte[] LoadBild()
        {
            return this.dbConn.ReadBlob("optionswerticon", "blobIcon", "OptionsWertIconID", this.globalerWertID);
		}

		/// <summary>
		/// Verwirft alle seit dem letztem Speichern durchgeführten Änderungen.
		/// </summary>
		public void Discard()
		{
			// A value that was never saved has its inserted row deleted. Otherwise the fields are
			// reloaded and the cached follow-up option and image are dropped, so they load again
			// on next access.
			if(this.isnew)
				this.Delete();
			else
			{
				this.Load();
				this.folgeOption = null;
				this.bild = null;
				this.image = null;
				this.bildGesetzt = false;
			}

			this.modified = false;
		}

		/// <summary>
		/// Speichert den Wert
		/// </summary>
		public void Save()
        {

            // The option ID comes from the owning object, and a follow-up ID of 0 is written as
            // NULL. The image is written afterwards only if ImageData was assigned since loading
            // or the last Discard.
            this.dbConn.UpdateValues("globalewerte", "WerteID=" + this.globalerWertID,
                new Parameter("optionenid", this.globaleOption.ID),
                new Parameter("aWert", this.bezeichnung),
                new Parameter("aBeschreibung", this.beschreibung),
                new Parameter("FolgeOptionenID", this.folgeOptionID == 0 ? null : this.folgeOptionID),
                new Parameter("aKuerzel", this.addOn), new Parameter("aNummer", this.lNummer.Nummer),
                new Parameter("fpPL1", this.PL[0]), new Parameter("fpPL2", this.PL[1]), new Parameter("fpPL3", this.PL[2]),
                new Parameter("fpPL4", this.PL[3]), new Parameter("fpPL5", this.PL[4]), new Parameter("fpPL6", this.PL[5]),
                new Parameter("AufschlagInProzent", IsProzent));

            // Bild speichern
            if (this.bildGesetzt)
                this.SaveBild(this.bild);

            // From here on, Discard reloads the row instead of deleting it.
            this.isnew = false;
            this.modified = false;
        }

        /// <summary>
        /// Setzt den Datensatz in den modifizierten Zustand.
        /// </summary>
        public void SetModified()
        {
            this.modified = true;
        }

        /// <summary>
        /// Gibt die String-Repräsentation der Option zurück.
        /// </summary>
        public override string ToString()
        {
            return this.bezeichnung;
        }
		#endregion //Methoden
	}		
}
