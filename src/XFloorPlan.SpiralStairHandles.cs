/*
 * Previews a curved stair while one of its handles is dragged, then stores the result. Handle 9
 * sets the stair's band width, and handles 10 and 11 set its begin and end angles. The method
 * repaints the plan image, draws the band outline and a label near the cursor, and writes the new
 * angles and width into the curvedstair field rather than into the cast shape. It then updates the
 * status text and refreshes the plan box.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;

public partial class XFloorPlan : System.Windows.Forms.Form {

    private void curvedStairMouseMove(int x1, int y1, Graphics g) {

        Pen p = new Pen(Color.Blue);
        p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
        p.Width = 2;

        CurvedStair cs = (CurvedStair)shape;
        cs.calcCenterPoint();
        double mouse_radius = Math.Sqrt(((x1 - cs.cx) * (x1 - cs.cx)) + ((y1 - cs.cy) * (y1 - cs.cy)));
        // Angle of the cursor measured relative to the stair's own rotation, so the handle math
        // below works in the unrotated frame. A negative difference is turned into the same
        // direction within 0..2π.
        double mouse_angle = getAngle(cs.cx, cs.cy, x1, y1) - cs.angle;
        if (mouse_angle < 0) mouse_angle += Math.PI * 2;

        double radius = cs.stepwidth;
        double begin_angle = cs.angle0;
        double end_angle = cs.angle1;

        // For reversed stairs the stored angles are mirrored, so the handle math below runs in the
        // same direction as for unreversed stairs.
        if (cs.reverse) {
            begin_angle = 2 * Math.PI - begin_angle;
            end_angle = 2 * Math.PI - end_angle;
        }

        if (curpoint == 9) {
            // Finds the point on the ellipse edge in the cursor's direction. The band width is
            // that edge distance minus the cursor's distance, clamped between 12 and half the
            // smaller of length and width.
            double tx = cs.cx + (cs.length / 2) * Math.Cos(mouse_angle);
            double ty = cs.cy - (cs.width / 2) * Math.Sin(mouse_angle);
            double cx = Math.Sqrt((cs.cx - tx) * (cs.cx - tx) + (cs.cy - ty) * (cs.cy - ty));
            radius = cx - mouse_radius;
            double max_radius = cs.length / 2;
            if (cs.width < cs.length) max_radius = cs.width / 2;
            if (radius < 12) radius = 12;
            else if (radius > max_radius) radius = max_radius;
        } else if (curpoint == 10) {
            begin_angle = mouse_angle;
        } else if (curpoint == 11) {
            end_angle = mouse_angle;
        }

        // Mirroring flips the order of the angles, so they are swapped back to keep the sweep
        // running from begin to end.
        if (cs.reverse) {
            double x = begin_angle;
            begin_angle = end_angle;
            end_angle = x;
        }

        // Lets the sweep wrap through zero. For example, begin 300° and end 30° becomes end 390°,
        // a 90° sweep.
        if (begin_angle > end_angle) end_angle = end_angle + Math.PI * 2;

        ArrayList list = new ArrayList();

        double a = cs.length / 2;
        double b = cs.width / 2;
        double new_mx = -1, new_my = -1, new_mr = -1, new_a = -1;

        // Walks the outer ellipse in 10° steps in the unrotated frame. Each point is turned into a
        // radius and angle about the centre, then rotated by cs.angle.
        for (double i3 = begin_angle; i3 < end_angle; i3 = i3 + Math.PI / 180 * 10) {
            new_mx = cs.cx + a * Math.Cos(i3);
            new_my = cs.cy - b * Math.Sin(i3);
            new_mr = Math.Sqrt((new_mx - cs.cx) * (new_mx - cs.cx) + (new_my - cs.cy) * (new_my - cs.cy));
            new_a = getAngle(cs.cx, cs.cy, new_mx, new_my) + cs.angle;
            new_mx = cs.cx + new_mr * Math.Cos(new_a);
            new_my = cs.cy - new_mr * Math.Sin(new_a);
            list.Add(new PointD(new_mx, new_my));
        }

        // Adds the exact end point, because the 10° steps rarely land on it.
        new_mx = cs.cx + a * Math.Cos(end_angle);
        new_my = cs.cy - b * Math.Sin(end_angle);
        new_mr = Math.Sqrt((new_mx - cs.cx) * (new_mx - cs.cx) + (new_my - cs.cy) * (new_my - cs.cy));
        new_a = getAngle(cs.cx, cs.cy, new_mx, new_my) + cs.angle;
        new_mx = cs.cx + new_mr * Math.Cos(new_a);
        new_my = cs.cy - new_mr * Math.Sin(new_a);
        list.Add(new PointD(new_mx, new_my)); 

        // Walks back along the inner ellipse, shrunk by the band width on both axes, which closes
        // the outline into one polygon.
        for (double i3 = end_angle; i3 >= begin_angle; i3 = i3 - Math.PI / 180 * 10) {
            new_mx = cs.cx + (a - radius) * Math.Cos(i3);
            new_my = cs.cy - (b - radius) * Math.Sin(i3);
            new_mr = Math.Sqrt((new_mx - cs.cx) * (new_mx - cs.cx) + (new_my - cs.cy) * (new_my - cs.cy));
            new_a = getAngle(cs.cx, cs.cy, new_mx, new_my) + cs.angle;
            new_mx = cs.cx + new_mr * Math.Cos(new_a);
            new_my = cs.cy - new_mr * Math.Sin(new_a);
            list.Add(new PointD(new_mx, new_my));
        }

        new_mx = cs.cx + (a - radius) * Math.Cos(begin_angle);
        new_my = cs.cy - (b - radius) * Math.Sin(begin_angle);
        new_mr = Math.Sqrt((new_mx - cs.cx) * (new_mx - cs.cx) + (new_my - cs.cy) * (new_my - cs.cy));
        new_a = getAngle(cs.cx, cs.cy, new_mx, new_my) + cs.angle;
        new_mx = cs.cx + new_mr * Math.Cos(new_a);
        new_my = cs.cy - new_mr * Math.Sin(new_a);
        list.Add(new PointD(new_mx, new_my));

        // Clears and redraws the saved plan image so the previous preview outline is erased.
        g.Clear(Color.White);
        g.DrawImage(plan, new Point(0, 0));
        Point[] outline = new Point[list.Count];
        for (int i2=0; i2 < list.Count; i2++) {
            PointD t2 = (PointD) list[i2];
            outline[i2] = new Point((int)Math.Round(t2.X * zoom), (int)Math.Round(t2.Y * zoom));
        }
        g.DrawPolygon(p, outline);
        p.Dispose();

        String label = "";

        if (curpoint == 9) {
            label = sizeToString(radius);
        } else {
            // Estimates the step count as the mid-band arc length divided by the step size. For
            // example, a=200, b=100 and width 40 give 130 × π/2 ≈ 204.2; with a step size of 20
            // that rounds to 10 steps.
            label = "" + ((int)(Math.Round(((a + b) / 2.0d - radius / 2) * (end_angle - begin_angle) / cs.stepsize))) + " steps";
        }

        int lblWidth = (int)g.MeasureString(label, this.f_10).Width + 5;

        g.FillRectangle(this.b_white, (int)(x1 * zoom) + 5, (int)(y1 * zoom) - 20, lblWidth, 16);
        g.DrawRectangle(this.p_black, (int)(x1 * zoom) + 5, (int)(y1 * zoom) - 20, lblWidth, 16);
        g.DrawString(label, this.f_10, this.b_black, (float)(x1 * zoom) + 5, (float)(y1 * zoom) - 20);

        // Undoes the mirroring and the swap so the stored angles keep their unreversed meaning.
        if (!cs.reverse) {
            curvedstair.angle0 = begin_angle;
            curvedstair.angle1 = end_angle;
        } else {
            curvedstair.angle1 = 2 * Math.PI - begin_angle;
            curvedstair.angle0 = 2 * Math.PI - end_angle;
        }

        // Shows both stored angles in whole degrees, truncated.
        sbp_info.Text = "" + (int)(curvedstair.angle0 * 180 / Math.PI) + "," + (int)(curvedstair.angle1 * 180 / Math.PI);

        curvedstair.stepwidth = radius;

        planbox.Refresh();
    }
}
