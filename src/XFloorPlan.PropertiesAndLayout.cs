/*
 * Lays out the property bar's labels, text boxes, list box and apply button for the current
 * editing mode, then fills them from a selected wall, window, door, opening or stair. The
 * loadProperties overloads switch pb_mode and rerun propbarLayout when the mode changes, so the
 * controls are shown, labelled and placed before values are written into them. propbarLayout
 * places controls left to right and wraps to a new row when the cursor nears the form's right
 * edge, sizes propbar to the rows used, then moves the tool panel, toolbar and plan panel below
 * it. The file also holds an angle helper, a routine that lengthens one wall to meet another and
 * links their ends, and icon loading.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;


using System.Xml.Serialization;

public partial class XFloorPlan : System.Windows.Forms.Form
{
	// property bar layout for the current mode
	void propbarLayout()
	{
		// Returns before any control exists. Without this check every SetBounds and Text call
		// below would hit a null control. The early return also skips the toolbar and plan panel
		// positioning at the end.
		if (pbl_name == null)
			return;

		// x and y are a placement cursor. Each control goes at x, then x moves on by its width,
		// and labels sit 3 pixels lower to line up with the 20-pixel boxes. For example, in wall
		// mode x goes 2, 182, 212, 302, 332, 422. If Width is 500 then 422 > 350, so the cursor
		// wraps to x=2, y=27, and propbar.Height becomes 27 + 25 = 52.
		int x = 2; int y = 2;
		
		// Mode names are compared case-sensitively and mix case ("wall", "stair", "Spiral Stair").
		// A mode that matches no branch leaves every control and propbar's height as they were.
		if (pb_mode.Equals("wall"))
		{
			pbl_startx.Text = "X1:";
			pbl_startx.Visible = true;
			pbl_starty.Text = "Y1:";
			pbl_starty.Visible = true;

			pbl_length.Text = "Length:";
			pbl_length.Visible = true;

			pbl_angle.Text = "Angle:";
			pbl_angle.Visible = true;

			pbl_width.Text = "Width:";
			pbl_width.Visible = true;
			pbt_width.Visible = true;

			pbl_endx.Visible = false;
			pbl_endy.Visible = false;

			pbt_startx.Visible = true;
			pbt_starty.Visible = true;
			pbt_endx.Visible = false;
			pbt_endy.Visible = false;
			pbt_length.Visible = true;
			pbt_width.Visible = true;
			pbt_angle.Visible = true;

			pb_box.Visible = false;
			pbl_glue.Visible = false;

			// The list is refilled only when its marker item is missing, so returning to a mode
			// keeps the user's choice. Refilling always resets the selection to the first item. In
			// wall mode the list is filled but stays hidden.
			if (!pb_box.Items.Contains("Pt 0"))
			{
				pb_box.Items.Clear();
				pb_box.Items.AddRange(new object[] {"---", "Pt 0", "Pt 1"});
				pb_box.SelectedIndex = 0;
			}

			pbl_name.SetBounds(x, y, 180, 20);
			x = x + 180;

			pbl_startx.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_startx.SetBounds(x, y, 90, 20);
			x = x + 90;
			pbl_starty.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_starty.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_length.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_length.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_angle.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_angle.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_width.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_width.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pb_apply.SetBounds(x, y, 60, 25);
			x = x + 60;

			// The bar's height comes from the last row used: 27 for one row, 52 for two, and so
			// on.
			propbar.Height = y + 25;

		}
		else if (pb_mode.Equals("Spiral Stair"))
		{
			pbl_startx.Text = "X1:";
			pbl_startx.Visible = true;
			pbl_starty.Text = "Y1:";
			pbl_starty.Visible = true;

			// Spiral stairs reuse the end-point boxes for two angles. loadProperties(CurvedStair)
			// writes angle0 and angle1 into them in degrees.
			pbl_endx.Text = "Angle 1:";
			pbl_endx.Visible = true;

			pbl_endy.Text = "Angle 2:";
			pbl_endy.Visible = true;

			pbl_length.Text = "Length:";
			pbl_length.Visible = true;

			pbl_angle.Text = "Angle:";
			pbl_angle.Visible = true;

			pbl_width.Text = "Width:";
			pbt_width.Visible = true;

			pbt_startx.Visible = true;
			pbt_starty.Visible = true;
			pbt_endx.Visible = true;
			pbt_endy.Visible = true;
			pbt_length.Visible = true;
			pbt_width.Visible = true;
			pbt_angle.Visible = true;

			pb_box.Visible = true;
			pbl_glue.Visible = false;

			if (!pb_box.Items.Contains("Hand Rails"))
			{
				pb_box.Items.Clear();
				pb_box.Items.AddRange(new object[] {"Hand Rails", "No Rails"});
				pb_box.SelectedIndex = 0;
			}

			pbl_name.SetBounds(x, y, 180, 20);
			x = x + 180;

			pbl_startx.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_startx.SetBounds(x, y, 90, 20);
			x = x + 90;
			pbl_starty.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_starty.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_length.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_length.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_width.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_width.SetBounds(x, y, 90, 20);
			x = x + 90;

			// Some wraps here test against a 200-pixel margin instead of 150, so they move to the
			// next row sooner.
			if (x > Width - 200) { x = 2; y = y + 25; }

			pbl_angle.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_angle.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 200) { x = 2; y = y + 25; }

			pbl_endx.SetBounds(x, y + 3, 60, 20);
			x = x + 60;
			pbt_endx.SetBounds(x, y, 60, 20);
			x = x + 60;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_endy.SetBounds(x, y + 3, 60, 20);
			x = x + 60;
			pbt_endy.SetBounds(x, y, 60, 20);
			x = x + 60;

			if (x > Width - 200) { x = 2; y = y + 25; }
			
			pb_box.SetBounds(x, y, 100, 20);
			x = x + 100;

			pb_apply.SetBounds(x, y, 60, 25);
			x = x + 60;

			// This check comes after the last control is placed. When it fires it adds only 25
			// pixels of empty height to propbar, because no control sits on the new row.
			if (x > Width - 200) { x = 2; y = y + 25; }
			
			propbar.Height = y + 25;
		}
		else if (pb_mode.Equals("Stair Landing"))
		{
			pbl_startx.Text = "X1:";
			pbl_startx.Visible = true;
			pbl_starty.Text = "Y1:";
			pbl_starty.Visible = true;

			pbl_length.Text = "Length:";
			pbl_length.Visible = true;

			pbl_angle.Text = "Angle:";
			pbl_angle.Visible = true;

			pbl_width.Text = "Width:";
			pbt_width.Visible = true;

			pbl_endx.Visible = false;
			pbl_endy.Visible = false;

			pbt_startx.Visible = true;
			pbt_starty.Visible = true;
			pbt_endx.Visible = false;
			pbt_endy.Visible = false;
			pbt_length.Visible = true;
			pbt_width.Visible = true;
			pbt_angle.Visible = true;

			pb_box.Visible = true;
			pbl_glue.Visible = false;

			// The five entries map to step counts 1 to 5. loadProperties(StairLanding) selects
			// index steps - 1, so only landings with 1 to 5 steps have a matching entry.
			if (!pb_box.Items.Contains("1 step"))
			{
				pb_box.Items.Clear();
				pb_box.Items.AddRange(new object[] {"1 step", "2 steps", "3 steps", "4 steps", "5 steps" });
				pb_box.SelectedIndex = 0;
			}

			pbl_name.SetBounds(x, y, 180, 20);
			x = x + 180;

			pbl_startx.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_startx.SetBounds(x, y, 90, 20);
			x = x + 90;
			pbl_starty.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_starty.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_length.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_length.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_width.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_width.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 200) { x = 2; y = y + 25; }

			pbl_angle.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_angle.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 200) { x = 2; y = y + 25; }

			pb_box.SetBounds(x, y, 100, 20);
			x = x + 100;

			pb_apply.SetBounds(x, y, 60, 25);
			x = x + 60;

			if (x > Width - 200) { x = 2; y = y + 25; }
			
			propbar.Height = y + 25;
		}
		else if (pb_mode.Equals("stair"))
		{
			pbl_startx.Text = "X1:";
			pbl_startx.Visible = true;
			pbl_starty.Text = "Y1:";
			pbl_starty.Visible = true;

			// Straight stairs reuse the end-X box for step size, shown with a wider label and a
			// 40-pixel box.
			pbl_endx.Text = "Stepsize:";
			pbl_endx.Visible = true;
			pbl_endy.Visible = false;
			
			pbl_length.Text = "Length:";
			pbl_length.Visible = true;

			pbl_angle.Text = "Angle:";
			pbl_angle.Visible = true;

			pbl_width.Text = "Width:";
			pbt_width.Visible = true;

			pbt_startx.Visible = true;
			pbt_starty.Visible = true;
			pbt_endx.Visible = true;
			pbt_endy.Visible = false;
			pbt_length.Visible = true;
			pbt_width.Visible = true;
			pbt_angle.Visible = true;

			pb_box.Visible = true;
			pbl_glue.Visible = false;

			if (!pb_box.Items.Contains("Hand Rails"))
			{
				pb_box.Items.Clear();
				pb_box.Items.AddRange(new object[] {"Hand Rails", "No Rails"});
				pb_box.SelectedIndex = 0;
			}

			pbl_name.SetBounds(x, y, 180, 20);
			x = x + 180;

			pbl_startx.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_startx.SetBounds(x, y, 90, 20);
			x = x + 90;
			pbl_starty.SetBounds(x, y + 3, 30, 20);
			x = x + 30;
			pbt_starty.SetBounds(x, y, 90, 20);
			x = x + 90;
			
			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_length.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_length.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_width.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_width.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_angle.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_angle.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pbl_endx.SetBounds(x, y + 3, 70, 20);
			x = x + 70;
			pbt_endx.SetBounds(x, y, 40, 20);
			x = x + 40;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pb_box.SetBounds(x, y, 100, 20);
			x = x + 100;

			pb_apply.SetBounds(x, y, 60, 25);
			x = x + 60;

			if (x > Width - 150) { x = 2; y = y + 25; }

			propbar.Height = y + 25;
		}
		else if (pb_mode.Equals("window") || pb_mode.Equals("opening") || pb_mode.Equals("door"))
		{
			// Window, opening and door share one layout. The start-X box holds the position along
			// the wall, and the other point boxes are cleared and hidden.
			pbl_startx.Text = "Position:";
			pbl_startx.Visible = true;
			pbl_starty.Text = "";
			pbl_starty.Visible = false;

			pbl_endx.Text = "";
			pbl_endx.Visible = false;
			pbl_endy.Text = "";
			pbl_endy.Visible = false;

			if (pb_mode.Equals("window"))
			{
				// Windows reuse the length box for the pane count and the angle box for the middle
				// pane width.
				pbl_length.Text = "Panes:";
				pbl_length.Visible = true;
				pbl_angle.Text = "Middle Pane:";
				pbl_angle.Visible = true;
				pbt_length.Visible = true;
				pbt_angle.Visible = true;
				pb_box.Visible = false;
			}
			else if (pb_mode.Equals("opening"))
			{
				pbl_length.Visible = false;
				pbl_angle.Visible = false;
				pbt_length.Visible = false;
				pbt_angle.Visible = false;
				pb_box.Visible = false;
			}
			else if (pb_mode.Equals("door"))
			{
				pbl_angle.Text = "Angle:";
				pbl_angle.Visible = true;
				pbt_angle.Visible = true;
				pbt_length.Visible = false;
				pbl_length.Visible = false;
				pb_box.Visible = true;
				if (!pb_box.Items.Contains("Mode 1"))
				{
					pb_box.Items.Clear();
					pb_box.Items.AddRange(new object[] {"Mode 1", "Mode 2", "Mode 3", "Mode 4" });
					pb_box.SelectedIndex = 0;
				}
			}

			pbl_width.Text = "Width:";
			pbl_width.Visible = true;

			pbt_startx.Visible = true;
			pbt_starty.Text = ""; pbt_starty.Visible = false;
			pbt_endx.Text = ""; pbt_endx.Visible = false;
			pbt_endy.Text = ""; pbt_endy.Visible = false;
			pbt_width.Visible = true;
			pbl_glue.Visible = false;

			pbl_name.SetBounds(x, y, 180, 20);
			x = x + 180;

			pbl_startx.SetBounds(x, y + 3, 70, 20);
			x = x + 70;
			pbt_startx.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (pb_mode.Equals("window"))
			{
				pbl_length.SetBounds(x, y + 3, 50, 20);
				x = x + 50;
				pbt_length.SetBounds(x, y, 90, 20);
				x = x + 90;

				if (x > Width - 150) { x = 2; y = y + 25; }
				
				pbl_angle.SetBounds(x, y + 3, 100, 20);
				x = x + 100;
				pbt_angle.SetBounds(x, y, 90, 20);
				x = x + 90;

				if (x > Width - 150) { x = 2; y = y + 25; }
			}
			else if (pb_mode.Equals("door"))
			{
				pbl_angle.SetBounds(x, y + 3, 50, 20);
				x = x + 50;
				pbt_angle.SetBounds(x, y, 90, 20);
				// x moves 95 here and 85 after the list box, 5 pixels more than the control
				// widths, which leaves a small gap.
				x = x + 95;

				if (x > Width - 150) { x = 2; y = y + 25; }

				pb_box.SetBounds(x, y, 80, 20);
				x = x + 85;

				if (x > Width - 150) { x = 2; y = y + 25; }
			}

			pbl_width.SetBounds(x, y + 3, 50, 20);
			x = x + 50;
			pbt_width.SetBounds(x, y, 90, 20);
			x = x + 90;

			if (x > Width - 150) { x = 2; y = y + 25; }
			
			pb_apply.SetBounds(x, y, 60, 25);
			x = x + 60;

			propbar.Height = y + 25;
		}

		// Every mode ends here, so the panels are placed from the new propbar height. For example,
		// with a height of 27 and a client height of 600, the plan panel starts at y=77 and is 600
		// - 75 - 27 = 498 pixels tall.
		toolPanelLayout();

		if (toolbar != null)
			toolbar.SetBounds(150, 25 + propbar.Height, 2000, 25);

		if (planbox != null)
		{
			planpanel.SetBounds(150,50 + propbar.Height, ClientSize.Width - 150,
				ClientSize.Height - 75 - propbar.Height);
		}
	}

	/// <summary>
	/// Chooses the overload from the shapetype field, not the runtime type. Shape types other than
	/// these three fall through and change nothing.
	/// </summary>
	void loadProperties(Shape shp)
	{
		if (shp.shapetype == Shape.Stair)
		{			
			// stair load
			Stair stair = (Stair)shp;

			// The step count is recomputed from length and step size before display. For example,
			// 120 / 10 gives 12 steps. Math.Round rounds halves to even, so 125 / 10 = 12.5 also
			// gives 12.
			stair.steps = (int) Math.Round(stair.length / stair.stepsize);
			loadProperties(stair);
		}
		else if (shp.shapetype == Shape.CurvedStair)
		{
			loadProperties((CurvedStair)shp);
		}
		else if (shp.shapetype == Shape.StairLanding)
		{
			loadProperties((StairLanding) shp);
		}
	}

	void loadProperties(Window w)
	{
		string text = "";
		// The layout is skipped only when the bar is already in window mode and the shape is a
		// window. A door or opening reruns the layout every time. A type matching none of the
		// three keeps the old pb_mode but still reruns the layout.
		if (!pb_mode.Equals("window") || w.type != Window.WINDOW)
		{
			if (w.type == Window.WINDOW) pb_mode = "window";
			else if (w.type == Window.OPENING) pb_mode = "opening";
			else if (w.type == Window.DOOR) pb_mode = "door";

			propbarLayout();
		}

		if (w.type == Window.WINDOW)
		{
			// The pane width is shown either as a raw number with a percent sign or as a size
			// string, depending on w.percent.
			pbt_angle.Text = (w.percent ? (w.panewidth + " %") : sizeToString(w.panewidth));
			pbt_length.Text = w.panes + "";

			string pane = "Single";
			// Any pane count other than 2 or 3, including 0 or 4, is labelled Single.
			if (w.panes == 2) pane = "Double";
			else if (w.panes == 3) pane = "Triple";

			text = pane + " Pane Window";
		}
		else if (w.type == Window.DOOR)
		{
			// Converts radians to whole degrees, so π/2 shows as 90.
			pbt_angle.Text = (int)Math.Round(w.angle * 180 / Math.PI) + "";
			// w.mode indexes the four Mode entries that propbarLayout adds in door mode, so it
			// must be 0 to 3.
			pb_box.SelectedIndex = w.mode;
			
			string type = "Single";
			if (w.doortype == Window.BIFOLD) type = "Bi-fold";
			else if (w.doortype == Window.DOUBLE) type = "Double";
			else if (w.doortype == Window.FOLD) type = "Single Fold";
			else if (w.doortype == Window.POCKET) type = "Pocket";
			else if (w.doortype == Window.SLIDING) type = "Sliding";

			text = type + " Door";
		}
		else if (w.type == Window.OPENING) text = "Opening";
		
		pbl_name.Text = text;
		pbt_width.Text = sizeToString(w.Width);
		pbt_startx.Text = sizeToString(w.X);
	}
	void loadProperties(Wall w)
	{
		if (!pb_mode.Equals("wall"))
		{
			pb_mode = "wall";
			propbarLayout();
		}

		pbt_startx.Text = sizeToString(w.x0);
		pbt_starty.Text = sizeToString(w.y0);
		pbt_length.Text = sizeToString(w.length);
		pbt_width.Text = sizeToString(w.width);
		
		// The title uses the raw width number and not sizeToString. For example, width 4 without
		// brick reads 4" Sheetrock Wall.
		pbl_name.Text = w.width + "\" " + (w.brick ? "Brick" : "Sheetrock") + " Wall";
		pbt_angle.Text = String.Format("{0:0.00}", w.angle * 180 / Math.PI);	
	}
	void loadProperties(Stair s)
	{
		if (!pb_mode.Equals("stair"))
		{
			pb_mode = "stair";
			propbarLayout();
		}

		pbt_startx.Text = sizeToString(s.x0);
		pbt_starty.Text = sizeToString(s.y0);
		pbt_endx.Text = sizeToString(s.stepsize);
		pbt_length.Text = sizeToString(s.length);
		pbt_width.Text = sizeToString(s.width);
		pbt_angle.Text = String.Format("{0:0.00}", s.angle * 180 / Math.PI);	

		// Index 0 is Hand Rails and 1 is No Rails, matching the order the list is filled in.
		pb_box.SelectedIndex = (s.rails ? 0 : 1);
		pbl_name.Text = s.type;
	}
	void loadProperties(StairLanding s)
	{
		if (!pb_mode.Equals("Stair Landing"))
		{
			pb_mode = "Stair Landing";
			propbarLayout();
		}

		pbt_startx.Text = sizeToString(s.x0);
		pbt_starty.Text = sizeToString(s.y0);
		pbt_length.Text = sizeToString(s.length);
		pbt_width.Text = sizeToString(s.width);
		pbt_angle.Text = String.Format("{0:0.00}", s.angle * 180 / Math.PI);	

		pb_box.SelectedIndex = (s.steps - 1);
		pbl_name.Text = "Stair Landing";
	}
	void loadProperties(CurvedStair s)
	{
		if (!pb_mode.Equals("Spiral Stair"))
		{
			pb_mode = "Spiral Stair";
			propbarLayout();
		}

		pbt_startx.Text = sizeToString(s.x0);
		pbt_starty.Text = sizeToString(s.y0);
		pbt_endx.Text = String.Format("{0:0.00}", s.angle0 * 180 / Math.PI);	
		pbt_endy.Text = String.Format("{0:0.00}", s.angle1 * 180 / Math.PI);	
		pbt_length.Text = sizeToString(s.length);
		pbt_width.Text = sizeToString(s.width);
		pbt_angle.Text = String.Format("{0:0.00}", s.angle * 180 / Math.PI);	

		pb_box.SelectedIndex = (s.rails ? 0 : 1);
		pbl_name.Text = "Spiral Stair";
	}

	/// <summary>
	/// Returns the direction from (x0,y0) to (x1,y1) in radians, within [0, 2π). The arctangent is
	/// negated, so a smaller y1 gives an angle between 0 and π. Worked cases: (0,0)→(1,-1) gives
	/// π/4. (0,0)→(1,1) gives -π/4 + 2π = 7π/4. (0,0)→(-1,0) gives 0 + π = π. Equal points give 0.
	/// </summary>
	public static double getAngle(double x0, double y0, double x1, double y1)
	{
		double angle = -1;
		
		// A zero-length segment returns 0. Equal x values are handled separately so the arctangent
		// is never given a zero divisor.
		if (x1 == x0 && y1 == y0)
			angle = 0;
		else if (x1 == x0)
		{					
			if (y1 < y0)
				angle = (Math.PI/2);
			else
				angle = (Math.PI*1.5);
		}
		else
			angle = -(Math.Atan((y1-y0)/(x1-x0)));
		
		// rotate angle based on quadrant
		if (x0 > x1)
			angle = angle + Math.PI;
	
		// The quadrant shift can leave the angle negative, so a full turn is added to bring it
		// back into range.
		if (angle < 0)
			angle = angle + (Math.PI*2);
		
		return angle;
	}

	/// <summary>
	/// Uses the shared fields wall, wall2, pointd and pointidx. If pointd lies beyond wall2's
	/// extent on an axis, wall2's nearer bound on that axis moves out to pointd. glue records which
	/// ends meet: 1 is wall end 0 with wall2 end 0, 2 is wall end 0 with wall2 end 1, 3 is wall end
	/// 1 with wall2 end 0, and 4 is wall end 1 with wall2 end 1. For example, with wall2 x0=10,
	/// x1=50, pointd.X=5 and pointidx=0, x0 becomes 5 and glue becomes 1.
	/// </summary>
	void extend()
	{
		// right now only works for gluing 2 new walls together

		int glue = 0;

		// The lower bound is x0 or x1 depending on the wall's direction, so both orderings are
		// handled.
		if (wall2.x0 < wall2.x1)
		{
			if (pointd.X < wall2.x0)
			{
				wall2.x0 = pointd.X;

				if (pointidx == 0) glue = 1;
				else if (pointidx == 1) glue = 3;
			}
			else if (pointd.X > wall2.x1)
			{
				wall2.x1 = pointd.X;

				if (pointidx == 0) glue = 2;
				else if (pointidx == 1) glue = 4;
			}
		}
		else
		{
			if (pointd.X < wall2.x1)
			{
				wall2.x1 = pointd.X;
				if (pointidx == 0) glue = 2;
				else if (pointidx == 1) glue = 4;
			}
			else if (pointd.X > wall2.x0)
			{
				wall2.x0 = pointd.X;
				if (pointidx == 0) glue = 1;
				else if (pointidx == 1) glue = 3;
			}

		}

		// The Y pass runs after the X pass and can overwrite its glue value. If pointd lies inside
		// both extents, glue stays 0 and no link is made.
		if (wall2.y0 < wall2.y1)
		{
			if (pointd.Y < wall2.y0)
			{
				wall2.y0 = pointd.Y;
				if (pointidx == 0) glue = 1;
				else if (pointidx == 1) glue = 3;
			}
			else if (pointd.Y > wall2.y1)
			{
				wall2.y1 = pointd.Y;
				if (pointidx == 0) glue = 2;
				else if (pointidx == 1) glue = 4;
			}
		}
		else
		{
			if (pointd.Y < wall2.y1)
			{
				wall2.y1 = pointd.Y;
				if (pointidx == 0) glue = 2;
				else if (pointidx == 1) glue = 4;
			}
			else if (pointd.Y > wall2.y0)
			{
				wall2.y0 = pointd.Y;
				if (pointidx == 0) glue = 1;
				else if (pointidx == 1) glue = 3;
			}
		}

		// Each gluemode value records which end of the other wall is joined: 1 for its end 0 and 2
		// for its end 1. Both walls are set, so each end points back at the other.
		if (glue == 1)
		{
			wall.gluewall0 = wall2;
			wall.gluemode0 = 1;
			wall2.gluewall0 = wall;
			wall2.gluemode0 = 1;
		}
		else if (glue == 2)
		{
			wall.gluewall0 = wall2;
			wall.gluemode0 = 2;
			wall2.gluewall1 = wall;
			wall2.gluemode1 = 1;
		}
		else if (glue == 3)
		{ 
			wall.gluewall1 = wall2; 
			wall.gluemode1 = 1;
			wall2.gluewall0 = wall;
			wall2.gluemode0 = 2; 
		}
		else if (glue == 4)
		{
			wall.gluewall1 = wall2;
			wall.gluemode1 = 2;
			wall2.gluewall1 = wall;
			wall2.gluemode1 = 2;
		}
	}
	
	/// <summary>
	/// Each path is built by plain concatenation, so root must end with a path separator.
	/// Image.FromFile throws if a file is missing, and the first missing file stops the rest from
	/// loading.
	/// </summary>
	void loadImages()
	{

		img_select = Image.FromFile(root + "Components/Icons/select.png");
		img_copy = Image.FromFile(root + "Components/Icons/copy.png");
		img_selection = Image.FromFile(root + "Components/Icons/selection.png");
		img_cut = Image.FromFile(root + "Components/Icons/cut.png");
		img_delete = Image.FromFile(root + "Components/Icons/delete.png");
		img_exit = Image.FromFile(root + "Components/Icons/exit.png");
		img_new = Image.FromFile(root + "Components/Icons/new.png");
		img_open = Image.FromFile(root + "Components/Icons/open.png");
		img_paste = Image.FromFile(root + "Components/Icons/paste.png");
		img_print = Image.FromFile(root + "Components/Icons/print.png");
		img_redo = Image.FromFile(root + "Components/Icons/redo.png");
		img_save = Image.FromFile(root + "Components/Icons/save.png");
		img_saveas = Image.FromFile(root + "Components/Icons/saveas.png");
		img_undo = Image.FromFile(root + "Components/Icons/undo.png");
		img_help = Image.FromFile(root + "Components/Icons/help.png");
		img_info = Image.FromFile(root + "Components/Icons/info.png");
		img_left = Image.FromFile(root + "Components/Icons/left.png");
		img_right = Image.FromFile(root + "Components/Icons/right.png");
	}
	/// <summary>
	/// Repeats the panel positioning that propbarLayout also does, so the tool panel, toolbar and
	/// plan panel are still placed when propbarLayout returns early because pbl_name is null.
	/// </summary>
	void resizeComponents()
	{
		propbarLayout();
		toolPanelLayout();

		if (toolbar != null)
			toolbar.SetBounds(150, 25 + propbar.Height, 2000, 25);

		if (planbox != null)
		{
			planpanel.SetBounds(150,50 + propbar.Height, ClientSize.Width - 150,
				ClientSize.Height - 75 - propbar.Height);
		}
	}
}
