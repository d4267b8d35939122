/*
 * Edits one multilingual text as a tab control. Tab 0 is a placeholder page, and every later tab
 * holds a FenvitoRichTextBox whose Tag is the SprachText for one language. Assigning
 * MehrsprachenText clears and rebuilds the tabs. Edits flow through IrgendEtwasWurdeVerändert into
 * ContentChanged. SpeichernVorbereiten copies each box back into its SprachText and deletes texts
 * whose tab was removed, and Speichern then saves. The shared noEvents flag mutes the change,
 * selection and validation handlers while the code changes text or selection itself. Selecting the
 * placeholder opens the language dialog, which can add a tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WindowsControlLibrary.SpecialControls;

/// <summary>
/// Summary description for MehrsprachenTextTab.
/// </summary>
public class MehrsprachenTextTab : FenvitoTabControl, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IEmptyableControl, ICommandableControl
{
    public new event EventHandler StateChanged;

    /// <summary>
    /// Hides the base event. It is raised on user edits, on SetzeAktuellesRtf, and after adding or
    /// removing a language. The handlers pass null as sender.
    /// </summary>
    public new event EventHandler ContentChanged;

    public event EventHandler AktuellerTextChanged;

    /// <summary>
    /// AktuellesRtfChanged and AktuelleSprachIDChanged are always raised together by
    /// MeldeAktuelleEigenschaftenGeändert, so data bindings on both bindable properties refresh.
    /// </summary>
    public event EventHandler AktuellesRtfChanged;

    public event EventHandler AktuelleSprachIDChanged;

    /// <summary>
    /// Public backing field. NeueSprache assigns it directly, which skips the setter's rebuild of
    /// the tabs.
    /// </summary>
    public MehrsprachenText mehrsprachenText;
    /// <summary>
    /// Chooses the source of PreferedSpracheID: true means the client language, false means the
    /// user's base language.
    /// </summary>
    private bool mandantenspracheModus = true;
    private SchriftartVoreinstellungen voreinstellung;
    private RtfPalette palMehrsprache;
    /// <summary>
    /// While true, the tab and box context menus are built, right-clicks are handled, and selecting
    /// the placeholder tab opens the language dialog.
    /// </summary>
    public bool tabcontrolsnichtsynchronisieren = true;
    public SprachText sprachtextneuSyn;
    public TabPage tabpageneuSyn;
    /// <summary>
    /// Backing value of Protected. The event handlers read it directly to ignore edits and block
    /// the dialog.
    /// </summary>
    public bool isProtected;
    /// <summary>
    /// Re-entrancy guard, so a handler that sets AktuellesRtf or AktuelleSprachID during
    /// notification does not start another notification.
    /// </summary>
    private bool meldetAktuelleEigenschaften;
    /// <summary>
    /// While true, the TextChanged, Validating and SelectedIndexChanged handlers do nothing. The
    /// code sets it around its own text and selection changes.
    /// </summary>
    public bool noEvents;
    public bool unbekannteSchriftartenUberprufen;
    /// <summary>
    /// Language to reselect when the next text is assigned. It is recorded when the text is cleared
    /// and also set by the User setter.
    /// </summary>
    public int lastSprachID;
    /// <summary>
    /// Index of the tab selected before the current one. It is clamped in the selection handler and
    /// used as the fallback when the language dialog is cancelled.
    /// </summary>
    public int lastTabPageIndex;
    /// <summary>
    /// Upper bound on the RTF string length of one tab, 1024 × 1024 characters, which matches the 1
    /// Megabyte in the message.
    /// </summary>
    private const int SIZELIMIT = 1048576;
    /// <summary> 
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    public ContextMenu sprachTabContextMenu;
    public TabPage tabPageNeu;

    public MehrsprachenText MehrsprachenText
    {
        get
        {
            return mehrsprachenText;
        }
        set
        {
            // Does nothing without a logged-in user or when the same instance is assigned again.
            // Assigning null while the field is already null still clears the tabs.
            if (User.Current == null || (mehrsprachenText != null && mehrsprachenText == value))
            {
                return;
            }

            if (value != null)
            {
                // The mode is copied first, because PreferedSpracheID below depends on it.
                MandantenspracheModus = value.MandantenspracheModus;
            }

            int num = 0;
            if (value == null && SelectedTab != null && SelectedTab != tabPageNeu)
            {
                num = ((SprachText)SelectedTab.Controls[0].Tag).SprachID;
            }

            Control control = null;
            Form form = FindForm();
            // The focused control is remembered only when an existing text is being replaced; it
            // is restored after the rebuild.
            if (form != null && mehrsprachenText != null)
            {
                control = form.ActiveControl;
            }

            // Clear leaves only the placeholder tab, so the loop below adds one tab per SprachText
            // in Texte order.
            Clear();
            mehrsprachenText = value;
            if (mehrsprachenText != null)
            {
                foreach (SprachText texte in mehrsprachenText.Texte)
                {
                    string name = new DataTableMap("sprache", "glSprachID", "aSprache").GetName(texte.SprachID);
                    NeuenSprachTabErzeugen(name, texte.Rtf, texte);
                }
            }

            if (value != null)
            {
                // The tab matching lastSprachID wins. Until it is found, a tab of the preferred
                // language is selected. Example: tabs de(1), en(2) with lastSprachID 2 and
                // preferred 1 select de first, then en. If neither language matches, Clear's
                // placeholder selection remains.
                bool flag = false;
                foreach (TabPage tabPage in TabPages)
                {
                    if (tabPage != tabPageNeu)
                    {
                        if (((SprachText)tabPage.Controls[0].Tag).SprachID == lastSprachID)
                        {
                            SelectedTab = tabPage;
                            flag = true;
                        }

                        if (!flag && ((SprachText)tabPage.Controls[0].Tag).SprachID == PreferedSpracheID)
                        {
                            SelectedTab = tabPage;
                        }
                    }
                }
            }

            if (num != 0)
            {
                lastSprachID = num;
            }

            // Selecting tabs can move focus; it is handed back to the form and the remembered
            // control. A hidden control is replaced by null so focus does not go to an invisible
            // control.
            if (mehrsprachenText != null && StealFocusOnUpdate && form != null)
            {
                form.Focus();
                if (control != null && !control.Visible)
                {
                    control = null;
                }

                form.ActiveControl = control;
            }

            MeldeAktuelleEigenschaftenGeändert();
        }
    }

    public RtfPalette PaletteMehrsprache
    {
        get
        {
            return palMehrsprache;
        }

        set
        {
            palMehrsprache = value;
        }
    }

    public User User
    {
        get
        {
            return User.Current;
        }
        // The assigned value is only a trigger: with a user logged in, lastSprachID is reset to
        // the preferred language for the next text assignment.
        set
        {
            if (User.Current != null && value != null)
            {
                lastSprachID = PreferedSpracheID;
            }
        }
    }

    [DefaultValue(true)]
    public bool MandantenspracheModus
    {
        get
        {
            return mandantenspracheModus;
        }
        set
        {
            mandantenspracheModus = value;
        }
    }

    public virtual bool Protected
    {
        get
        {
            return isProtected;
        }
        // Pushes the flag to the first control of every page that has controls, which skips the
        // empty placeholder. That control must implement IProtectableControl or the cast throws.
        set
        {
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (TabPages[i].Controls.Count != 0)
                {
                    ((IProtectableControl)TabPages[i].Controls[0]).Protected = value;
                }
            }

            isProtected = value;
        }
    }

    [DefaultValue(true)]
    public bool StealFocusOnUpdate { get; set; }

    private int PreferedSpracheID
    {
        // Yields 0 without a user. Otherwise it yields the user's base language when
        // mandantenspracheModus is false, else the client language.
        get
        {
            if (User.Current == null)
            {
                return 0;
            }

            if (!mandantenspracheModus)
            {
                return User.Current.Sprache.BasisSprachID;
            }

            return Mandant.Current.SprachID;
        }
    }

    [DefaultValue(false)]
    public bool FixUnknowFontsInRTF
    {
        // Font fixing applies only when it is enabled and the control is not protected.
        get
        {
            return unbekannteSchriftartenUberprufen && !Protected;
        }
        set
        {
            unbekannteSchriftartenUberprufen = value;
        }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [Bindable(true)]
    public string AktuellesRtf
    {
        get
        {
            // Empty string while the placeholder or no tab is selected.
            return GetAktiveRichTextBox()?.Rtf ?? string.Empty;
        }
        set
        {
            SetzeAktuellesRtf(value ?? string.Empty);
        }
    }

    [DefaultValue(0)]
    [Browsable(false)]
    [Bindable(true)]
    public int AktuelleSprachID
    {
        get
        {
            // Yields 0 without an active language tab. The setter ignores 0 and unknown languages.
            return GetAktiverSprachText()?.SprachID ?? 0;
        }
        set
        {
            WähleSprachTab(value);
        }
    }

    /// <summary>
    /// Without a current user the constructor stops before tabPageNeu is added, so the control then
    /// has no tabs and no menus. Otherwise tabPageNeu becomes index 0, which the loops starting at
    /// 1 rely on.
    /// </summary>
    public MehrsprachenTextTab()
    {
        StealFocusOnUpdate = true;
        InitializeComponent();
        if (User.Current == null)
        {
            return;
        }

        Controls.Add(tabPageNeu);
        if (tabcontrolsnichtsynchronisieren)
        {
            sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neu"), NeueSprache));
            sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), SpracheLöschen));
            MouseUp += MouseWasUp;
        }

        Appearance = TabAppearance.FlatButtons;
    }

    private void AppendMenu(ContextMenu CM)
    {
        // The translation entries are offered only when at least one language tab exists. The
        // source is tab 1's title. The target is the name of Texte[TabPages.Count - 1]. While
        // NeuenSprachTabErzeugen builds the second tab, TabPages.Count is 2 (placeholder plus
        // first tab), so Texte[1] names the tab being built, provided tabs follow Texte order.
        if (TabPages.Count > 1)
        {
            string quelle = Sprachtools.TranslateVar(TabPages[1].Text) + "→";
            string ueberEnglisch = Sprachtools.Translate("Englisch") + "→";
            string ziel = Sprachtools.TranslateVar(lastTabName(TabPages.Count - 1));
            CM.MenuItems.Add("-");
            CM.MenuItems.Add(new MenuItem(Sprachtools.Translate("Google Übersetzung ") + quelle + ziel, RTBuebersetzer));
            // The detour through English is offered only when the target is not English itself.
            if (ziel != Sprachtools.Translate("Englisch"))
            {
                CM.MenuItems.Add(new MenuItem(Sprachtools.Translate("Google Übersetzung ") + quelle + ueberEnglisch + ziel, RTBUmweguebersetzer));
            }
        }

        CM.MenuItems.Add("-");
        CM.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neue Sprache"), NeueSprache));
        CM.MenuItems.Add(new MenuItem(Sprachtools.Translate("Sprache Löschen"), SpracheLöschen));
    }

    /// <summary>
    /// Gibt den RTF-Text für die RtfToolbar zurück bzw. liefert einen leeren String für den Fall, dass
    /// kein RTF vorhanden ist bzw. ermöglicht.
    /// </summary>
    public string AusgewähltenTextZurückgeben()
    {
        // Returns the selected box's Rtf, or null when the first control is not a
        // FenvitoRichTextBox. If reading Rtf throws, it falls back to Text. If that also throws,
        // the exception is reported and "" is returned.
        if (SelectedTab != null && SelectedTab.Controls.Count > 0 && SelectedTab.Controls[0] != null)
        {
            try
            {
                return (SelectedTab.Controls[0] as FenvitoRichTextBox)?.Rtf;
            }
            catch
            {
                try
                {
                    return SelectedTab.Controls[0].Text;
                }
                catch (Exception eX)
                {
                    VerweisManager.SendeAusnahme(eX);
                }
            }
        }

        return "";
    }

    private FenvitoRichTextBox GetAktiveRichTextBox()
    {
        // The placeholder page has no box, so it counts as no active language.
        if (SelectedTab == null || SelectedTab == tabPageNeu || SelectedTab.Controls.Count == 0)
        {
            return null;
        }

        return SelectedTab.Controls[0] as FenvitoRichTextBox;
    }

    private SprachText GetAktiverSprachText()
    {
        return GetAktiveRichTextBox()?.Tag as SprachText;
    }

    private void MeldeAktuelleEigenschaftenGeändert()
    {
        // The flag is reset in finally, so an exception in a subscriber does not block later
        // notifications.
        if (meldetAktuelleEigenschaften)
        {
            return;
        }

        try
        {
            meldetAktuelleEigenschaften = true;
            AktuellesRtfChanged?.Invoke(this, EventArgs.Empty);
            AktuelleSprachIDChanged?.Invoke(this, EventArgs.Empty);
        }
        finally
        {
            meldetAktuelleEigenschaften = false;
        }
    }

    private void SetzeAktuellesRtf(string rtf)
    {
        FenvitoRichTextBox aktiveRichTextBox = GetAktiveRichTextBox();
        // Assigning the RTF the box already holds is a no-op, which stops a binding round trip
        // from looping.
        if (aktiveRichTextBox == null || aktiveRichTextBox.Rtf == rtf)
        {
            return;
        }

        // The previous noEvents value is restored rather than forced to false, so a call made
        // while the caller already suppresses events keeps them suppressed.
        bool flag = noEvents;
        try
        {
            noEvents = true;
            aktiveRichTextBox.Rtf = rtf;
            ÜbernehmeAktivenTextNachSprachText(aktiveRichTextBox);
        }
        finally
        {
            noEvents = flag;
        }

        if (!isProtected)
        {
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        MeldeAktuelleEigenschaftenGeändert();
    }

    /// <summary>
    /// Keeps the SprachText in step with the box at once instead of waiting for
    /// SpeichernVorbereiten.
    /// </summary>
    private void ÜbernehmeAktivenTextNachSprachText(FenvitoRichTextBox richTextBox)
    {
        if (richTextBox?.Tag is SprachText sprachText)
        {
            sprachText.Text = richTextBox.Text;
            sprachText.Rtf = richTextBox.Rtf;
        }
    }

    private void WähleSprachTab(int sprachID)
    {
        if (sprachID == 0)
        {
            return;
        }

        // The placeholder never matches because it has no controls.
        TabPage tabPage = TabPages.Cast<TabPage>().FirstOrDefault(delegate (TabPage tp)
        {
            if (tp.Controls.Count > 0 && tp.Controls[0].Tag is SprachText sprachText)
            {
                return sprachText.SprachID == sprachID;
            }

            return false;
        });
        if (tabPage == null || SelectedTab == tabPage)
        {
            return;
        }

        // With noEvents set, the selection handler skips the dialog and palette logic; a single
        // notification follows afterwards.
        bool flag = noEvents;
        try
        {
            noEvents = true;
            SelectedTab = tabPage;
        }
        finally
        {
            noEvents = flag;
        }

        MeldeAktuelleEigenschaftenGeändert();
    }

    public bool CanExecuteCommand(ControlCommand CMD)
    {
        // When not protected, every command except Bearbeiten is allowed.
        if (Protected)
        {
            return false;
        }

        return CMD != ControlCommand.Bearbeiten;
    }

    private void Clear()
    {
        // The placeholder is selected first, so no removed tab stays selected. Pages are removed
        // from index 1 until only the placeholder is left, and each box and page is disposed.
        // noEvents ends as false whatever it was before.
        noEvents = true;
        SelectedTab = tabPageNeu;
        while (TabPages.Count > 1)
        {
            Control.ControlCollection controls = TabPages[1].Controls;
            for (int num = controls.Count - 1; num >= 0; num--)
            {
                Control control = controls[num];
                controls.RemoveAt(num);
                control.Dispose();
            }

            TabPage tabPage = TabPages[1];
            TabPages.Remove(tabPage);
            tabPage.Dispose();
        }

        noEvents = false;
    }

    public void SelectRTB(int index)
    {
        // noEvents is held only while focus is set. TabPages[index] must hold a FenvitoRichTextBox,
        // otherwise the cast gives null and Focus throws.
        noEvents = true;
        FenvitoRichTextBox zephirRichTextBox = TabPages[index].Controls[0] as FenvitoRichTextBox;
        zephirRichTextBox.AcceptsTab = true;
        zephirRichTextBox.Focus();
        noEvents = false;
    }

    public void Empty()
    {
        // Goes through the setter, which records the selected language in lastSprachID before
        // clearing.
        MehrsprachenText = null;
    }

    public void ExecuteCommand(ControlCommand Cmd)
    {
        // Commands other than Neu and Löschen are ignored.
        switch (Cmd)
        {
            case ControlCommand.Neu:
                {
                    NeueSprache();
                    break;
                }
            case ControlCommand.Löschen:
                {
                    SpracheLöschen();
                    break;
                }
        }
    }

    public void FontVorgabe(SchriftartVoreinstellungen Voreinstellung)
    {
        voreinstellung = Voreinstellung;
    }

    private string lastTabName(int Index)
    {
        int num = 0;
        // Builds the language names in Texte order. Index must be below Texte.Count and
        // mehrsprachenText must be set.
        string[] array = new string[mehrsprachenText.Texte.Count];
        foreach (SprachText texte in mehrsprachenText.Texte)
        {
            array[num] = new DataTableMap("sprache", "glSprachID", "aSprache").GetName(texte.SprachID);
            num++;
        }

        return array[Index];
    }

    public void NeueSprache()
    {
        // Opening the dialog is left to the SelectedIndexChanged handler, which reacts to the
        // placeholder being selected.
        SelectedTab = tabPageNeu;
    }

    public TabPage NeuenSprachTabErzeugen(string Title, string Newrtf, SprachText ST)
    {
        FenvitoRichTextBox zephirRichTextBox = new FenvitoRichTextBox();
        zephirRichTextBox.FontVorgabe(voreinstellung);
        // Empty runs before the content is loaded. If Newrtf does not parse as RTF, it is shown as
        // plain text and the exception is reported by e-mail. PreviousTextLength is the baseline
        // that ZRTB_Validating compares against.
        zephirRichTextBox.Empty();
        zephirRichTextBox.Font = DefaultFont;
        zephirRichTextBox.Dock = DockStyle.Fill;
        try
        {
            zephirRichTextBox.Rtf = Newrtf;
            zephirRichTextBox.PreviousTextLength = zephirRichTextBox.Text.Length;
        }
        catch (Exception eX)
        {
            zephirRichTextBox.Text = Newrtf;
            zephirRichTextBox.PreviousTextLength = zephirRichTextBox.Text.Length;
            VerweisManager.SendeAusnahme(eX, null, null, null, null, null, false, MessageOutput.EMail);
        }

        // Handlers are attached only after loading, so the initial content raises no
        // ContentChanged.
        zephirRichTextBox.TextChanged += IrgendEtwasWurdeVerändert;
        zephirRichTextBox.ContentChanged += ZRTB_Contenchanged;
        zephirRichTextBox.Validating += ZRTB_Validating;
        // Font checking stays off until the box's ContentChanged sets Validierung again.
        zephirRichTextBox.Validierung = false;
        if (tabcontrolsnichtsynchronisieren)
        {
            AppendMenu(zephirRichTextBox.ContextMenu);
        }

        zephirRichTextBox.Protected = isProtected;
        zephirRichTextBox.Tag = ST;
        // The title is a ZJson built from the user's ISO code and the translated name; the tooltip
        // keeps the plain name.
        TabPage tabPage = new TabPage(new DatabaseLibrary.JSON.ZJson(Benutzerverwaltung.User.Current.IsoCode, Sprachtools.TranslateVar(Title)).ToString());
        tabPage.ToolTipText = Title;
        tabPage.Controls.Add(zephirRichTextBox);
        if (tabcontrolsnichtsynchronisieren)
        {
            tabPage.ContextMenu = sprachTabContextMenu;
        }

        TabPages.Add(tabPage);
        return tabPage;
    }

    public void RTBUebersetzungskontrolle(string Uebersetzung)
    {
        try
        {
            // The translation is used as a regex pattern. When the text already matches, nothing
            // is added. An empty box receives the translation, and otherwise it is appended on a
            // new line; for example, "Hallo" plus "Hello" gives "Hallo\r\nHello". A translation
            // that is not a valid pattern throws and lands in the catch, which asks the user to
            // translate by hand.
            if (Regex.IsMatch(((FenvitoRichTextBox)SelectedTab.Controls[0]).Text, Uebersetzung))
            {
                Uebersetzung = "";
            }
            else if (((FenvitoRichTextBox)SelectedTab.Controls[0]).Text == "")
            {
                ((FenvitoRichTextBox)SelectedTab.Controls[0]).Text = Uebersetzung;
            }
            else
            {
                ((FenvitoRichTextBox)SelectedTab.Controls[0]).Text = ((FenvitoRichTextBox)SelectedTab.Controls[0]).Text + "\r\n" + Uebersetzung;
            }
        }
        catch (Exception ex)
        {
            VerweisManager.SendeNachricht(Sprachtools.Translate("Bitte, geben Sie eine Übersetzung für diesen Text selbst ein. Der Text enthält eine Zeichenfolge, deren automatische Übersetzung einen Programmfehler verursachen könnte."));
            Console.WriteLine("Bitte, geben Sie eine Übersetzung für diesen Text selbst ein. Der Text enthält eine Zeichenfolge, deren automatische Übersetzung einen Programmfehler verursachen könnte.", ex);
            ((FenvitoRichTextBox)SelectedTab.Controls[0]).Text = ((FenvitoRichTextBox)SelectedTab.Controls[0]).Text ?? "";
        }
    }

    public bool Speichern()
    {
        SpeichernVorbereiten();
        // With no text assigned, or with a tab above SIZELIMIT, SpeichernVorbereiten has shown the
        // message and nothing is saved.
        if (mehrsprachenText == null || TabPages.Cast<TabPage>().Skip(1).Any(tp => ((FenvitoRichTextBox)tp.Controls[0]).Rtf.Length > SIZELIMIT))
            return false;

        mehrsprachenText.Save();
        return true;
    }

    public void RechtschreibPrufung()
    {
        // Starts at 1 to skip the placeholder. Each language box is flagged and its text-change
        // completion is run.
        for (int i = 1; i < TabPages.Count; i++)
        {
            if (TabPages[i].Controls.Count > 0)
            {
                FenvitoRichTextBox zephirRichTextBox = (FenvitoRichTextBox)TabPages[i].Controls[0];
                zephirRichTextBox.IsKommunikation = true;
                zephirRichTextBox.IsBeschreibung = true;
                zephirRichTextBox.OnTextChangedComplete();
            }
        }
    }

    public void SpeichernVorbereiten(bool? OverrideRtfModus = null)
    {
        // Collects the languages that still have a tab for the deletion pass below.
        ArrayList sprachIDs = new ArrayList();
        // Index 0 is tabPageNeu and has no rich text box. Every other page must hold a
        // FenvitoRichTextBox tagged with a SprachText.
        for (int i = 1; i < TabPages.Count; i++)
        {
            Control control = TabPages[i].Controls[0];
            FenvitoRichTextBox zephirRichTextBox = (FenvitoRichTextBox)control;
            string rtf = zephirRichTextBox.Rtf;
            // An oversized tab stops the whole pass. Tabs before it have already been copied, and
            // the deletion pass does not run.
            if (rtf.Length > SIZELIMIT)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die maximale zulässige Größe für Textbausteine beträgt 1 Megabyte."), Sprachtools.Translate("Textbaustein zu groß"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            string klartext = zephirRichTextBox.Text;
            SprachText sprachText = (SprachText)control.Tag;
            sprachText.Text = klartext;
            sprachText.Rtf = rtf;
            sprachIDs.Add(sprachText.SprachID);
            // Column 2 is written only for modified rows. A null OverrideRtfModus lets each
            // SprachText's RtfModus choose RTF or plain text; a value forces that choice for all
            // tabs.
            if (sprachText.zdr.IsModified)
            {
                if (!OverrideRtfModus.HasValue ? sprachText.RtfModus : OverrideRtfModus.Value)
                {
                    sprachText.zdr[2] = rtf ?? "";
                }
                else
                {
                    sprachText.zdr[2] = klartext ?? "";
                }
            }

            // A row whose column 0 is 0 gets an empty column 2 when the box's plain text is empty.
            if (sprachText.zdr.GetInt32(0) == 0 && klartext == "")
            {
                sprachText.zdr[2] = "";
            }
        }

        if (mehrsprachenText == null)
        {
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Dem Control wurde kein Mehrsprachentext-Objekt zugewiesen."), Sprachtools.Translate("Objektverweisfehler"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
        }

        // Texts whose language has no tab, for example after SpracheLöschen, are deleted. With
        // texts de, en, fr and tabs de, fr, only en is deleted. The loop runs backwards so indices
        // stay valid if Delete removes the entry.
        for (int num = mehrsprachenText.Texte.Count - 1; num >= 0; num--)
        {
            bool tabVorhanden = false;
            foreach (int sprachID in sprachIDs)
            {
                if (mehrsprachenText.Texte[num].SprachID == sprachID)
                {
                    tabVorhanden = true;
                    break;
                }
            }

            if (!tabVorhanden)
            {
                mehrsprachenText.Texte[num].Delete();
            }
        }
    }

    public void SpracheLöschen()
    {
        SpracheLöschen(this, new EventArgs());
    }

    /// <summary>
    /// Validiert den Inhalt der Controls auf Gültigkeit.
    /// </summary>
    /// <returns>True bei valider Eingabe.</returns>
    public bool ValidateAndAcceptChanges()
    {
        CancelEventArgs cancelEventArgs = new CancelEventArgs();
        OnValidating(cancelEventArgs);
        return !cancelEventArgs.Cancel;
    }

    private void IrgendEtwasWurdeVerändert(object sender, EventArgs e)
    {
        // Programmatic changes, protected mode and hidden controls do not count as edits.
        if (noEvents || isProtected || !Visible)
        {
            return;
        }

        SprachText sprachText = (SprachText)((FenvitoRichTextBox)sender).Tag;
        if (sprachText == null)
        {
            return;
        }

        // For a row not yet modified, the SprachText's stored Rtf is written to column 2, not the
        // box's new content. The box content is copied later by SpeichernVorbereiten.
        if (!sprachText.zdr.IsModified)
        {
            sprachText.zdr[2] = sprachText.Rtf;
        }

        ContentChanged?.Invoke(null, null);
        MeldeAktuelleEigenschaftenGeändert();
    }

    public void MehrsprachenTextTab_SelectedIndexChanged(object sender, EventArgs e)
    {
        // While protected or suppressed, the placeholder cannot stay selected: index 0 moves to 1.
        if (isProtected || noEvents)
        {
            if (SelectedIndex == 0)
            {
                SelectedIndex = 1;
            }
        }
        else
        {
            // Selecting the placeholder opens the language dialog, which may select another tab
            // and re-enter this handler.
            if (SelectedTab == tabPageNeu && tabcontrolsnichtsynchronisieren)
            {
                NeueSprache(null, null);
            }

            // Tabs may have been removed since the last selection, so the stored index is clamped.
            if (lastTabPageIndex >= TabPages.Count)
            {
                lastTabPageIndex = TabPages.Count - 1;
            }

            // The palette is moved to the new box only when the previous and current tabs each
            // hold exactly one rich text box. Leaving the placeholder, which has no controls, does
            // not move it.
            if (!Protected && SelectedTab != null && TabPages[lastTabPageIndex].Controls.Count == 1 && TabPages[lastTabPageIndex].Controls[0] is FenvitoRichTextBox && PaletteMehrsprache != null && SelectedTab.Controls.Count == 1 && SelectedTab.Controls[0] is FenvitoRichTextBox)
            {
                FenvitoRichTextBox rtb = SelectedTab.Controls[0] as FenvitoRichTextBox;
                PaletteMehrsprache.RichtextboxPalette = rtb;
            }

            lastTabPageIndex = SelectedIndex;
            MeldeAktuelleEigenschaftenGeändert();
        }
    }

    /// <summary>
    /// Event für Tabpage Kontextmenu-Auswahl.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MouseWasUp(object sender, MouseEventArgs e)
    {
        // Hit-tests the tab headers. The placeholder is skipped unless it is the only tab. The tab
        // is selected before the menu is shown, so Löschen acts on the clicked language.
        if (e.Button == MouseButtons.Right && !isProtected && tabcontrolsnichtsynchronisieren)
        {
            Point p = new Point(e.X, e.Y);
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (GetTabRect(i).Contains(p) && (TabPages.Count == 1 || i != 0))
                {
                    Focus();
                    SelectedIndex = i;
                    sprachTabContextMenu.Show(this, p);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Ruft die Dialogbox für die Auswahl einer Sprache auf, ggfls. kann eine neue Sprache zum Mehrsprachenobjekt hinzugefügt werden.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void NeueSprache(object sender, EventArgs e)
    {
        if (User.Current == null)
        {
            return;
        }

        // The dialog is opened in table-format mode only when an assigned text uses
        // RTFTabellenformat.
        bool textmodus = mehrsprachenText != null && mehrsprachenText.MehrsprachenTextModus == eMehrsprachenTextModus.RTFTabellenformat;
        using (Sprachauswahl sprachauswahl = new Sprachauswahl(DatabaseLibrary.DbConnection.Current, textmodus))
        {
            if (sprachauswahl.ShowDialog(FindForm()) == DialogResult.OK)
            {
                foreach (TabPage tabPage in TabPages)
                {
                    // A language that already has a tab is just selected. The return skips the
                    // ContentChanged at the end.
                    if (tabPage != tabPageNeu && sprachauswahl.SprachID == ((SprachText)tabPage.Controls[0].Tag).SprachID)
                    {
                        SelectedTab = tabPage;
                        return;
                    }
                }

                bool flag = false;
                if (mehrsprachenText == null)
                {
                    flag = true;
                    // The field is set directly, so the setter's rebuild does not run and the
                    // existing tabs remain.
                    mehrsprachenText = new MehrsprachenText(true);
                }

                SprachText sprachText = new SprachText(mehrsprachenText, sprachauswahl.SprachID, sprachauswahl.Sprache);
                if (flag)
                {
                    List<int> list = new List<int>();
                    // For a newly created text, the rows are scanned for a repeated column 1
                    // value. At the first repeat, zdt.DeleteRow(0) is called and Texte[0] is
                    // removed, then the scan stops and the text is saved.
                    mehrsprachenText.zdt.First();
                    while (!mehrsprachenText.zdt.EOF)
                    {
                        int @int = mehrsprachenText.zdt.GetInt32(1);
                        if (list.Contains(@int))
                        {
                            mehrsprachenText.zdt.DeleteRow(0);
                            mehrsprachenText.Texte.RemoveAt(0);
                            break;
                        }

                        list.Add(@int);
                        mehrsprachenText.zdt.Next();
                    }

                    mehrsprachenText.Save();
                }

                TabPage tabPage2 = NeuenSprachTabErzeugen(sprachauswahl.Sprache, "", sprachText);
                SelectedTab = tabPage2;
                SelectedTab.Controls[0].Focus();
            }
            else
            {
                // On cancel the previous tab is reselected, or tab 1 when the previous index was
                // the placeholder.
                SelectedIndex = ((lastTabPageIndex > 0) ? lastTabPageIndex : 1);
            }
        }

        ContentChanged?.Invoke(null, null);
    }

    /// <summary>
    /// Holt eine Übersetzung des aktuellen RTF-Textes aus der Google Übersetzung (Deutsch->Ziel- Sprache)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void RTBuebersetzer(object sender, EventArgs e)
    {
        // Translates tab 1's plain text, using tab 1's title as source and the selected tab's
        // title as target. The result goes into the selected tab.
        string uebersetzung = Sprache.WebTranslateMulti(((FenvitoRichTextBox)TabPages[1].Controls[0]).Text, TabPages[1].Text, SelectedTab.Text);
        RTBUebersetzungskontrolle(uebersetzung);
    }

    /// <summary>
    /// Holt eine Übersetzung des aktuellen RTF-Textes aus der Google Übersetzung (Deutsch->Englisch->Ziel- Sprache)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void RTBUmweguebersetzer(object sender, EventArgs e)
    {
        // Same as RTBuebersetzer, but through the detour translation routine.
        string uebersetzung = Sprache.umwegUebersetzer(((FenvitoRichTextBox)TabPages[1].Controls[0]).Text, TabPages[1].Text, SelectedTab.Text);
        RTBUebersetzungskontrolle(uebersetzung);
    }

    /// <summary>
    /// Löscht die aktive Sprachversion aus dem Dialog.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void SpracheLöschen(object sender, EventArgs e)
    {
        // Neither the placeholder nor the client language tab can be removed.
        if (SelectedIndex <= 0)
        {
            return;
        }

        if (((SprachText)TabPages[SelectedIndex].Controls[0].Tag).SprachID == Mandant.Current.SprachID)
        {
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Standardsprache kann nicht gelöscht werden."), Sprachtools.S_Warnung, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // The handler is detached so the index change caused by the removal cannot open the
        // dialog. It is reattached on success and in the catch. Only the tab is removed; the
        // SprachText is deleted later by SpeichernVorbereiten because its language no longer has a
        // tab.
        SelectedIndexChanged -= MehrsprachenTextTab_SelectedIndexChanged;
        string text = SelectedTab.Text;
        try
        {
            TabPages.RemoveAt(SelectedIndex);
            // When selection falls back to index 0, the placeholder is reassigned there and tab 1
            // is selected if one exists.
            if (SelectedIndex == 0)
            {
                TabPages[0] = tabPageNeu;
                if (TabPages.Count > 1)
                {
                    SelectedIndex = 1;
                }
            }

            ContentChanged?.Invoke(null, null);
            SelectedIndexChanged += MehrsprachenTextTab_SelectedIndexChanged;
        }
        catch (Exception eX)
        {
            SelectedIndexChanged += MehrsprachenTextTab_SelectedIndexChanged;
            VerweisManager.SendeAusnahme(eX);
        }
    }

    /// <summary>
    /// Simuliert selbstüberwachende Aktualisierung.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ZRTB_Contenchanged(object sender, EventArgs e)
    {
        // Any box change reruns the spell check on all tabs. Validierung is then armed unless
        // protected, which enables the font check in ZRTB_Validating.
        RechtschreibPrufung();
        ((FenvitoRichTextBox)sender).Validierung = false;
        if (!Protected)
        {
            ((FenvitoRichTextBox)sender).Validierung = true;
        }
    }

    /// <summary>
    /// Event für automatische Validierungskontrolle.
    /// Hier findet die Validierung des Fonttables im markierten RTF-Text statt.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ZRTB_Validating(object sender, CancelEventArgs e)
    {
        // The font check runs only for an armed, unprotected box, outside suppression, and with
        // FixUnknowFontsInRTF on.
        if (noEvents || isProtected || sender == null || !(sender is FenvitoRichTextBox) || !((FenvitoRichTextBox)sender).Validierung)
        {
            return;
        }

        if (!FixUnknowFontsInRTF)
        {
            return;
        }

        FenvitoRichTextBox zephirRichTextBox = (FenvitoRichTextBox)sender;
        if ((zephirRichTextBox != null && !zephirRichTextBox.Validierung) || zephirRichTextBox.Text == null)
        {
            return;
        }

        // Math.Abs never returns a negative value, so this block runs on every validating pass
        // that gets this far.
        if (Math.Abs(zephirRichTextBox.Text.Length - zephirRichTextBox.PreviousTextLength) >= 0)
        {
            FontsComboBox fontsComboBox = new FontsComboBox();
            List<string> listFonts = fontsComboBox.ListFonts;
            // The distinct font names from the RTF font table are compared with the font list from
            // FontsComboBox.
            UnknownFontObjekt unknownFontObjekt = RichTextConverter.TextPossesUnknownFont(RichTextConverter.ExtractFontnamesFromFonttable(RichTextConverter.GetFonttable(zephirRichTextBox.Rtf)).Distinct().ToArray(), listFonts);
            if (unknownFontObjekt != null && unknownFontObjekt.HasUnknownFonts)
            {
                int selectionStart = zephirRichTextBox.SelectionStart;
                // TextChanged is detached and painting is suspended, so the per-character edits
                // below raise no ContentChanged. Caret, painting and handler are restored
                // afterwards.
                zephirRichTextBox.TextChanged -= IrgendEtwasWurdeVerändert;
                zephirRichTextBox.SuspendPainting();
                // Each character is selected alone. Each replacement inserts exactly one
                // character, so the text length and the loop index stay valid.
                for (int i = 0; i < zephirRichTextBox.TextLength; i++)
                {
                    zephirRichTextBox.Select(i, 1);
                    if (zephirRichTextBox.SelectionFont == null || zephirRichTextBox.SelectionFont.FontFamily == null || unknownFontObjekt.UnbekannteFonts == null)
                    {
                        continue;
                    }

                    Trace.WriteLine(zephirRichTextBox.SelectionFont.FontFamily.Name + " in [" + string.Join(", ", unknownFontObjekt.UnbekannteFonts) + "] ?");
                    if (!unknownFontObjekt.UnbekannteFonts.Contains(zephirRichTextBox.SelectionFont.FontFamily.Name))
                    {
                        continue;
                    }

                    // Listed characters in Cambria Math are replaced by a single character in
                    // another font. Other Cambria Math characters keep their font.
                    if (zephirRichTextBox.SelectionFont.FontFamily.Name == "Cambria Math")
                    {
                        if (zephirRichTextBox.SelectedText[0] == '≈')
                        {
                            zephirRichTextBox.SelectionFont = new System.Drawing.Font("Symbol", 10f, FontStyle.Regular, GraphicsUnit.Point, 2);
                            zephirRichTextBox.SelectedText = "»";
                        }
                        else if (zephirRichTextBox.SelectedText[0] == '≤')
                        {
                            zephirRichTextBox.SelectionFont = new System.Drawing.Font("Symbol", 10f, FontStyle.Regular, GraphicsUnit.Point, 2);
                            zephirRichTextBox.SelectedText = "£";
                        }
                        else if (zephirRichTextBox.SelectedText[0] == '≥')
                        {
                            zephirRichTextBox.SelectionFont = new System.Drawing.Font("Symbol", 10f, FontStyle.Regular, GraphicsUnit.Point, 2);
                            zephirRichTextBox.SelectedText = "³";
                        }
                        else if (zephirRichTextBox.SelectedText[0] == 916)
                        {
                            zephirRichTextBox.SelectionFont = new System.Drawing.Font("Arial", 10f, FontStyle.Regular, GraphicsUnit.Point, 2);
                            zephirRichTextBox.SelectedText = "Δ";
                        }
                        else if (zephirRichTextBox.SelectedText[0] == '\n')
                        {
                            zephirRichTextBox.SelectionFont = SchriftartVoreinstellungen.ArtikelTexte.Font;
                            zephirRichTextBox.SelectedText = "\n";
                        }
                    }
                    else
                    {
                        // Characters in any other unknown font get the ArtikelTexte default font.
                        zephirRichTextBox.SelectionFont = SchriftartVoreinstellungen.ArtikelTexte.Font;
                    }
                }

                Trace.WriteLine("Neue  Fonttabelle: " + RichTextConverter.GetFonttable(zephirRichTextBox.Rtf));
                zephirRichTextBox.SelectionLength = 0;
                zephirRichTextBox.ResumePainting();
                zephirRichTextBox.TextChanged += IrgendEtwasWurdeVerändert;
                zephirRichTextBox.SelectionStart = selectionStart;
                string text = "";
                foreach (string unbekannteFonts in unknownFontObjekt.UnbekannteFonts)
                {
                    text = text + unbekannteFonts + "\n";
                }

                // The user is shown the list of replaced fonts. Disarming Validierung stops a
                // repeat until the next content change.
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der eingefügte Text hat eine unbekannte Schriftart:\n{0}Diese Schriftart wird automatisch in die Schrifart Ihrer Voreinstellung umgewandelt.Bitte benutzen Sie gegebenenfalls die Palette, um den Text neu zu formatieren.", text), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                ((FenvitoRichTextBox)sender).Validierung = false;
            }
        }

        // Updates the baseline length for the next validation.
        zephirRichTextBox.PreviousTextLength = zephirRichTextBox.Text.Length;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// tabPageNeu is only created here; the constructor adds it as tab 0. The SelectedIndexChanged
    /// subscription made here is the one SpracheLöschen detaches and reattaches.
    /// </summary>
    private void InitializeComponent()
    {
        this.sprachTabContextMenu = new System.Windows.Forms.ContextMenu();
        this.tabPageNeu = new System.Windows.Forms.TabPage();
        this.SuspendLayout();
        // 
        // tabPageNeu
        // 
        this.tabPageNeu.ImageIndex = 0;
        this.tabPageNeu.Location = new System.Drawing.Point(4, 22);
        this.tabPageNeu.Name = "tabPageNeu";
        this.tabPageNeu.Size = new System.Drawing.Size(292, 274);
        this.tabPageNeu.TabIndex = 0;
        this.tabPageNeu.Text = "Neu";
        // 
        // MehrsprachenTextTab
        // 
        this.ItemSize = new System.Drawing.Size(52, 18);
        this.SelectedIndex = 0;
        this.Size = new System.Drawing.Size(300, 300);
        this.Text = "MehrsprachenTextTab";
        this.SelectedIndexChanged += new System.EventHandler(this.MehrsprachenTextTab_SelectedIndexChanged);
        this.ResumeLayout(false);
    }
}
