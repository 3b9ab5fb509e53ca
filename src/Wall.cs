using System;
using System.Collections;

/// <summary>
/// A wall segment from (x0,y0) to (x1,y1). Angles are counter-clockwise on screen, and a point at
/// angle t on a circle of radius r is (cx + r·cos t, cy − r·sin t), because screen y grows
/// downward. Call recalc after changing any end, width or arc value, because angle, length, bounds,
/// arcpoints and midpoint are stored and only refreshed there.
/// </summary>
internal class Wall
{
    public double x0;

    public double y0;

    public double x1;

    public double y1;

    public double width;

    public double angle;

    public double length;

    public double radx;

    public double rady;

    public double rad;

    /// <summary>
    /// Signed distance from the chord's midpoint to the arc's midpoint, as used by getCurvePoint.
    /// Its absolute value is compared with rad to choose between the two arcs that join the ends.
    /// </summary>
    public double curve;

    public int index;

    /// <summary>
    /// Says which end of gluewall0 sits on this wall's start: 1 is that wall's (x0,y0), 2 is its
    /// (x1,y1), and 0 (set by delete) is none. gluemode1 does the same for gluewall1 at this wall's
    /// end.
    /// </summary>
    public int gluemode0;

    public int gluemode1;

    /// <summary>
    /// Index into bounds of the first-side point at this wall's end. The points before it trace the
    /// first side from the start end.
    /// </summary>
    public int p2index;

    public int gwall0index;

    public int gwall1index;

    public bool curved;

    public bool brick;

    public PointD[] bounds;

    public PointD[] arcpoints;

    public PointD midpoint;

    public Wall gluewall0 = null;

    public Wall gluewall1 = null;

    public System.Collections.ArrayList windows;

    /// <summary>
    /// Counter shared by every Wall. Each constructor and clone takes the next value, so indexes
    /// are unique only while nothing resets or copies them.
    /// </summary>
    public static int INDEX = 0;

    public Wall(double x0, double y0, double x1, double y1)
    {
        this.x0 = x0;
        this.y0 = y0;
        this.x1 = x1;
        this.y1 = y1;
        curved = false;
        index = INDEX;
        INDEX++;
        brick = false;
        gwall0index = -1;
        gwall1index = -1;
        windows = new ArrayList();
        recalc();
    }

    /// <summary>
    /// Leaves the coordinates at zero and bounds null until they are set and recalc is called.
    /// </summary>
    public Wall()
    {
        index = INDEX;
        INDEX++;
        curved = false;
        brick = false;
        gwall0index = -1;
        gwall1index = -1;
        windows = new ArrayList();
    }

    /// <summary>
    /// The copy gets a fresh index and no glue links. Its ends, arc centre and radius stay zero and
    /// recalc is not called, so it has no geometry until the caller supplies it. Windows are cloned
    /// onto the copy, so they refer to it and not to this wall.
    /// </summary>
    public Wall clone()
    {
        Wall copy = new Wall();
        copy.angle = angle;
        copy.brick = brick;
        copy.curve = curve;
        copy.curved = curved;
        copy.gluewall0 = null;
        copy.gluewall1 = null;
        copy.length = length;
        copy.p2index = p2index;
        copy.width = width;
        copy.index = INDEX;
        INDEX++;
        copy.windows = new ArrayList();
        foreach (Window window in windows) copy.windows.Add(window.clone(copy));
        return copy;
    }

    /// <summary>
    /// Keeps this wall's index, though the constructor call still advances INDEX by one. Glue links
    /// are not copied, and recalc rebuilds bounds, arc and midpoint from the copied values.
    /// </summary>
    public Wall cloneKeepingIndex()
    {
        Wall copy = new Wall();
        copy.angle = angle;
        copy.brick = brick;
        copy.curve = curve;
        copy.curved = curved;
        copy.x0 = x0;
        copy.x1 = x1;
        copy.y1 = y1;
        copy.y0 = y0;
        copy.length = length;
        copy.p2index = p2index;
        copy.width = width;
        copy.index = index;
        copy.radx = radx;
        copy.rady = rady;
        copy.rad = rad;
        copy.windows = new ArrayList();
        foreach (Window window in windows) copy.windows.Add(window.clone(copy));
        copy.recalc();
        return copy;
    }

