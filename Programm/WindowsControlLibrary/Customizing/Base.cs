/*
 * Ties the dynamic fields of a customizing form to the form's current database row, and runs an
 * optional external "synapse" class loaded from a DLL path. When the row changes, the form calls
 * DatensatzVerändert or DatensatzLeeren, and each field in DynamsicheFelder receives the new row.
 * Saving has two steps. SpeichereDatensatz clears the collected column values and lets each field
 * save, while SetzeItemWert collects column values. UpdateDatensatz then writes the collected
 * values to the row's table and clears them. InitialisiereSynapse looks up, registers or runs the
 * synapse for a module/form/method triple.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace WindowsControlLibrary.Customizing;

/// <summary>
/// Pairs a column name with the value to write into it; UpdateDatensatz turns each pair into a
/// Parameter.
/// </summary>
public class ItemValue
{
	public object Wert;

	public string Spalte;

	public ItemValue(string Spalte, object Wert)
	{
		this.Spalte = Spalte;
		this.Wert = Wert;
	}
}
public class Base
{
	private ICustomizingForm basisForm;

	private Table tabelle;

	private TableDefinition entitätsparameter;

	/// <summary>
	/// Static, so the flag is shared by every Base instance in the process.
	/// </summary>
	private static bool customizingModus;

	private int id;

	protected List<IDynamischesFeld> dynamsicheFelder = new List<IDynamischesFeld>();

	private List<ItemValue> itemWerte = new List<ItemValue>();

	public List<IDynamischesFeld> DynamsicheFelder => dynamsicheFelder;

	[ZephirNonSerialisable]
	public TableDefinition Entitätsparameter
	{
		get
		{
			// Built on first access from the table passed to the constructor, then reused;
			// UpdateDatensatz takes the table name and primary column name from it.
			if (entitätsparameter == null)
			{
				entitätsparameter = new TableDefinition(tabelle, tabelle.TableName);
			}
			return entitätsparameter;
		}
	}

	public static bool CustomizingMode
	{
		get
		{
			return customizingModus;
		}
		set
		{
			customizingModus = value;
		}
	}

	public int ID => id;

	public static string CustomColumnPrefix => "Custom_";

	public Base(ICustomizingForm BasisForm, Table Tabelle)
	{
		basisForm = BasisForm;
		tabelle = Tabelle;
	}

	/// <summary>
	/// Passes null instead of a row, so each field shows an empty record; the cast throws
	/// InvalidCastException for a field that does not also implement IDynamicField.
	/// </summary>
	public void DatensatzLeeren()
	{
		foreach (IDynamischesFeld feld in DynamsicheFelder)
		{
			((IDynamicField)feld).DatensatzGeändert(null);
		}
	}

	public void DatensatzVerändert()
	{
		foreach (IDynamicField feld in DynamsicheFelder)
		{
			feld.DatensatzGeändert(basisForm.DatabaseRow);
			// Masks are loaded only for an existing row; with no row the fields still receive the
			// null.
			if (basisForm.DatabaseRow != null)
			{
				feld.MaskenLaden(basisForm.DatabaseRow.ID);
			}
		}
	}

	/// <summary>
	/// Returns false only when a registered synapse fails or cannot be loaded. With no current
	/// user, no table entry, a disabled entry, or an empty path or class name, it returns true and
	/// the caller may go on.
	/// </summary>
	public bool InitialisiereSynapse(string AktModul, string AktForm, string AktMethode, object AktObjekt)
	{
		if (User.Current == null)
		{
			return true;
		}
		try
		{
			DbConnection current = DbConnection.Current;
			System.Collections.IList list = current.getSingleRow("SELECT aPfad,aKlasse,bEnabled FROM synapse WHERE aModul=? and aFormular=? and aMethode=?", new Parameter[3]
			{
				new Parameter("aModul", AktModul),
				new Parameter("aFormular", AktForm),
				new Parameter("aMethode", AktMethode)
			});
			if (list != null)
			{
				string pfad = list[0].ToString();
				string klasse = list[1].ToString();
				// A bEnabled value read as "0" disables the entry, as does an empty path or class
				// name.
				if (list[2].ToString() == "0" || pfad == "" || klasse == "")
				{
					return true;
				}
				ISynapse synapse = ObjectSupport.LoadDLLFromPathWithoutAppDomain(pfad, klasse) as ISynapse;
				// This exception is caught by the general handler at the end of the method, so the
				// user sees that handler's message and the method returns false.
				if (synapse == null)
				{
					throw new InvalidCastException(Sprachtools.Translate("Das Laden der Synapse ist fehlgeschlagen.\r\n\r\nDie Synapse \"{0}.{1}.{2}\" ist nicht vom Typ \"Zephir.Interfaces.ISynapse\".", new object[3] { AktModul, AktForm, AktMethode }));
				}
				try
				{
					return synapse.Execute(AktObjekt);
				}
				catch (Exception ex)
				{
					VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Synapse \"{0}\" hat einen Fehler verursacht:\r\n\r\n{1}", new object[2]
					{
						ex.Source,
						ex.Message
					}), ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
			}
			// There is no entry yet for this triple, so a row with just the three keys is
			// inserted, its new ID is kept in id, and the call succeeds.
			id = current.InsertValues_ID("synapse", new Parameter[3]
			{
				new Parameter("aModul", AktModul),
				new Parameter("aFormular", AktForm),
				new Parameter("aMethode", AktMethode)
			});
			return true;
		}
		catch (DllNotFoundException)
		{
			VerweisManager.SendeNachricht(Sprachtools.Translate("Die Synapse konnte nicht geladen werden\r\nder Vorgang wird abgebrochen.\r\n\r\nUrsache:\r\n- Die Pfadangabe stimmt nicht."), null, null, null, null, MessageOutput.Dialog);
			return false;
		}
		catch (Exception)
		{
			VerweisManager.SendeNachricht(Sprachtools.Translate("Die Synapse konnte nicht geladen werden\r\nder Vorgang wird abgebrochen.\r\n\r\nMögliche Ursachen:\r\n- Die Angabe des Namespaces oder der Klasse stimmt nicht\r\n- Die Klasse implementiert nicht die benötigten Methoden oder Schnittstellen."), null, null, null, null, MessageOutput.Dialog);
			return false;
		}
	}

	/// <summary>
	/// Values collected through SetzeItemWert before this call are dropped. The loop returns false
	/// at the first field whose save fails, and the remaining fields are not asked.
	/// </summary>
	public bool SpeichereDatensatz()
	{
		itemWerte.Clear();
		((Datensatz)((ICustomizedRecord)basisForm.DatabaseRow).Data).SäuberetemWerte();
		bool result = true;
		foreach (IDynamischesFeld feld in DynamsicheFelder)
		{
			if (!((IDynamicField)feld).SpeichereDatensatz())
			{
				result = false;
				break;
			}
		}
		return result;
	}

	public void SetzeItemWert(string Spalte, object Wert)
	{
		itemWerte.Add(new ItemValue(Spalte, Wert));
	}

	public void UpdateDatensatz()
	{
		Parameter[] array = new Parameter[itemWerte.Count];
		for (int i = 0; i < itemWerte.Count; i++)
		{
			array[i] = new Parameter(itemWerte[i].Spalte, itemWerte[i].Wert);
		}
		Datensatz datensatz = (Datensatz)((ICustomizedRecord)basisForm.DatabaseRow).Data;
		try
		{
			datensatz.AktualisiereDatensatz();
			if (itemWerte.Count > 0)
			{
				DbConnection.Current.EnableExceptions();
				// Runs only when values were collected. The filter is the primary column name, "="
				// and the row ID, so table T with primary column TID and row 42 gives "TID=42".
				DbConnection.Current.UpdateValues(Entitätsparameter.TableName, Entitätsparameter.PrimaryColumnName + "=" + basisForm.DatabaseRow.ID, array);
			}
		}
		catch (ZephirException ex)
		{
			// Takes the first single-quoted identifier in the message. For example, 'Custom_Farbe'
			// gives spalte "Custom_Farbe" and the user is shown "Farbe"; a name without the prefix
			// gets the general message.
			Match Treffer = Regex.Match(ex.Message, "'[a-zA-Z0-9_]+'");
			string spalte = ((Treffer.Success && Treffer.Value.Length > CustomColumnPrefix.Length) ? Treffer.Value.Substring(1, Treffer.Value.Length - 2) : null);
			if (spalte != null && Regex.IsMatch(spalte, "^" + CustomColumnPrefix))
			{
				VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Daten der Custom-Steuerelemente können nicht gespeichert werden:\r\n\r\nDie Spalte \"{0}\" existiert nicht mehr.", new object[1] { spalte.Substring(CustomColumnPrefix.Length) }), Sprachtools.Translate("Spalte existiert nicht"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Daten der Custom-Steuerelemente können nicht gespeichert werden:\r\n\r\nEine oder mehrere Spalten existieren nicht mehr."), Sprachtools.Translate("Spalte existiert nicht"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
		// Reached after success or after a ZephirException, so the next save starts empty; other
		// exceptions leave the collected values in place.
		itemWerte.Clear();
		datensatz.SäuberetemWerte();
	}
}
