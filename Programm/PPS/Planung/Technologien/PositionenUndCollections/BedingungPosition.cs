using System;

#pragma warning disable 1591

namespace PPS.Planung.Technologien.PositionenUndCollections
{
	/// <summary>
	/// One timing condition between routing steps, backed by a ZephirDataRow; the column names keep
	/// the spelling "Bedienung" while the class uses "Bedingung".
	/// </summary>
	public class BedingungPosition
	{
		private int id;
		private int positionID;
		private int posNr;
		private decimal bedWertProzent;
		private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit bedWert;
		private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit übergabemenge;
        private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit maxTransport;
		private BedingungsTyp bedTyp;
		private string bezeichnung;
		private DatabaseLibrary.ZephirDataRow zdr;
		private int aktPositionID;
		WindowsControlLibrary.Benutzerverwaltung.User user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		DatabaseLibrary.DbConnection dbConn = DatabaseLibrary.DbConnection.Current;

		/// <summary>
		/// Konstruktor zum Anlegen einer neuen DatarRow
		/// </summary>
		public BedingungPosition()
		{
		}

		/// <summary>
		/// Konstruktor zum Einlesen aus der Datenbank
		/// </summary>
		/// <param name="row">DataRow aus den DBObjects</param>
		public BedingungPosition( DatabaseLibrary.ZephirDataRow row )
		{
			zdr = row;
			// Registers this object in the row's object slot so the row can lead back to its
			// wrapper; the copy constructor does the same.
			zdr[zdr.ObjektIndex] = this;
			ID = row.GetInt32("TPBedienungID");
			PositionID = row.GetInt32("PositionID");
			AktPositionID = row.GetNullsafeInt("AktPositionID", 0);
			// GetByID returns null for an unknown type ID, and WriteData would then fail on
			// BedingungsTyp.ID.
			BedingungsTyp = BedingungsTyp.GetByID(row.GetInt32("eBedienungsTyp"));
			PosNummer = row.GetInt32("PosNummer");
			Bezeichnung = row.GetString("Bezeichnung");
			// A null condition value in the database loads as zero percent.
			BedingungswertProzent = row.GetNullsafeDecimal("BedienungWert");
			// A unit ID of 0 or null means no transfer quantity, and the property stays null; the
			// amount is read only when a unit exists.
			if( row.GetNullsafeInt("UebergabeMengeWE", 0) != 0 )
				Übergabemenge = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(row.GetDecimal("UebergabeMenge"), WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(row.GetNullsafeInt("UebergabeMengeWE", 0)));
			// Same rule as the transfer quantity: without a unit ID, MaxTransport stays null.
			if( row.GetNullsafeInt("MaxTransportWE", 0) != 0 )
				MaxTransport = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(row.GetDecimal("MaxTransport"), WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(row.GetNullsafeInt("MaxTransportWE", 0)));
		}

		/// <summary>
		/// Konstruktor um eine gefundene Bedingung in einer Liste zu einer neuen Position zu kopieren
		/// </summary>
		/// <param name="bedPos">Die gefundene Bedingung</param>
		/// <param name="bdColl">Zuordnungsliste</param>
		/// <param name="techPosID">Die neue TechnologiePositionID</param>
		public BedingungPosition(BedingungPosition bedPos, BedingungCollection bdColl , int techPosID )
		{
			// The copy gets a new row in the collection's table, so the source condition and its
			// row are left untouched.
			zdr = bdColl.Table.AddDataRow();
			zdr[zdr.ObjektIndex] = this;
			PositionID = techPosID;
			BedingungsTyp = bedPos.BedingungsTyp;
			PosNummer = bedPos.PosNummer;
			Bezeichnung = bedPos.Bezeichnung;
			// AktPositionID starts equal to the new step, so the copied row is tied to the new
			// step from the start.
			AktPositionID = techPosID;
			BedingungswertProzent = bedPos.BedingungswertProzent;
			// The unit values are shared by reference with the source condition, not cloned.
			Übergabemenge = bedPos.Übergabemenge;
			MaxTransport = bedPos.MaxTransport;

			zdr["PositionID"] = PositionID; 
			zdr["PosNummer"] = PosNummer; 
			zdr["Bezeichnung"] = Bezeichnung; 
			zdr["eBedienungstyp"] = BedingungsTyp.ID; 
			zdr["AktPositionID"] = techPosID; 
			// Columns are written by hand here because WriteData would write AktPositionID, which
			// is still unset before this point.
			zdr["BedienungWert"] = this.BedingungswertProzent;
			if( Übergabemenge != null )
			{
				zdr["UebergabeMenge"] = Übergabemenge.Wert;
				zdr["UebergabeMengeWE"] = Übergabemenge.AktEinheit.ID;
			}
			if( MaxTransport != null )
			{
				zdr["MaxTransport"] = MaxTransport.Wert;
				zdr["MaxTransportWE"] = MaxTransport.AktEinheit.ID;
			}
			// Update must run before the ID is read, because the key column TPBedienungID only
			// gets its value when the row is stored.
			bdColl.Table.Update();
			ID = zdr.GetInt32("TPBedienungID");
		}

