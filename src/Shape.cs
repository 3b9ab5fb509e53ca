/*
 * Models floor-plan shapes laid out from an origin corner as a length along angle and a width at
 * right angles to it, and draws a curved stair and a stair landing with GDI+. recalc caches an
 * outline in bounds and handle points in points. getBounds and getPoints check shapetype to swap
 * in a subclass outline or extra points, so a subclass gets them only if its constructor sets
 * shapetype. Screen y grows downward, so every formula here subtracts its sine term. paint and
 * clone read the cached arrays, so recalc must run after any geometry change and before either
 * call.
 */
using System;
using System.Drawing;

class Shape
{
	/// <summary>
	/// Shared by all shapes and never disposed here.
	/// </summary>
	public static Brush b_white = new SolidBrush(Color.White);
	public static Brush b_black = new SolidBrush(Color.Black);
	
	public static Pen p_black = new Pen(Color.Black);

	/// <summary>
	/// Values for shapetype that getBounds and getPoints compare against to pick a subclass branch.
	/// They are static fields rather than constants, so assigning to one changes that matching.
	/// </summary>
	public static int Stair = 1, CurvedStair = 2, StairLanding = 3;

	/// <summary>
	/// Origin corner; bounds[0] and points[0] sit here.
	/// </summary>
	public double x0, y0;
	/// <summary>
	/// Written only by calcCenterPoint and stale until it runs.
	/// </summary>
	public double cx, cy;
	public double length, width;
	/// <summary>
	/// Direction of the length side in radians, counterclockwise on screen because y is subtracted.
	/// </summary>
	public double angle;

	public string type;
	public bool rigid;
	public bool reverse;	// flip the side the width is laid out on

    public PointD[] bounds;	// Outside Bounds of Shape, rectangle (Shape.length X Shape.width)
    public PointD[] points;	// Drawing points, combines Bounds with Length/Width in the middle
                            // and a center point

	public int gluemode;
	public int shapetype;
	public Shape glueshape;

	public Shape (double x_0, double y_0)
	{
		this.x0 = x_0;
        this.y0 = y_0;
        rigid = false;
        glueshape = null;
	}

	/// <summary>
	/// Refreshes both cached arrays from the current fields; call it after changing position, size,
	/// angle, reverse or the stair angles.
	/// </summary>
	public void recalc()
	{
		bounds = getBounds();
		points = getPoints();
	}

	public Shape ()
	{
		rigid = false;
	}

	/// <summary>
	/// The base draws nothing and its clone returns null; subclasses override both.
	/// </summary>
	public virtual void paint(Graphics g, double zoom) 
	{
	}
	public virtual Shape clone()
	{
		return null;
	}

	// Calculate Bounding Box of a Rectangular shape
	public PointD[] getBounds()
	{
		PointD[] bounds = new PointD[4];

		bounds[0] = new PointD(x0, y0);
		// Corner 1 is length along angle, corner 3 is width along angle + 90° (or − 90° when
		// reverse), and corner 2 is corner 3 plus the length vector. Example: origin (0,0), angle
		// 0, length 10, width 4 gives (0,0), (10,0), (10,-4), (0,-4); with reverse, corner 3
		// becomes (0,4).
		bounds[1] = new PointD(x0 + length * Math.Cos(angle),
							   y0 - length * Math.Sin(angle));

		if (!reverse) {
			bounds[3] = new PointD(x0 + width * Math.Cos(angle + Math.PI/2), 
				y0 - width * Math.Sin(angle + Math.PI/2));
			bounds[2] = new PointD(bounds[3].X + length * Math.Cos(angle), 
				bounds[3].Y - length * Math.Sin(angle));
		} else {
			bounds[3] = new PointD(x0 + width * Math.Cos(angle - Math.PI/2), 
				y0 - width * Math.Sin(angle - Math.PI/2));
            bounds[2] = new PointD(bounds[3].X + length * Math.Cos(angle), 
				bounds[3].Y - length * Math.Sin(angle));
		}

		// For curved and straight stairs the rectangle is discarded and the subclass outline
		// returned, so bounds then holds a polygon whose point count varies.
		if (shapetype == CurvedStair) {
			return ((CurvedStair)this).getPolygon();
		} else if (shapetype == Stair) {
			return ((Stair)this).getPolygon();
		}

		return bounds;
	}

