/*
 * Carries the event data for folder-tree edits and drops: a node with its path, or a node with the
 * dropped entries. Both are fixed at construction through private setters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
    /// <summary>
    /// Klasse TreeViewEditEventArgs
    /// </summary>
    public class TreeViewEditEventArgs: EventArgs
	{
    #region Felder
    public TreeNode Knoten{ get; private set;}
    public string Pfad{ get; private set;}
    #endregion

    #region Konstruktor
    public TreeViewEditEventArgs(string Pfad, TreeNode Knoten)
		{
			this.Pfad = Pfad;
			this.Knoten = Knoten;
		}
    #endregion
  }

    public class TreeViewDropEventArgs : EventArgs
  {
    #region Felder
    public TreeNode Knoten { get; private set; }

    /// <summary>
    /// Each key is a dropped file path or a document key. For plain file drops the Dokumente value
    /// is null, and the array itself may be null.
    /// </summary>
    public KeyValuePair<string, Dokumente>[] KvpDoks { get; private set; }
    #endregion

    #region Konstruktor
    public TreeViewDropEventArgs(TreeNode Knoten, KeyValuePair<string, Dokumente>[] KvpDoks)
    {
      this.Knoten = Knoten;
      this.KvpDoks = KvpDoks;
    }
    #endregion
  }
}
