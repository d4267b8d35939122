/*
 * Locks two groups of rows, Pk and Sk, together as one multi-row lock. Init adds rows from both
 * input dictionaries to the instance's own dictionaries, skipping IDs already held. It then passes
 * a combined ID list from Merge to the base Init and registers this locker on every held row.
 * QueryEditMode reloads changed rows and puts each row into temporary edit mode, but only once the
 * base grants edit mode. LeaveEditMode switches every row out of temporary edit mode before the
 * base leaves.
 */
using DatabaseLibrary;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.Base.Helper
{
	public class MRL_Person_Sachkonto : MRL_Base, IMultiRowLocker
	{
		/// <summary>
		/// Created on the first Init and never cleared here, so rows from repeated Init calls
		/// accumulate.
		/// </summary>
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
			bool bereitsGehalten = false;
			if (PkRowDs != null)
			{
				foreach (ILockableDatensatz3 pkDatensatz in PkRowDs.Values)
				{
					IDatabaseRow pkRowD = pkDatensatz;
					// Compares by row ID against every row already held; Pk rows are checked only
					// against held Pk rows.
					foreach (ILockableDatensatz3 gehaltener in pkRowDs.Values)
					{
						if (gehaltener.ID != pkRowD.ID)
						{
							continue;
						}
						bereitsGehalten = true;
						break;
					}
					if (!bereitsGehalten)
					{
						// Keys are row IDs, so the scan above keeps Add from throwing on a
						// duplicate key.
						pkRowDs.Add(pkRowD.ID, pkDatensatz);
					}
					bereitsGehalten = false;
				}
			}
			bereitsGehalten = false;
			if (SkRowDs != null)
			{
				foreach (ILockableDatensatz3 skDatensatz in SkRowDs.Values)
				{
					IDatabaseRow skRowD = skDatensatz;
					foreach (ILockableDatensatz3 gehaltener in skRowDs.Values)
					{
						if (gehaltener.ID != skRowD.ID)
						{
							continue;
						}
						bereitsGehalten = true;
						break;
					}
					if (!bereitsGehalten)
					{
						skRowDs.Add(skRowD.ID, skDatensatz);
					}
					bereitsGehalten = false;
				}
			}
			// The base receives the IDs of all held rows, not only the ones just added.
			Init(Merge(pkRowDs, skRowDs));
			if (pkRowDs != null)
			{
				foreach (ILockableDatensatz3 pkDatensatz in pkRowDs.Values)
				{
					(pkDatensatz as IMultiRowLockerSupport).SetMultiRowLocker(this);
				}
			}
			if (skRowDs == null)
			{
				return;
			}
			foreach (ILockableDatensatz3 skDatensatz in skRowDs.Values)
			{
				(skDatensatz as IMultiRowLockerSupport).SetMultiRowLocker(this);
			}
		}

		public override void LeaveEditMode()
		{
			if (pkRowDs != null)
			{
				foreach (ILockableDatensatz3 pkDatensatz in pkRowDs.Values)
				{
					pkDatensatz.SetTempEditiermodus(on: false);
				}
			}
			if (skRowDs != null)
			{
				foreach (ILockableDatensatz3 skDatensatz in skRowDs.Values)
				{
					skDatensatz.SetTempEditiermodus(on: false);
				}
			}
			// Rows leave temporary edit mode before the base call runs.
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
				foreach (ILockableDatensatz3 pkDatensatz in pkRowDs.Values)
				{
					if (pkDatensatz.VersionChanged)
					{
						// Reloading before entering edit mode means edits start from the stored
						// version.
						pkDatensatz.Reload();
					}
					pkDatensatz.SetTempEditiermodus(true, -1);
				}
			}
			if (skRowDs != null)
			{
				foreach (ILockableDatensatz3 skDatensatz in skRowDs.Values)
				{
					if (skDatensatz.VersionChanged)
					{
						skDatensatz.Reload();
					}
					skDatensatz.SetTempEditiermodus(true, -1);
				}
			}
			return result;
		}

		/// <summary>
		/// Pk IDs are negated so they stay apart from Sk IDs in one list: Pk ID 5 and Sk ID 5
		/// become -5 and 5. Null dictionaries add nothing, and Pk IDs come first.
		/// </summary>
		private static List<int> Merge(Dictionary<int, ILockableDatensatz3> PkRowDs, Dictionary<int, ILockableDatensatz3> SkRowDs)
		{
			List<int> list = new List<int>();
			if (PkRowDs != null)
			{
				list.AddRange(from i in PkRowDs.Values
					select -i.ID);
			}
			if (SkRowDs != null)
			{
				list.AddRange(from i in SkRowDs.Values
					select i.ID);
			}
			return list;
		}
	}
}
