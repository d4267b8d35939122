using DatabaseLibrary;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.Base.Helper
{
	public class MRL_Person_Sachkonto : MRL_Base, IMultiRowLocker
	{
		private Dictionary<int, ILockableDatensatz3> pkRowDs;
		private Dictionary<int, ILockableDatensatz3> skRowDs;

		public override string MrlTableName
		{
			get
			{
				return "mrl_pskontos";
			}
		}

		public MRL_Person_Sachkonto(User Usr) : base(Usr)
		{
		}

		/// <summary>
		/// Rows accumulate across calls. A row whose ID is already held is skipped, so
		/// Dictionary.Add never throws on a repeated ID.
		/// </summary>
		public void Init(Dictionary<int, ILockableDatensatz3> PkRowDs, Dictionary<int, ILockableDatensatz3> SkRowDs)
		{
			if (pkRowDs == null)
			{
				pkRowDs = new Dictionary<int, ILockableDatensatz3>();
			}
			if (skRowDs == null)
			{
				skRowDs = new Dictionary<int, ILockableDatensatz3>();
			}
			bool flag = false;
			if (PkRowDs != null)
			{
				foreach (ILockableDatensatz3 value in PkRowDs.Values)
				{
					IDatabaseRow pkRowD = (IDatabaseRow)value;
					foreach (ILockableDatensatz3 item in pkRowDs.Values)
					{
						if (((IDatabaseRow)item).ID != pkRowD.ID)
						{
							continue;
						}
						flag = true;
						break;
					}
					if (!flag)
					{
						pkRowDs.Add(pkRowD.ID, value);
					}
					flag = false;
				}
			}
			flag = false;
			if (SkRowDs != null)
			{
				foreach (ILockableDatensatz3 value2 in SkRowDs.Values)
				{
					IDatabaseRow skRowD = (IDatabaseRow)value2;
					foreach (ILockableDatensatz3 item in skRowDs.Values)
					{
						if (((IDatabaseRow)item).ID != skRowD.ID)
						{
							continue;
						}
						flag = true;
						break;
					}
					if (!flag)
					{
						skRowDs.Add(skRowD.ID, value2);
					}
					flag = false;
				}
			}
			// The lock group is built from every row held so far, not only the rows passed in this
			// call.
			Init(Merge(pkRowDs, skRowDs));
			if (pkRowDs != null)
			{
				// Each row gets a reference back to this locker, so edits on any one row go
				// through the whole group.
				foreach (ILockableDatensatz3 value3 in pkRowDs.Values)
				{
					(value3 as IMultiRowLockerSupport).SetMultiRowLocker(this);
				}
			}
			if (skRowDs == null)
			{
				return;
			}
			foreach (ILockableDatensatz3 value4 in skRowDs.Values)
			{
				(value4 as IMultiRowLockerSupport).SetMultiRowLocker(this);
			}
		}

		/// <summary>
		/// Temp edit mode is cleared on all rows before the base call ends group editing.
		/// </summary>
		public override void LeaveEditMode()
		{
			if (pkRowDs != null)
			{
				foreach (ILockableDatensatz3 value in pkRowDs.Values)
				{
					value.SetTempEditiermodus(on: false);
				}
			}
			if (skRowDs != null)
			{
				foreach (ILockableDatensatz3 value2 in skRowDs.Values)
				{
					value2.SetTempEditiermodus(on: false);
				}
			}
			base.LeaveEditMode();
		}

		/// <summary>
		/// Rows enter temp edit mode only when the base call succeeds.
		/// </summary>
		public override bool QueryEditMode()
		{
			bool result = base.QueryEditMode();
			if (!result)
			{
				return result;
			}
			if (pkRowDs != null)
			{
				foreach (ILockableDatensatz3 value in pkRowDs.Values)
				{
					// Rows that changed elsewhere are reloaded before temp edit mode starts, so
					// editing never begins on stale data.
					if (value.VersionChanged)
					{
						value.Reload();
					}
					value.SetTempEditiermodus(true, -1);
				}
			}
			if (skRowDs != null)
			{
				foreach (ILockableDatensatz3 value2 in skRowDs.Values)
				{
					if (value2.VersionChanged)
					{
						value2.Reload();
					}
					value2.SetTempEditiermodus(true, -1);
				}
			}
			return result;
		}

		/// <summary>
		/// Person-account IDs are negated so they cannot collide with ledger-account IDs in the
		/// shared lock list, e.g. person 12 becomes -12 while ledger 12 stays 12.
		/// </summary>
		private static List<int> Merge(Dictionary<int, ILockableDatensatz3> PkRowDs, Dictionary<int, ILockableDatensatz3> SkRowDs)
		{
			List<int> list = new List<int>();
			if (PkRowDs != null)
			{
				list.AddRange(from i in PkRowDs.Values
					select -((IDatabaseRow)i).ID);
			}
			if (SkRowDs != null)
			{
				list.AddRange(from i in SkRowDs.Values
					select ((IDatabaseRow)i).ID);
			}
			return list;
		}
	}
}
