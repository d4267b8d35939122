/*
 * Loads planning resources for a date range: workplaces, employees, temporary workers, labour
 * resources (Arbeitskraft) and machines. Init must run first: it checks the shift caches, cuts the
 * range to whole days, loads the holidays and creates the keyed dictionary that Inited,
 * GetRessource and RemoveRessource depend on. LoadRessourcen builds a SQL query for the requested
 * type and left-joins the shift-plan assignments that overlap the range. It then walks the rows in
 * ID order and folds consecutive rows into one resource and its assignments. Absences for the
 * range are attached per resource, and each resource then initialises its planning days.
 */
namespace Mgmt.EinsatzPlanung
{
	using DatabaseLibrary;
	using DatabaseLibrary.JSON;
	using DatabaseLibrary.Tools;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Text;
	using WindowsControlLibrary.Base;
	using WindowsControlLibrary.Benutzerverwaltung;
	using WindowsControlLibrary.Misc;
	using PersonalModul;
	using PersonalModul.PersonalEinrichtung;
	using Mgmt.Kalender;

	public class EinsatzplanungListe
	{
		/// <summary>
		/// Comes from User.Current in the constructor and stays null when no user was logged in at
		/// construction.
		/// </summary>
		private readonly User user;
		/// <summary>
		/// Null when user is null, so every query in LoadRessourcen and GetUnterwerkbereichIDs then
		/// throws a NullReferenceException.
		/// </summary>
		private DbConnection dbConn
		{
			get
			{
				return user?.Datenbankverbindung;
			}
		}

		/// <summary>
		/// Without a current user the constructor returns early, leaving user, the database
		/// connection and PersonalEinrichtung null.
		/// </summary>
		public EinsatzplanungListe()
		{
			if (User.Current == null)
			{
				return;
			}

			user = User.Current;
			PersonalEinrichtung = PersonalEinrichtung.GetPersonalEinrichtung();
		}

		public DateTime StartDatum
		{
			get;
			private set;
		}

		public DateTime EndeDatum
		{
			get;
			private set;
		}

		/// <summary>
		/// Holidays between StartDatum and EndeDatum, set by Init; null until Init runs.
		/// </summary>
		public Dictionary<DateTime, string> Feiertage
		{
			get;
			private set;
		}

		/// <summary>
		/// Keyed by the pair of resource type and ID, so the same number can be used by different
		/// types. It is created empty by Init and is null before that.
		/// </summary>
		public Dictionary<(RessourceTyp RessourceTyp, int RessourceID), EinsatzplanungRessource> EinsatzplanungRessourcen
		{
			get;
			private set;
		}

		/// <summary>
		/// Only Init assigns the dictionary, so this is true once Init has been called.
		/// </summary>
		public bool Inited
		{
			get
			{
				return EinsatzplanungRessourcen != null;
			}
		}

		public PersonalEinrichtung PersonalEinrichtung 
		{ 
			get; 
		}

		/// <summary>
		/// When true, every query joins bereiche and returns BereichBezeichnung, which fills
		/// RessourceBereichBezeichnung. When false that property stays null.
		/// </summary>
		public bool LoadRessourceBereich
		{
			get;
			set;
		}

		/// <summary>
		/// A second call replaces the dictionary with an empty one and drops all resources held so
		/// far.
		/// </summary>
		public void Init(DateTime StartDatum, DateTime EndeDatum)
		{
			using ( Measure.UsingSpan( nameof( EinsatzplanungListe ) + "." + nameof( Init ) ) )
			{
				// The cache checks run before any load for the new range, so later
				// Schichtplan.Cache.Get calls in LoadRessourcen read the cache after the check.
				Schicht.Cache.ResetCacheIfRequired();
				Schichtplan.Cache.ResetCacheIfRequired();

				// The time of day is dropped, so a start given as 14:30 on some day becomes
				// midnight of that day. This keeps the SQL date comparisons day-based.
				this.StartDatum = StartDatum.Date;
				this.EndeDatum = EndeDatum.Date;

				Feiertage = FeiertagTools.GetGültigeFeiertage( this.StartDatum, this.EndeDatum );
				EinsatzplanungRessourcen = new Dictionary<(RessourceTyp RessourceTyp, int RessourceID), EinsatzplanungRessource>();
			}
		}

