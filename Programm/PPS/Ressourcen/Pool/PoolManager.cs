/*
 * Builds the concrete pool object for a PoolID or a pool number. The stored PoolRessourcen.eTyp
 * decides between ArbeitskraftPool and Maschinenpool, and lookup or parse failures return null
 * instead of throwing.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary;
using Parameter = DatabaseLibrary.Parameter;

namespace PPS.Ressourcen.Pool
{
	public abstract class PoolManager
	{
		public PoolManager ()
		{
		}

		public static PoolBase CreatePool (int id)
		{
			// An ID of 0 returns null without querying. If the query result cannot be parsed
			// (FormatException, or ArgumentNullException when gettext returns null), the result is
			// also null.
			if (id != default(int)) {
				PoolTyp pt;
				try {
					pt = (PoolTyp)int.Parse (DbConnection.Current.gettext ("select pr.eTyp from PoolRessourcen pr join RessourcenHeader rh where pr.PoolID=" + id.ToString () + " and rh.RessourcenHeaderID = pr.RessourcenHeaderID"));
				} catch (InvalidCastException) {
					return null;
				} catch (FormatException) {
					return null;
				} catch (ArgumentNullException) {
					return null;
				}
				// Every type other than Arbeitskraftpool, including unexpected eTyp values,
				// produces a Maschinenpool.
				if (pt == PoolTyp.Arbeitskraftpool) {
					return CreateLohnpool (id);
				} else {
					return CreateMaschinenpool (id);
				}
			} else {
				return null;
			}
		}

		public static PoolBase CreatePool (string nummer)
		{
			var poolId = 0;
			try {
				// The lookup only matches headers whose TypID is a machine or labour pool. A found
				// PoolID is then resolved through CreatePool(int).
				poolId = int.Parse (DbConnection.Current.gettext (@"select pr.PoolId from PoolRessourcen pr join RessourcenHeader rh where rh.aNummer=@nummer and (rh.TypID =" + ((int)FapTyp.Maschinenpool).ToString () + " or rh.TypID = " + ((int)FapTyp.Arbeitskraftpool).ToString () + ") and rh.RessourcenHeaderID = pr.RessourcenHeaderID", new Parameter ("nummer", nummer)));
			} catch (InvalidCastException) {
				return null;
			} catch (FormatException) {
				return null;
			} catch (ArgumentNullException) {
				return null;
			}
			return CreatePool (poolId);
		}
		private static ArbeitskraftPool CreateLohnpool (int id)
		{
			return new ArbeitskraftPool (id);
		}
		private static Maschinenpool CreateMaschinenpool (int id)
		{
			return new Maschinenpool (id);
		}

	}
}
