/*
 * Defines the event-argument types that the data grid hands to subscribers, and a relay class that
 * republishes low-level cell events under its own sender. Every argument constructor checks
 * User.Current first and, when no user is set, returns before assigning anything, so all fields
 * keep their default values. ZephirDataGrid3CurrentCell receives the original sender and event
 * arguments, wraps them in the matching argument type and raises its own event. Handlers see the
 * relay as sender and reach the originating control through OriginalSender.
 */
using System;
using WindowsControlLibrary.Benutzerverwaltung;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Drawing;

namespace WindowsControlLibrary.BaseControls
{
    public class ZephirDataGrid3DataSetChageEventArgs : EventArgs
    {
        public DataSet OldDataSet;
        public DataSet NewDataSet;

        /// <summary>
        /// The new data set comes first and the old one second, the reverse of the field order
        /// above.
        /// </summary>
        public ZephirDataGrid3DataSetChageEventArgs(DataSet DSnew, DataSet DSold)
        {
            // Without a current user the object is returned half-built: OldDataSet and NewDataSet
            // stay null, so handlers must test them before use.
            if (User.Current == null)
            {
                return;
            }
            OldDataSet = DSold;
            NewDataSet = DSnew;
        }
    }

    public class ZephirDataGrid3DataTableChageEventArgs : EventArgs
    {
        /// <summary>
        /// A new list holding the data set's tables at construction time; tables later added to or
        /// removed from the data set do not appear here, though the listed tables are the same
        /// objects.
        /// </summary>
        public List<DataTable> IncludedTables;
        public DataTable ChagedTable;
        public ChageStyle Style;


        public ZephirDataGrid3DataTableChageEventArgs(DataSet DS, DataTable DT, ChageStyle Style)
        {
            if (User.Current == null)
            {
                return;
            }
            IncludedTables = new List<DataTable>();
            // DS is dereferenced here, so a null data set throws once a user is current; with no
            // user the constructor has already returned and DS is never touched.
            foreach (DataTable Table in DS.Tables)
            {
                IncludedTables.Add(Table);
            }

            ChagedTable = DT;
            // The parameter Style hides the field of the same name, so this. is required to assign
            // the field.
            this.Style = Style;
        }
    }

    public class ZephirDataGrid3TableContentChageEventArgs : EventArgs
    {
        public DataTable CurrentTable;
        /// <summary>
        /// Defaults to Point.Empty, (0,0), when the user check stops construction, which looks the
        /// same as a real entry at the origin.
        /// </summary>
        public Point EntryPos;
        public Object OldContent;
        public Object NewContent;

        public ZephirDataGrid3TableContentChageEventArgs(DataTable DT, Point P, Object Old, Object Neu)
        {
            if (User.Current == null)
            {
                return;
            }
            CurrentTable = DT;
            EntryPos = P;
            OldContent = Old;
            NewContent = Neu;
        }
    }

    /// <summary>
    /// Argumente für Background Datenarbeit
    /// </summary>
    public class ZephirDataGrid3CellContentReadAndWriteEventArgs : EventArgs
    {
        public DataGridCell Cell;
        public Object OldContent;
        public Object NewContent;
        /// <summary>
        /// Left at the enum's default value when no user is current, so a handler cannot tell that
        /// case from a real read or write by this field alone.
        /// </summary>
        public AccessModus ReadOrWrite;

        public ZephirDataGrid3CellContentReadAndWriteEventArgs(DataGridCell DGC, Object Old, Object Neu, AccessModus AM)
        {
            if (User.Current == null)
            {
                return;
            }
            Cell = DGC;
            OldContent = Old;
            NewContent = Neu;
            ReadOrWrite = AM;
        }
    }

    /// <summary>
    /// Argumente für Maus Events im Cursor
    /// </summary>
    public class ZephirDataGrid3CurrentCellMouseEventArgs : EventArgs
    {
        public object OriginalSender;
        public EventArgs OriginalEvent;
        /// <summary>
        /// Holds the caller's mouse-event value alongside the raw EventArgs, so handlers can branch
        /// on it without casting OriginalEvent.
        /// </summary>
        public OriginalMouseEvent SourceEvent;

        public ZephirDataGrid3CurrentCellMouseEventArgs(object O, EventArgs EA, OriginalMouseEvent OME)
        {
            if (User.Current == null)
            {
                return;
            }
            OriginalSender = O;
            OriginalEvent = EA;
            SourceEvent = OME;
        }
    }

    public class ZephirDataGrid3CurrentCellSizingEventArgs : EventArgs
    {
        public object OriginalSender;
        public EventArgs OriginalEventArgs;

        public ZephirDataGrid3CurrentCellSizingEventArgs(object O, EventArgs EA)
        {
            if (User.Current == null)
            {
                return;
            }
            OriginalSender = O;
            OriginalEventArgs = EA;
        }
    }

    /// <summary>
    /// Argumente für Keyboard Events im Cursor
    /// </summary>
    public class ZephirDataGrid3CurrentCellKeyEventArgs : EventArgs
    {
        public object OriginalSender;
        public EventArgs OriginalEventArgs;
        /// <summary>
        /// Unlike the mouse arguments, the raw arguments are in OriginalEventArgs and this field
        /// holds the key-event value.
        /// </summary>
        public OriginalKeyEvent OriginalEvent;

