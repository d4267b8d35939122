namespace Tools {
    using WindowsControlLibrary.Base;

    /// <summary>
    /// Aus welchem Kanal ein Mandant Updates bezieht; die ID steht in mandanten.ePatchStadium.
    /// </summary>
    public class PatchKanal : EnumWrapper {

        public static readonly PatchKanal Stabil = new PatchKanal(0, "Stabil", "stable");
        public static readonly PatchKanal Prärelease = new PatchKanal(1, "Prärelease", "prerelease");
        public static readonly PatchKanal Test = new PatchKanal(2, "Test", "test");
        public static readonly PatchKanal Exklusiv = new PatchKanal(3, "Exklusiv", "exclusive");

        private PatchKanal(int ID, string Bezeichnung, string UpdOrdner) : base(ID, Bezeichnung) {
            this.UpdOrdner = UpdOrdner;
        }

        /// <summary>Unterordner des Kanals auf dem Update-Server.</summary>
        public string UpdOrdner { get; }
    }
}