	// Calculate Center point of a Rectangular shape
	public void calcCenterPoint()
	{
		// Center = origin + half the length vector + half the width vector, the same point
		// getPoints stores as points[8].
		if (!reverse) {
			cx = x0 + length/2 * Math.Cos(angle) + width/2 * Math.Cos(angle + Math.PI/2);
			cy = y0 - length/2 * Math.Sin(angle) - width/2 * Math.Sin(angle + Math.PI/2);
		} else  {
			cx = x0 + length/2 * Math.Cos(angle) + width/2 * Math.Cos(angle - Math.PI/2);
			cy = y0 - length/2 * Math.Sin(angle) - width/2 * Math.Sin(angle - Math.PI/2);
		}
	}

	// Calculate drawing points for a Rectangular shape
	public PointD[] getPoints()
	{
		PointD[] points = new PointD[9];

		points[0] = new PointD(x0, y0);
		points[1] = new PointD(x0 + length * Math.Cos(angle),
							   y0 - length * Math.Sin(angle));

		if (!reverse)
			points[3] = new PointD(x0 + width * Math.Cos(angle + Math.PI/2), 
				y0 - width * Math.Sin(angle + Math.PI/2));
		else
			points[3] = new PointD(x0 + width * Math.Cos(angle - Math.PI/2), 
				y0 - width * Math.Sin(angle - Math.PI/2));

		points[2] = new PointD(points[3].X + length * Math.Cos(angle), 
					points[3].Y - length * Math.Sin(angle));

		// Points 4, 5 and 6 are the midpoints of edges 0-1, 1-2 and 2-3, point 7 that of edge 3-0,
		// and point 8, halfway between the midpoints of two opposite sides, is the center.
		for(int i = 0; i < 3; i++)
			points[i + 4] = new PointD((points[i].X + points[i + 1].X) / 2, 
								   (points[i].Y + points[i + 1].Y) / 2);

		points[7] = new PointD((points[3].X + points[0].X) / 2, 
							   (points[3].Y + points[0].Y) / 2);

		points[8] = new PointD((points[7].X + points[5].X) / 2, 
							   (points[7].Y + points[5].Y) / 2);

		// Curved stairs append three points: index 9 is the center moved toward the width side by
		// half the width minus stepwidth, and 10 and 11 lie on the inner edge ellipse at angle0
		// and angle1, turned by the shape angle the same way getPolygon turns its outline.
		if (shapetype == CurvedStair) {
			CurvedStair s = (CurvedStair)this;

			// Calculate Center Point
			calcCenterPoint();

			// Border of Stair
			double a = length / 2;
			double b = width / 2;

			PointD c = null;
			if (!reverse)
				c = new PointD(cx + (b - s.stepwidth) * Math.Cos(angle + Math.PI/2), 
				cy - (b - s.stepwidth) * Math.Sin(angle + Math.PI/2));
			else
                c = new PointD(cx + (b - s.stepwidth) * Math.Cos(angle - Math.PI/2), 
				cy - (b - s.stepwidth) * Math.Sin(angle - Math.PI/2));

			double x = cx + (a - s.stepwidth) * Math.Cos(s.angle0);
			double y = cy - (b - s.stepwidth) * Math.Sin(s.angle0);

			double x1 = cx + (a - s.stepwidth) * Math.Cos(s.angle1);
			double y1 = cy - (b - s.stepwidth) * Math.Sin(s.angle1);

			// Negating the angles mirrors both endpoints across the length axis, matching the 2π −
			// angle mirroring in getPolygon.
			if (reverse) {
				x = cx + (a - s.stepwidth) * Math.Cos(-s.angle0);
				y = cy - (b - s.stepwidth) * Math.Sin(-s.angle0);

				x1 = cx + (a - s.stepwidth) * Math.Cos(-s.angle1);
				y1 = cy - (b - s.stepwidth) * Math.Sin(-s.angle1);
			}

			double d = Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
			double d1 = Math.Sqrt((x1 - cx) * (x1 - cx) + (y1 - cy) * (y1 - cy));

			double l1 = XFloorPlan.getAngle(cx, cy, x, y) + angle;
			double l2 = XFloorPlan.getAngle(cx, cy, x1, y1) + angle;

			x = cx + d * Math.Cos(l1);
			y = cy - d * Math.Sin(l1);

			x1 = cx + d1 * Math.Cos(l2);
			y1 = cy - d1 * Math.Sin(l2);

			PointD pc = new PointD(x, y);
			PointD pc1 = new PointD(x1, y1);

			PointD[] cpoints = new PointD[12];

			for(int i = 0; i < 9; i++) cpoints[i] = points[i];
			cpoints[9] = c;
			cpoints[10] = pc;
			cpoints[11] = pc1;

			return cpoints;

		} else if (shapetype == Stair) {
			Stair s = (Stair)this;

			PointD[] spoints = new PointD[11];

			for(int i = 0; i < 9; i++) spoints[i] = points[i];

			PointD[] sq = s.getPolygon();

			double da = Math.Sqrt((sq[0].X - sq[1].X) * (sq[0].X - sq[1].X)
				+ (sq[0].Y - sq[1].Y) * (sq[0].Y - sq[1].Y));

			double da1 = Math.Sqrt((sq[2].X - sq[3].X) * (sq[2].X - sq[3].X)
               + (sq[2].Y - sq[3].Y) * (sq[2].Y - sq[3].Y));

			spoints[9] = new PointD(sq[0].X + 1.2 * da
				* Math.Cos(angle - s.angle0), 
				sq[0].Y - 1.2 * da * Math.Sin(angle - s.angle0));

			spoints[10] = new PointD(sq[3].X + 1.2 * da1
               * Math.Cos(angle + s.angle1),
               sq[3].Y - 1.2 * da1 * Math.Sin(angle + s.angle1));

			return spoints;
		}
	
		return points;
	}
}

