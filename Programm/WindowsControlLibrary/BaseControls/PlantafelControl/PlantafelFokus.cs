/*
 * Tracks the focused element of a plan board and any drag-and-drop started from it. Init records
 * the focus and the mouse origin and clears earlier drag state. When dragging is allowed and a
 * cursor control exists, Init also picks the dragged object, the grab offset and a DragMode from
 * the mouse button, and raises FokusChanged when the focus or the dragged object changes. Drag
 * moves or resizes the dragged rectangle once the mouse has moved more than 3 pixels, and
 * ClearDragDrop resets the mode and the cursor.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
	public class PlantafelFokus
	{
		/// <summary>
		/// The mouse position given to Init is the reference for the 3-pixel drag threshold and for
		/// detecting the edges in middle-button drags.
		/// </summary>
		private Point mausOffsetOrigin;
		/// <summary>
		/// AllowDragging fills this when planning is refused, and Drag sends it as a message.
		/// </summary>
		private String dragDropWarning = null;
		protected Control cursorControl;
		/// <summary>
		/// The distance from the grab point to the dragged rectangle's corner, subtracted from the
		/// mouse position in Drag.
		/// </summary>
		protected Point DragDropOffset;


		public bool ShowContextMenu { get; set; } = true;

		public PlantafelFokus(Plantafel Plantafel, Control CursorControl = null)
		{
			this.Plantafel = Plantafel;
			this.cursorControl = CursorControl;
		}

		protected Plantafel Plantafel { get; }

		protected PlantafelKontext Kontext => Plantafel.Kontext;

		public IFokusElement FokusElement { get; private set; }
		protected bool OriginPlantafel { get; private set; }
		public EventHandler FokusChanged;

		public FokusObjekt DragDropObjekt { get; protected set; }
		public virtual DragMode DragMode { get; protected set; } = DragMode.None;
		public bool IsDragging { get; protected set; }
		public bool CanDragging => DragMode != DragMode.None;
		protected bool AllowNettoDrag { get; set; } = false;

		public void Init()
		{
			this.Init(null);
		}

		public void Init(IFokusElement FokusElement)
		{
			Init(FokusElement, new Point(), MouseButtons.Left, false, false, false);
		}

		public virtual void Init(IFokusElement FokusElement, Point MausOffset, MouseButtons MouseButton, Boolean AllowDragging, Boolean OriginPlantafel, Boolean ResetShowContextMenu)
		{
			try
			{
				var oldFokus = this.FokusElement;
				var oldDragDrop = DragDropObjekt;
				this.FokusElement = FokusElement;
				this.mausOffsetOrigin = MausOffset;
				this.OriginPlantafel = OriginPlantafel;
				// Once the flag is false it stays false unless the caller asks for a reset.
				this.ShowContextMenu = ResetShowContextMenu || ShowContextMenu;

				// ClearDragDrop leaves DragDropObjekt as it is, so without a new drag the previous
				// object stays set for the comparison below.
				this.ClearDragDrop();

				if (this.FokusElement != null && this.cursorControl != null && AllowDragging)
				{
					if (this.AllowDragging(this.FokusElement, out this.dragDropWarning))
					{
						// The board's existing object for the element is used; otherwise a new
						// FokusObjekt is created for an element dragged in from outside the board.
						DragDropObjekt = Plantafel.ZeilenObjekte.GetDatenObjekt(FokusElement, false);
						if (DragDropObjekt == null)
						{
							DragDropObjekt = new FokusObjekt(Kontext, FokusElement);
							var now = DateTime.Now;
							// The width is the pixel span of the element's minimum minutes, at
							// least 10, or 150 without a minimum. For example, if 60 minutes map
							// to 120 pixels, the width is 120.
							var width = FokusElement is IDatenElement e && e.MinMinuten is int m ? Math.Max(Kontext.Zeit2Offset(now.AddMinutes(m)) - Kontext.Zeit2Offset(now), 10) : 150;
							DragDropObjekt.Rectangle = new Rectangle(new Point(0, 0), new Size(width, Kontext.DatenObjektHöhe));
						}

						if (OriginPlantafel)
						{
							// The rectangle's Y is relative to its parent row, so the row's
							// LocationY is added before the grab offset is computed.
							var drag = Util.Add(DragDropObjekt.Rectangle.Location, new Point(0, DragDropObjekt.ParentZeile?.LocationY ?? 0));
							DragDropOffset = Util.Subtract(this.mausOffsetOrigin, drag);
						}
						else
							DragDropOffset = new Point(MouseButton == MouseButtons.Right ? DragDropObjekt.Rectangle.Width : 0, Kontext.DatenObjektHöhe / 2);

						switch (MouseButton)
						{
							case MouseButtons.Left:
								DragMode = AllowNettoDrag ? DragMode.NettoStart : DragMode.Brutto;
								WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired(() => { return this.cursorControl.Cursor = Cursors.SizeAll; });
								break;
							case MouseButtons.Right:
								DragMode = AllowNettoDrag ? DragMode.NettoEnde : DragMode.Brutto;
								WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired(() => { return this.cursorControl.Cursor = Cursors.SizeAll; });
								break;
							case MouseButtons.Middle:
								if (OriginPlantafel && DragDropObjekt is DatenObjekt)
								{
									// Within 10 px of an edge the middle button resizes that edge;
									// elsewhere it moves the object. For a rectangle spanning 100
									// to 200, mouse X 195 gives BruttoEnde, 105 gives BruttoStart
									// and 150 gives Brutto.
									if (this.mausOffsetOrigin.X >= DragDropObjekt.Rectangle.Right - 10)
									{
										DragMode = DragMode.BruttoEnde;
										WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired(() => { return this.cursorControl.Cursor = Cursors.SizeWE; });
									}
									else if (this.mausOffsetOrigin.X <= DragDropObjekt.Rectangle.Left + 10)
									{
										DragMode = DragMode.BruttoStart;
										WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired(() => { return this.cursorControl.Cursor = Cursors.SizeWE; });
									}
									else
									{
										DragMode = DragMode.Brutto;
										WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired(() => { return this.cursorControl.Cursor = Cursors.SizeAll; });
									}
								}
								else
									ClearDragDrop();
								break;
							default:
								ClearDragDrop();
								break;
						}
					}
					else if (this.dragDropWarning != null)
					{
						// Planning was refused with a message, so Drag will send the message and
						// then clear the state.
						DragMode = DragMode.ShowWarning;
					}
				}
				if (!ReferenceEquals(this.FokusElement, oldFokus) || !ReferenceEquals(DragDropObjekt, oldDragDrop))
					FokusChanged?.Invoke(this, new EventArgs());
			}
			catch (Exception ex)
			{
				this.ClearDragDrop();
				Daten.VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, Daten.MessageOutput.InternalErrorLog | Daten.MessageOutput.LogFull);
			}
		}

		public virtual Boolean AllowDragging(IFokusElement FokusElement, out String FehlerMessage)
		{
			return Kontext.ErlaubePlanung(FokusElement, out FehlerMessage);
		}

		public virtual Boolean Drag(Point MausOffset)
		{
			using (DatabaseLibrary.Tools.Measure.UsingSpan("PlantafelFokus.Drag"))
			{
				if (!this.CanDragging)
					return false;
				if (!this.IsDragging)
				{
					// Movement of up to 3 px on both axes counts as a click; beyond that, dragging
					// starts and the context menu is suppressed.
					if (Math.Abs(MausOffset.X - mausOffsetOrigin.X) > 3 || Math.Abs(MausOffset.Y - mausOffsetOrigin.Y) > 3)
					{
						this.IsDragging = true;
						this.ShowContextMenu = false;
					}
				}
				if (this.IsDragging)
				{
					var oldPoint = DragDropObjekt?.Rectangle.Location;
					var newPoint = Misc.Util.Subtract(MausOffset, this.DragDropOffset);
					// Converts the mouse Y back to a value relative to the parent row.
					newPoint.Offset(0, -(DragDropObjekt?.ParentZeile?.LocationY ?? 0));
					switch (DragMode)
					{
						case DragMode.NettoStart:
						case DragMode.NettoEnde:
						case DragMode.Brutto:
							DragDropObjekt.Rectangle.Location = newPoint;
							return true;
						case DragMode.BruttoStart:
							// The left edge follows the mouse but stays no later than the end
							// minus the minimum minutes. The width shrinks by as much as the edge
							// moved, which keeps the right edge fixed; for example, moving from
							// 100 to 120 shrinks the width by 20.
							var newX = Math.Min(newPoint.X, Kontext.Zeit2Offset(DragDropObjekt.EndeZeit - TimeSpan.FromMinutes(((DatenObjekt)DragDropObjekt).DatenElement.MinMinuten ?? 0)));
							DragDropObjekt.Rectangle.X = newX;
							DragDropObjekt.Rectangle.Width -= newX - oldPoint.Value.X;
							return true;
						case DragMode.BruttoEnde:
							// The right edge follows the mouse but stays no earlier than the start
							// plus the minimum minutes. Adding the width change to
							// DragDropOffset.X keeps the next newPoint.X equal to the unchanged
							// left edge, so each call adds only further movement.
							var newWidth = Math.Max(DragDropObjekt.Rectangle.X + DragDropObjekt.Rectangle.Width + newPoint.X - oldPoint.Value.X, Kontext.Zeit2Offset(DragDropObjekt.StartZeit + TimeSpan.FromMinutes(((DatenObjekt)DragDropObjekt).DatenElement.MinMinuten ?? 0)));
							this.DragDropOffset.X += newWidth - DragDropObjekt.Rectangle.X - DragDropObjekt.Rectangle.Width;
							DragDropObjekt.Rectangle.Width = newWidth - DragDropObjekt.Rectangle.X;
							return true;
						default:
							// ShowWarning and any other unhandled mode end here: the stored
							// warning is sent and the drag ends.
							if (this.dragDropWarning != null)
								Daten.VerweisManager.SendeNachricht(this.dragDropWarning);
							this.ClearDragDrop();
							return false;
					}
				}
				return false;
			}
		}

		public virtual Boolean Drop(Point BildschirmMausPunkt)
		{
			// Dropping only ends the drag and returns false.
			this.ClearDragDrop();
			return false;
		}

		public virtual void ClearDragDrop()
		{
			this.IsDragging = false;
			this.dragDropWarning = null;
			this.DragMode = DragMode.None;
			if (this.cursorControl != null)
			{
				WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired(() => { return this.cursorControl.Cursor = Cursors.Default; });
			}
		}


		public int? GetDraglineOffsetLeft()
		{
			// The left drag line shows in the brutto modes and in NettoStart; the right drag line
			// shows in the brutto modes and in NettoEnde.
			if (IsDragging && (PlantafelTools.IsBrutto(DragMode) || this.DragMode == DragMode.NettoStart))
				return DragDropObjekt.Rectangle.Left;
			return null;
		}

		public int? GetDraglineOffsetRight()
		{
			if (IsDragging && (PlantafelTools.IsBrutto(DragMode) || this.DragMode == DragMode.NettoEnde))
				return DragDropObjekt.Rectangle.Right;
			return null;
		}
	}
}
