using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

public partial class XFloorPlan : Form
{
    private sealed partial class k
    {
        public ToolStripMenuItem paste_wall;
        public ToolStripMenuItem paste_shape;
        public XFloorPlan plan;

        public void EditMenuOpening(object sender, EventArgs e)
        {
            if (plan.copywall == null) paste_wall.Enabled = false; else paste_wall.Enabled = true;
            if (plan.copyshape == null) paste_shape.Enabled = false; else paste_shape.Enabled = true;
        }
    }

    private sealed class WindowRowDialog
    {
        public Form dialog;
        public ComboBox typebox;
        public ComboBox widthbox;
        public ComboBox orbox;
        public TextBox stepbox;
        public ComboBox numbox;
        public CheckBox cb_midpoint;
        public Label l1;
        public TextBox initbox;
        public XFloorPlan plan;

        public void TypeChanged(object sender, EventArgs e)
        {
            string selected = string.Concat(typebox.SelectedItem);
            string kind = "";
            if (selected.IndexOf("Window") >= 0) kind = "Window";
            else if (selected.IndexOf("Door") >= 0) kind = "Door";
            else if (selected.IndexOf("Opening") >= 0) kind = "Opening";
            // kind stays empty when nothing matches.
            cb_midpoint.Text = kind + " at mid-point";
        }

        public void OriginChanged(object sender, EventArgs e)
        {
            string origin = string.Concat(orbox.SelectedItem);
            // The initial offset applies only when counting from an end point, and the mid-point
            // choice only to centred rows.
            if (origin.Equals("Point 0") || origin.Equals("Point 1"))
            {
                l1.Enabled = true;
                initbox.Enabled = true;
                cb_midpoint.Enabled = false;
            }
            else
            {
                l1.Enabled = false;
                initbox.Enabled = false;
                cb_midpoint.Enabled = true;
            }
        }

        public void CancelClicked(object sender, EventArgs e)
        {
            dialog.Close();
        }