class CurvedStair : Shape
{
	public int steps;
	public double stepsize;
	public double stepwidth;

	public double angle0, angle1;
	public bool rails;

	/// <summary>
	/// Chains to the parameterless Shape constructor, so rigid starts false; length and width stay
	/// 0 and the cached arrays stay null until they are set and recalc runs.
	/// </summary>
	public CurvedStair (double x_0, double y_0)
	{
		this.x0 = x_0;
		this.y0 = y_0;

		this.type = "Spiral Stair";

		this.stepsize = 8;
		this.rails = true;
		this.stepwidth = 24;
		this.angle0 = 0;
		this.angle1 = Math.PI;
		this.shapetype = CurvedStair;
	}

	/// <summary>
	/// Builds new PointD objects for each array entry so moving the copy leaves the source
	/// unchanged; bounds and points must already be filled by recalc.
	/// </summary>
	public override Shape clone()
	{
		CurvedStair s = new CurvedStair(x0, y0);

		s.type = type;
		s.stepsize = stepsize;
		s.angle = angle;
		s.angle0 = angle0;
		s.angle1 = angle1;

		s.bounds = new PointD[bounds.Length];
		for (int i = 0; i < bounds.Length; i++)
			s.bounds[i] = new PointD(bounds[i].X, bounds[i].Y);
		
		s.points = new PointD[points.Length];
		for (int i = 0; i < points.Length; i++)
			s.points[i] = new PointD(points[i].X, points[i].Y);

		s.cx = cx;
        s.cy = cy;
        s.length = length;

		s.rails = rails;
		s.rigid = rigid;
		s.shapetype = shapetype;
        s.steps = steps;
        s.stepwidth = stepwidth;
        s.width = width;
        s.reverse = reverse;

		return s;
	}