    /// <summary>
    /// Only the partners' back-links and modes are cleared. This wall's own gluewall0 and gluewall1
    /// stay set. If one partner links here from both ends, the else-if clears just its gluewall0.
    /// </summary>
    public void delete()
    {
        Wall first = gluewall0;
        Wall second = gluewall1;
        if (first != null && first.gluewall0 == this)
        {
            first.gluewall0 = null;
            first.gluemode0 = 0;
        }
        else if (first != null && first.gluewall1 == this)
        {
            first.gluewall1 = null;
            first.gluemode1 = 0;
        }
        if (second != null && second.gluewall0 == this)
        {
            second.gluewall0 = null;
            second.gluemode0 = 0;
        }
        else if (second != null && second.gluewall1 == this)
        {
            second.gluewall1 = null;
            second.gluemode1 = 0;
        }
        windows.Clear();
    }

    public void recalc()
    {
        // Screen y grows downward, so the slope is negated to get a counter-clockwise angle. For a
        // vertical wall the division gives an infinity, and Atan of that is ±π/2; coincident ends
        // give 0, as in getAngle. Example: (0,0) to (10,-10) gives π/4.
        angle = x0 == x1 && y0 == y1 ? 0.0 : -Math.Atan((y1 - y0) / (x1 - x0));
        // Atan only spans ±π/2, so a wall running leftward is turned half a circle, and then
        // negatives are folded into [0, 2π). Example: (10,0) to (0,0) gives −0 + π = π.
        if (x0 > x1) angle += Math.PI;
        if (angle < 0.0) angle += 2 * Math.PI;
        length = Math.Sqrt((y0 - y1) * (y0 - y1) + (x0 - x1) * (x0 - x1));
        // getBounds reads angle and width, so it must run after the angle is set. For curved walls
        // it also uses radx, rady and rad.
        bounds = getBounds();
        if (curved)
        {
            // arcpoints is only rebuilt for curved walls. A straight wall keeps whatever array it
            // last had.
            arcpoints = getArc();
            midpoint = getCurvePoint();
        }
        else
        {
            midpoint = new PointD((x0 + x1) / 2.0, (y0 + y1) / 2.0);
        }
    }

    /// <summary>
    /// Samples the wall's centre line as a polyline at about 36 even steps of angle, ending exactly
    /// on the larger end angle. When |curve| &lt; rad the shorter of the two arcs between the ends
    /// is drawn, otherwise the longer one.
    /// </summary>
    public PointD[] getArc()
    {
        ArrayList points = new ArrayList();
        double start = getAngle(radx, rady, x0, y0);
        double end = getAngle(radx, rady, x1, y1);
        if (start > end)
        {
            double swap = start;
            start = end;
            end = swap;
        }
        double step = (end - start) / 36.0;
        bool inside = Math.Abs(curve) < rad;
        // This span runs the other way round, through angle 0. It steps down from start to 0, then
        // down from 2π to end. Example: start 0.5, end 5.5, inside: the sweep 5.0 ≥ π, so the
        // 1.28-radian arc across 0 is drawn.
        if (inside && end - start >= Math.PI || !inside && end - start < Math.PI)
        {
            for (double t = start; t > 0.0; t -= step)
                points.Add(new PointD(radx + rad * Math.Cos(t), rady - rad * Math.Sin(t)));
            for (double t = 2 * Math.PI; t > end; t -= step)
                points.Add(new PointD(radx + rad * Math.Cos(t), rady - rad * Math.Sin(t)));
            points.Add(new PointD(radx + rad * Math.Cos(end), rady - rad * Math.Sin(end)));
        }
        else if (inside && end - start < Math.PI || !inside && end - start >= Math.PI)
        {
            // Direct sweep. Example: centre (0,0), rad 10, ends (10,0) and (0,−10) give start 0
            // and end π/2. That span is below π, so with |curve| < rad it steps up from (10,0) to
            // (0,−10).
            for (double t = start; t < end; t += step)
                points.Add(new PointD(radx + rad * Math.Cos(t), rady - rad * Math.Sin(t)));
            points.Add(new PointD(radx + rad * Math.Cos(end), rady - rad * Math.Sin(end)));
        }
        PointD[] result = new PointD[points.Count];
        for (int i = 0; i < points.Count; i++) result[i] = (PointD)points[i];
        return result;
    }

