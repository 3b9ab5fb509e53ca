/*
 * Places stairs, landings, windows, doors and openings on the floor plan from the selected element
 * name and the text fields, and paints windows and doors onto their wall. addStair and addWindow
 * read the shared element string and the pbt_ fields and fill in defaults where a field reads as
 * -1 or fails to parse. They add the new object to shapes or to the windows list of wall2, make it
 * current, and repaint through redrawer, the delegate loadRedrawer points at redraw. parseAngle
 * turns degree text into radians for the spiral stair and the landing. drawWindow works in plan
 * units and scales every corner by zoom; it blanks the wall under the item in white, outlines
 * jambs, sills and pane dividers, and passes doors to drawDoor with the two end points of the
 * opening.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


public partial class XFloorPlan : System.Windows.Forms.Form {
    /// <summary>
    /// These stay null until loadRedrawer builds them.
    /// </summary>
    private Brush b_green, b_gray, b_red, b_blue;
    private Font font8;

    /*******************************************************************
     * This function adds the event handler that will redraw our UI.
     */
    private void loadRedrawer() {
	// A gray with 128 in each channel sits midway between black and white.
	b_green = new SolidBrush(Color.LightGreen);
	b_gray = new SolidBrush(Color.FromArgb(128, 128, 128));
	b_red = new SolidBrush(Color.Red);
	b_blue = new SolidBrush(Color.Blue);
	font8 = new Font(new FontFamily("Arial"), 8, FontStyle.Bold);

	// addStair and addWindow both finish by calling this delegate, so it has to be set before
	// either runs.
	redrawer = redraw;
    }

    /*******************************************************************
     * Add a stair object.
     */
    private void addStair(double x1, double y1) {
	// The element text picks the kind of stair by substring, tested in this order: Straight or
	// Folding gives a Stair, Spiral a CurvedStair, Landing a StairLanding. A name holding both
	// Folding and Spiral therefore becomes a Stair, and a name matching none adds nothing but
	// still repaints.
	if (element.IndexOf("Straight") >= 0 ||
	    element.IndexOf("Folding") >= 0) {
	    // If it is a straight stair, add a straight line in.
	    Stair s = new Stair(x1, y1);

	    double angle = -1;
	    // A size of -1 from parseSize is read as no entry and replaced by a default below; for
	    // straight stairs pbt_endx carries the step size.
	    double length1 = parseSize(pbt_length.Text);
	    double width1 = parseSize(pbt_width.Text);
	    double stepSize = parseSize(pbt_endx.Text);

	    // The angle is normalized in degrees before conversion, so -90 becomes 270 and then 3π/2,
	    // while 360 stays 360 and gives 2π rather than 0. Text that does not parse gives 3π/2, the
	    // same default the spiral stair uses.
	    if (double.TryParse(pbt_angle.Text, out angle)) {
		while (angle < 0) angle += 360;
		while (angle > 360) angle -= 360;
		angle = angle * Math.PI / 180;
		s.angle = angle;
	    }
	    else {
		s.angle = 3.0/2 * Math.PI;
	    }

	    // Only exactly -1 brings in the 70 by 36 default here; other negative sizes pass through,
	    // unlike the landing branch, which tests for any value below 0.
	    if (length1 == -1) length1 = 70;
	    if (width1 == -1) width1 = 36;
	    // Any step size outside 4..30, -1 included, falls back to 8.
	    if (stepSize == -1 || stepSize < 4 || stepSize > 30)
		stepSize = 8;

	    s.stepsize = stepSize;
	    // The step count is the run divided by the step size, rounded: 70 / 8 = 8.75 gives 9.
	    // Math.Round sends halves to the even neighbour, so 68 / 8 = 8.5 gives 8.
	    s.steps = (int)Math.Round(length1 / stepSize);
	    s.length = length1;
	    s.width = width1;

	    // Folding stairs use the same Stair class with this flag set.
	    if (element.IndexOf("Folding") >= 0) s.folding = true;
	    
	    // The stair joins shapes and becomes the current shape before recalc; type is assigned
	    // only after recalc has run.
	    shapes.Add(s);
	    shape = s;
	    s.recalc();
	    s.type = element;

	}
	else if (element.IndexOf("Spiral") >= 0) {
	    // If it is a curved stair, make an arc out of it.
	    CurvedStair s = new CurvedStair(x1, y1);

	    // For spiral stairs pbt_endx and pbt_endy hold the start and end angles in degrees.
	    // parseAngle returns at least 0 for any parsed text, so the tests for < 0 below catch
	    // exactly the fields that failed to parse.
	    double angle = parseAngle(pbt_angle.Text);
	    double angle0 = parseAngle(pbt_endx.Text);
	    double angle1 = parseAngle(pbt_endy.Text);
	    double length1 = parseSize(pbt_length.Text);
	    double width1 = parseSize(pbt_width.Text);
        
	    // Unparsed fields default to a 3π/2 heading, an arc from 0 to π, and the same 70 by 36
	    // size as a straight stair.
	    if (angle < 0) angle = 3.0/2 * Math.PI;
	    if (angle0 < 0) angle0 = 0;
	    if (angle1 < 0) angle1 = Math.PI;
	    if (length1 == -1) length1 = 70;
	    if (width1 == -1) width1 = 36;

	    s.angle0 = angle0;
	    s.angle1 = angle1;
	    s.length = length1;
	    s.width = width1;
	    s.angle = angle;

	    shapes.Add(s);
	    shape = s;
	    s.recalc();
	    s.type = element;
	}
	else if (element.IndexOf("Landing") >= 0) {
	    StairLanding s = new StairLanding(x1, y1);

	    double angle = parseAngle(pbt_angle.Text);
	    double length1 = parseSize(pbt_length.Text);
	    double width1 = parseSize(pbt_width.Text);

	    if (angle < 0) angle = 0;
	    // Here any negative size falls back to 36, so the default landing is a 36 by 36 square.
	    if (length1 < 0) length1 = 36;
	    if (width1 < 0) width1 = 36;


	    s.angle = angle;
	    s.width = width1;
	    s.length = length1;
	    // The step count is one more than the selected index: the first entry gives 1 step.
	    s.steps = pb_box.SelectedIndex + 1;

	    shapes.Add(s);
	    shape = s;
	    s.recalc();
	    s.type = element;
	}
	
	// Reached for every element name, even when no branch added a shape.
	redrawer(this, null);
    }

    /*******************************************************************
     * Parse an angle given in degrees and return it in radians,
     * normalized to the range 0..2*Pi, or -1 if it cannot be parsed.
     */
    private double parseAngle(string str) {
	double angle = -1;
	// Every parsed result ends up at 0 or above, so a return of -1 can only mean the parse failed.
	if (!double.TryParse(str, out angle)) 
	    return -1;
	else {
	    // Example: 450 degrees is about 7.85 radians, and one loop pass takes off 2π to leave π/2;
	    // -90 gives -π/2, which becomes 3π/2. Exactly 360 stays at 2π because the upper loop tests
	    // > rather than >=.
	    angle = angle * Math.PI / 180;
	    while (angle > 2 * Math.PI) angle -= 2 * Math.PI;
	    while (angle < 0) angle += 2 * Math.PI;
	    return angle;
	}
    }

    /*******************************************************************
     * Add a window object to the shape.
     */
    private void addWindow(double x1, double y1) {
	// wall2 must already hold the target wall; it is read without a check and cleared at the end.
	// On a straight wall the position is the plain distance from the wall start (x0, y0) to the
	// click, so a click at (30, 40) on a wall starting at the origin gives 50.
	double xPos = -1;

	// Determine the x-position of the window.
	if (!wall2.curved) {
	    // Determine the amount if it's a straight line.
	    xPos = Math.Sqrt((wall2.x0 - x1) * (wall2.x0 - x1) +
			     (wall2.y0 - y1) * (wall2.y0 - y1));
	}
	else {
	    // On a curved wall the click, the wall start and the wall end become angles about the arc
	    // centre (radx, rady), and the click's share of the angular span is scaled to the wall
	    // length. Example: angle0 = 0.5, angle1 = 1.5, click at 1.0, first case below: (1.0 − 0.5)
	    // × length / 1.0 places the item at half the length.
	    double angle = getAngle(wall2.radx, wall2.rady, x1, y1);
	    double angle0 = getAngle(wall2.radx, wall2.rady, wall2.x0,
				     wall2.y0);
	    double angle1 = getAngle(wall2.radx, wall2.rady, wall2.x1,
				     wall2.y1);
	    // The case depends on which end angle is larger, on |curve| against rad, and on whether
	    // the ends are less than π apart. Together these decide whether the span is measured
	    // directly or across the wrap by adding 2π, and which way from angle0 the numerator
	    // counts.
	    if (angle0 < angle1) {
		if (Math.Abs(wall2.curve) < wall2.rad) {
		    if (Math.Abs(angle0 - angle1) < Math.PI)
			xPos = (angle - angle0) * wall2.length /
			    (angle1 - angle0);
		    else xPos = (angle0 - angle) * wall2.length /
			(angle0 + 2 * Math.PI - angle1);
		}
		else {
		    if (Math.Abs(angle0 - angle1) < Math.PI)
			xPos = (angle0 - angle) * wall2.length / 
			    (angle0 + 2 * Math.PI - angle1);
		    else xPos = (angle - angle0) * wall2.length / 
			     (angle1 - angle0);
		}
	    }
	    else {
		if (Math.Abs(wall2.curve) < wall2.rad) {
		    if (Math.Abs(angle0 - angle1) < Math.PI)
			xPos = (angle0 - angle) * wall2.length / 
			    (angle0 - angle1);
		    else xPos = (angle - angle0) * wall2.length / 
			     (angle1 + 2 * Math.PI - angle0);
		}
		else {
		    if (Math.Abs(angle0 - angle1) < Math.PI)
			xPos = (angle - angle0) * wall2.length / 
			    (angle1 + 2 * Math.PI - angle0);
		    else xPos = (angle0 - angle) * wall2.length / 
			     (angle0 - angle1);
		}
	    }
	}

	// The position is still unclamped here; it is kept inside the wall further down once the width
	// is known.
	Window w = new Window(wall2, xPos);

	// Pane count comes from the name, and a name with none of these words keeps whatever the
	// constructor set. Door names pass through here too, so a Double door also gets panes = 2.
	if (element.IndexOf("Single") >= 0)
	    w.panes = 1;
	else if (element.IndexOf("Double") >= 0)
	    w.panes = 2;
	else if (element.IndexOf("Triple") >= 0)
	    w.panes = 3;

	// Opening is tested before Window and Door, so the first of these words found in that order
	// decides the type.
	if (element.IndexOf("Opening") >= 0)
	    w.type = Window.OPENING;
	else if (element.IndexOf("Window") >= 0)
	    w.type = Window.WINDOW;
	else if (element.IndexOf("Door") >= 0) {
	    // Doors start with a swing angle of π/2 and mode 0; the fold, sliding, pocket and bi-fold
	    // kinds replace the angle with π/3 or π/4 below.
	    w.type = Window.DOOR;
	    w.angle = Math.PI/2;
	    w.mode = 0;

	    
	    // The tests are case-sensitive and ordered. Fold with a capital F does not match Bi-fold,
	    // so a Bi-fold name reaches its own branch unless it also holds Single, Double, Sliding or
	    // Pocket, which are tested first.
	    if (element.IndexOf("Fold") >= 0) {
		w.doortype = Window.FOLD;
		w.angle = Math.PI/3;
	    }
	    else if (element.IndexOf("Single") >= 0)
		w.doortype = Window.SINGLE;
	    else if (element.IndexOf("Double") >= 0)
		w.doortype = Window.DOUBLE;
	    else if (element.IndexOf("Sliding") >= 0) {
		w.doortype = Window.SLIDING;
		w.angle = Math.PI/4;
	    }
	    else if (element.IndexOf("Pocket") >= 0) {
		w.doortype = Window.POCKET;
		w.angle = Math.PI/4;
	    }
	    else if (element.IndexOf("Bi-fold") >= 0) {
		w.doortype = Window.BIFOLD;
		w.angle = Math.PI/3;
	    }
	}

	// A width of zero or below, -1 included, falls back to 24. Worked clamp: on a 100 long wall a
	// 24 wide item clicked at 5 moves to 12 and one clicked at 95 moves to 88; on a wall 20 long
	// the Max wins and X becomes 12, so the item reaches past the far end.
	double width = parseSize(pbt_width.Text);
	if (width > 0) w.Width = width;
	else w.Width = 24;
	// The item is kept inside its wall, half its width from each end, as Apply and the arrow
	// keys keep it.
	w.X = Math.Max(w.Width / 2, Math.Min(w.X, wall2.length - w.Width / 2));


	// The item is added to wall2, passed to loadProperties and made the current window before
	// wall2 is cleared, so a later call needs wall2 set again.
	wall2.windows.Add(w);
	loadProperties(w);
	window = w;
	wall2 = null;
	redrawer(this, null);

    }

    /*******************************************************************
     * Draw a window.  This function needs to be rewritten in the
     * event of making a significant change to the nature of how windows
     * are drawn in general.
     */
    private void drawWindow(Window wind, Graphics g) {
	Wall wall = wind.wall;

	// ar holds four corners in plan units and pts the same corners scaled by zoom and rounded to
	// pixels; both arrays are reused for every quad drawn below.
	PointD[] ar = new PointD[4];
	Point[] pts = new Point[4];
	
	// These become the two centreline end points of the opening that drawDoor receives.
	PointD pos1 = null;
	PointD pos2 = null;
	
	// Start with the straight line drawing.
	double x, y, x0, y0, x1, y1, angle, angle0, angle1;
	if (!wall.curved) {
	    // Points on a straight wall are x0 + d·cos and y0 − d·sin of the wall angle, so positive
	    // angles point up on screen, where y grows downward. This first quad spans from 2 units
	    // before the left edge to 2 past the right edge.
	    x = wall.x0 + (wind.X - wind.Width / 2 - 2) * Math.Cos(wall.angle);
	    y = wall.y0 - (wind.X - wind.Width / 2 - 2) * Math.Sin(wall.angle);
	    // Offsets along angle + π/2 step across the wall, 1 unit past each face; ar[0] and ar[1]
	    // lie on one face and ar[2] and ar[3] on the other, so the corners run round the quad in
	    // order.
	    ar[0] = new PointD(x +(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y - (wall.width / 2 + 1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    ar[3] = new PointD(x-(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y + (wall.width / 2+1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    x = wall.x0 + (wind.X + wind.Width / 2 + 2) * Math.Cos(wall.angle);
	    y = wall.y0 - (wind.X + wind.Width / 2 + 2) * Math.Sin(wall.angle);
	    ar[1] = new PointD(x + (wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y - (wall.width / 2 + 1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    ar[2] = new PointD(x-(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y + (wall.width / 2+1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    for (int i=0; i<4; i++)
		pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				   (int)Math.Round(ar[i].Y * zoom));
	    // Filled without an outline, so the blanked strip has no border; the jamb quads below draw
	    // its ends.
	    g.FillPolygon(b_white, pts);
	    // A window gets one line along the wall centre from edge to edge.
	    if (wind.type == Window.WINDOW) {
		g.DrawLine(p_black, (int)Math.Round((wall.x0 +
			   (wind.X - wind.Width / 2) *
			   Math.Cos(wall.angle)) * zoom),
			   (int)Math.Round((wall.y0 -
			   (wind.X - wind.Width / 2) *
			   Math.Sin(wall.angle)) * zoom),
			   (int)Math.Round((wall.x0 +
			   (wind.X + wind.Width / 2) *
			   Math.Cos(wall.angle)) * zoom),
			   (int)Math.Round((wall.y0 -
			   (wind.X + wind.Width / 2) *
			   Math.Sin(wall.angle)) * zoom));
	    }

	    // Draw the left side of the door open option.
	    x = wall.x0 + (wind.X - wind.Width / 2) * 
		Math.Cos(wall.angle);
	    y = wall.y0 - (wind.X - wind.Width / 2) *
		Math.Sin(wall.angle);
	    // pos1 is the left edge on the centreline, at X − Width/2. The left jamb runs from there
	    // back 2 units, across the full wall plus 1, filled white and outlined in black.
	    pos1 = new PointD(x, y);
	    ar[0] = new PointD(x +(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y - (wall.width / 2 + 1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    ar[1] = new PointD(x-(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y + (wall.width / 2+1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    x = wall.x0 + (wind.X - wind.Width / 2 - 2) * 
		Math.Cos(wall.angle);
	    y = wall.y0 - (wind.X - wind.Width / 2 - 2) *
		Math.Sin(wall.angle);
	    ar[2] =new PointD(x-(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y + (wall.width / 2+1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    ar[3] =new PointD(x +(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y - (wall.width / 2 + 1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    for (int i=0; i<4; i++)
		pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				   (int)Math.Round(ar[i].Y * zoom));
	    g.FillPolygon(b_white, pts);
	    g.DrawPolygon(p_black, pts);
	    // Windows add a small block reaching 1 unit into the opening and 1 unit each side of the
	    // centreline, at the left edge.
	    if (wind.type == Window.WINDOW) {
		x = wall.x0 + (wind.X - wind.Width / 2) *
		    Math.Cos(wall.angle);
		y = wall.y0 - (wind.X - wind.Width / 2) *
		    Math.Sin(wall.angle);
		ar[0] =new PointD(x + Math.Cos(wall.angle + Math.PI/2),
				  y - Math.Sin(wall.angle + Math.PI/2));
		ar[3] =new PointD(x-Math.Cos(wall.angle + Math.PI/2),
				  y + Math.Sin(wall.angle + Math.PI/2));
		x = wall.x0 + (wind.X - wind.Width / 2 + 1) *
		    Math.Cos(wall.angle);
		y = wall.y0 - (wind.X - wind.Width / 2 + 1) *
		    Math.Sin(wall.angle);
		ar[2] =new PointD(x-Math.Cos(wall.angle + Math.PI/2),
				  y + Math.Sin(wall.angle + Math.PI/2));
		ar[1] =new PointD(x+Math.Cos(wall.angle + Math.PI/2),
				  y - Math.Sin(wall.angle + Math.PI/2));

		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
	    }

	    // Draw the right side options.
	    x = wall.x0 + (wind.X + wind.Width / 2) * 
		Math.Cos(wall.angle);
	    y = wall.y0 - (wind.X + wind.Width / 2) *
		Math.Sin(wall.angle);
	    // pos2 is the right edge on the centreline; the right jamb mirrors the left, running 2
	    // units past it.
	    pos2 = new PointD(x, y);
	    ar[0] =new PointD(x +(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y - (wall.width / 2 + 1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    ar[1] =new PointD(x-(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y + (wall.width / 2+1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    x = wall.x0 + (wind.X + wind.Width / 2 + 2) * 
		Math.Cos(wall.angle);
	    y = wall.y0 - (wind.X + wind.Width / 2 + 2) *
		Math.Sin(wall.angle);
	    ar[2] =new PointD(x-(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y + (wall.width / 2+1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    ar[3] =new PointD(x +(wall.width / 2 + 1) *
			       Math.Cos(wall.angle + Math.PI/2),
			       y - (wall.width / 2 + 1) *
			       Math.Sin(wall.angle + Math.PI/2));
	    for (int i=0; i<4; i++)
		pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				   (int)Math.Round(ar[i].Y * zoom));
	    g.FillPolygon(b_white, pts);
	    g.DrawPolygon(p_black, pts);
	    // A matching 1-unit block sits just inside the right edge.
	    if (wind.type == Window.WINDOW) {
		x = wall.x0 + (wind.X + wind.Width / 2) *
		    Math.Cos(wall.angle);
		y = wall.y0 - (wind.X + wind.Width / 2) *
		    Math.Sin(wall.angle);
		ar[0] =new PointD(x + Math.Cos(wall.angle + Math.PI/2),
				  y - Math.Sin(wall.angle + Math.PI/2));
		ar[3] =new PointD(x-Math.Cos(wall.angle + Math.PI/2),
				  y + Math.Sin(wall.angle + Math.PI/2));
		x = wall.x0 + (wind.X + wind.Width / 2 - 1) *
		    Math.Cos(wall.angle);
		y = wall.y0 - (wind.X + wind.Width / 2 - 1) *
		    Math.Sin(wall.angle);
		ar[2] =new PointD(x-Math.Cos(wall.angle + Math.PI/2),
				  y + Math.Sin(wall.angle + Math.PI/2));
		ar[1] =new PointD(x+Math.Cos(wall.angle + Math.PI/2),
				  y - Math.Sin(wall.angle + Math.PI/2));

		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
	    }


	    // Two panes get a 1 by 2 divider centred on X, from X − 0.5 to X + 0.5.
	    if (wind.panes == 2 && wind.type == Window.WINDOW) {
		x = wall.x0 + (wind.X - 0.5)*Math.Cos(wall.angle);
		y = wall.y0 - (wind.X - 0.5)*Math.Sin(wall.angle);
		ar[0] = new PointD(x + Math.Cos(wall.angle + Math.PI / 2),
				   y - Math.Sin(wall.angle + Math.PI / 2));
		ar[3] = new PointD(x - Math.Cos(wall.angle + Math.PI /2),
				   y + Math.Sin(wall.angle + Math.PI / 2));
		x = wall.x0 + (wind.X + 0.5)*Math.Cos(wall.angle);
		y = wall.y0 - (wind.X + 0.5)*Math.Sin(wall.angle);
		ar[2] = new PointD(x - Math.Cos(wall.angle + Math.PI / 2),
				   y + Math.Sin(wall.angle + Math.PI / 2));
		ar[1] = new PointD(x + Math.Cos(wall.angle + Math.PI / 2),
				   y - Math.Sin(wall.angle + Math.PI / 2));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
	    }
	    else if (wind.panes == 3 && wind.type == Window.WINDOW) {
		// Three panes get dividers percent either side of X. With the percent flag set, panewidth
		// is a percentage of Width and is halved: Width 36 and panewidth 50 give 50 × 36 / 200 =
		// 9, so dividers at X ± 9 leave a middle pane of 18, half the width. Otherwise panewidth
		// is a length and half of it is used.
		double percent = -1;
		if (wind.percent)
		    percent = wind.panewidth * wind.Width / 200;
		else
		    percent = wind.panewidth / 2;

		x = wall.x0 + (wind.X - percent - 0.5) * Math.Cos(wall.angle);
		y = wall.y0 - (wind.X - percent - 0.5) * Math.Sin(wall.angle);
		ar[0] = new PointD(x + Math.Cos(wall.angle + Math.PI / 2),
				   y - Math.Sin(wall.angle + Math.PI / 2));
		ar[3] = new PointD(x - Math.Cos(wall.angle + Math.PI /2),
				   y + Math.Sin(wall.angle + Math.PI / 2));
		x = wall.x0 + (wind.X - percent + 0.5)*Math.Cos(wall.angle);
		y = wall.y0 - (wind.X - percent + 0.5)*Math.Sin(wall.angle);
		ar[2] = new PointD(x - Math.Cos(wall.angle + Math.PI / 2),
				   y + Math.Sin(wall.angle + Math.PI / 2));
		ar[1] = new PointD(x + Math.Cos(wall.angle + Math.PI / 2),
				   y - Math.Sin(wall.angle + Math.PI / 2));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
		
		x = wall.x0 + (wind.X + percent- 0.5) * Math.Cos(wall.angle);
		y = wall.y0 - (wind.X + percent - 0.5) * Math.Sin(wall.angle);
		ar[0] = new PointD(x + Math.Cos(wall.angle + Math.PI / 2),
				   y - Math.Sin(wall.angle + Math.PI / 2));
		ar[3] = new PointD(x - Math.Cos(wall.angle + Math.PI /2),
				   y + Math.Sin(wall.angle + Math.PI / 2));
		x = wall.x0 + (wind.X + percent + 0.5)*Math.Cos(wall.angle);
		y = wall.y0 - (wind.X + percent + 0.5)*Math.Sin(wall.angle);
		ar[2] = new PointD(x - Math.Cos(wall.angle + Math.PI / 2),
				   y + Math.Sin(wall.angle + Math.PI / 2));
		ar[1] = new PointD(x + Math.Cos(wall.angle + Math.PI / 2),
				   y - Math.Sin(wall.angle + Math.PI / 2));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
		
	    }

	    // Let's draw the door.
	    if (wind.type == Window.DOOR)
		drawDoor(wind, g, pos1, pos2);
	}
	// Now for the curved drawing.
	else {
	    // Determine the angles that we're working with.
	    angle0 = getAngle(wall.radx, wall.rady, wall.x0, wall.y0);
	    angle1 = getAngle(wall.radx, wall.rady, wall.x1, wall.y1);
	    // angle is the item's centre on the wall circle. Each edge lies half the width away along
	    // the arc, turned into an angle by dividing by rad: with rad 100 and Width 36 the edges
	    // sit 0.18 radians either side.
	    angle = wind.getWallAngle();

	    x = wall.radx + wall.rad * Math.Cos(angle);
	    y = wall.rady - wall.rad * Math.Sin(angle);
	    x0 = wall.radx + wall.rad * Math.Cos(angle - wind.Width/2 / wall.rad);
	    y0 = wall.rady - wall.rad * Math.Sin(angle - wind.Width/2 / wall.rad);
	    x1 = wall.radx + wall.rad * Math.Cos(angle + wind.Width/2 / wall.rad);
	    y1 = wall.rady - wall.rad * Math.Sin(angle + wind.Width/2 / wall.rad);
	    // On a curve pos1 is the edge at the larger angle and pos2 the edge at the smaller one.
	    pos1 = new PointD(x1, y1);
	    pos2 = new PointD(x0, y0);
	    // From here angle0 and angle1 are the angles of the item's own edges (x1, y1) and (x0,
	    // y0), not of the wall ends; along them cos and −sin point straight out from the centre.
	    angle0 = getAngle(wall.radx, wall.rady, x1, y1);
	    angle1 = getAngle(wall.radx, wall.rady, x0, y0);
	    
	    // The wall under the item is blanked with a ring segment between the two edge angles,
	    // reaching 2 units past each wall face; the points getPieBounds returns are scaled by zoom
	    // like every other corner.
	    PointD[] pos = getPieBounds(wall.radx, wall.rady, 
					wall.rad - wall.width/2 - 2,
					wall.rad + wall.width/2 + 2,
					angle0, angle1);
	    Point[] pospt = new Point[pos.Length];
	    for (int i=0; i<pospt.Length; i++) 
		pospt[i] = new Point((int)Math.Round(pos[i].X * zoom),
				     (int)Math.Round(pos[i].Y * zoom));
	    g.FillPolygon(b_white, pospt);

	    // A window gets a straight chord between its edges rather than an arc.
	    if (wind.type == Window.WINDOW)
		g.DrawLine(p_black, (int)Math.Round(x1 * zoom), 
			   (int)Math.Round(y1 * zoom), 
			   (int)Math.Round(x0 * zoom), 
			   (int)Math.Round(y0 * zoom));

	    // The jamb at (x1, y1) runs along the arc to 2 units beyond the edge, at angle + (Width/2
	    // + 2)/rad, and reaches 1 unit past each wall face along the radial direction angle0.
	    double xx = wall.radx + wall.rad * 
		Math.Cos(angle + (wind.Width / 2 + 2) / wall.rad);
	    double yy = wall.rady - wall.rad *
		Math.Sin(angle + (wind.Width / 2 + 2) / wall.rad);
	    ar[0] = new PointD(x1 + (wall.width / 2 + 1) *
			       Math.Cos(angle0),
			       y1 - (wall.width / 2 + 1) *
			       Math.Sin(angle0));
	    ar[1] = new PointD(x1 - (wall.width / 2 + 1) *
			       Math.Cos(angle0),
			       y1 + (wall.width / 2 + 1) *
			       Math.Sin(angle0));
	    ar[2] = new PointD(xx - (wall.width / 2 + 1) *
			       Math.Cos(angle0),
			       yy + (wall.width / 2 + 1) *
			       Math.Sin(angle0));
	    ar[3] = new PointD(xx + (wall.width / 2 + 1) *
			       Math.Cos(angle0),
			       yy - (wall.width / 2 + 1) *
			       Math.Sin(angle0));
	    for (int i=0; i<4; i++)
		pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				   (int)Math.Round(ar[i].Y * zoom));
	    g.FillPolygon(b_white, pts);
	    g.DrawPolygon(p_black, pts);
	    // Windows add a block from the edge to 1 unit back inside, 1 unit either side of the
	    // centre circle.
	    if (wind.type == Window.WINDOW) {
		xx = wall.radx + wall.rad * 
		    Math.Cos(angle + (wind.Width / 2 - 1) / wall.rad);
		yy = wall.rady - wall.rad *
		    Math.Sin(angle + (wind.Width / 2 - 1) / wall.rad);
		ar[0] = new PointD(x1 + Math.Cos(angle0),
				   y1 - Math.Sin(angle0));
		ar[1] = new PointD(x1 - Math.Cos(angle0),
				   y1 + Math.Sin(angle0));
		ar[2] = new PointD(xx - Math.Cos(angle0),
				   yy + Math.Sin(angle0));
		ar[3] = new PointD(xx + Math.Cos(angle0),
				   yy - Math.Sin(angle0));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
	    }
	    // The other jamb mirrors this at (x0, y0), stepping back along the arc and using angle1 as
	    // its radial direction.
	    xx = wall.radx + wall.rad * 
		Math.Cos(angle - (wind.Width / 2 + 2) / wall.rad);
	    yy = wall.rady - wall.rad *
		Math.Sin(angle - (wind.Width / 2 + 2) / wall.rad);
	    ar[0] = new PointD(x0 + (wall.width / 2 + 1) *
			       Math.Cos(angle1),
			       y0 - (wall.width / 2 + 1) *
			       Math.Sin(angle1));
	    ar[1] = new PointD(x0 - (wall.width / 2 + 1) *
			       Math.Cos(angle1),
			       y0 + (wall.width / 2 + 1) *
			       Math.Sin(angle1));
	    ar[2] = new PointD(xx - (wall.width / 2 + 1) *
			       Math.Cos(angle1),
			       yy + (wall.width / 2 + 1) *
			       Math.Sin(angle1));
	    ar[3] = new PointD(xx + (wall.width / 2 + 1) *
			       Math.Cos(angle1),
			       yy - (wall.width / 2 + 1) *
			       Math.Sin(angle1));
	    for (int i=0; i<4; i++)
		pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				   (int)Math.Round(ar[i].Y * zoom));
	    g.FillPolygon(b_white, pts);
	    g.DrawPolygon(p_black, pts);
	    if (wind.type == Window.WINDOW) {
		xx = wall.radx + wall.rad * 
		    Math.Cos(angle - (wind.Width / 2 - 1) / wall.rad);
		yy = wall.rady - wall.rad *
		    Math.Sin(angle - (wind.Width / 2 - 1) / wall.rad);
		ar[0] = new PointD(x0 + Math.Cos(angle1),
				   y0 - Math.Sin(angle1));
		ar[1] = new PointD(x0 - Math.Cos(angle1),
				   y0 + Math.Sin(angle1));
		ar[2] = new PointD(xx - Math.Cos(angle1),
				   yy + Math.Sin(angle1));
		ar[3] = new PointD(xx + Math.Cos(angle1),
				   yy - Math.Sin(angle1));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
	    }
	    
	    // Dividers on a curve are placed on the chord from (x1, y1) to (x0, y0), stepping from
	    // (x1, y1) with +cos and −sin of the chord angle. angle is the chord direction and len its
	    // length, so the two-pane divider sits at the chord's midpoint, on the chord rather than
	    // on the arc.
	    if (wind.panes == 2 && wind.type == Window.WINDOW) { 
		angle = getAngle(x1, y1, x0, y0);
		double len = Math.Sqrt((x1 - x0) * (x1 - x0) + 
				       (y1 - y0) * (y1 - y0));
		xx = x1 + (len / 2 - 0.5) * Math.Cos(angle);
		yy = y1 - (len / 2 - 0.5) * Math.Sin(angle);
		ar[0] = new PointD(xx + Math.Cos(angle + Math.PI/2),
				   yy - Math.Sin(angle + Math.PI/2));
		ar[1] = new PointD(xx - Math.Cos(angle + Math.PI/2),
				   yy + Math.Sin(angle + Math.PI/2));
		xx = x1 + (len / 2 + 0.5) * Math.Cos(angle);
		yy = y1 - (len / 2 + 0.5) * Math.Sin(angle);
		ar[2] = new PointD(xx - Math.Cos(angle + Math.PI/2),
				   yy + Math.Sin(angle + Math.PI/2));
		ar[3] = new PointD(xx + Math.Cos(angle + Math.PI/2),
				   yy - Math.Sin(angle + Math.PI/2));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
	    }
	    else if (wind.panes == 3 && wind.type == Window.WINDOW) {
		// Three panes measure percent against the chord length instead of Width, then place the
		// dividers len/2 ± percent from (x1, y1).
		double percent = -1;
		double len = Math.Sqrt((x1 - x0) * (x1 - x0) + 
				       (y1 - y0) * (y1 - y0));

		if (wind.percent)
		    percent = wind.panewidth * len / 200;
		else
		    percent = wind.panewidth / 2;
		angle = getAngle(x1, y1, x0, y0);

		xx = x1 + (len / 2 - percent - 0.5) * Math.Cos(angle);
		yy = y1 - (len / 2 - percent - 0.5) * Math.Sin(angle);
		ar[0] = new PointD(xx + Math.Cos(angle +
						      Math.PI/2),
				   yy - Math.Sin(angle + Math.PI/2));
		ar[1] = new PointD(xx - Math.Cos(angle + Math.PI/2),
				   yy + Math.Sin(angle + Math.PI/2));
		xx = x1 + (len / 2 - percent + 0.5) * Math.Cos(angle);
		yy = y1 - (len / 2 - percent + 0.5) * Math.Sin(angle);
		ar[2] = new PointD(xx - Math.Cos(angle + Math.PI/2),
				   yy + Math.Sin(angle + Math.PI/2));
		ar[3] = new PointD(xx + Math.Cos(angle + Math.PI/2),
				   yy - Math.Sin(angle + Math.PI/2));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
		
		xx = x1 + (len / 2 + percent - 0.5) * Math.Cos(angle);
		yy = y1 - (len / 2 + percent - 0.5) * Math.Sin(angle);
		ar[0] = new PointD(xx + Math.Cos(angle +
						      Math.PI/2),
				   yy - Math.Sin(angle + Math.PI/2));
		ar[1] = new PointD(xx - Math.Cos(angle + Math.PI/2),
				   yy + Math.Sin(angle + Math.PI/2));
		xx = x1 + (len / 2 + percent + 0.5) * Math.Cos(angle);
		yy = y1 - (len / 2 + percent + 0.5) * Math.Sin(angle);
		ar[2] = new PointD(xx - Math.Cos(angle + Math.PI/2),
				   yy + Math.Sin(angle + Math.PI/2));
		ar[3] = new PointD(xx + Math.Cos(angle + Math.PI/2),
				   yy - Math.Sin(angle + Math.PI/2));
		for (int i=0; i<4; i++)
		    pts[i] = new Point((int)Math.Round(ar[i].X * zoom),
				       (int)Math.Round(ar[i].Y * zoom));
		g.FillPolygon(b_white, pts);
		g.DrawPolygon(p_black, pts);
	    }

	    // Doors are drawn last, over the blanked opening, with pos1 as the larger-angle edge and
	    // pos2 as the smaller.
	    if (wind.type == Window.DOOR) {
	        drawDoor(wind, g, pos1, pos2);
  	    }

	}
	    

    }
}