	// Outline of the stair: outer arc forward, inner arc back,
	// rotated around the center point by the shape angle
	public PointD[] getPolygon()
	{
		// Calculate Center Point
		calcCenterPoint();

		// Border of Stair
		double a = stepwidth;
		double b = angle0;
		double c = angle1;

		System.Collections.ArrayList points = new System.Collections.ArrayList();
		
		// Reverse mirrors the span below the length axis: angle0 = 0, angle1 = π/2 becomes b =
		// 3π/2, c = 2π.
		if (reverse) {
			c = Math.PI * 2 - angle0;
			b = Math.PI * 2 - angle1;
		}

		// Make sure C > B
		if (b > c) c += Math.PI * 2;

		double l = length / 2; // semi axis length
		double w = width / 2; // semi axis width;

		// Placeholders only; each is overwritten before use.
		double x = -1, y = -1, d = -1, d1 = -1;

		// Draw Arcs
		for (double t = b; t < c; t += Math.PI/180 * 10) {
			// Outer edge sampled every 10° from b toward c; the sample exactly at c is added after
			// the loop so the arc always ends on c whatever the step leaves over.
			x = cx + l * Math.Cos(t);
			y = cy - w * Math.Sin(t);

			d = Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)); 
			d1 = XFloorPlan.getAngle(cx, cy, x, y) + angle;

			x = cx + d * Math.Cos(d1);
			y = cy - d * Math.Sin(d1);