        public ZephirDataGrid3CurrentCellKeyEventArgs(object O, EventArgs EA, OriginalKeyEvent OKE)
        {
            if (User.Current == null)
            {
                return;
            }
            OriginalSender = O;
            OriginalEventArgs = EA;
            OriginalEvent = OKE;
        }
    }

    /// <summary>
    /// Validate Events im Cursor
    /// </summary>
    public class ZephirDataGrid3CurrentCellValidateEventArgs : EventArgs
    {
        public object OriginalSender;
        public EventArgs OriginalEventArgs;
        public OriginalValidateEvent OriginalEvent;

        public ZephirDataGrid3CurrentCellValidateEventArgs(object O, EventArgs EA, OriginalValidateEvent OVE)
        {
            if (User.Current == null)
            {
                return;
            }
            OriginalSender = O;
            OriginalEventArgs = EA;
            OriginalEvent = OVE;
        }
    }

    public class ZephirDataGrid3CurrentCellTextChangeEventArgs : EventArgs
    {
        public object OriginalSender;
        public EventArgs OriginalEventArgs;

        public ZephirDataGrid3CurrentCellTextChangeEventArgs(object O, EventArgs EA)
        {
            if (User.Current == null)
            {
                return;
            }
            OriginalSender = O;
            OriginalEventArgs = EA;
        }
    }

    public class ZephirDataGrid3CurrentCellLostFocusEventArgs : EventArgs
    {
        public object OriginalSender;
        public EventArgs OriginalEventArgs;

        public ZephirDataGrid3CurrentCellLostFocusEventArgs(object O, EventArgs EA)
        {
            if (User.Current == null)
            {
                return;
            }
            OriginalSender = O;
            OriginalEventArgs = EA;
        }
    }

    /// <summary>
    /// Klasse definiert angehängte Ereignisse, die nicht aus einer existierenden .NET Steuerelement Klasse stammen.
    /// </summary>
    public class ZephirDataGrid3CurrentCell // In diesem DataGrid sind die Events in den Funktionen anders verschaltet, da die Kooperationen mit den anderen Steuerelementen manchmal sehr komplex ist
    {
        /// <summary>
        /// Null while nobody is subscribed; MouseEvent raises it.
        /// </summary>
        public event EventHandler<ZephirDataGrid3CurrentCellMouseEventArgs> Mouse;
        public void MouseEvent(object o, EventArgs ea, OriginalMouseEvent ome)
        {
            // The null test skips creating an argument object when there are no subscribers; the
            // relay passes itself as sender and keeps the grid's sender inside the arguments.
            if (Mouse != null)
            {
                Mouse(this, new ZephirDataGrid3CurrentCellMouseEventArgs(o, ea, ome));
            }
        }

        public event EventHandler<ZephirDataGrid3CurrentCellSizingEventArgs> Sizeing;
        /// <summary>
        /// Resised raises the Sizeing event; it forwards only the sender and raw arguments, with no
        /// extra event value.
        /// </summary>
        public void Resised(object o, EventArgs ea)
        {
            if (Sizeing != null)
            {
                Sizeing(this, new ZephirDataGrid3CurrentCellSizingEventArgs(o, ea));
            }
        }

        public event EventHandler<ZephirDataGrid3CurrentCellKeyEventArgs> Keys;
        public void Key(object o, EventArgs ea, OriginalKeyEvent oke)
        {
            if (Keys != null)
            {
                Keys(this, new ZephirDataGrid3CurrentCellKeyEventArgs(o, ea, oke));
            }
        }

        /// <summary>
        /// The validation event is exposed under the name Value but raised through Validate.
        /// </summary>
        public event EventHandler<ZephirDataGrid3CurrentCellValidateEventArgs> Value;
        public void Validate(object o, EventArgs ea, OriginalValidateEvent ove)
        {
            // When a handler is attached but no user is current, it still receives arguments, only
            // with OriginalSender, OriginalEventArgs and OriginalEvent left at their defaults.
            if (Value != null)
            {
                Value(this, new ZephirDataGrid3CurrentCellValidateEventArgs(o, ea, ove));
            }
        }

        public event EventHandler<ZephirDataGrid3CurrentCellTextChangeEventArgs> TextChange;
        /// <summary>
        /// Text raises TextChange with the original sender and arguments and nothing else.
        /// </summary>
        public void Text(object o, EventArgs ea)
        {
            if (TextChange != null)
            {
                TextChange(this, new ZephirDataGrid3CurrentCellTextChangeEventArgs(o, ea));
            }
        }

        public event EventHandler<ZephirDataGrid3CurrentCellLostFocusEventArgs> LostFocus;
        /// <summary>
        /// Despite its name, Focus raises LostFocus, so it is the call that reports the current
        /// cell losing focus.
        /// </summary>
        public void Focus(object o, EventArgs ea)
        {
            if (LostFocus != null)
            {
                LostFocus(this, new ZephirDataGrid3CurrentCellLostFocusEventArgs(o, ea));
            }
        }
    }
}