    /// <summary>
    /// Returns the wall outline as a closed polygon. It runs along one side from start to end, then
    /// back along the other side.
    /// </summary>
    public PointD[] getBounds()
    {
        if (!curved)
        {
            PointD[] corners = new PointD[4];
            // Half-width offset along the normal at angle + π/2. Example: angle 0, width 10 gives
            // dx ≈ 0 and dy = 5, so corner 0 is (x0, y0 − 5), above the line on screen.
            double dx = width / 2.0 * Math.Cos(angle + Math.PI / 2);
            double dy = width / 2.0 * Math.Sin(angle + Math.PI / 2);
            corners[0] = new PointD(x0 + dx, y0 - dy);
            corners[1] = new PointD(x1 + dx, y1 - dy);
            corners[2] = new PointD(x1 - dx, y1 + dy);
            corners[3] = new PointD(x0 - dx, y0 + dy);
            p2index = 1;
            return corners;
        }

        // Curved outline: the ring of radius rad + width/2 is traced from start to end, then the
        // ring of radius rad − width/2 back to start, stepping 0.1 radian. The same shorter/longer
        // arc rule as getArc picks one of four traversal directions.
        ArrayList points = new ArrayList();
        double start = getAngle(radx, rady, x0, y0);
        double end = getAngle(radx, rady, x1, y1);
        double step = 0.1;
        double outer = rad + width / 2.0;
        double inner = rad - width / 2.0;
        double absCurve = Math.Abs(curve);
        double span = Math.Abs(start - end);
        if (absCurve < rad && span > Math.PI && start < end || absCurve > rad && span < Math.PI && start < end)
        {
            for (double t = start; t > 0.0; t -= step) points.Add(new PointD(radx + outer * Math.Cos(t), rady - outer * Math.Sin(t)));
            // Each wrapping branch adds the point at angle 0 explicitly, so the outline meets the
            // seam where angles restart at 2π.
            points.Add(new PointD(radx + outer * Math.Cos(0.0), rady - outer * Math.Sin(0.0)));
            for (double t = 2 * Math.PI; t > end; t -= step) points.Add(new PointD(radx + outer * Math.Cos(t), rady - outer * Math.Sin(t)));
            p2index = points.Count;
            points.Add(new PointD(radx + outer * Math.Cos(end), rady - outer * Math.Sin(end)));
            for (double t = end; t < 2 * Math.PI; t += step) points.Add(new PointD(radx + inner * Math.Cos(t), rady - inner * Math.Sin(t)));
            points.Add(new PointD(radx + inner * Math.Cos(0.0), rady - inner * Math.Sin(0.0)));
            for (double t = 0.0; t < start; t += step) points.Add(new PointD(radx + inner * Math.Cos(t), rady - inner * Math.Sin(t)));
            points.Add(new PointD(radx + inner * Math.Cos(start), rady - inner * Math.Sin(start)));
        }
        else if (absCurve < rad && span > Math.PI && start > end || absCurve > rad && span < Math.PI && start > end)
        {
            for (double t = start; t < 2 * Math.PI; t += step) points.Add(new PointD(radx + outer * Math.Cos(t), rady - outer * Math.Sin(t)));
            points.Add(new PointD(radx + outer * Math.Cos(0.0), rady - outer * Math.Sin(0.0)));
            for (double t = 0.0; t < end; t += step) points.Add(new PointD(radx + outer * Math.Cos(t), rady - outer * Math.Sin(t)));
            p2index = points.Count;
            points.Add(new PointD(radx + outer * Math.Cos(end), rady - outer * Math.Sin(end)));
            for (double t = end; t > 0.0; t -= step) points.Add(new PointD(radx + inner * Math.Cos(t), rady - inner * Math.Sin(t)));
            points.Add(new PointD(radx + inner * Math.Cos(0.0), rady - inner * Math.Sin(0.0)));
            for (double t = 2 * Math.PI; t > start; t -= step) points.Add(new PointD(radx + inner * Math.Cos(t), rady - inner * Math.Sin(t)));
            points.Add(new PointD(radx + inner * Math.Cos(start), rady - inner * Math.Sin(start)));
        }
        else if (absCurve < rad && span < Math.PI && start < end || absCurve > rad && span > Math.PI && start < end)
        {
            for (double t = start; t < end; t += step) points.Add(new PointD(radx + outer * Math.Cos(t), rady - outer * Math.Sin(t)));
            p2index = points.Count;
            points.Add(new PointD(radx + outer * Math.Cos(end), rady - outer * Math.Sin(end)));
            for (double t = end; t > start; t -= step) points.Add(new PointD(radx + inner * Math.Cos(t), rady - inner * Math.Sin(t)));
            points.Add(new PointD(radx + inner * Math.Cos(start), rady - inner * Math.Sin(start)));
        }
        else
        {
            for (double t = start; t > end; t -= step) points.Add(new PointD(radx + outer * Math.Cos(t), rady - outer * Math.Sin(t)));
            p2index = points.Count;
            points.Add(new PointD(radx + outer * Math.Cos(end), rady - outer * Math.Sin(end)));
            for (double t = end; t < start; t += step) points.Add(new PointD(radx + inner * Math.Cos(t), rady - inner * Math.Sin(t)));
            points.Add(new PointD(radx + inner * Math.Cos(start), rady - inner * Math.Sin(start)));
        }
        PointD[] result = new PointD[points.Count];
        for (int i = 0; i < points.Count; i++) result[i] = (PointD)points[i];
        return result;
    }

