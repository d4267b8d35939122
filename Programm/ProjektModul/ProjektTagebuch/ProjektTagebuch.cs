/*
 * Represents one diary entry of a project, stored in ProjektTagebuchEintrag, with its name, RTF
 * description, date, entry type and user. An instance is created for a project and connection,
 * filled through Load or through its properties, and written by Save. Save inserts the entry when
 * IsNew is set and otherwise updates it by project and entry ID. The Delete overloads remove
 * either one entry or all entries of the project. The static copy method duplicates all entries of
 * one project into another.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace ProjektModul.ProjektTagebuch
{
	/// <summary>
	/// The isNew and modified flags are set by callers and cleared by Load and Save. The class
	/// itself never sets IsNew to true, so callers must set it before saving a new entry.
	/// </summary>
	public class ProjektTagebuch:IDatensatz,IDatabaseRow
	{
		public Projekt zugehörigesProjekt;
		DbConnection dbConn;
		ZephirDate dateEintrag;
		string beschreibung=string.Empty;
		bool isNew;
		bool modified;
		string name=string.Empty;

		public int projektTagebuchEintragID;

		int tagebuchEintragTypID;
		int userID;



		public ProjektTagebuch(Projekt Projekt,DbConnection DBConn)
		{
			//Projekttagebuch zu einem bestimmten Projekt
			zugehörigesProjekt=Projekt;
			dbConn=DBConn;
			// The author of a new entry defaults to the logged-in user.
			userID=User.Current.ID;
		}

		#region Dateneigenschaften
		public ZephirDate DateEintrag
		{
			get
			{return dateEintrag;}
			set
			{dateEintrag=value;		}
		}
		public bool IsNew
		{
			get
			{return isNew;}
			set
			{isNew=value;		}
		}
		public bool Modified
		{
			get
			{return modified;}
			set
			{modified=value;	}
		}
		public int ID
		{
			get
			{return this.projektTagebuchEintragID;}
		}
		public int TagebuchEintragTypID
		{
			get
			{return tagebuchEintragTypID;}
			set
			{tagebuchEintragTypID=value;		}
		}
		public int UserID
		{
			get
			{return userID;}
			set
			{userID=value;	}
		}

		// RTF-Texte
		public string Beschreibung
		{
			// The text is converted to RTF when read and when written, so plain text given to the
			// setter is stored as RTF.
			get
			{
				return RichTextConverter.ConvertToRtfIfNot(beschreibung);
			}
			set
			{
				beschreibung=RichTextConverter.ConvertToRtfIfNot(value);
			}
		}
		//string
		public string Name
		{
			get
			{return name;	}
			set
			{name=value;	}
		}

        #endregion



		/// <summary>
		/// Removes every diary entry of the project, not just this one.
		/// </summary>
		public void Delete()
		{
			//wenn es sich um einen Neueintrag handelt, passiert nichts
			if(zugehörigesProjekt.Nummer=="") return;

			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteMultipleRows("ProjektTagebuchEintrag","ProjektID = "+this.zugehörigesProjekt.ID);
				this.modified=false;
				this.isNew=false;
				dbConn.Commit_OBSOLETE();
			}
			catch
			{
				dbConn.Rollback_OBSOLETE();
				// Any failure is rolled back and replaced by a generic translated message. The
				// original exception is not kept.
				throw new Exception(Sprachtools.Translate("Beim Löschen des Tagebuchs ist ein Fehler aufgetreten."));
			}
		}

		/// <summary>
		/// Removes only the entry with the given ID, whichever project it belongs to.
		/// </summary>
		public void Delete(int ID)
		{
			//wenn es sich um einen Neueintrag handelt, passiert nichts
			if(zugehörigesProjekt.Nummer=="") return;

			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteRow("ProjektTagebuchEintrag","ProjektTagebuchEintragID = "+ID.ToString());
				dbConn.Commit_OBSOLETE();
			}
			catch
			{
				dbConn.Rollback_OBSOLETE();
				throw new Exception(Sprachtools.Translate("Beim Löschen des Tagebuchs ist ein Fehler aufgetreten."));
			}
		}

		/// <summary>
		/// The row must match both the ID and this object's project. If several rows match, the
		/// last one wins. If none match, the fields stay as they were, but the flags are still
		/// reset.
		/// </summary>
		public void Load(int ID)
		{
			//Lädt eine Tagebucheintrag von einer bestimmten ID

			IDataReaderEx reader=dbConn.getResultReaderEx("Select * from ProjektTagebuchEintrag where ProjektTagebuchEintragID= "+ID.ToString() +
				" and ProjektID= "+this.zugehörigesProjekt.ID.ToString());

			try
			{
				while(reader.Read())
				{
					this.projektTagebuchEintragID=reader.GetNullsafeInt("ProjektTagebuchEintragID",0);
					this.name=reader.GetNullsafeString("aName");
					// Assigned through the property so that the RTF conversion applies.
					this.Beschreibung=reader.GetNullsafeString("aBeschreibung");
					this.dateEintrag=(ZephirDate)reader.GetDateTime("dateDatum");
					this.tagebuchEintragTypID=reader.GetNullsafeInt("ProjektTagebuchEintragTypID",0);
					this.userID=reader.GetNullsafeInt("UserID",0);
				}
			}
			finally {reader?.Dispose();}

			this.isNew=false;
			this.modified=false;
		}

		public void Discard()
		{
			//änderungen verwerfen
			modified=false;
		}

		/// <summary>
		/// A locked project blocks saving before any transaction starts.
		/// </summary>
		public void Save()
		{
			if(this.zugehörigesProjekt.Sperre) throw new Exception(Sprachtools.Translate("Der Inhalt des Tagebuchs kann nicht verändert werden, da das zugehörige Projekt gesperrt ist."));

			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				string id="";

				if (isNew)
				{
					// InsertValues_ID returns the new key, which becomes the entry's ID for later
					// updates and deletes.
					this.projektTagebuchEintragID=dbConn.InsertValues_ID("ProjektTagebuchEintrag",
						new Parameter("ProjektID",this.zugehörigesProjekt.ID),
						new Parameter("aName",this.Name),
						new Parameter("aBeschreibung",this.Beschreibung),
						new Parameter("dateDatum",this.DateEintrag),
						new Parameter("ProjektTagebuchEintragTypID",this.TagebuchEintragTypID),
						new Parameter("UserID",this.UserID));
				}
				else
				{
					// The update is keyed by both project and entry ID, so an ID belonging to
					// another project changes nothing.
					id="ProjektID = "+this.zugehörigesProjekt.ID.ToString() +" and ProjektTagebuchEintragID = "+this.projektTagebuchEintragID.ToString();

					dbConn.UpdateValues("ProjektTagebuchEintrag",id,
						new Parameter("aName",this.Name),
						new Parameter("aBeschreibung",this.Beschreibung),
						new Parameter("dateDatum",this.DateEintrag),
						new Parameter("ProjektTagebuchEintragTypID",this.TagebuchEintragTypID),
						new Parameter("UserID",this.UserID));
				}
					
				// The flags are reset before the commit. If the commit fails, they stay reset even
				// though the catch block reports an error.
				isNew=false;
				modified=false;
				
				dbConn.Commit_OBSOLETE();
			}
			catch
			{
				dbConn.Rollback_OBSOLETE();
				throw new Exception(Sprachtools.Translate("Es ist ein Fehler beim Speichervorgang aufgetreten"));
			}
		}

		/// <summary>
		/// Sets only the flag. Nothing is written until Save.
		/// </summary>
		public void SetModified()
		{
			//Das Projekttagebuch wurde geändert
			modified=true;
		}

		/// <summary>
		/// Inserts a copy of each entry under ProjektIDNeu, with a new key assigned by the
		/// database. This runs outside a transaction, and a failure partway leaves the entries
		/// copied so far in place. Descriptions are copied as stored, without RTF conversion.
		/// </summary>
		public static void Projekttagebücherkopieren(int ProjektIDAlt,int ProjektIDNeu) //Kopieren der Tagebucheinträge bei Kopieren eines Projektes
		{
			using (DatabaseLibrary.IDataReaderEx x=DbConnection.Current.getResultReaderEx("Select * from ProjektTagebuchEintrag where  ProjektID= "+ProjektIDAlt.ToString()))
			{

				while (x.Read()==true)
				{
					DbConnection.Current.InsertValues("ProjektTagebuchEintrag",
						new Parameter("ProjektID",ProjektIDNeu),
						new Parameter("aName",x.GetNullsafeString("aName")),
						new Parameter("aBeschreibung",x.GetNullsafeString("aBeschreibung")),
						new Parameter("dateDatum",x.GetDateTime("dateDatum")),
						new Parameter("ProjektTagebuchEintragTypID",x.GetNullsafeInt("ProjektTagebuchEintragTypID",0)),
						new Parameter("UserID",x.GetNullsafeInt("UserID",0)));
				}
			}
		}
	}
}
