/*
 * Draws a straight stair as a four-cornered outline with step lines across it, an optional divider
 * strip down the middle and optional handrails with round posts. The two long sides of the outline
 * may be slanted. getPolygon turns the start corner, length, width, direction and the two slant
 * angles into the corners. paint reuses those corners and turns each model point into integer
 * pixels by multiplying by zoom and rounding. Each part is filled white before its black outline
 * is drawn, so later parts cover earlier lines. clone makes an independent copy with its own
 * corner arrays.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

class Stair : Shape {
	/// <summary>
	/// Number of treads; paint draws steps-1 inner lines, so 0 or 1 gives none, and the constructor
	/// leaves it at 0.
	/// </summary>
	public int steps;
	/// <summary>
	/// angle0 and angle1 are the slants, in radians, of the first and second long side relative to
	/// angle; each side is lengthened by 1/cos of its slant so it still reaches length along the
	/// axis.
	/// </summary>
	public double stepsize, angle0, angle1;
	public bool rails, folding;

	/// <summary>
	/// Starts with rails on, no divider, no slant and a step size of 8; no step lines appear until
	/// steps is set.
	/// </summary>
	public Stair(double x0, double y0) {
		this.x0 = x0; this.y0 = y0;
		type = "stair";
		this.stepsize = 8;
		this.rails = true;
		this.folding = false;
		shapetype = Shape.Stair;
		this.angle0 = 0;  this.angle1 = 0;
	}

	/// <summary>
	/// bounds and points are rebuilt from fresh PointD objects, so moving the copy's corners leaves
	/// the original untouched; both arrays must be non-null because their Length is read.
	/// </summary>
	public override Shape clone() {
		Stair s = new Stair(x0, y0);
		s.type = type;
		s.stepsize = stepsize;
		s.angle = angle;
		s.angle0 = angle0; s.angle1 = angle1;
		s.bounds = new PointD [bounds.Length];
		for(int i = 0; i < bounds.Length; i++) s.bounds [i] = new PointD(bounds [i].X, bounds [i].Y);
		s.points = new PointD [points.Length];
		for(int i = 0; i < points.Length; i++) s.points [i] = new PointD(points [i].X, points [i].Y);
		s.cx = cx; s.cy = cy; s.length = length; s.rails = rails; s.rigid = rigid;
		s.shapetype = shapetype; s.steps = steps; s.width = width; s.folding = folding; s.reverse = reverse;
		return s;
	} // clone

	/// <summary>
	/// Returns the corners in this order: start, end of first side, end of second side, start of
	/// second side. Y is subtracted because screen y grows downward. Example: start (0,0), angle 0,
	/// length 100, width 30, no slant gives (0,0), (100,0), (100,-30), (0,-30); with reverse the y
	/// values are +30.
	/// </summary>
	public PointD[] getPolygon() {
		PointD[] poly = new PointD[4];
		poly[0] = new PointD(x0, y0);
		// Vector of length length/cos(angle0) at angle-angle0; its projection on angle is exactly
		// length, so angle0 of 60° gives a side twice as long.
		poly[1] = new PointD(x0 + length / Math.Cos(angle0) * Math.Cos(angle - angle0), y0 - length / Math.Cos(angle0) * Math.Sin(angle - angle0));
		// The second side lies width away at angle+π/2, or at angle-π/2 when reverse, which flips
		// it to the other side of the first.
		if(!reverse) {
			poly[2] = new PointD(x0 + width * Math.Cos(angle + Math.PI / 2) + length / Math.Cos(angle1) * Math.Cos(angle + angle1), y0 - width * Math.Sin(angle + Math.PI / 2) - length / Math.Cos(angle1) * Math.Sin(angle + angle1));
			poly[3] = new PointD(x0 + width * Math.Cos(angle + Math.PI / 2), y0 - width * Math.Sin(angle + Math.PI / 2));
		} else {
			poly[2] = new PointD(x0 + width * Math.Cos(angle - Math.PI / 2) + length / Math.Cos(angle1) * Math.Cos(angle + angle1), y0 - width * Math.Sin(angle - Math.PI / 2) - length / Math.Cos(angle1) * Math.Sin(angle + angle1));
			poly[3] = new PointD(x0 + width * Math.Cos(angle - Math.PI / 2), y0 - width * Math.Sin(angle - Math.PI / 2));
		}
		return poly;
	} // getPolygon

	public override void paint(Graphics g, double zoom) {
		PointD[] poly = getPolygon();
		Point[] poly2 = new Point[4];
		PointD[] q = new PointD[4];
		// a points from the first side toward the second, matching the perpendicular chosen in
		// getPolygon.
		double a = angle + Math.PI / 2;
		if(reverse) a = angle - Math.PI / 2;
		for(int i = 0; i < 4; i++) poly2[i] = new Point((int)Math.Round(poly[i].X * zoom), (int)Math.Round(poly[i].Y * zoom));
		// The white fill hides whatever was painted under the stair before the outline and steps
		// go on top.
		g.FillPolygon(Shape.b_white, poly2);
		g.DrawPolygon(Shape.p_black, poly2);
		// Each side is split into steps equal parts along its own slanted length; with steps 4 the
		// loop joins the quarter points of the two sides with 3 lines.
		double stepsize1 = length / Math.Cos(angle0) / steps;
		double stepsize2 = length / Math.Cos(angle1) / steps;
		for(int i = 1; i < steps; i++) {
			Point p1 = new Point((int)Math.Round((x0 + i * stepsize1 * Math.Cos(angle - angle0)) * zoom), (int)Math.Round((y0 - i * stepsize1 * Math.Sin(angle - angle0)) * zoom));
			// The second side's points start from poly[3], so each line crosses the stair even
			// when the two slants differ.
			Point p2 = new Point((int)Math.Round((poly[3].X + i * stepsize2 * Math.Cos(angle + angle1)) * zoom), (int)Math.Round((poly[3].Y - i * stepsize2 * Math.Sin(angle + angle1)) * zoom));
			g.DrawLine(Shape.p_black, p1, p2);
		}
		// Divider strip 3 units wide, centred width/2 from the first side, running from the start
		// point to points[1] shifted the same way; points must hold at least two entries. Its
		// white fill covers the middle of the step lines.
		if(folding) {
			double x = x0 + (width / 2f - 1.5) * Math.Cos(a);
			double y = y0 - (width / 2f - 1.5) * Math.Sin(a);
			double x2 = points[1].X + (width / 2f - 1.5) * Math.Cos(a);
			double y2 = points[1].Y - (width / 2f - 1.5) * Math.Sin(a);
			double x3 = points[1].X + (width / 2f + 1.5) * Math.Cos(a);
			double y3 = points[1].Y - (width / 2f + 1.5) * Math.Sin(a);
			double x4 = x0 + (width / 2f + 1.5) * Math.Cos(a);
			double y4 = y0 - (width / 2f + 1.5) * Math.Sin(a);
			q[0] = new PointD(x, y);
			q[1] = new PointD(x2, y2);
			q[2] = new PointD(x3, y3);
			q[3] = new PointD(x4, y4);
			poly2[0] = new Point((int)Math.Round(q[0].X * zoom), (int)Math.Round(q[0].Y * zoom));
			poly2[1] = new Point((int)Math.Round(q[1].X * zoom), (int)Math.Round(q[1].Y * zoom));
			poly2[2] = new Point((int)Math.Round(q[2].X * zoom), (int)Math.Round(q[2].Y * zoom));
			poly2[3] = new Point((int)Math.Round(q[3].X * zoom), (int)Math.Round(q[3].Y * zoom));
			g.FillPolygon(Shape.b_white, poly2);
			g.DrawPolygon(Shape.p_black, poly2);
			// A rail 1 unit thick lies 1 to 2 units outside the strip's near edge and runs 3 units
			// past both ends along angle.
			if(rails) {
				q[0] = new PointD(x - 2 * Math.Cos(a) - 3 * Math.Cos(angle), y + 2 * Math.Sin(a) + 3 * Math.Sin(angle));
				q[1] = new PointD(x2 - 2 * Math.Cos(a) + 3 * Math.Cos(angle), y2 + 2 * Math.Sin(a) - 3 * Math.Sin(angle));
				q[2] = new PointD(x2 - 1 * Math.Cos(a) + 3 * Math.Cos(angle), y2 + 1 * Math.Sin(a) - 3 * Math.Sin(angle));
				q[3] = new PointD(x - 1 * Math.Cos(a) - 3 * Math.Cos(angle), y + 1 * Math.Sin(a) + 3 * Math.Sin(angle));
				poly2[0] = new Point((int)Math.Round(q[0].X * zoom), (int)Math.Round(q[0].Y * zoom));
				poly2[1] = new Point((int)Math.Round(q[1].X * zoom), (int)Math.Round(q[1].Y * zoom));
				poly2[2] = new Point((int)Math.Round(q[2].X * zoom), (int)Math.Round(q[2].Y * zoom));
				poly2[3] = new Point((int)Math.Round(q[3].X * zoom), (int)Math.Round(q[3].Y * zoom));
				g.FillPolygon(Shape.b_white, poly2); g.DrawPolygon(Shape.p_black, poly2);
				// The same rail on the strip's far edge, built from x4 and x3 with the offset
				// along +a.
				q[0] = new PointD(x4 + 2 * Math.Cos(a) - 3 * Math.Cos(angle), y4 - 2 * Math.Sin(a) + 3 * Math.Sin(angle));
				q[1] = new PointD(x3 + 2 * Math.Cos(a) + 3 * Math.Cos(angle), y3 - 2 * Math.Sin(a) - 3 * Math.Sin(angle));
				q[2] = new PointD(x3 + 1 * Math.Cos(a) + 3 * Math.Cos(angle), y3 - 1 * Math.Sin(a) - 3 * Math.Sin(angle));
				q[3] = new PointD(x4 + 1 * Math.Cos(a) - 3 * Math.Cos(angle), y4 - 1 * Math.Sin(a) + 3 * Math.Sin(angle));
				poly2[0] = new Point((int)Math.Round(q[0].X * zoom), (int)Math.Round(q[0].Y * zoom));
				poly2[1] = new Point((int)Math.Round(q[1].X * zoom), (int)Math.Round(q[1].Y * zoom));
				poly2[2] = new Point((int)Math.Round(q[2].X * zoom), (int)Math.Round(q[2].Y * zoom));
				poly2[3] = new Point((int)Math.Round(q[3].X * zoom), (int)Math.Round(q[3].Y * zoom));
				g.FillPolygon(Shape.b_white, poly2); g.DrawPolygon(Shape.p_black, poly2);
				// End bar 1 unit thick, 2 to 3 units behind the start, joining the two rails.
				q[0] = new PointD(x - 2 * Math.Cos(a) - 3 * Math.Cos(angle), y + 2 * Math.Sin(a) + 3 * Math.Sin(angle));
				q[1] = new PointD(x4 + 2 * Math.Cos(a) - 3 * Math.Cos(angle), y4 - 2 * Math.Sin(a) + 3 * Math.Sin(angle));
				q[2] = new PointD(x4 + 2 * Math.Cos(a) - 2 * Math.Cos(angle), y4 - 2 * Math.Sin(a) + 2 * Math.Sin(angle));
				q[3] = new PointD(x - 2 * Math.Cos(a) - 2 * Math.Cos(angle), y + 2 * Math.Sin(a) + 2 * Math.Sin(angle));
				poly2[0] = new Point((int)Math.Round(q[0].X * zoom), (int)Math.Round(q[0].Y * zoom));
				poly2[1] = new Point((int)Math.Round(q[1].X * zoom), (int)Math.Round(q[1].Y * zoom));
				poly2[2] = new Point((int)Math.Round(q[2].X * zoom), (int)Math.Round(q[2].Y * zoom));
				poly2[3] = new Point((int)Math.Round(q[3].X * zoom), (int)Math.Round(q[3].Y * zoom));
				g.FillPolygon(Shape.b_white, poly2); g.DrawPolygon(Shape.p_black, poly2);
				// End bar 2 to 3 units past the far end, joining the rails there.
				q[0] = new PointD(x2 - 2 * Math.Cos(a) + 3 * Math.Cos(angle), y2 + 2 * Math.Sin(a) - 3 * Math.Sin(angle));
				q[1] = new PointD(x3 + 2 * Math.Cos(a) + 3 * Math.Cos(angle), y3 - 2 * Math.Sin(a) - 3 * Math.Sin(angle));
				q[2] = new PointD(x3 + 2 * Math.Cos(a) + 2 * Math.Cos(angle), y3 - 2 * Math.Sin(a) - 2 * Math.Sin(angle));
				q[3] = new PointD(x2 - 2 * Math.Cos(a) + 2 * Math.Cos(angle), y2 + 2 * Math.Sin(a) - 2 * Math.Sin(angle));
				poly2[0] = new Point((int)Math.Round(q[0].X * zoom), (int)Math.Round(q[0].Y * zoom));
				poly2[1] = new Point((int)Math.Round(q[1].X * zoom), (int)Math.Round(q[1].Y * zoom));
				poly2[2] = new Point((int)Math.Round(q[2].X * zoom), (int)Math.Round(q[2].Y * zoom));
				poly2[3] = new Point((int)Math.Round(q[3].X * zoom), (int)Math.Round(q[3].Y * zoom));
				g.FillPolygon(Shape.b_white, poly2); g.DrawPolygon(Shape.p_black, poly2);
				// Posts are circles of diameter 2, centred 1.5 units outward and 2.5 units along
				// the axis, where the middle of a rail meets the middle of an end bar. The reverse
				// branch gives the same point as offsetting by -1.5 along a.
				double x5 = x - 1.5 * Math.Cos(angle + Math.PI / 2) - 2.5 * Math.Cos(angle);
				double y5 = y + 1.5 * Math.Sin(angle + Math.PI / 2) + 2.5 * Math.Sin(angle);
				if(reverse) {
					x5 = x - 1.5 * Math.Cos(angle - Math.PI / 2) - 2.5 * Math.Cos(angle);
					y5 = y + 1.5 * Math.Sin(angle - Math.PI / 2) + 2.5 * Math.Sin(angle);
				}
				// The rectangle's corner is the centre minus 1 on each axis, so the 2×2 circle is
				// centred on (x5, y5).
				Rectangle eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)Math.Round(2 * zoom), (int)Math.Round(2 * zoom));
				g.FillEllipse(Shape.b_white, eli);
				g.DrawEllipse(Shape.p_black, eli);
				x5 = x4 + 1.5 * Math.Cos(a) - 2.5 * Math.Cos(angle);
				y5 = y4 - 1.5 * Math.Sin(a) + 2.5 * Math.Sin(angle);
				eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)Math.Round(2 * zoom), (int)Math.Round(2 * zoom));
				g.FillEllipse(Shape.b_white, eli);
				g.DrawEllipse(Shape.p_black, eli);
				x5 = x2 - 1.5 * Math.Cos(a) + 2.5 * Math.Cos(angle);
				y5 = y2 + 1.5 * Math.Sin(a) - 2.5 * Math.Sin(angle);
				eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)Math.Round(2 * zoom), (int)Math.Round(2 * zoom));
				g.FillEllipse(Shape.b_white, eli);
				g.DrawEllipse(Shape.p_black, eli);
				x5 = x3 + 1.5 * Math.Cos(a) + 2.5 * Math.Cos(angle);
				y5 = y3 - 1.5 * Math.Sin(a) - 2.5 * Math.Sin(angle);
				eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)Math.Round(2 * zoom), (int)Math.Round(2 * zoom));
				g.FillEllipse(Shape.b_white, eli);
				g.DrawEllipse(Shape.p_black, eli);
			}
		}
		// Outer handrails: a bar 1 to 2 units inside the first side, from poly[0] to poly[1], with
		// a post 1.5 units in at each end. They are drawn last, so they lie over the step lines
		// and the divider.
		if(rails) {
			q[0] = new PointD(x0 + Math.Cos(a), y0 - Math.Sin(a));
			q[1] = new PointD(x0 + 2 * Math.Cos(a), y0 - 2 * Math.Sin(a));
			// The rail is offset only along a, so on a slanted side it follows that side's slant
			// rather than the axis.
			q[2] = new PointD(poly[1].X + 2 * Math.Cos(a), poly[1].Y - 2 * Math.Sin(a));
			q[3] = new PointD(poly[1].X + Math.Cos(a), poly[1].Y - Math.Sin(a));
			poly2[0] = new Point((int)Math.Round(q[0].X * zoom), (int)Math.Round(q[0].Y * zoom));
			poly2[1] = new Point((int)Math.Round(q[1].X * zoom), (int)Math.Round(q[1].Y * zoom));
			poly2[2] = new Point((int)Math.Round(q[2].X * zoom), (int)Math.Round(q[2].Y * zoom));
			poly2[3] = new Point((int)Math.Round(q[3].X * zoom), (int)Math.Round(q[3].Y * zoom));
			g.FillPolygon(Shape.b_white, poly2);
			g.DrawPolygon(Shape.p_black, poly2);
			double x5 = x0 + 1.5 * Math.Cos(a);
			double y5 = y0 - 1.5 * Math.Sin(a);
			Rectangle eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)(2 * zoom), (int)(2 * zoom));
			g.FillEllipse(Shape.b_white, eli);
			g.DrawEllipse(Shape.p_black, eli);
			x5 = poly[1].X + 1.5 * Math.Cos(a);
			y5 = poly[1].Y - 1.5 * Math.Sin(a);
			eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)(2 * zoom), (int)(2 * zoom));
			g.FillEllipse(Shape.b_white, eli);
			g.DrawEllipse(Shape.p_black, eli);
			// The second rail is offset by -a, back toward the first side, so it too lies inside
			// the outline, from poly[3] to poly[2].
			q[0] = new PointD(poly[3].X - Math.Cos(a), poly[3].Y + Math.Sin(a));
			q[1] = new PointD(poly[3].X - 2 * Math.Cos(a), poly[3].Y + 2 * Math.Sin(a));
			q[2] = new PointD(poly[2].X - 2 * Math.Cos(a), poly[2].Y + 2 * Math.Sin(a));
			q[3] = new PointD(poly[2].X - Math.Cos(a), poly[2].Y + Math.Sin(a));
			poly2[0] = new Point((int)Math.Round(q[0].X * zoom), (int)Math.Round(q[0].Y * zoom));
			poly2[1] = new Point((int)Math.Round(q[1].X * zoom), (int)Math.Round(q[1].Y * zoom));
			poly2[2] = new Point((int)Math.Round(q[2].X * zoom), (int)Math.Round(q[2].Y * zoom));
			poly2[3] = new Point((int)Math.Round(q[3].X * zoom), (int)Math.Round(q[3].Y * zoom));
			g.FillPolygon(Shape.b_white, poly2);
			g.DrawPolygon(Shape.p_black, poly2);
			x5 = poly[3].X - 1.5 * Math.Cos(a);
			y5 = poly[3].Y + 1.5 * Math.Sin(a);
			eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)(2 * zoom), (int)(2 * zoom));
			g.FillEllipse(Shape.b_white, eli);
			g.DrawEllipse(Shape.p_black, eli);
			x5 = poly[2].X - 1.5 * Math.Cos(a);
			y5 = poly[2].Y + 1.5 * Math.Sin(a);
			eli = new Rectangle((int)Math.Round((x5 - 1) * zoom), (int)Math.Round((y5 - 1) * zoom), (int)(2 * zoom), (int)(2 * zoom));
			g.FillEllipse(Shape.b_white, eli);
			g.DrawEllipse(Shape.p_black, eli);
		}
	} // paint
}