		/// <summary>
		/// Needs Init first, because a null dictionary throws. On a miss with loading enabled, one
		/// resource is queried by ID. SingleOrDefault gives null when the query finds nothing and
		/// throws if it finds more than one. The loaded resource is returned but is not stored in
		/// the dictionary here.
		/// </summary>
		public EinsatzplanungRessource GetRessource(RessourceTyp RessourceTyp, int RessourceID, bool LoadWennNichtVerfügbar)
		{
			EinsatzplanungRessource Ressource;

			if (!EinsatzplanungRessourcen.TryGetValue((RessourceTyp, RessourceID), out Ressource))
			{
				if ( LoadWennNichtVerfügbar )
				{
					Ressource = LoadRessourcen(RessourceTyp, RessourceID).SingleOrDefault();
				}
			}

			return Ressource;
		}

		/// <summary>
		/// Returns false when no entry exists for that type and ID.
		/// </summary>
		public bool RemoveRessource(RessourceTyp RessourceTyp, int RessourceID)
		{
			return EinsatzplanungRessourcen.Remove((RessourceTyp, RessourceID));
		}

		/// <summary>
		/// RessourceID null loads all resources of the type, and WerkbereichID 0 means no area
		/// filter. MaschineStrukturID applies only to machines. NurAktivesPersonal has no effect
		/// for workplaces and machines. The range comes from StartDatum and EndeDatum, so Init must
		/// have run.
		/// </summary>
		public List<EinsatzplanungRessource> LoadRessourcen(RessourceTyp RessourceTyp, int? RessourceID = null, string Search = null,
															int MaschineStrukturID = 0, int WerkbereichID = 0, bool NurAktivesPersonal = false)
		{
			Measure.UsingSpan( nameof( EinsatzplanungListe ) + "." + "AddRessourcen"
							, () => $"{nameof( RessourceTyp )}: {RessourceTyp}, {nameof( RessourceID )}: {RessourceID}" );

			// The sub-area list is built only when an area filter is requested, because it costs
			// two extra queries.
			string UnterWerkbereichIDList = WerkbereichID == 0 ? string.Empty : GetUnterwerkbereichIDs( WerkbereichID );

			// Keeps only the assignments whose validity overlaps the range: either open-ended or
			// ending on or after the start, and starting on or before the end. For a range from
			// day 1 to day 31, an assignment from day -10 to day 5 is kept, while one starting on
			// day 32 is dropped.
			string filter_gültige_Zuordnung = "( "
											+ 	"SELECT * FROM schichtplanZuordnung " +

												$"WHERE (" +
												$"schichtplanZuordnung.dateGueltigBis IS NULL OR " +
												$"schichtplanZuordnung.dateGueltigBis >= {DbTools.DateToDBValue( StartDatum.Date )}" +
												$") " +
												$"AND schichtplanZuordnung.dateGueltigVon <= {DbTools.DateToDBValue( EndeDatum.Date )}"

											+ ") schichtplanZuordnung";

			string sql;
			
			// Every branch selects the same column aliases, so the reader loop below can treat all
			// types alike. Types that are not persons return NULL for ePersonalTable, PersonalID
			// and the entry and exit dates.
			if (RessourceTyp == RessourceTyp.Arbeitsplatz)
			{
				StringBuilder sb = new StringBuilder();

				// Workplaces link to assignments directly through ArbeitsplatzID. The other types
				// link through their SchichtModellSetID matching the assignment's
				// SchichtplanSetID.
				sb	.Append( "SELECT " ).Append( "Arbeitsplaetze.ArbeitsplatzID as ID, " ).Append( "Arbeitsplaetze.Nummer, " ).Append( "Arbeitsplaetze.aBezeichnung as Bezeichnung, " )
					.Append( "NULL as ePersonalTable, " ).Append( "NULL as PersonalID, " ).Append( "NULL as Eintrittsdatum, " ).Append( "NULL as Austrittsdatum, " )
					.Append( "schichtplanZuordnung.dateGueltigVon, " ).Append( "schichtplanZuordnung.dateGueltigBis, " ).Append( "schichtplanZuordnung.SchichtplanID, " )
					.Append( "schichtplanZuordnung.SchichtplanSetID, " ).Append( "schichtplanZuordnung.UrlaubstagMinuten, " )
					.Append( "schichtplanZuordnung.SchichtplanZuordnungID, " ).Append( "schichtplanZuordnung.AnfangsWochennummer " )
					.Append( LoadRessourceBereich ? ",bereiche.aBez AS BereichBezeichnung" : "" )
					.Append( " FROM Arbeitsplaetze " ).Append( " LEFT JOIN " + filter_gültige_Zuordnung ).Append( " ON Arbeitsplaetze.ArbeitsplatzID = schichtplanZuordnung.ArbeitsplatzID " );

				// The bereiche join is needed both for the area filter and for the area name
				// column.
				if (WerkbereichID != 0 ||
					LoadRessourceBereich)
				{
					sb.Append(" LEFT JOIN bereiche ON arbeitsplaetze.BereicheID = bereiche.BereicheID ");
				}

				// Each condition added below ends in AND. The condition from SucheToolkit,
				// appended last, completes the WHERE expression.
				sb.Append(" WHERE 1=1 AND ");

				if (WerkbereichID != 0)
				{
					sb.Append(" bereiche.werkbereichid IN ").Append(UnterWerkbereichIDList).Append(" AND ");
				}

				if (RessourceID != null)
				{
					sb.Append(" Arbeitsplaetze.ArbeitsplatzID = " + RessourceID.Value + " AND ");
				}

				sql = sb.ToString() + SucheToolkit.GetSuchString(new string[] { "Arbeitsplaetze.aBezeichnung" }, Search) + GetOrderBy( "ID" );
			}
			else if (RessourceTyp == RessourceTyp.Mitarbeiter)
			{
				var sb = new StringBuilder();

				sb
					.Append("SELECT ").Append("Personal.PersID as ID, ")
					.Append("CONCAT(Personal.avname,' ',Personal.aname) as Bezeichnung, ").Append("CONCAT('P',Personal.Nummer) as Nummer, ")
					.Append($"{PersonalTable.Mitarbeiter.ID} as ePersonalTable, ")
					.Append("Personal.PersID as PersonalID, ")
					.Append("dateEintritt as Eintrittsdatum, ").Append("dateAustritt as Austrittsdatum, ")
					.Append("schichtplanZuordnung.SchichtplanID, ")
					.Append("schichtplanZuordnung.SchichtplanSetID, ")
					.Append("schichtplanZuordnung.UrlaubstagMinuten, ")
					.Append("schichtplanZuordnung.SchichtplanZuordnungID, ")
					.Append("schichtplanZuordnung.dateGueltigVon, ")
					.Append("schichtplanZuordnung.dateGueltigBis, ")
					.Append("schichtplanZuordnung.AnfangsWochennummer ")
					.Append(LoadRessourceBereich ? ",bereiche.aBez AS BereichBezeichnung" : "")
					.Append(" FROM Personal ")
					.Append(" LEFT JOIN " + filter_gültige_Zuordnung + " ON Personal.SchichtModellSetID = schichtplanZuordnung.SchichtplanSetID ");

				if (WerkbereichID != 0 ||
					LoadRessourceBereich)
				{
					sb.Append($" LEFT JOIN bereiche ON Personal.BereichID = bereiche.BereicheID ");
				}

				// Excludes the person with PersID 1 and all applicants. The active-staff condition
				// is added only when requested.
				sb	.Append(@" WHERE ").Append(" Personal.PersID != 1 AND")
					.Append($" Personal.bBewerber = 0 AND ")
					.Append( NurAktivesPersonal
							? $" Personal.bMitarbeiternochaktiv = 1 AND "
							: "" );

				if (WerkbereichID != 0)
				{
					sb.Append(" bereiche.werkbereichid IN ").Append(UnterWerkbereichIDList).Append(" AND ");
				}

				if (RessourceID != null)
				{
					sb.Append(" Personal.PersID = " + RessourceID.Value + " AND ");
				}

				sql = sb.ToString() + SucheToolkit.GetSuchString(new[] { "aVName", "aName" }, Search) + GetOrderBy( "ID" );
			}
			else if (RessourceTyp == RessourceTyp.Leiharbeiter)
			{
				var sb = new StringBuilder();

				sb
					.Append("SELECT ").Append("leiharbeiter.LeihArbID as ID, ")
					.Append("CONCAT(leiharbeiter.aVName,' ',leiharbeiter.aName) as Bezeichnung, ").Append("CONCAT('L',leiharbeiter.Nummer) as Nummer, ")
					.Append($"{ PersonalTable.Leiharbeiter.ID } as ePersonalTable, ")
					.Append("leiharbeiter.LeihArbID as PersonalID, ")
					.Append("dateEintritt as Eintrittsdatum, ").Append("dateAustritt as Austrittsdatum, ")
					.Append("schichtplanZuordnung.SchichtplanID, ")
					.Append("schichtplanZuordnung.SchichtplanSetID, ")
					.Append("schichtplanZuordnung.UrlaubstagMinuten, ")
					.Append("schichtplanZuordnung.SchichtplanZuordnungID, ")
					.Append("schichtplanZuordnung.dateGueltigVon, ")
					.Append("schichtplanZuordnung.dateGueltigBis, ")
					.Append("schichtplanZuordnung.AnfangsWochennummer ")
					.Append(LoadRessourceBereich ? ",bereiche.aBez AS BereichBezeichnung" : "")
					.Append(" FROM leiharbeiter ")
					.Append(" LEFT JOIN " + filter_gültige_Zuordnung + " ON leiharbeiter.SchichtModellSetID = schichtplanZuordnung.SchichtplanSetID ");

				if (WerkbereichID != 0 ||
					LoadRessourceBereich)
				{
					sb.Append($" LEFT JOIN bereiche ON leiharbeiter.BereichID = bereiche.BereicheID ");
				}

				// Temporary workers have no applicant flag, so only ID 1 is excluded before the
				// optional active filter.
				sb	.Append($" WHERE ").Append(" leiharbeiter.LeihArbID != 1 AND");

				if (NurAktivesPersonal)
				{
					sb.Append(" leiharbeiter.bNochaktiv = 1 AND ");
				}

				if (WerkbereichID != 0)
				{
					sb.Append(" bereiche.werkbereichid IN ").Append(UnterWerkbereichIDList).Append(" AND ");
				}

				if (RessourceID != null)
				{
					sb.Append(" leiharbeiter.LeihArbID = " + RessourceID.Value + " AND ");
				}

				sql = sb.ToString() + SucheToolkit.GetSuchString(new[] { "aVName", "aName" }, Search) + GetOrderBy( "ID" );
			}
			else if (RessourceTyp == RessourceTyp.Arbeitskraft)
			{
				// For labour resources the ID is RessourcenHeaderID, not the person ID. The area
				// name and Werkbereichid columns are added only when LoadRessourceBereich is set.
				sql = " SELECT pl.RessourcenHeaderID as ID, pl.Bezeichnung, pl.Nummer, pl.ePersonalTable, pl.PersonalID, pl.dateEintritt as Eintrittsdatum, pl.dateAustritt as Austrittsdatum, schichtplanZuordnung.SchichtplanID, schichtplanZuordnung.SchichtplanSetID, schichtplanZuordnung.UrlaubstagMinuten, schichtplanZuordnung.SchichtplanZuordnungID, schichtplanZuordnung.dateGueltigVon, schichtplanZuordnung.dateGueltigBis, schichtplanZuordnung.AnfangsWochennummer "
					+ (LoadRessourceBereich ? ",bereiche.aBez AS BereichBezeichnung" : "") + (LoadRessourceBereich ? ",werkbereich.Werkbereichid" : "");

				// Builds a derived table pl: the employees linked through arbeitskraft, combined
				// by UNION with the temporary workers linked the same way. "True" stands in for
				// the active filter when it is off, so each WHERE stays valid. string.Format has
				// no placeholders here and returns the interpolated text unchanged.
				sql += " FROM (" +
					string.Format( $" SELECT personal.PersID as PersonalID, {PersonalTable.Mitarbeiter.ID} as ePersonalTable, CONCAT('P',Nummer) as Nummer, CONCAT(avname,' ',aname) AS Bezeichnung, SchichtModellSetID, RessourcenHeaderID, dateEintritt, dateAustritt"
								 + " FROM personal JOIN arbeitskraft ON arbeitskraft.PersID = personal.PersID "
								 + " WHERE " + (NurAktivesPersonal ? $"Personal.bMitarbeiternochaktiv = 1" : "True")
								 + " AND Personal.bBewerber = 0 UNION" ) +

					string.Format( $" SELECT leiharbeiter.LeihArbID as PersonalID, {PersonalTable.Leiharbeiter.ID} as ePersonalTable, CONCAT('L',Nummer) as Nummer, CONCAT(avname,' ',aname) AS Bezeichnung, SchichtModellSetID, RessourcenHeaderID, dateEintritt, dateAustritt"
								 + " FROM leiharbeiter "
								 + " JOIN arbeitskraft ON arbeitskraft.LeiharbeiterID = leiharbeiter.LeihArbID"
								 + " WHERE " + ( NurAktivesPersonal ? $"leiharbeiter.bNochaktiv = 1" : "True" ) );

				sql +=
						" )" +
					" pl";

				sql += " LEFT JOIN " + filter_gültige_Zuordnung + " ON pl.SchichtModellSetID = schichtplanZuordnung.SchichtplanSetID ";

				// The area is reached through Ressourcenheader and werkbereich, because the pl
				// rows carry no area of their own.
				if (WerkbereichID != 0 ||
					LoadRessourceBereich)
				{
					sql += $"LEFT JOIN Ressourcenheader ON pl.RessourcenHeaderID = Ressourcenheader.RessourcenHeaderID ";
					sql += $"LEFT JOIN werkbereich ON Ressourcenheader.WerkbereichID = werkbereich.werkbereichid ";
					sql += $"LEFT JOIN bereiche ON bereiche.WerkbereichID = werkbereich.werkbereichid ";
				}

				// Unlike the other branches, each condition here is prefixed with AND instead of
				// ending with it.
				sql += " WHERE 1=1 ";

				if (WerkbereichID != 0)
				{
					sql += " AND werkbereich.werkbereichid IN " + UnterWerkbereichIDList;
				}

				if (RessourceID != null)
				{
					sql += " AND pl.RessourcenHeaderID = " + RessourceID.Value;
				}

				sql += " AND " + SucheToolkit.GetSuchString(new string[] { "Bezeichnung" }, Search);

				sql += GetOrderBy( "ID" );
			}
			else if (RessourceTyp == RessourceTyp.Maschine)
			{
				var sb = new StringBuilder();

				sb	.Append( "SELECT " ).Append( "maschine.RessourcenHeaderID as ID, " )
					.Append( "Ressourcenheader.aBezeichnung as Bezeichnung, " ).Append( "Ressourcenheader.aNummer as Nummer, " )
					.Append( "NULL as ePersonalTable, " ).Append( "NULL as PersonalID, " ).Append( "NULL as Eintrittsdatum, " ).Append( "NULL as Austrittsdatum, " )
					.Append( "schichtplanZuordnung.SchichtplanID, " )
					.Append( "schichtplanZuordnung.SchichtplanSetID, " ).Append( "schichtplanZuordnung.UrlaubstagMinuten, " )
					.Append( "schichtplanZuordnung.SchichtplanZuordnungID, " )
					.Append( "schichtplanZuordnung.dateGueltigVon, " ).Append( "schichtplanZuordnung.dateGueltigBis, " ).Append( "schichtplanZuordnung.AnfangsWochennummer " )
					.Append( LoadRessourceBereich ? ",bereiche.aBez AS BereichBezeichnung " : "" )
					.Append( " FROM Maschine " )
					.Append( " LEFT JOIN " + filter_gültige_Zuordnung + " ON Maschine.SchichtModellSetID =  schichtplanZuordnung.SchichtplanSetID " )
					.Append( " LEFT JOIN Ressourcenheader ON Maschine.Ressourcenheaderid = Ressourcenheader.Ressourcenheaderid " );

				if (WerkbereichID != 0 ||
					LoadRessourceBereich)
				{
					sb	.Append( "LEFT JOIN werkbereich ON Ressourcenheader.WerkbereichID = werkbereich.werkbereichid " )
						.Append( "LEFT JOIN bereiche ON bereiche.WerkbereichID = werkbereich.werkbereichid " );
				}

				sb.Append( " WHERE 1=1 AND " );

				if (WerkbereichID != 0)
				{
					sb.Append( "werkbereich.werkbereichid IN " ).Append( UnterWerkbereichIDList ).Append( " AND " );
				}

				if (RessourceID != null)
				{
					sb.Append( " Ressourcenheader.RessourcenHeaderID = " + RessourceID.Value + " AND " );
				}

				// Restricts machines to one UnterTypID, and only when a structure ID is given.
				if (MaschineStrukturID != 0)
				{
					sb.Append( $" Maschine.UnterTypID = {MaschineStrukturID} AND " );
				}

				sql = sb.ToString() + SucheToolkit.GetSuchString(new string[] { "Ressourcenheader.aBezeichnung" }, Search) + GetOrderBy( "ID" );
			}
			else
			{
				// Any type without a branch above is rejected before a query is run.
				throw new InvalidOperationException( "Not handled RessourcenTyp '" + RessourceTyp + "'." );
			}

			// Absences are loaded once for the same type and optional ID over the whole range,
			// then split per resource in the loop.
			List<Abwesenheit> abwesenheiten = Measure.MeasureSpan(
					() => Abwesenheit.LoadAbwesenheiten( RessourceTyp, RessourceID, StartDatum, EndeDatum ),
					"Abwesenheiten"
				);

			List<EinsatzplanungRessource> RessourcenListe = new List<EinsatzplanungRessource>();

			using ( Measure.UsingSpan( "Load" ) )
			using ( IDataReaderEx reader = dbConn.getResultReaderEx( sql ) )
			{
				// Grouping depends on GetOrderBy sorting by ID. The rows (7, assignment A), (7,
				// assignment B), (9, no assignment) give resource 7 with two assignments and
				// resource 9 with none.
				EinsatzplanungRessource aktuelleRessource = null;
				SollSchichtplanZuordnung aktuelleZuordnung = null;

				while ( reader.Read() )
				{
					//Bereich. Nur wenn eine neue Ressource vorliegt
					if ( aktuelleRessource == null
					  || aktuelleRessource.RessourceID != reader.GetInt32( "ID" ) )
					{
						int ressourceID = reader.GetInt32( "ID" );

						// A new resource is made only when the row's ID differs from the previous
						// row's ID. It receives only the absences with a matching RessourceID.
						aktuelleRessource = new EinsatzplanungRessource( this,
																		RessourceTyp,
																		ressourceID,
																		abwesenheiten.Where( w => w.RessourceID == ressourceID ).ToList(),

																		reader.IsDBNull( "ePersonalTable" ) ? null
																											: EnumWrapper.GetByID<PersonalTable>( reader.GetInt32( "ePersonalTable" ) ),
																		reader.GetNullableInt( "PersonalID" ),
																		reader.GetNullableDateTime( "Eintrittsdatum" ),
																		reader.GetNullableDateTime( "Austrittsdatum" ) )
														{
															// Names and area names are read through ZJson with
															// the current user's IsoCode and then trimmed. This
															// uses User.Current, not the stored user.
															RessourceBezeichnung 
																= new ZJson( User.Current.IsoCode, 
																			reader.GetNullsafeString("Bezeichnung") )
																					.GetString()
																					.Trim(),
															RessourceNummer = reader.GetNullsafeString( "Nummer" ),
															RessourceBereichBezeichnung = LoadRessourceBereich
																? new ZJson( User.Current.IsoCode, 
																			reader.GetNullsafeString("BereichBezeichnung") )
																			.GetString()
																			.Trim()
																: null
														}
														;

						// Resets the assignment tracking, so an assignment ID seen on the previous
						// resource is not taken as a repeat.
						aktuelleZuordnung = null;
						RessourcenListe.Add( aktuelleRessource );
					}

					// A NULL assignment ID comes from the LEFT JOIN finding no assignment in
					// range. The resource is still kept, with no assignments.
					if ( !reader.IsDBNull( "SchichtplanZuordnungID" ) )
					{
						// Bereich. Zuordnungen können mehrere pro Ressource existieren
						if ( aktuelleZuordnung == null
						  || aktuelleZuordnung.ID != reader.GetInt32( "SchichtplanZuordnungID" ) )
						{

							// A new assignment is created only when the assignment ID changes, so
							// repeated rows for the same assignment, such as those from extra
							// joins, add nothing. The shift plan is taken from Schichtplan.Cache.
							aktuelleZuordnung = new SollSchichtplanZuordnung( aktuelleRessource
																			 , reader.GetInt32( "SchichtplanZuordnungID" )
																			 , Schichtplan.Cache.Get( reader.GetInt32( "SchichtplanID" ),
																									  true ) )
											   {
												   GültigVonDatum = reader.GetDateTime( "dateGueltigVon" )
											   };

							aktuelleZuordnung.GültigBisDatum = reader.IsDBNull( "dateGueltigBis" ) ? null
																								   : reader.GetDateTime( "dateGueltigBis" );

							aktuelleZuordnung.AnfangsWochennummer = reader.GetByte( "AnfangsWochennummer" );

							aktuelleZuordnung.SchichtplanSetID = reader.GetInt32( "SchichtplanSetID" );

							aktuelleZuordnung.UrlaubstagFixeMinuten = reader.GetInt32( "UrlaubstagMinuten" );

						}
					}
				}
			}

			// The planning days are set up only after all rows have been read, so each resource
			// sees its full set of assignments.
			foreach ( EinsatzplanungRessource ressource in RessourcenListe )
			{
				ressource.InitEinsatzplanungTage();
			}

			return RessourcenListe;
		}
		