        public void PlaceClicked(object sender, EventArgs e)
        {
            double step = plan.parseSize(stepbox.Text);
            double initial = plan.parseSize(initbox.Text);
            // numbox index 0 means no limit, because the count checks only apply when count > 0.
            double count = numbox.SelectedIndex;
            // The box's text holds a picked width as well as a typed one.
            double width = plan.parseSize(widthbox.Text);
            int type = -1;
            int doortype = -1;
            int panes = 1;
            if (step <= 0.0)
            {
                MessageBox.Show("Invalid step specified!", "Error");
                stepbox.Text = "4'";
                return;
            }
            // Zero is allowed, which starts the row exactly at the origin.
            if (initial < 0.0)
            {
                MessageBox.Show("Invalid initial step specified!", "Error");
                initbox.Text = "4'";
                return;
            }
            // A width that does not parse adds nothing.
            if (width <= 0.0) return;

            string selected = string.Concat(typebox.SelectedItem);
            if (selected.IndexOf("Window") >= 0)
            {
                type = Window.WINDOW;
                if (selected.IndexOf("Single") >= 0) panes = 1;
                else if (selected.IndexOf("Double") >= 0) panes = 2;
                else if (selected.IndexOf("Triple") >= 0) panes = 3;
            }
            else if (selected.IndexOf("Opening") >= 0)
            {
                type = Window.OPENING;
            }
            else if (selected.IndexOf("Door") >= 0)
            {
                type = Window.DOOR;
                // "Single Fold" must be tested before "Single", which it also contains.
                if (selected.IndexOf("Single Fold") >= 0) doortype = Window.FOLD;
                else if (selected.IndexOf("Bi-fold") >= 0) doortype = Window.BIFOLD;
                else if (selected.IndexOf("Single") >= 0) doortype = Window.SINGLE;
                else if (selected.IndexOf("Double") >= 0) doortype = Window.DOUBLE;
                else if (selected.IndexOf("Pocket") >= 0) doortype = Window.POCKET;
                else if (selected.IndexOf("Sliding") >= 0) doortype = Window.SLIDING;
            }

            int placed = 0;
            bool added = false;
            Wall wall = plan.wall;
            // Index 0 counts from point 0, 1 counts back from point 1, and 2 works outward from
            // the centre. OriginChanged matches the first two by text, so the combo items must
            // keep this order.
            if (orbox.SelectedIndex == 0)
            {
                for (double pos = initial; pos < wall.length; pos += step)
                {
                    placed++;
                    // placed is counted before the check, so the loop stops once count windows
                    // exist or when the next window's far half would pass the wall end. Example:
                    // length 20, initial 4, step 4 and width 3 place windows at 4, 8, 12 and 16.
                    if (pos + width / 2.0 > wall.length || count > 0.0 && placed > count) break;
                    Window window = new Window(wall, pos);
                    window.Width = width;
                    window.type = type;
                    window.doortype = doortype;
                    window.panes = panes;
                    wall.windows.Add(window);
                    added = true;
                }
            }
            else if (orbox.SelectedIndex == 1)
            {
                for (double pos = wall.length - initial; pos > 0.0; pos -= step)
                {
                    placed++;
                    if (pos < width / 2.0 || count > 0.0 && placed > count) break;
                    Window window = new Window(wall, pos);
                    window.Width = width;
                    window.type = type;
                    window.doortype = doortype;
                    window.panes = panes;
                    wall.windows.Add(window);
                    added = true;
                }
            }
            else if (orbox.SelectedIndex == 2)
            {
                // With the mid-point box checked, the first window sits at the centre and pos
                // equals mirror, so it is not doubled. Later windows come in pairs either side.
                // Example: length 20 and step 4 give 10, then 14 and 6, then 18 and 2. Unchecked,
                // the pairs start half a step either side of the centre: 12 and 8, then 16 and 4.
                double start = wall.length / 2.0;
                if (!cb_midpoint.Checked) start = wall.length / 2.0 + step / 2.0;
                double mirror = wall.length - start;
                for (double pos = start; pos < wall.length; pos += step)
                {
                    if (pos + width / 2.0 > wall.length) break;
                    Window window = new Window(wall, pos);
                    window.Width = width;
                    window.type = type;
                    window.doortype = doortype;
                    window.panes = panes;
                    placed++;
                    if (count > 0.0 && placed > count) break;
                    wall.windows.Add(window);
                    added = true;
                    if (pos != mirror)
                    {
                        placed++;
                        if (count > 0.0 && placed > count) break;
                        Window mirrored = new Window(wall, mirror);
                        mirrored.Width = width;
                        mirrored.type = type;
                        mirrored.doortype = doortype;
                        mirrored.panes = panes;
                        wall.windows.Add(mirrored);
                        added = true;
                    }
                    mirror -= step;
                }
            }
            // Redraws only when at least one item was added.
            if (added) plan.redrawer.Invoke(plan, null);
        }
    }

    private sealed class SheetNameDialog
    {
        public TextBox tb_sheet;
        public XFloorPlan plan;

