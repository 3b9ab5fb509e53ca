/*
 * Builds the right-click menus for shapes, windows and walls on the plan, plus the dialog for
 * adding rows of windows and the click-driven "corner glue" between walls and shapes. Every menu
 * delegate reads the shared selection fields (shape, window, wall, wall2) when it runs, not when
 * the menu is built. It then edits the shapes or walls lists or a wall's windows and calls
 * redrawer to repaint. Cut and Copy put a clone into copyshape, copywindow or copywall and set
 * copymode; Paste reads copywindow. cornerGlue walks through successive clicks that pick two
 * partners and fills intersects through loadIntersects; a later click refits shape to rectangle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

public partial class XFloorPlan : Form
{
	private void shapeRightClick(int x2, int y2)
	{
		reset(false);
		
		ContextMenuStrip menu = new ContextMenuStrip();
		ToolStripMenuItem cut = new ToolStripMenuItem("Cut");
		ToolStripMenuItem copy = new ToolStripMenuItem("Copy");
		ToolStripMenuItem delete = new ToolStripMenuItem("Delete");
		ToolStripMenuItem flip = new ToolStripMenuItem("Flip");
		ToolStripMenuItem properties = new ToolStripMenuItem("Properties");
		
		menu.Items.Add(cut);
		menu.Items.Add(copy);
		menu.Items.Add(delete);
		menu.Items.Add(flip);
		menu.Items.Add(properties);
		
		cut.Image = img_cut;
		copy.Image = img_copy;
		delete.Image = img_delete;
		
		// Handlers are attached after Show. This works because ContextMenuStrip.Show returns
		// without waiting, and a click is only delivered later through the message loop.
		menu.Show(planbox, x2, y2);
		
		// The shape is cloned before it is removed and the field is nulled, so the copy outlives
		// the deleted original.
		cut.Click += delegate(object a, EventArgs b)
		{
			copyshape = shape.clone();
			shapes.Remove(shape);
			shape = null;
			redrawer.Invoke(this, null);
			copymode = CopyShape;
		};
		
		copy.Click += delegate(object a, EventArgs b)
		{
			copyshape = shape.clone();
			copymode = CopyShape;
		};
		
		delete.Click += delegate(object a, EventArgs b)
		{
			shapes.Remove(shape);
			shape = null;
			redrawer.Invoke(this, null);
		};
		
		flip.Click += delegate(object a, EventArgs b)
		{
			// Flipping turns the shape about by half a turn. The anchor moves to the opposite
			// corner, points[2], so the rotated shape covers the same footprint.
			shape.x0 = shape.points[2].X;
			shape.y0 = shape.points[2].Y;
			shape.angle += Math.PI;
			// The angle is wrapped back after the half turn, for example 1.5π + π = 2.5π, which
			// becomes 0.5π. An angle that lands exactly on 2π is left as it is.
			if(shape.angle > 2*Math.PI) shape.angle -= 2*Math.PI;
			shape.recalc();
			// The properties panel is reloaded so that it shows the new anchor and angle.
			loadProperties(shape);
			redrawer.Invoke(this, null);
		};
		
		properties.Click += delegate(object a, EventArgs b)
		{
			showPropertiesFrame(shape);
		};
	}
	
	private void windowRightClick(int x2, int y2)
	{
		ContextMenuStrip menu = new ContextMenuStrip();
		ToolStripMenuItem copy = new ToolStripMenuItem("Copy");
		ToolStripMenuItem cut = new ToolStripMenuItem("Cut");
		ToolStripMenuItem delete = new ToolStripMenuItem("Delete");
		ToolStripMenuItem properties = new ToolStripMenuItem("Properties");
		
		delete.Image = img_delete;
		copy.Image = img_copy;
		cut.Image = img_cut;
		
		menu.Items.Add(cut);
		menu.Items.Add(copy);
		menu.Items.Add(delete);
		menu.Items.Add(properties);
		
		menu.Show(planbox, x2, y2);	
		
		cut.Click += delegate(object a, EventArgs b)
		{
			// The window is cloned with a null wall. The copy belongs to no wall until Paste
			// clones it again with a target wall.
			copywindow = window.clone(null);
			// The window is taken out of its owning wall's list, which hides it from drawing.
			window.wall.windows.Remove(window);
			window = null;
			redrawer.Invoke(this, null);
			copymode = CopyWindow;
		};
		
		copy.Click += delegate(object a, EventArgs b)
		{
			copywindow = window.clone(null);
			copymode = CopyWindow;
		};
		
		delete.Click += delegate(object a, EventArgs b)
		{
			window.wall.windows.Remove(window);
			window = null;
			redrawer.Invoke(this, null);
		};
	}
	
	private void wallRightClick(int x2, int y2)
	{
		ContextMenuStrip menu = new ContextMenuStrip();
		ToolStripMenuItem copy = new ToolStripMenuItem("Copy");
		ToolStripMenuItem cut = new ToolStripMenuItem("Cut");
		ToolStripMenuItem delete = new ToolStripMenuItem("Delete");
		ToolStripMenuItem paste = new ToolStripMenuItem("Paste");
		ToolStripMenuItem unglue = new ToolStripMenuItem("Unglue");
		ToolStripMenuItem removewindows = new ToolStripMenuItem("Remove Windows");
		ToolStripMenuItem removedoors = new ToolStripMenuItem("Remove Doors");
		ToolStripMenuItem add = new ToolStripMenuItem("Add Windows and Doors");
		
		delete.Image = img_delete;
		copy.Image = img_copy;
		cut.Image = img_cut;
		paste.Image = img_paste;
		
		menu.Items.Add(cut);
		menu.Items.Add(copy);
		menu.Items.Add(paste);
		menu.Items.Add(delete);
		menu.Items.Add(unglue);
		menu.Items.Add(removewindows);	
		menu.Items.Add(removedoors);
		menu.Items.Add(add);
		
		// Paste only places a copied window. With nothing in copywindow the item stays disabled,
		// so the Paste handler can assume copywindow is set.
		if(copywindow == null) paste.Enabled = false;
		
		menu.Show(planbox, x2, y2);	
		
		// When both wall and wall2 are set, wall wins; the same order holds in every handler
		// below.
		cut.Click += delegate(object a, EventArgs b)
		{
			if(wall != null)
			{
				copywall = wall.clone();
				// wall.delete() runs before the wall leaves the walls list; what delete() releases
				// is defined on Wall.
				wall.delete();
				walls.Remove(wall);
				copymode = CopyWall;
			}
			else if(wall2 != null)
			{
				copywall = wall2.clone();
				wall2.delete();
				walls.Remove(wall2);
				copymode = CopyWall;
			}
			reset(false);
			redrawer.Invoke(this, null);		
		};
		
		copy.Click += delegate(object a, EventArgs b)
		{
			if(wall != null)
			{
				copywall = wall.clone();
				copymode = CopyWall;
			}
			else if(wall2 != null)
			{
				copywall = wall2.clone();
				copymode = CopyWall;
			}
			reset(false);
			redrawer.Invoke(this, null);
		};
		
		paste.Click += delegate(object a, EventArgs b)
		{
			if(wall != null)
			{
				// The clone is bound to the target wall, added to that wall's windows, and only
				// then recalculated.
				Window win = copywindow.clone(wall);
				wall.windows.Add(win);
				win.recalc();
			}
			else if(wall2 != null)
			{
				Window win = copywindow.clone(wall2);
				wall2.windows.Add(win);
				win.recalc();
			}
			reset(false);
			redrawer.Invoke(this, null);
		};
		
		delete.Click += delegate(object a, EventArgs b)
		{
			if(wall != null)
			{
				wall.delete();
				walls.Remove(wall);
			}
			else if(wall2 != null)
			{
				wall2.delete();
				walls.Remove(wall2);
			}
			// Delete clears the whole selection state, including pointd and points, not just the
			// wall references.
			wall = null;
			wall2 = null;
			pointd = null;
			points.Clear();
			
			redrawer.Invoke(this, null);
		};
		
		unglue.Click += delegate(object a, EventArgs b)
		{
			if(wall != null)
			{
				// Both ends of the wall are unglued, index 0 and index 1.
				wall.unglue(0);
				wall.unglue(1);
			}
			else if(wall2 != null)
			{
				wall2.unglue(0);
				wall2.unglue(1);
			}
			redrawer.Invoke(this, null);
		};
		
		removewindows.Click += delegate(object a, EventArgs b)
		{
			if(wall != null)
			{
				// Matches are gathered first and removed in a second pass, so the windows
				// collection is never changed while foreach is still walking it.
				ArrayList wintodelete = new ArrayList();
				foreach(object o in wall.windows)
				{
					Window w = (Window)o;
					// Only entries with type WINDOW are removed; doors stay on the wall.
					if(w.type == Window.WINDOW) wintodelete.Add(w);
				}
				foreach(object o in wintodelete)
				{
					Window w = (Window)o;
					wall.windows.Remove(w);
				}
			}
			else if(wall2 != null)
			{
				ArrayList wintodelete = new ArrayList();
				foreach(object o in wall2.windows)
				{
					Window w = (Window)o;
					if(w.type == Window.WINDOW) wintodelete.Add(w);
				}
				foreach(object o in wintodelete)
				{
					Window w = (Window)o;
					wall2.windows.Remove(w);
				}
			}
			redrawer.Invoke(this, null);
		};
		
		removedoors.Click += delegate(object a, EventArgs b)
		{
			if(wall != null)
			{
				ArrayList wintodelete = new ArrayList();
				foreach(object o in wall.windows)
				{
					Window w = (Window)o;
					// This is the mirror of Remove Windows: only entries with type DOOR are
					// removed.
					if(w.type == Window.DOOR) wintodelete.Add(w);
				}
				foreach(object o in wintodelete)
				{
					Window w = (Window)o;
					wall.windows.Remove(w);
				}
			}
			else if(wall2 != null)
			{
				ArrayList wintodelete = new ArrayList();
				foreach(object o in wall2.windows)
				{
					Window w = (Window)o;
					if(w.type == Window.DOOR) wintodelete.Add(w);
				}
				foreach(object o in wintodelete)
				{
					Window w = (Window)o;
					wall2.windows.Remove(w);
				}
			}
			redrawer.Invoke(this, null);
		};
		
		add.Click += delegate(object a, EventArgs b)
		{
			showAddWindowsFrame();
		};
	}
	
	private void showPropertiesFrame(Shape s)
	{
		loadProperties(s);
	}
	
	private void showAddWindowsFrame()
	{
		// The dialog is built only once and kept in addwindowsframe. Later calls reuse the same
		// controls, so earlier selections and typed text are still there.
		if(addwindowsframe == null)
		{
			Button btn_apply, btn_cancel;
		
			addwindowsframe = new Form();
			addwindowsframe.Size = new Size(320, 230);
			addwindowsframe.Text = "Add windows...";
			addwindowsframe.MaximizeBox = false;
			addwindowsframe.FormBorderStyle = FormBorderStyle.FixedDialog;
			
			addLabel(addwindowsframe, new Rectangle(5, 5, 50, 20), "Add:");
			
			ComboBox typebox = new ComboBox();
			typebox.SetBounds(60, 5, 180, 20);
			addwindowsframe.Controls.Add(typebox);
			// Indices 0–3 are windows and the opening; indices 4 and up are doors. The handler
			// below depends on this order.
			typebox.Items.AddRange(new object[] {"Single Pane Window", "Double Pane Window", "Triple Pane Window",
				"Opening", "Single Door", "Double Door", "Pocket Door", "Sliding Door", "Single Fold Door", "Bi-fold Door"});
			typebox.SelectedIndex = 0;
			
			addLabel(addwindowsframe, new Rectangle(5, 35, 50, 20), "Width:");
			
			ComboBox widthbox = new ComboBox();
			widthbox.SetBounds(60, 35, 80, 20);
			addwindowsframe.Controls.Add(widthbox);
			string[] sizes = new string[20];
			// The widths run 18, 21, … up to 75 (18 + 3·19). Index 4 is 18 + 12 = 30.
			for(int i=0; i<20; i++) sizes[i] = sizeToString(18+3*i);
			widthbox.Items.AddRange(sizes);
			widthbox.SelectedIndex = 4;
			
			addLabel(addwindowsframe, new Rectangle(150, 35, 60, 20), "Origin:");
			
			ComboBox orbox = new ComboBox();
			orbox.SetBounds(210, 35, 100, 20);
			addwindowsframe.Controls.Add(orbox);
			orbox.Items.AddRange(new object[] {"Point 0", "Point 1", "Mid-Point"});
			orbox.SelectedIndex = 0;
			
			addLabel(addwindowsframe, new Rectangle(5, 65, 50, 20), "Step:");
			
			TextBox stepbox = new TextBox();
			stepbox.SetBounds(60, 65, 80, 20);
			addwindowsframe.Controls.Add(stepbox);
			stepbox.Text = "4'";
			
			addLabel(addwindowsframe, new Rectangle(150, 65, 60, 20), "Number:");
			
			ComboBox numbox = new ComboBox();
			numbox.SetBounds(210, 65, 100, 20);
			addwindowsframe.Controls.Add(numbox);
			string[] nums = new string[11];
			nums[0] = "Fill";
			// Entry 0 is "Fill" and entries 1–10 are the counts "1" to "10".
			for(int i=1; i<11; i++) nums[i] = ""+i;
			numbox.Items.AddRange(nums);
			numbox.SelectedIndex = 0;
			
			CheckBox cb_midpoint = new CheckBox();
			cb_midpoint.Text = "Window at mid-point";
			cb_midpoint.SetBounds(5, 95, 200, 20);
			addwindowsframe.Controls.Add(cb_midpoint);
			cb_midpoint.Checked = true;
			
			Label initlabel = new Label();
			initlabel.Text = "Initial Step:";
			initlabel.SetBounds(5, 125, 100, 20);
			addwindowsframe.Controls.Add(initlabel);
			
			TextBox initbox = new TextBox();
			initbox.SetBounds(105, 125, 50, 20);
			addwindowsframe.Controls.Add(initbox);
			initbox.Text = "4'";
			
			btn_apply = new Button();
			btn_cancel = new Button();
			
			btn_apply.SetBounds(180, 160, 60, 25);
			btn_apply.Text = "Apply";
			addwindowsframe.Controls.Add(btn_apply);
					
			btn_cancel.SetBounds(245, 160, 60, 25);
			btn_cancel.Text = "Cancel";
			addwindowsframe.Controls.Add(btn_cancel);
			
			// The controls are handed to a WindowRowDialog object, which does the placing and
			// cancelling and reacts to changes of type and origin.
			WindowRowDialog rowdialog = new WindowRowDialog { dialog = addwindowsframe, typebox = typebox,
				widthbox = widthbox, orbox = orbox, stepbox = stepbox, numbox = numbox,
				cb_midpoint = cb_midpoint, initlabel = initlabel, initbox = initbox, plan = this };
			// Delegates on the same event run in the order they were added, so TypeChanged runs
			// before the initial-step update below.
			typebox.SelectedIndexChanged += rowdialog.TypeChanged;
			typebox.SelectedIndexChanged += delegate(object a, EventArgs b)
			{
				if(wall != null || wall2 != null)
				{
					// For doors the initial step takes the step text. For windows it is reset to
					// sizeToString(24). This only happens while a wall is selected.
					if(typebox.SelectedIndex > 3) initbox.Text = stepbox.Text;
					else initbox.Text = sizeToString(24);
					redrawer.Invoke(this, null);
				}
			};
			
			orbox.SelectedIndexChanged += rowdialog.OriginChanged;
			orbox.SelectedIndexChanged += delegate(object a, EventArgs b)
			{
				if(wall != null || wall2 != null)
				{
					redrawer.Invoke(this, null);
				}
			};
			
			btn_cancel.Click += rowdialog.CancelClicked;
			
			btn_apply.Click += rowdialog.PlaceClicked;
		}
		// The dialog is shown modally, so this call blocks until it closes.
		addwindowsframe.ShowDialog();
	}
	
	private void cornerGlue(Point mouse1)
	{
		// Phase 2 is reached once an intersection has been chosen. It copies the position, size
		// and angle of rectangle onto shape, and only if rectangle.Width is positive.
		if(cornerglue == 2)
		{
			if(rectangle.Width > 0)
			{
				shape.x0 = rectangle.X;
				shape.y0 = rectangle.Y;
				shape.width = rectangle.Width;
				shape.length = rectangle.Length;
				shape.angle = rectangle.angle;
				
				// reset(false) runs before recalc and loadProperties, and those two work from the
				// new geometry.
				reset(false);
				shape.recalc();
				loadProperties(shape);
				redrawer.Invoke(this, null);
			}
		}
		else
		{
			// A chosen intersection arms phase 2 for the next click, but this click still goes
			// through the partner search below.
			if(isect != null) { cornerglue = 2; }
			
			// With no partner picked yet, this click chooses the first one. Walls are tried before
			// shapes, curved walls are skipped, the shape being glued is excluded, and the first
			// hit in list order wins.
			if(shape2 == null && shape3 == null && wall2 == null && wall3 == null)
			{
				foreach(object o in walls)
				{
					Wall w = (Wall)o;
					if(!w.curved && contains(mouse1, pointsFromDouble(w.bounds)))
					{
						wall2 = w;
						break;
					}
				}
				
				if(wall2 == null)
				{
					foreach(object o in shapes)
					{
						Shape s = (Shape)o;
						if(shape != s && contains(mouse1, pointsFromDouble(s.bounds)))
						{
							shape2 = s;
							break;
						}
					}
				}
				
				if(shape2 != null || wall2 != null)
				{
					sbp_hint.Text = "Select the second shape or wall";
					redrawer.Invoke(this, null);
				}
			}
			else if(shape2 != null)
			{
				foreach(object o in walls)
				{
					Wall w = (Wall)o;
					if(!w.curved && contains(mouse1, pointsFromDouble(w.bounds)))
					{
						wall2 = w;
						break;
					}
				}
				
				if(wall2 == null)
				{
					foreach(object o in shapes)
					{
						Shape s = (Shape)o;
						if(shape != s && shape2 != s && contains(mouse1, pointsFromDouble(s.bounds)))
						{
							shape3 = s;
							break;
						}
					}
				}
				
				// The overload is chosen by type: wall with shape, or shape with shape.
				if(wall2 != null) loadIntersects(wall2, shape2);
				else if(shape3 != null) loadIntersects(shape2, shape3);
			}
			else if(wall2 != null)
			{
				foreach(object o in walls)
				{
					Wall w = (Wall)o;
					if(!w.curved && wall2 != w && contains(mouse1, pointsFromDouble(w.bounds)))
					{
						wall3 = w;
						break;
					}
				}
				
				if(wall3 == null)
				{
					foreach(object o in shapes)
					{
						Shape s = (Shape)o;
						if(shape != s && contains(mouse1, pointsFromDouble(s.bounds)))
						{
							shape2 = s;
							break;
						}
					}
				}
				
				if(wall3 != null) loadIntersects(wall2, wall3);
				else if(shape2 != null) loadIntersects(wall2, shape2);
			}
		}
	}
	
	private void loadIntersects(Wall w, Shape s)
	{
		ArrayList pts = new ArrayList();
		
		PointD p;
				
		// Each of the wall's two long sides, bounds[0]–[1] and bounds[2]–[3], is crossed with all
		// four shape edges, which makes eight tests. Edges 0–1 and 2–3 carry s.angle; edges 1–2
		// and 3–0 are perpendicular to them, so they carry s.angle + π/2.
		p = getIntersect(w.bounds[0], w.bounds[1], s.bounds[0], s.bounds[1]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle));
		
		p = getIntersect(w.bounds[0], w.bounds[1], s.bounds[1], s.bounds[2]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle+Math.PI/2.0));
		
		p = getIntersect(w.bounds[0], w.bounds[1], s.bounds[2], s.bounds[3]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle));
		
		p = getIntersect(w.bounds[0], w.bounds[1], s.bounds[3], s.bounds[0]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle+Math.PI/2.0));
		
		p = getIntersect(w.bounds[2], w.bounds[3], s.bounds[0], s.bounds[1]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle));
		
		p = getIntersect(w.bounds[2], w.bounds[3], s.bounds[1], s.bounds[2]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle+Math.PI/2.0));
		
		p = getIntersect(w.bounds[2], w.bounds[3], s.bounds[2], s.bounds[3]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle));
		
		p = getIntersect(w.bounds[2], w.bounds[3], s.bounds[3], s.bounds[0]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w.angle, s.angle+Math.PI/2.0));
		
		// intersects is replaced only when at least one crossing was found. When nothing crosses,
		// it keeps its earlier contents.
		if(pts.Count > 0)
		{
			intersects = new Intersect[pts.Count];
			for(int i=0; i<pts.Count; i++) intersects[i] = (Intersect)pts[i];
		}
		
		// The hint is cleared once the second partner has been handled, and the repaint shows the
		// candidate points.
		sbp_hint.Text = "";
		redrawer.Invoke(this, null);
	}
	
	private void loadIntersects(Wall w1, Wall w2)
	{
		ArrayList pts = new ArrayList();
		PointD p;
		
		// Only the long sides of the two walls are crossed, four pairs in all, and each result
		// carries the two wall angles unchanged.
		p = getIntersect(w1.bounds[0], w1.bounds[1], w2.bounds[0], w2.bounds[1]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w1.angle, w2.angle));
		
		p = getIntersect(w1.bounds[2], w1.bounds[3], w2.bounds[0], w2.bounds[1]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w1.angle, w2.angle));
		
		p = getIntersect(w1.bounds[2], w1.bounds[3], w2.bounds[2], w2.bounds[3]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w1.angle, w2.angle));
		
		p = getIntersect(w1.bounds[0], w1.bounds[1], w2.bounds[2], w2.bounds[3]);
		if(p != null) pts.Add(new Intersect(p.X, p.Y, w1.angle, w2.angle));
		
		if(pts.Count > 0)
		{
			intersects = new Intersect[pts.Count];
			for(int i=0; i<pts.Count; i++) intersects[i] = (Intersect)pts[i];
		}
		
		sbp_hint.Text = "";
		redrawer.Invoke(this, null);
	}
	
	private void loadIntersects(Shape s1, Shape s2)
	{
		ArrayList pts = new ArrayList();
						
		for(int i=0; i<4; i++)
		{
			for(int j=0; j<4; j++)
			{
				// Edge i runs from corner i to corner (i+1)%4, so i = 3 wraps back to corner 0.
				// All 16 edge pairs are tested.
				PointD p = getIntersect(s1.bounds[i], s1.bounds[(i+1)%4], s2.bounds[j], s2.bounds[(j+1)%4]);
				// Odd-numbered edges are perpendicular to even ones, so they get angle + π/2. For
				// example, i = 1 and j = 0 give s1.angle + π/2 and s2.angle.
				if(p != null) pts.Add(new Intersect(p.X, p.Y, i%2 == 0 ? s1.angle : s1.angle+Math.PI/2.0, j%2 == 0 ? s2.angle : s2.angle+Math.PI/2.0));
				
			}
		}
		
		if(pts.Count > 0)
		{
			intersects = new Intersect[pts.Count];
			for(int i=0; i<pts.Count; i++)
			{
				intersects[i] = (Intersect)pts[i];
			}
		}
		
		sbp_hint.Text = "";
		redrawer.Invoke(this, null);
	}
	
	private void shapeClick(double x1, double y1)
	{
		// The stair angles are taken from the curvedstair object onto the selected stair. Only a
		// curved stair also receives stepwidth. Any other shape type leaves this method without a
		// change.
		if(shape.shapetype == Shape.CurvedStair)
		{
			CurvedStair cs = (CurvedStair)shape;
			cs.angle0 = curvedstair.angle0;
			cs.angle1 = curvedstair.angle1;
			cs.stepwidth = curvedstair.stepwidth;
			shape.recalc();
			loadProperties(cs);
			reset(false);
			redrawer.Invoke(this, null);
		}
		else if(shape.shapetype == Shape.Stair)
		{
			Stair s = (Stair)shape;
			s.angle0 = curvedstair.angle0;
			s.angle1 = curvedstair.angle1;
			shape.recalc();
			loadProperties(s);
			reset(false);
			redrawer.Invoke(this, null);
		}
	}
}