    /// <summary>
    /// Offsets the chord's midpoint by |curve| along the wall's normal: positive curve uses angle +
    /// π/2, negative uses angle − π/2. Example: (0,0) to (10,0) with curve 3 gives normal π/2 and
    /// the point (5, −3).
    /// </summary>
    public PointD getCurvePoint()
    {
        double midx = (x1 + x0) / 2.0;
        double midy = (y0 + y1) / 2.0;
        double normal;
        if (curve > 0.0)
        {
            normal = angle + Math.PI / 2;
            if (normal > 2 * Math.PI) normal -= 2 * Math.PI;
        }
        else
        {
            normal = angle - Math.PI / 2;
            if (normal < 0.0) normal += 2 * Math.PI;
        }
        return new PointD(midx + Math.Abs(curve) * Math.Cos(normal), midy - Math.Abs(curve) * Math.Sin(normal));
    }

    /// <summary>
    /// Line as y = slope·x + offset. Returns null for a vertical wall. Example: (0,1) to (2,5)
    /// gives {2, 1}.
    /// </summary>
    public double[] getComponents()
    {
        if (x1 == x0) return null;
        double slope = (y1 - y0) / (x1 - x0);
        double offset = y0 - slope * x0;
        return new double[] { slope, offset };
    }

    /// <summary>
    /// Line as x = slope·y + offset, the form that suits near-vertical walls.
    /// </summary>
    public double[] getYComponents()
    {
        double slope = (x1 - x0) / (y1 - y0);
        double offset = x0 - slope * y0;
        return new double[] { slope, offset };
    }

    /// <summary>
    /// pointidx 0 detaches the start, 1 the end, and other values do nothing. The partner's link
    /// back here is cleared whichever of its ends it is on. Glue modes on both walls are left as
    /// they are.
    /// </summary>
    public void unglue(int pointidx)
    {
        if (pointidx == 0)
        {
            if (gluewall0 != null)
            {
                if (gluewall0.gluewall0 == this) gluewall0.gluewall0 = null;
                if (gluewall0.gluewall1 == this) gluewall0.gluewall1 = null;
            }
            gluewall0 = null;
        }
        else if (pointidx == 1)
        {
            if (gluewall1 != null)
            {
                if (gluewall1.gluewall0 == this) gluewall1.gluewall0 = null;
                if (gluewall1.gluewall1 == this) gluewall1.gluewall1 = null;
            }
            gluewall1 = null;
        }
    }