        public void AddSheet(object sender, EventArgs e)
        {
            string name = tb_sheet.Text;
            // Contains compares strings exactly, so names differing only in case count as
            // different.
            if (plan.sheetbox.Items.Contains(name))
            {
                MessageBox.Show("Sheet already exists!", "Error");
            }
            else if (!plan.validString(name))
            {
                MessageBox.Show("Sheet name can only contain letters, numbers and spaces!", "Error");
            }
            else
            {
                // sheetbox items and plan.sheets stay parallel by index, and RenameSheet relies on
                // that.
                plan.sheetbox.Items.Add(name);
                Sheet[] sheets = new Sheet[plan.sheets.Length + 1];
                for (int i = 0; i < plan.sheets.Length; i++) sheets[i] = plan.sheets[i];
                sheets[plan.sheets.Length] = new Sheet(name);
                plan.sheetbox.SelectedIndex = plan.sheetbox.Items.Count - 1;
                // Zoom is read before the switch and restored after it, so the new sheet starts at
                // the current zoom.
                int zoom = plan.tp_zoombox.SelectedIndex;
                // The current sheet is saved before cursheet moves to the new one, which is then
                // loaded.
                plan.uploadSheet(plan.cursheet);
                // plan.sheets still holds the old array here, so its Length is the new sheet's
                // index. The array is replaced only afterwards.
                plan.cursheet = sheets[plan.sheets.Length];
                plan.downloadSheet(plan.cursheet);
                plan.cursheet.index = plan.sheets.Length;
                plan.sheets = sheets;
                plan.tp_zoombox.SelectedIndex = zoom;
                plan.cursheet.zoom = zoom;
                plan.redrawer.Invoke(plan, null);
            }
        }

        public void RenameSheet(object sender, EventArgs e)
        {
            string name = tb_sheet.Text;
            for (int i = 0; i < plan.sheetbox.Items.Count; i++)
            {
                // The selected sheet is skipped, so keeping its current name passes.
                if (i != plan.sheetbox.SelectedIndex && plan.sheetbox.Items[i].Equals(name))
                {
                    MessageBox.Show("Sheet already exists!", "Error");
                    return;
                }
            }
            if (!plan.validString(name))
            {
                MessageBox.Show("Sheet name can only contain letters, numbers and spaces!", "Error");
            }
            else
            {
                plan.sheets[plan.sheetbox.SelectedIndex].name = name;
                plan.sheetbox.Items[plan.sheetbox.SelectedIndex] = name;
            }
        }
    }

    private sealed class OptionsMenu
    {
        public ToolStripMenuItem m1_anglesnap;
        public ToolStripMenuItem m1_wallsnap;
        public ToolStripMenuItem m1_walllength;
        public EventHandler shapepaste;
        public EventHandler wallpaste;
        public EventHandler windowpaste;
        public XFloorPlan plan;

        public void AngleSnapChanged(object sender, EventArgs e)
        {
            plan.is_anglesnap = m1_anglesnap.Checked;
        }

        public void WallSnapChanged(object sender, EventArgs e)
        {
            plan.is_wallsnap = m1_wallsnap.Checked;
        }

        public void WallLengthChanged(object sender, EventArgs e)
        {
            plan.is_wallength = m1_walllength.Checked;
            plan.redrawer.Invoke(plan, null);
        }