		/// <summary>Die alte PositionsID um die Zuordnung verändern zu können. !Nur in Methode "Save()" verwenden!</summary>
		public int AktPositionID
		{
			get{ return aktPositionID; }
			set{ aktPositionID = value; }
		}
		/// <summary>ID der gegebenenfalls gerade neu angelegten Position</summary>
		public int PositionID
		{
			get{ return positionID;}
			set{ positionID = value;}
		}
		/// <summary>Datenbank-ID der Bedienung</summary>
		public int ID
		{
			get{return id;}
			set{id=value;}
		}
		/// <summary>Die Prozentangabe der Bedienung</summary>
		public decimal BedingungswertProzent
		{
			get{return bedWertProzent;}
			set{bedWertProzent = value;}
		}
		/// <summary>Die Mengenangabe einer Bedienung</summary>
		public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit BedWert
		{
			get{return bedWert;}
			set{bedWert=value;}
		}
		/// <summary>Angabe der Übergabemenge an die Kostenstelle</summary>
		public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Übergabemenge
		{
			get{return übergabemenge;}
			set{übergabemenge = value;}
		}
		/// <summary>Maximale Transportmenge</summary>
		public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit MaxTransport
		{
			get{return maxTransport;}
			set{maxTransport=value;}
		}
		/// <summary>Die Art der Bedingung</summary>
		public BedingungsTyp BedingungsTyp
		{
			get{return bedTyp;}
			set{bedTyp=value;}
		}
		/// <summary>Die Position der Zuordnung</summary>
		public int PosNummer
		{
			get{return posNr;}
			set{posNr=value;}
		}
		/// <summary>Ein weiterer Bezeichnungstext für die einzelne Position</summary>
		public string Bezeichnung
		{
			get{return bezeichnung;}
			set{bezeichnung=value;}
		}
		/// <summary>Rückgabe DataRow zum bearbeiten vor dem Speichern</summary>
		public DatabaseLibrary.ZephirDataRow Row
		{
			get{return zdr;}
			set{zdr=value;}
		}

		/// <summary>
		/// Schreibt die geänderten Daten in die DataRow
		/// </summary>
		public void WriteData()
		{
			// Fills the row only; nothing is stored until the owning table is updated.
			zdr["PositionID"] = PositionID; 
			zdr["PosNummer"] = PosNummer; 
			zdr["Bezeichnung"] = Bezeichnung; 
			zdr["eBedienungstyp"] = BedingungsTyp.ID; 
			zdr["AktPositionID"] = AktPositionID; 
			zdr["BedienungWert"] = this.BedingungswertProzent;
			// A null quantity leaves the old column values in the row, so clearing a quantity does
			// not clear it in the database.
			if( Übergabemenge != null )
			{
				zdr["UebergabeMenge"] = Übergabemenge.Wert;
				zdr["UebergabeMengeWE"] = Übergabemenge.AktEinheit.ID;
			}
			if( MaxTransport != null )
			{
				zdr["MaxTransport"] = MaxTransport.Wert;
				zdr["MaxTransportWE"] = MaxTransport.AktEinheit.ID;
			}
		}

        /// <summary>
        /// Änderung der Zuordnung in der Datenbank speichern
        /// </summary>
        public void SaveUpdateZuordnung()
        {
            // Writes straight to the table without going through the DataRow, so the row in memory
            // does not show this change; the IDs are ints, so the concatenated SQL holds only
            // numbers.
            try
            {
                DatabaseLibrary.DbConnection.Current.nonquery("update techPositionBedienung set AktPositionID =" + AktPositionID.ToString() + ", PositionID= " + PositionID.ToString() + " where TPBedienungID =" + ID.ToString());
            }
            catch( Exception )
            {
                throw;
            }
        }
	}

	/// <summary>
	/// Für die Dropdownliste zur Auswahl eines Bedingungstypes
	/// Ändert man die Werte, muss dies auch in der Datenbank geschehen
	/// </summary>
	public class BedingungsTyp : WindowsControlLibrary.Base.EnumWrapper
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="val"></param>
		/// <param name="bez"></param>
		private BedingungsTyp(int val , string bez) : base(val, bez)
		{}

		/// <summary>
		/// Holt die Liste der zur Verfügung stehenden BedingungsTypen
		/// </summary>
		/// <returns>Die Liste</returns>
		public static new BedingungsTyp[] GetValues()
		{
			// The values come from the public static fields below; their numbers must match the
			// eBedienungsTyp values stored in the database.
			return (BedingungsTyp[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(BedingungsTyp));
		}

		/// <summary>
		/// Holt einen BedingungsTyp anhand seiner ID.
		/// </summary>
		/// <param name="val">ID des gewünschten BedingungsTyp.</param>
		/// <returns>Der BedingungsTyp oder null wenn die ID unbekannt ist.</returns>
		public static BedingungsTyp GetByID(int val)
		{
			return (BedingungsTyp)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(BedingungsTyp), val);
		}
		
		/// <summary>
		/// Entspricht in der Datenbank = 1
		/// </summary>
		public static BedingungsTyp Gleichzeitig = new BedingungsTyp(1 , WindowsControlLibrary.Globalization.Sprachtools.Translate("gleichzeitig"));
		/// <summary>
		/// Entspricht in der Datenbank = 2
		/// </summary>
		public static BedingungsTyp ProzentFertig = new BedingungsTyp(2 , WindowsControlLibrary.Globalization.Sprachtools.Translate(" % fertig"));
	}
}
