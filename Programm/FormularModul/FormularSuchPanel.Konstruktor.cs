using WindowsControlLibrary.Globalization;

namespace FormularModul {
    // Der Konstruktor des Suchpanels (fehlt im Baum): Designer-Teil, höchstens angezeigte Treffer wie bei den anderen
    // Suchpanels (WährungsSuchPanel: 5000), Suchorte in der Reihenfolge, die SucheBeginnen auswertet (0 alle Felder,
    // 1 Name, 2 Nummer), und die Modulauswahl, deren erster Eintrag "-- Modul --" (alle Module) ist.
    public partial class FormularSuchPanel {
        public FormularSuchPanel() {
            InitializeComponent();
            displayMax = 5000;
            cbSuchFelder.Items.AddRange(new object[] { csAlleFelder, csName, Sprachtools.Translate("Nummer") });
            cbSuchFelder.SelectedIndex = 0;
            comboBox.Items.Add("-- " + csModul + " --");
            comboBox.Items.AddRange(ModulNummer.GetValues());
            comboBox.SelectedIndex = 0;
        }
    }
}