        public void Paste(object sender, EventArgs e)
        {
            // Only the buffer matching copymode is pasted, and only if it is set. A window paste
            // also needs plan.wall.
            if (plan.copymode == plan.CopyShape && plan.copyshape != null) shapepaste.Invoke(plan, null);
            else if (plan.copymode == plan.CopyWall && plan.copywall != null) wallpaste.Invoke(plan, null);
            else if (plan.copymode == plan.CopyWindow && plan.copywindow != null && plan.wall != null) windowpaste.Invoke(plan, null);
        }
    }
}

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

    public double curve;

    public int index;

    public int gluemode0;

    public int gluemode1;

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

    public static int INDEX = 0;

    public Wall(double x0, double y0, double x1, double y1)
    {
        this.x0 = x0;
        this.y0 = y0;
        this.x1 = x1;
        this.y1 = y1;
        curved = false;
        // Every wall takes the next value of the shared static counter.
        index = INDEX;
        INDEX++;
        brick = false;
        // -1 means no glued wall is recorded by index.
        gwall0index = -1;
        gwall1index = -1;
        windows = new ArrayList();
        recalc();
    }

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

    public Wall clone()
    {
        // The copy gets a fresh index and no glue links, and its endpoints stay at zero. The
        // caller must set the endpoints (and the circle for curves) and call recalc. Windows are
        // cloned onto the copy.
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
    /// This copy keeps this wall's index and endpoints and is recalculated at once.
    /// </summary>
    public Wall clone2()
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
    /// Detaches the walls glued at either end, resetting the glue mode of whichever end pointed
    /// here, and drops this wall's windows. This wall's own links stay as they are.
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
        // Atan only covers -π/2..π/2, so walls running leftward need a half-turn added. Example:
        // (0,0) to (-10,0) gives π.
        if (x0 > x1) angle += Math.PI;
        // Keeps angle within [0, 2π). getArc, getBounds and Window.getWallAngle compare angles in
        // that range.
        if (angle < 0.0) angle += 2 * Math.PI;
        length = Math.Sqrt((y0 - y1) * (y0 - y1) + (x0 - x1) * (x0 - x1));
        // getBounds reads angle, so it must run after angle is set. For curved walls, radx, rady,
        // rad and curve must already be set, because recalc does not compute them.
        bounds = getBounds();
        if (curved)
        {
            arcpoints = getArc();
            midpoint = getCurvePoint();
        }
        else
        {
            midpoint = new PointD((x0 + x1) / 2.0, (y0 + y1) / 2.0);
        }
    }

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
        // The step is always a 36th of end - start, whichever way round the arc is walked.
        double step = (end - start) / 36.0;
        bool inside = Math.Abs(curve) < rad;
        // A bulge smaller than the radius means the shorter arc. When that arc is not the one
        // lying between start and end, it is walked from start down through 0 and then from 2π
        // down to end, so the points never jump across the 0/2π seam.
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
            for (double t = start; t < end; t += step)
                points.Add(new PointD(radx + rad * Math.Cos(t), rady - rad * Math.Sin(t)));
            points.Add(new PointD(radx + rad * Math.Cos(end), rady - rad * Math.Sin(end)));
        }
        PointD[] result = new PointD[points.Count];
        for (int i = 0; i < points.Count; i++) result[i] = (PointD)points[i];
        return result;
    }

    /// <summary>
    /// Returns the outline polygon. It runs along one side (the outer radius for curves) from point
    /// 0 to point 1, then back along the other side. p2index becomes the outline index of the outer
    /// corner at point 1, which is always 1 for straight walls.
    /// </summary>
    public PointD[] getBounds()
    {
        if (!curved)
        {
            PointD[] corners = new PointD[4];
            double dx = width / 2.0 * Math.Cos(angle + Math.PI / 2);
            double dy = width / 2.0 * Math.Sin(angle + Math.PI / 2);
            corners[0] = new PointD(x0 + dx, y0 - dy);
            corners[1] = new PointD(x1 + dx, y1 - dy);
            corners[2] = new PointD(x1 - dx, y1 + dy);
            corners[3] = new PointD(x0 - dx, y0 + dy);
            p2index = 1;
            return corners;
        }

        ArrayList points = new ArrayList();
        double start = getAngle(radx, rady, x0, y0);
        double end = getAngle(radx, rady, x1, y1);
        // The step is a fixed 0.1 radian, so the point count follows the arc's angle, not its
        // length.
        double step = 0.1;
        double outer = rad + width / 2.0;
        double inner = rad - width / 2.0;
        double absCurve = Math.Abs(curve);
        double span = Math.Abs(start - end);
        // The four branches cover the four combinations of short or long arc with start below or
        // above end. Each walks the outer radius from start to end and the inner radius back,
        // adding explicit points at angle 0 where the walk wraps so the outline has no gap at the
        // seam.
        if (absCurve < rad && span > Math.PI && start < end || absCurve > rad && span < Math.PI && start < end)
        {
            for (double t = start; t > 0.0; t -= step) points.Add(new PointD(radx + outer * Math.Cos(t), rady - outer * Math.Sin(t)));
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
    /// The chord midpoint is pushed |curve| along the normal, and the sign of curve picks the side.
    /// Example: a wall with angle 0 and curve 5 gives the point 5 above the chord midpoint on
    /// screen.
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
    /// Returns the line y = slope*x + offset through both endpoints, or null for a vertical wall.
    /// </summary>
    public double[] getComponents()
    {
        if (x1 == x0) return null;
        double slope = (y1 - y0) / (x1 - x0);
        double offset = y0 - slope * x0;
        return new double[] { slope, offset };
    }

    /// <summary>
    /// Returns x = slope*y + offset. When y0 == y1 the slope is infinite.
    /// </summary>
    public double[] getYComponents()
    {
        double slope = (x1 - x0) / (y1 - y0);
        double offset = x0 - slope * y0;
        return new double[] { slope, offset };
    }

    /// <summary>
    /// Breaks the link at end pointidx on both walls, and any other index does nothing. Glue modes
    /// are left unchanged.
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
    /// Uses the same convention as recalc, but handles vertical and coincident points explicitly
    /// instead of through an infinity. Coincident points give 0.
    /// </summary>
    private double getAngle(double x0, double y0, double x1, double y1)
    {
        double result;
        if (x1 == x0 && y1 == y0) result = 0.0;
        else if (x1 == x0)
        {
            // y1 < y0 is above on screen, hence π/2.
            if (y1 < y0) result = Math.PI / 2; else result = Math.PI * 1.5;
        }
        else result = -Math.Atan((y1 - y0) / (x1 - x0));
        if (x0 > x1) result += Math.PI;
        if (result < 0.0) result += 2 * Math.PI;
        return result;
    }
}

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
    /// This is an overload, so object.Equals still compares references. s must not be null.
    /// </summary>
    public bool Equals(Settings s)
    {
        return s.anglesnap == anglesnap && s.walllength == walllength && s.wallsnap == wallsnap;
    }
}