    /// <summary>
    /// Puts the ends of the walls glued to this wall's ends (modes 1 and 2) on those ends, so an
    /// edited end stays when recompute runs, whatever the order of the walls list.
    /// </summary>
    public void pullGlued()
    {
        if (gluewall0 != null && gluemode0 == 1) { gluewall0.x0 = x0; gluewall0.y0 = y0; }
        else if (gluewall0 != null && gluemode0 == 2) { gluewall0.x1 = x0; gluewall0.y1 = y0; }
        if (gluewall1 != null && gluemode1 == 1) { gluewall1.x0 = x1; gluewall1.y0 = y1; }
        else if (gluewall1 != null && gluemode1 == 2) { gluewall1.x1 = x1; gluewall1.y1 = y1; }
    }

    /// <summary>
    /// Direction from (x0,y0) to (x1,y1) in [0, 2π), with the same convention as recalc. Vertical
    /// cases are set directly: upward on screen is π/2 and downward is 1.5π. Example: from (0,0) to
    /// (−5,0) gives −0 + π = π.
    /// </summary>
    private double getAngle(double x0, double y0, double x1, double y1)
    {
        double result;
        if (x1 == x0 && y1 == y0) result = 0.0;
        else if (x1 == x0)
        {
            if (y1 < y0) result = Math.PI / 2; else result = Math.PI * 1.5;
        }
        else result = -Math.Atan((y1 - y0) / (x1 - x0));
        if (x0 > x1) result += Math.PI;
        if (result < 0.0) result += 2 * Math.PI;
        return result;
    }
}

/// <summary>
/// Mutable point. Every bounds and arc array builds new instances, so changing one point does not
/// move another.
/// </summary>
public class PointD
{
    public double X;

    public double Y;

    public PointD(double x, double y)
    {
        X = x;
        Y = y;
    }
}

internal class RectangleD
{
    public double X;

    public double Y;

    public double Length;

    public double Width;

    /// <summary>
    /// Not set by the constructor, so it stays 0 unless assigned.
    /// </summary>
    public double angle;

    public RectangleD(double x, double y, double length, double width)
    {
        X = x;
        Y = y;
        Length = length;
        Width = width;
    }
}

internal class Settings
{
    public bool anglesnap;

    public bool wallsnap;

    public bool walllength;

    public Settings()
    {
        anglesnap = true;
        wallsnap = true;
        walllength = true;
    }

    /// <summary>
    /// Overloads rather than overrides object.Equals, so the == operator and object.Equals(object)
    /// still compare references.
    /// </summary>
    public bool Equals(Settings s)
    {
        return s.anglesnap == anglesnap && s.walllength == walllength && s.wallsnap == wallsnap;
    }
}

/// <summary>
/// An opening placed on a wall. X is the distance of its centre from the wall's start and Width is
/// its size along the wall. The int constants are values for type, doortype and mode.
/// </summary>
internal class Window
{
    public int panes;

    public int type;

    public int doortype;

    public int mode;

    public bool percent;

    public bool opening;

    public Wall wall;

    public double X;

    public double Width;

    public double panewidth;

    public double wallangle;

    public double angle;

    public PointD[] bounds;

    public static int WINDOW = 1;

    public static int OPENING = 2;

    public static int DOOR = 3;

    public static int SINGLE = 4;

    public static int DOUBLE = 5;

    public static int POCKET = 6;

    public static int SLIDING = 7;

    public static int FOLD = 8;

    public static int BIFOLD = 9;

    public Window(Wall w, double x)
    {
        wall = w;
        X = x;
        percent = true;
        panewidth = 33.333;
        opening = false;
    }

    /// <summary>
    /// The copy is attached to wall1. bounds is not copied, so it stays null until recalc.
    /// </summary>
    public Window clone(Wall wall1)
    {
        return new Window(wall1, X)
        {
            angle = angle,
            doortype = doortype,
            mode = mode,
            opening = opening,
            panes = panes,
            panewidth = panewidth,
            percent = percent,
            type = type,
            wallangle = wallangle,
            Width = Width
        };
    }

    /// <summary>
    /// Reads wall.angle, wall.length and the arc values, so the owning wall's recalc must run
    /// first. getBounds computes the arc angle itself and does not read wallangle.
    /// </summary>
    public void recalc()
    {
        wallangle = getWallAngle();
        bounds = getBounds();
    }