			points.Add(new PointD(x, y));
		}

		x = cx + l * Math.Cos(c);
		y = cy - w * Math.Sin(c);

		d = Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)); 
		d1 = XFloorPlan.getAngle(cx, cy, x, y) + angle;

		x = cx + d * Math.Cos(d1);
		y = cy - d * Math.Sin(d1);

		points.Add(new PointD(x, y));

        for (double t = c; t >= b; t -= Math.PI/180 * 10) {
			// Inner edge uses both semi-axes reduced by stepwidth, walked back from c to b; with a
			// 120 by 120 shape and the default stepwidth 24 the outer radius 60 becomes 36.
			x = cx + (l - a) * Math.Cos(t);
			y = cy - (w - a) * Math.Sin(t);

			d = Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)); 
			d1 = XFloorPlan.getAngle(cx, cy, x, y) + angle;

			x = cx + d * Math.Cos(d1);
			y = cy - d * Math.Sin(d1);

			points.Add(new PointD(x, y));
		}

		x = cx + (l - a) * Math.Cos(b);
		y = cy - (w - a) * Math.Sin(b);

		d = Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)); 
		d1 = XFloorPlan.getAngle(cx, cy, x, y) + angle;

		x = cx + d * Math.Cos(d1);
		y = cy - d * Math.Sin(d1);

		points.Add(new PointD(x, y));

		PointD[] ppoints = new PointD[points.Count];
		for (int i = 0; i < points.Count; i++) 
			ppoints[i] = (PointD)(points[i]);

		return ppoints;
	}

	public override void paint(Graphics g, double zoom)
	{
		// Calculate Center Point
		calcCenterPoint();

		// Border of Stair
		double a = length / 2;
		double b = width / 2;

		// Draw Arcs
		double angle0 = this.angle0;
		double angle1 = this.angle1;

		// The wrap happens before the reverse mirroring, the opposite order from getPolygon.
		if (angle0 > angle1)
			angle1 += Math.PI * 2;

		// In reverse the span turns negative: 0 and π become 2π and π, so steps comes out negative
		// and increment, a ratio of two negatives, stays positive; the swap below then walks from
		// π to 2π.
		if (reverse) {
			angle0 = Math.PI * 2 - angle0;
			angle1 = Math.PI * 2 - angle1;
		}

		// Step count = arc length along a walk line (mean semi-axis minus half the stepwidth,
		// times the swept angle) divided by stepsize. Example: length = width = 120, stepwidth 24,
		// stepsize 8, span π gives (60 − 12) × π / 8 ≈ 18.85, rounded to 19.
		steps = (int)Math.Round(((a + b) / 2 - stepwidth / 2) * 
								(angle1 - angle0) / stepsize);
		// With the 1.001 factor and the loop bound angle1 + increment, samples k = 0 … steps are
		// drawn, steps + 1 tread lines, whenever steps is under 1000; the last lies 0.1% of the
		// span past angle1.
		double increment = 1.001 * (angle1 - angle0) / steps;

		Point[] tpoints = new Point[bounds.Length]; 
		for (int i = 0; i < tpoints.Length; i++) 
			tpoints[i] = new Point((int)Math.Round(bounds[i].X * zoom), 
				(int)Math.Round(bounds[i].Y * zoom));

		// Blanks the stair area first; bounds here is the getPolygon outline because getBounds
		// returned it.
		g.FillPolygon(b_white, tpoints);

		double lastx = -1, lasty = -1, lastx0 = -1, lasty0 = -1;

		if (reverse) {
			double temp = angle0;
			angle0 = angle1;
			angle1 = temp;
		}

		// Each sample draws one tread from the outer to the inner edge and, from the second sample
		// on, joins both edges back to the previous sample; -1 in lastx marks that no sample has
		// been drawn yet.
		for (double t = angle0; t < angle1 + increment; t += increment) {
			double x0 = cx + a * Math.Cos(t);
			double y0 = cy - b * Math.Sin(t);

			double x1 = cx + (a - stepwidth) * Math.Cos(t);
			double y1 = cy - (b - stepwidth) * Math.Sin(t);

			double d_1 = Math.Sqrt((x0 - cx) * (x0 - cx) 
							+ (y0 - cy) * (y0 - cy)); 
			double d_2 = Math.Sqrt((x1 - cx) * (x1 - cx) 
							+ (y1 - cy) * (y1 - cy)); 

			// Both ends of a tread use the outer point's direction, so each tread lies on one ray
			// from the center.
			double d1 = XFloorPlan.getAngle(cx, cy, x0, y0) + angle;
			
			x0 = cx + d_1 * Math.Cos(d1);
			y0 = cy - d_1 * Math.Sin(d1);

			x1 = cx + d_2 * Math.Cos(d1);
			y1 = cy - d_2 * Math.Sin(d1);

			g.DrawLine(p_black, (int)Math.Round(x0 * zoom), (int)Math.Round(y0 * zoom), 
						        (int)Math.Round(x1 * zoom), (int)Math.Round(y1 * zoom));
			
			if (lastx > 0) {
				g.DrawLine(p_black, (int)Math.Round(x0 * zoom), (int)Math.Round(y0 * zoom), 
						            (int)Math.Round(lastx * zoom), (int)Math.Round(lasty * zoom));
				g.DrawLine(p_black, (int)Math.Round(x1 * zoom), (int)Math.Round(y1 * zoom), 
									(int)Math.Round(lastx0 * zoom), (int)Math.Round(lasty0 * zoom));
			}
			
			lastx = x0;
			lasty = y0;

			lastx0 = x1;
			lasty0 = y1;
		}

		Pen p_1 = new Pen(Color.Black);
		Pen p_2 = new Pen(Color.White);
		
		// Each rail segment is drawn twice, a black pen 1.5 × zoom wide and then a white pen 2
		// pixels narrower on top, leaving an outlined band; rails sit 1.5 units inside the outer
		// and inner edges.
		if (rails) {
			p_1.Width = (float)(zoom * 1.5);
			p_2.Width = (float)(zoom * 1.5 - 2);

			lastx = -1; lasty = -1; lastx0 = -1; lasty0 = -1;

			int start = 0;
			double x0_1 = -1, y0_1 = -1, x1_1 = -1, y1_1 = -1;
			double x0_2 = -1, y0_2 = -1, x1_2 = -1, y1_2 = -1;

			for (double t = angle0; t < angle1 + increment; t += increment) {
				double x0 = cx + (a-1.5) * Math.Cos(t);
				double y0 = cy - (b-1.5) * Math.Sin(t);

				double x1 = cx + (a-stepwidth+1.5) * Math.Cos(t);
				double y1 = cy - (b-stepwidth+1.5) * Math.Sin(t);

				double d_1 = Math.Sqrt((x0 - cx) * (x0 - cx) 
							 + (y0 - cy) * (y0 - cy)); 
				double d_2 = Math.Sqrt((x1 - cx) * (x1 - cx) 
							 + (y1 - cy) * (y1 - cy)); 
		
				double d1 = XFloorPlan.getAngle(cx, cy, x0, y0) + angle;
			
				x0 = cx + d_1 * Math.Cos(d1);
				y0 = cy - d_1 * Math.Sin(d1);

				x1 = cx + d_2 * Math.Cos(d1);
				y1 = cy - d_2 * Math.Sin(d1);
			
				if (lastx > 0) {
					
					g.DrawLine(p_1, (int)Math.Round(x0 * zoom), (int)Math.Round(y0 * zoom), 
							    (int)Math.Round(lastx * zoom), (int)Math.Round(lasty * zoom));

					g.DrawLine(p_1, (int)Math.Round(x1 * zoom), (int)Math.Round(y1 * zoom), 
							    (int)Math.Round(lastx0 * zoom), (int)Math.Round(lasty0 * zoom));

                    g.DrawLine(p_2, (int)Math.Round(x0 * zoom), (int)Math.Round(y0 * zoom), 
							    (int)Math.Round(lastx * zoom), (int)Math.Round(lasty * zoom));

					g.DrawLine(p_2, (int)Math.Round(x1 * zoom), (int)Math.Round(y1 * zoom), 
							    (int)Math.Round(lastx0 * zoom), (int)Math.Round(lasty0 * zoom));	
				}
			
				lastx = x0;
				lasty = y0;

				lastx0 = x1;
				lasty0 = y1;

				// The first sample is kept for the start caps and the final overwrite of the
				// second set gives the end caps: start >= steps holds at the last sample normally,
				// and for every later sample in reverse where steps is negative.
				if (start == 0) {
					x0_1 = x0;
					y0_1 = y0;

					x1_1 = x1;
					y1_1 = y1;
				} else if (start >= steps) {
					x0_2 = x0;
					y0_2 = y0;

					x1_2 = x1;
					y1_2 = y1;
				}

				start = start + 1;
			}

			// White circles 2 units across with black outlines cap each end of both rails.
			Rectangle rs;
			if (x0_1 > 0) {
				 rs = new Rectangle((int)Math.Round((x0_1 - 1) * zoom), 
								              (int)Math.Round((y0_1 - 1) * zoom),
									          (int)Math.Round(2.0*zoom), 
									          (int)Math.Round(2.0*zoom));
				g.FillEllipse(b_white, rs);
				g.DrawEllipse(p_black, rs);
			}

			if (x1_1 > 0) {
				rs = new Rectangle((int)Math.Round((x1_1 - 1) * zoom), 
								              (int)Math.Round((y1_1 - 1) * zoom),
									          (int)Math.Round(2.0*zoom), 
									          (int)Math.Round(2.0*zoom));
				g.FillEllipse(b_white, rs);
				g.DrawEllipse(p_black, rs);
			}

			if (x0_2 > 0) {
				rs = new Rectangle((int)Math.Round((x0_2 - 1) * zoom), 
							                  (int)Math.Round((y0_2 - 1) * zoom),
							                 (int)Math.Round(2.0*zoom), 
							                 (int)Math.Round(2.0*zoom));

				g.FillEllipse(b_white, rs);
				g.DrawEllipse(p_black, rs);
			}
			if (x1_2 > 0) {
                rs = new Rectangle((int)Math.Round((x1_2 - 1) * zoom), 
							                  (int)Math.Round((y1_2 - 1) * zoom),
							                 (int)Math.Round(2.0*zoom), 
							                 (int)Math.Round(2.0*zoom));

				g.FillEllipse(b_white, rs);
				g.DrawEllipse(p_black, rs);
			}
		}
		// Only the local pens are disposed; the static brushes and pen stay shared.
		p_1.Dispose();
		p_2.Dispose();
	}
}