/// <summary>
/// type holds WINDOW, OPENING or DOOR. doortype holds one of SINGLE..BIFOLD and stays -1 for
/// windows and openings placed from the row dialog.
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
            // Turns half the width along the arc into an angle. Example: Width 36 on rad 180 gives
            // 0.1.
            double half = Width / 2.0 / wall.rad;
            corners[0] = new PointD(wall.radx + (wall.rad - Width / 2.0) * Math.Cos(at + half), wall.rady - (wall.rad - Width / 2.0) * Math.Sin(at + half));
            corners[1] = new PointD(wall.radx + (wall.rad + Width / 2.0) * Math.Cos(at + half), wall.rady - (wall.rad + Width / 2.0) * Math.Sin(at + half));
            corners[2] = new PointD(wall.radx + (wall.rad + Width / 2.0) * Math.Cos(at - half), wall.rady - (wall.rad + Width / 2.0) * Math.Sin(at - half));
            corners[3] = new PointD(wall.radx + (wall.rad - Width / 2.0) * Math.Cos(at - half), wall.rady - (wall.rad - Width / 2.0) * Math.Sin(at - half));
        }
        else
        {
            // X is the distance from point 0 to the window centre, so the window spans X ±
            // Width/2. This reads wall.angle, so the wall must be recalculated first.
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
    /// Gives the angle from the circle centre to the window centre by spreading X/length linearly
    /// over the arc's angular span, walked the same way as Wall.getBounds. Straight walls return 0.
    /// Example: start 0.5, end 1.5 on the short arc with X = length/2 gives 1.0.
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
            if (inside == small) result = start + (end - start) * X / w.length;
            else result = start - (start + 2 * Math.PI - end) * X / w.length;
        }
        else
        {
            if (inside == small) result = start - (start - end) * X / w.length;
            else result = start + (end + 2 * Math.PI - start) * X / w.length;
        }
        if (result < 0.0) result += 2 * Math.PI;
        else if (result > 2 * Math.PI) result -= 2 * Math.PI;
        return result;
    }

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