    public PointD[] getBounds()
    {
        PointD[] corners = new PointD[4];
        if (wall.curved)
        {
            double at = getWallAngle();
            // Half the angle that an arc of length Width spans at radius rad. The corners then
            // reach Width/2 inside and outside the centre line.
            double half = Width / 2.0 / wall.rad;
            corners[0] = new PointD(wall.radx + (wall.rad - Width / 2.0) * Math.Cos(at + half), wall.rady - (wall.rad - Width / 2.0) * Math.Sin(at + half));
            corners[1] = new PointD(wall.radx + (wall.rad + Width / 2.0) * Math.Cos(at + half), wall.rady - (wall.rad + Width / 2.0) * Math.Sin(at + half));
            corners[2] = new PointD(wall.radx + (wall.rad + Width / 2.0) * Math.Cos(at - half), wall.rady - (wall.rad + Width / 2.0) * Math.Sin(at - half));
            corners[3] = new PointD(wall.radx + (wall.rad - Width / 2.0) * Math.Cos(at - half), wall.rady - (wall.rad - Width / 2.0) * Math.Sin(at - half));
        }
        else
        {
            // Example: wall (0,0) to (100,0), X 50, Width 20 gives the corners (40,−10), (60,−10),
            // (60,10), (40,10). The rectangle is Width deep across the wall, not wall.width.
            double startx = wall.x0 + (X - Width / 2.0) * Math.Cos(wall.angle);
            double starty = wall.y0 - (X - Width / 2.0) * Math.Sin(wall.angle);
            double endx = wall.x0 + (X + Width / 2.0) * Math.Cos(wall.angle);
            double endy = wall.y0 - (X + Width / 2.0) * Math.Sin(wall.angle);
            double dx = Width / 2.0 * Math.Cos(wall.angle + Math.PI / 2);
            double dy = Width / 2.0 * Math.Sin(wall.angle + Math.PI / 2);
            corners[0] = new PointD(startx + dx, starty - dy);
            corners[1] = new PointD(endx + dx, endy - dy);
            corners[2] = new PointD(endx - dx, endy + dy);
            corners[3] = new PointD(startx - dx, starty + dy);
        }
        return corners;
    }

    /// <summary>
    /// Turns the distance X into an angle on the arc, using the fraction X / length. Here length is
    /// the straight chord distance set by recalc. A straight wall returns 0.
    /// </summary>
    public double getWallAngle()
    {
        Wall w = wall;
        if (!w.curved) return 0.0;
        double start = getAngle(w.radx, w.rady, w.x0, w.y0);
        double end = getAngle(w.radx, w.rady, w.x1, w.y1);
        double result;
        bool inside = Math.Abs(w.curve) < w.rad;
        bool small = Math.Abs(start - end) < Math.PI;
        if (start < end)
        {
            // inside == small means the arc runs directly between the end angles; otherwise it
            // goes round through 0. Example: start 0, end π/2, inside, X half of length gives π/4.
            if (inside == small) result = start + (end - start) * X / w.length;
            else result = start - (start + 2 * Math.PI - end) * X / w.length;
        }
        else
        {
            if (inside == small) result = start - (start - end) * X / w.length;
            else result = start + (end + 2 * Math.PI - start) * X / w.length;
        }
        // A single correction brings the result back into [0, 2π]. The sweep is never more than
        // 2π, so one step is enough for 0 ≤ X ≤ length.
        if (result < 0.0) result += 2 * Math.PI;
        else if (result > 2 * Math.PI) result -= 2 * Math.PI;
        return result;
    }

    /// <summary>
    /// Same convention as Wall.getAngle. It is repeated because that method is private.
    /// </summary>
    private double getAngle(double x0, double y0, double x1, double y1)
    {
        double result;
        if (x1 == x0 && y1 == y0) result = 0.0;
        else if (x1 == x0)
        {
            if (y1 < y0) result = Math.PI / 2; else result = Math.PI * 1.5;
        }
        else result = -Math.Atan((y1 - y0) / (x1 - x0));
        if (x0 > x1) result += Math.PI;
        if (result < 0.0) result += 2 * Math.PI;
        return result;
    }
}