class StairLanding : Shape
{
	public int steps;

	public StairLanding (double x_0, double y_0)
	{
		this.x0 = x_0;
        this.y0 = y_0;

        this.type = "stairlanding";

		// A new landing fans into three parts until steps is changed.
		this.steps = 3;
		this.shapetype = StairLanding;
	}

	/// <summary>
	/// Same copying as CurvedStair.clone; recalc must have filled bounds and points first.
	/// </summary>
	public override Shape clone()
	{
		StairLanding s = new StairLanding(x0, y0);

		s.type = type;
		s.angle = angle;

		s.bounds = new PointD[bounds.Length];
		for (int i = 0; i < bounds.Length; i++)
			s.bounds[i] = new PointD(bounds[i].X, bounds[i].Y);
		
		s.points = new PointD[points.Length];
		for (int i = 0; i < points.Length; i++)
			s.points[i] = new PointD(points[i].X, points[i].Y);

		s.cx = cx;
        s.cy = cy;
        s.length = length;

		s.rigid = rigid;
		s.shapetype = shapetype;
        s.steps = steps;
        s.width = width;
        s.reverse = reverse;

		return s;
	}

	public override void paint(Graphics g, double zoom)
	{
		// Needs at least four bounds points; for a landing getBounds returns the plain rectangle
		// because its shapetype matches neither stair branch.
		Point[] tpoints = new Point[4]; 
		for (int i = 0; i < 4; i++) 
			tpoints[i] = new Point((int)Math.Round(bounds[i].X * zoom), 
				(int)Math.Round(bounds[i].Y * zoom));

		g.FillPolygon(b_white, tpoints);
		g.DrawPolygon(p_black, tpoints);

		// Every fan line starts at corner 0 and splits the right angle there into steps equal
		// parts of 90°/steps, so steps − 1 lines are drawn.
		int lx1 = (int)Math.Round(bounds[0].X * zoom);
		int ly1 = (int)Math.Round(bounds[0].Y * zoom);

		if (!reverse) {
			// Rays before the halfway index end on the far length edge at distance length / cos t,
			// the rest on the far width edge at width / cos(90° − t). Example with steps = 3: i =
			// 0 gives t = 30° and a ray of length ÷ 0.866; i = 1 gives t = 60° and a ray of width
			// ÷ 0.866.
			for(int i = 0; i < steps / 2; i++) {
                double t = (i + 1) * Math.PI / 2 / steps;
		
				g.DrawLine(p_black, lx1, ly1, 
					(int)Math.Round((bounds[0].X + length / Math.Cos(t) * 
					Math.Cos(angle + t)) * zoom), (int)Math.Round((bounds[0].Y - 
					length / Math.Cos(t) *  Math.Sin(angle + t)) * zoom));
			}

			for(int i = steps / 2; i < steps - 1; i++) {
                double t = (i + 1) * Math.PI / 2 / steps;
		
				g.DrawLine(p_black, lx1, ly1, 
					(int)Math.Round((bounds[0].X + width / Math.Cos(Math.PI/2 - t) * 
					Math.Cos(angle + t)) * zoom), (int)Math.Round((bounds[0].Y - 
					width / Math.Cos(Math.PI/2 - t) * Math.Sin(angle + t)) * zoom));
			}
		} else {
			// Using angle − t opens the fan toward the width side on the − 90° side, as getBounds
			// lays out reversed shapes.
			for(int i = 0; i < steps/2; i++) {
                double t = (i + 1) * Math.PI / 2 / steps;
		
				g.DrawLine(p_black, lx1, ly1, 
					(int)Math.Round((bounds[0].X + length / Math.Cos(t) * 
					Math.Cos(angle - t)) * zoom), (int)Math.Round((bounds[0].Y - 
					length / Math.Cos(t) *  Math.Sin(angle - t)) * zoom));
			}

			for(int i = steps / 2; i < steps - 1; i++) {
                double t = (i + 1) * Math.PI / 2 / steps;
		
				g.DrawLine(p_black, lx1, ly1, 
					(int)Math.Round((bounds[0].X + width / Math.Cos(Math.PI/2 - t) * 
					Math.Cos(angle - t)) * zoom), (int)Math.Round((bounds[0].Y - 
					width / Math.Cos(Math.PI/2 - t) * Math.Sin(angle - t)) * zoom));
			}
		}
	}
}
