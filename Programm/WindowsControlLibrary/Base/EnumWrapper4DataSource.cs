namespace WindowsControlLibrary.Base
{
	/// <summary>
	/// Ein Eintrag einer aus der Datenbank geladenen ComboBox-Liste: angezeigter Text (DisplayMember),
	/// Datenbank-ID (ValueMember), Position in der Liste und ein zusätzlicher Wert (Tag).
	/// ComboBox.DisplayMember/ValueMember verweisen auf diese Eigenschaften.
	/// </summary>
	public class EnumWrapper4DataSource
	{
		public EnumWrapper4DataSource(string DisplayMember, object ValueMember, int Index, string Tag = "")
		{
			this.DisplayMember = DisplayMember;
			this.ValueMember = ValueMember;
			this.Index = Index;
			this.Tag = Tag;
		}

		public string DisplayMember { get; }

		public object ValueMember { get; }

		public int Index { get; }

		public string Tag { get; }

		public override string ToString() => DisplayMember;
	}
}
