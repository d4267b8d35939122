/*
 * Maps the bereiche table onto eighteen TableColumn fields. The constructor assigns all of them in
 * their declaration order, after the base Table receives the fixed name and the caller's alias.
 */
using System;

using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Enthält alle Unternehmen und ihre Filialen, Zweigstellen, etc.
	/// </summary>
	public sealed class BereicheTable : Table
	{
		public readonly TableColumn BereicheID;
		public readonly TableColumn TypID;
		public readonly TableColumn aBez;
		public readonly TableColumn aBemerkung;
		/// <summary>
		/// Lft, Rgt and Root are held as ordinary columns. This class computes nothing from them
		/// and sets no constraint on them.
		/// </summary>
		public readonly TableColumn Lft;
		public readonly TableColumn Rgt;
		public readonly TableColumn Root;
		public readonly TableColumn VersionHash;
		public readonly TableColumn LeiterID;
		public readonly TableColumn WerkbereichID;
		public readonly TableColumn bDefault;
		public readonly TableColumn AnschriftID;
		public readonly TableColumn WaehrungID;
		public readonly TableColumn fpEnergietarif;
		public readonly TableColumn eNiederlassungstyp;
		public readonly TableColumn bEigeneAnschrift;
		public readonly TableColumn aEmail;
		public readonly TableColumn aWeb;

		/// <summary>
		/// Each call builds a new set of column objects tied to the new instance, so two instances
		/// created with different aliases never share a TableColumn.
		/// </summary>
		public BereicheTable(String alias) : base("bereiche", alias)
		{
			BereicheID = new TableColumn(this, "BereicheID");
			// The key is assigned right after BereicheID is built; assigning it earlier would hand
			// Table a null column.
			this.PrimaryKey = BereicheID;
			this.AutoIncrement = true;
			// Several fields differ from their column strings only in case: TypID maps to typID,
			// and Lft, Rgt and Root map to lft, rgt and root. Each TableColumn is given the
			// string, not the field name.
			TypID = new TableColumn(this, "typID");
			aBez = new TableColumn(this, "aBez");
			aBemerkung = new TableColumn(this, "aBemerkung");
			Lft = new TableColumn(this, "lft");
			Rgt = new TableColumn(this, "rgt");
			Root = new TableColumn(this, "root");
			VersionHash = new TableColumn(this, "VersionHash");
			LeiterID = new TableColumn(this, "LeiterID");
			WerkbereichID = new TableColumn(this, "WerkbereichID");
			bDefault = new TableColumn(this, "bDefault");
			AnschriftID = new TableColumn(this, "AnschriftID");
			WaehrungID = new TableColumn(this, "WaehrungID");
			fpEnergietarif = new TableColumn(this, "fpEnergietarif");
			eNiederlassungstyp = new TableColumn(this, "eNiederlassungstyp");
			bEigeneAnschrift = new TableColumn(this, "bEigeneAnschrift");
			aEmail = new TableColumn(this, "aEmail");
			aWeb = new TableColumn(this, "aWeb");
		}
	}
}
