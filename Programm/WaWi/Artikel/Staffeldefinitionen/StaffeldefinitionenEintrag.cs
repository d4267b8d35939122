/*
 * Wraps one row of the scale entry table as a from-quantity with six price-list values. Entries
 * live in the parent's entry table and store themselves in their row's object column. Their
 * changes reach the database only when the parent's Save updates that table.
 */
using DatabaseLibrary;
using IDatabaseRow = DatabaseLibrary.IDatabaseRow;

namespace WaWi.Artikel.Staffeldefinitionen
{
	public class PreislistenCollection
	{
		ZephirDataRow dataRow;

		/// <summary>
		/// Fixed at six price lists.
		/// </summary>
		public int Length { get { return 6; } }

		public PreislistenCollection(ZephirDataRow dataRow)

		{
			this.dataRow = dataRow;
		}


		public decimal this[int index]
		{
			get
			{
				// The index is zero-based and maps to a one-based column name, e.g. index 2 reads
				// fpVK3.
				return dataRow.GetDecimal("fpVK" + (1 + index).ToString());
			}
			set
			{
				dataRow["fpVK" + (1 + index).ToString()] = value;
			}
		}

	}



	/// <summary>
	/// Zusammenfassende Beschreibung für StaffeldefinitionenEintrag.
	/// </summary>
	public class StaffeldefinitionenEintrag : IDatabaseRow
	{

		Staffeldefinition staffelDefinition;
		ZephirDataRow dataRow;

		PreislistenCollection preislistenCollection;


		public Staffeldefinition Staffeldefinition { get { return staffelDefinition; } }

		public decimal Menge
		{
			get
			{
				return dataRow.GetDecimal("fpAbMenge");
			}

			set
			{
				dataRow["fpAbMenge"] = value;
			}

		}

		public PreislistenCollection Preislisten
		{
			get
			{
				if (preislistenCollection == null)
					preislistenCollection = new PreislistenCollection(dataRow);

				return preislistenCollection;
			}
		}

		#region Methods


		/// <summary>
		/// Konstruktor zum Anlegen eines neuen Datensatzes
		/// </summary>
		/// <param name="staffelDefinition"></param>
		public StaffeldefinitionenEintrag(Staffeldefinition staffelDefinition)
		{
			this.staffelDefinition = staffelDefinition;
			// The parent must have been enumerated first, so that its entry table exists to add
			// the row to.
			Insert();
		}

		/// <summary>
		/// Konstruktor zum Anlegen einer Klasseninstanz zu einem vorhandenen Datensatz. Diese wird
		/// in die uebergebene DataRow geschrieben.
		/// </summary>
		/// <param name="staffelDefinition"></param>
		/// <param name="dataRow"></param>
		public StaffeldefinitionenEintrag(Staffeldefinition staffelDefinition, ZephirDataRow dataRow)
		{
			this.staffelDefinition = staffelDefinition;
			this.dataRow = dataRow;
			// Puts this object into the row's object column so the row leads back to its wrapper.
			dataRow[dataRow.ObjektIndex] = this;
		}

		public void Delete()
		{
			dataRow.Delete();
		}

		public bool IsNew { get { return dataRow.IsNew; } }

		public int ID
		{
			get
			{
				return dataRow.GetInt32("StaffeldefinitionenEintragID");
			}
		}

		private void Insert()
		{
			dataRow = staffelDefinition.TableStaffeldefinitionEinträge.AddDataRow();
			// Links the new row to its parent before the parent's Save writes the table.
			dataRow["staffelDefinitionID"] = staffelDefinition.ID;
			dataRow[dataRow.ObjektIndex] = this;
		}

		public void Reject()
		{
			// A row never saved is removed, while an existing row is set back to unmodified.
			if (dataRow.IsNew)
			{
				dataRow.Delete();
			}
			else
				dataRow.SetRowUnmodified();
		}
		#endregion
	}

}