		/// <summary>
		/// The sort order by ID, then validity start, then assignment ID is what lets the reader
		/// loop group rows correctly.
		/// </summary>
		private string GetOrderBy(string IdColumn = "ID")
		{
			return $" ORDER BY {IdColumn}, dateGueltigVon, " + "SchichtplanZuordnungID";
		}

		/// <summary>
		/// Returns a SQL list such as "(5,8,12)" holding the given area and all its sub-areas. The
		/// nested-set bounds lft and rgt are used: a sub-area lies strictly inside its parent's
		/// bounds. With parent bounds 2 and 9, rows with bounds 3–4 and 5–8 are included. Rows with
		/// a NULL werkbereichid are skipped.
		/// </summary>
		private string GetUnterwerkbereichIDs(int WerkbereichID)
		{
			var unterWerkbereichIDList = "(" + WerkbereichID;

			var bereichsLimits = dbConn.getSingleRow_Raw($"SELECT lft, rgt FROM Bereiche WHERE werkbereichid ={WerkbereichID}");


			using (IDataReaderEx unterWerkbereichReader = dbConn.getResultReaderEx($"SELECT werkbereichID FROM Bereiche WHERE lft > { bereichsLimits[0] } AND rgt < { bereichsLimits[1] } AND Werkbereichid IS NOT NULL"))
			{
				while (unterWerkbereichReader.Read())
				{
					unterWerkbereichIDList += "," + unterWerkbereichReader.GetString("werkbereichID");
				}
			}

			unterWerkbereichIDList += ")";

			return unterWerkbereichIDList;
		}
	}
}
