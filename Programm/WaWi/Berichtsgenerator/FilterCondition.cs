/*
 * Represents one filter condition of a report as a database row and converts it to and from the
 * column values. Rows are read in GetFilterConditions, loaded through LoadFieldsRaw and adjusted
 * by Prepare. The filtered field is stored only as a table-join ID and a field ID, and is looked
 * up in the report's joins on first access. The condition type, the AND flag and the negation
 * share one integer column. Date bounds are kept absolute in memory and converted back to relative
 * form on saving when their option flag is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Berichtsgenerator;
using WindowsControlLibrary.Misc;
using Fenvito.Dal;
using Fenvito.Dal.Schema;

namespace WaWi.Berichtsgenerator
{
	public class FilterCondition : Datensatz
	{
		#region Properties

		public ConditionType ConditionType { get; set; } = ConditionType.Gleich;
		public bool Aktiv { get; set; } = true;
		public string Bezeichnung1 { get; set; } = "";
		public string Bezeichnung2 { get; set; } = "";
		public string Bis { get; set; } = "";
		public string Von { get; set; } = "";
		private readonly FilterconditionTable table = Tables.Filtercondition;
		private BoundBenutzerlistenFeld filterColumn;
		private Int32 filterColumnID;
		private Int32 filterJoinTableID;

		public override TableDefinition TableDefinition { get; } = new TableDefinition(Tables.Filtercondition, "FilterCondition", null, null);

		#endregion

		public FilterCondition(BenutzerReport Report)
			: base(Report)
		{
			this.BenutzerReport = Report;
			Prepare();
		}

		public FilterCondition(BenutzerReport Report, IDataReaderEx RD, Int32 ID) : base(RD, ID, Report)
		{
			this.BenutzerReport = Report;
			Prepare();
		}

		public BenutzerReport BenutzerReport { get; }

		public BoundBenutzerlistenFeld BenutzerlistenFeld
		{
			get
			{
				// Resolves the field only when nothing is cached and a join ID is known; if no
				// join or field matches, null is returned and the search repeats on the next
				// access.
				if (filterColumn == null && filterJoinTableID != 0)
				{
					TableJoin join = null;
					foreach (TableJoin j in BenutzerReport.TableJoins)
					{
						if (j?.ID == filterJoinTableID)
						{
							join = j;
							break;
						}
					}

					if (join != null)
					{
						foreach (BoundBenutzerlistenFeld f in WaWi.Berichtsgenerator.BenutzerlistenFeld.ListBoundFields(join))
						{
							if (f?.ID == filterColumnID)
							{
								filterColumn = f;
								break;
							}
						}
					}
				}

				return filterColumn;
			}
			set
			{
				filterColumn = value;

				// Clearing both IDs on null keeps the getter from resolving the old field again
				// later.
				if (value == null)
				{
					filterColumnID = 0;
					filterJoinTableID = 0;
				}
				else
				{
					filterColumnID = value.ID;
					filterJoinTableID = value.TableJoin.ID;
				}
			}
		}

		public bool Negierung { get; set; }
		public bool GleicheFelderUndVerknüpfen { get; set; }
		public bool OptionBool1 { get; set; }
		public bool OptionBool2 { get; set; }

		public void SetID(Int32 ID)
		{
			this.ID = ID;
		}

		#region Datenbank

		protected override Parameter[] GetSaveParameter()
		{
			// Packs three settings into one value, e.g. ID 3 with the AND flag gives 3 | 64 = 67,
			// and negation stores -67.
			var cond = ConditionType.ID;
			if (GleicheFelderUndVerknüpfen)
			{
				cond |= 64;
			}

			if (Negierung)
			{
				cond = -cond;
			}

			string von = Von;
			string bis = Bis;
			// BenutzerlistenFeld is dereferenced here and below without a null check, so a field
			// must be set before saving.
			if (BenutzerlistenFeld.Typ == FeldTyp.Datum ||
				BenutzerlistenFeld.Typ == FeldTyp.DatumEx)
			{
				// Only dates flagged as relative in Prepare are turned back into relative form
				// against today's date.
				if (Von != "" && OptionBool1)
				{
					DateTime rel = DateTime.Now;
					rel = Querygenerator.Abs2RelDate(rel.Date, DateTime.Parse(Von));
					von = rel.ToShortDateString();
				}

				if (Bis != "" && OptionBool2)
				{
					DateTime rel = DateTime.Now;
					rel = Querygenerator.Abs2RelDate(rel.Date, DateTime.Parse(Bis));
					bis = rel.ToShortDateString();
				}
			}

			return
			[
				new Parameter(table.aAnzeigeWert1, Bezeichnung1),
				new Parameter(table.aAnzeigeWert2, Bezeichnung2),
				new Parameter(table.aWert1, von),
				new Parameter(table.aWert2, bis),
				new Parameter(table.BenutzerReportID, BenutzerReport),
				new Parameter(table.eConditionType, cond),
				new Parameter(table.FieldID, BenutzerlistenFeld),
				new Parameter(table.TableID, BenutzerlistenFeld.TableJoin)
			];
		}

		protected override void LoadFieldsRaw(IDataReaderEx RD)
		{
			// Only the IDs are kept here; the BenutzerlistenFeld getter resolves the actual field
			// on first access.
			filterColumnID = RD.GetNullsafeInt(table.FieldID.ColumnName, 0);
			filterJoinTableID = RD.GetNullsafeInt(table.TableID.ColumnName, 0);

			Von = RD.GetString(table.aWert1.ColumnName);
			Bis = RD.GetString(table.aWert2.ColumnName);
			Bezeichnung1 = RD.GetString(table.aAnzeigeWert1.ColumnName);
			Bezeichnung2 = RD.GetString(table.aAnzeigeWert2.ColumnName);
			// Reverses the packing in GetSaveParameter: -67 sets Negierung, 67 has bit 64 set, and
			// 67 & 0x1F yields condition ID 3.
			int temp = RD.GetInt32(table.eConditionType.ColumnName);
			if (temp < 0)
			{
				Negierung = true;
				temp = -temp;
			}
			else
			{
				Negierung = false;
			}

			GleicheFelderUndVerknüpfen = Util.HasFlag(temp, 64);
			ConditionType = ConditionType.GetByID(temp & 0x1F);
		}

		#endregion

		private void Prepare()
		{
			// Runs after BenutzerReport is assigned in both constructors, because the field lookup
			// reads BenutzerReport.TableJoins.
			if (BenutzerlistenFeld != null)
			{
				if (BenutzerlistenFeld.Typ == FeldTyp.Datum ||
					BenutzerlistenFeld.Typ == FeldTyp.DatumEx)
				{
					if (Von != "")
					{
						DateTime dt = DbConnection.DBStringToDate(Von);
						// The assignment records whether the stored date is a relative one, marked
						// by a year before 1900. GetSaveParameter reads this flag when saving.
						if (OptionBool1 = (dt.Year < 1900))
						{
							DateTime rel = DateTime.Now;
							rel = Querygenerator.Rel2AbsDate(rel.Date, dt.Date);
							Von = rel.ToShortDateString();
						}

						// The display text follows the converted date, so relative bounds show as
						// the absolute date they stand for today.
						Bezeichnung1 = Von;
					}

					if (Bis != "")
					{
						DateTime dt = DbConnection.DBStringToDate(Bis);
						if (OptionBool2 = (dt.Year < 1900))
						{
							DateTime rel = DateTime.Now;
							rel = Querygenerator.Rel2AbsDate(rel.Date, dt.Date);
							Bis = rel.ToShortDateString();
						}

						Bezeichnung2 = Bis;
					}
				}
			}
		}

		public static FilterCondition[] GetFilterConditions(BenutzerReport Report)
		{
			List<FilterCondition> ret = new List<FilterCondition>();
			FilterconditionTable table = Tables.Filtercondition;

			SelectQuery query = new SelectQuery();
			// The ordering keeps conditions on the same join and field next to each other in the
			// returned array.
			query.Select(table.All)
				 .From(table)
				 .Where(table.BenutzerReportID == Report.ID)
				 .OrderBy(table.TableID)
				 .OrderBy(table.FieldID)
				 .OrderBy(table.eConditionType);

			using (IDataReaderEx D = DbConnection.Current.getResultReaderEx(query.QueryString))
			{
				while (D.Read())
				{
					FilterCondition fc = new FilterCondition(Report, D, D.GetInt32(table.FilterConditionID.ColumnName));
					ret.Add(fc);
				}
			}

			return ret.ToArray();
		}
	}
}
