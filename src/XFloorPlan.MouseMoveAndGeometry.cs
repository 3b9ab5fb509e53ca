/*
 * Gives live mouse-move feedback on a floor plan and provides the geometry helpers it relies on.
 * Screen coordinates are divided by zoom into plan units. On each move the cached plan bitmap is
 * redrawn onto planbox.Image, and dashed guide lines or crosshair circles are drawn over it to
 * show snapping: openings onto a wall, a selected wall's end or midpoint being dragged, and a new
 * wall's direction. The fields gluemode, snapangle, curvesnap, along, curpoint and marks are
 * written here and stay set after the move. Separate helpers handle line and circle intersection,
 * point-in-polygon tests, ellipse outlines and trimming a wall outline at glued corners, plus
 * shape picking and the right-click menu.
 */
using System;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public partial class XFloorPlan : Form {

    /// <summary>
    /// x2 and y2 are screen pixels. Nothing is drawn until planbox, its Image and the plan bitmap
    /// all exist. The branches are checked in this order: placing a window, door or opening on
    /// wall2; dragging a shape; editing a selected wall; otherwise drawing.
    /// </summary>
    private void planMouseMove(int x2, int y2){
        if(planbox==null)
            return;
        if(planbox.Image == null)
            return;
        if(plan == null)
            return;

        // Plan coordinates are truncated to whole units. For example, at zoom 2 a cursor at x2 =
        // 101 gives x = 50.
        int x = (int)(x2/zoom);
        int y = (int)(y2/zoom);

        if((element.IndexOf("Window") >= 0 || element.IndexOf("Opening") >= 0 || element.IndexOf("Door") >= 0) && wall2 != null){
            gluemode = 0;
            if(!wall2.curved){
                // For a straight wall, the angle from x0 to the cursor must match the wall angle,
                // and the angle from x1 to the cursor must match the angle from x1 back to x0,
                // each within 0.1 rad. Together these only hold when the cursor lies along the
                // wall between its two ends.
                double a = getAngle(wall2.x0,wall2.y0,x,y);
                double b = getAngle(wall2.x1,wall2.y1,x,y);
                double a1 = getAngle(wall2.x1,wall2.y1,wall2.x0,wall2.y0);
                if(Math.Abs(wall2.angle - a) < 0.1 && Math.Abs(a1-b) < 0.1)
                    gluemode = 1;
            }else if(wall2.curved){
                // For a curved wall, the cursor must be inside the curve and its distance from the
                // centre (radx, rady) must be within 0.7 of the wall width of the radius. With rad
                // 100 and width 10, a distance from 93 to 107 passes.
                double dist = Math.Sqrt((wall2.radx-x)*(wall2.radx-x)+(wall2.rady-y)*(wall2.rady-y));
                if(pointInCurve(new PointD(x,y),wall2) && Math.Abs(dist - wall2.rad)<wall2.width*0.7)
                    gluemode = 1;
            }
            if(gluemode==1){
                Pen pen = new Pen(Color.Blue);
                pen.DashStyle = DashStyle.Dash;
                // Every overlay follows the same order: clear, draw the plan at the origin, then
                // draw guides on top. Drawing a guide before the Clear would erase it.
                Graphics graphics = Graphics.FromImage(planbox.Image);
                graphics.Clear(Color.White);
                graphics.DrawImage(plan,new Point(0,0));
                if(!wall2.curved)
                    graphics.DrawLine(pen,(int)(wall2.x0*zoom),(int)(wall2.y0*zoom),(int)(wall2.x1*zoom),(int)(wall2.y1*zoom));
                else{
                    PointD[] arc = wall2.getArc();
                    // Arc points are in plan units and are scaled back to screen pixels for
                    // drawing.
                    Point[] arc2 = new Point[arc.Length];
                    for(int I = 0;I<arc2.Length;I++)
                        arc2[I] = new Point((int)(arc[I].X*zoom),(int)(arc[I].Y*zoom));
                    graphics.DrawCurve(pen,arc2);
                }
                planbox.Refresh();
                graphics.Dispose();
                pen.Dispose();
                return;
            }else{
                // With no glue, the bare plan is redrawn so any earlier highlight disappears.
                Graphics graphics = Graphics.FromImage(planbox.Image);
                graphics.Clear(Color.White);
                graphics.DrawImage(plan,new Point(0,0));
                planbox.Refresh();
                graphics.Dispose();
                return;
            }
        }else if(shape != null){
            // A shape in progress gets the converted plan coordinates and handles the move itself.
            shapeMouseMove(x,y,shape);
            return;
        }


        if(element.Equals("select") && wall != null){
            // pointd null means the pointer is only hovering over the selected wall; otherwise one
            // of its points is being dragged.
            if(pointd == null){
                Graphics graphics;

                // curpoint is -1 for no hit, 0 for the start, 1 for the end, and 2 for the
                // midpoint (or the curve point of a curved wall). The hit radius of 4.0/zoom plan
                // units equals 4 screen pixels; at zoom 2 it is 2 units.
                curpoint = -1;
                PointD p = null;
                // The start is tested first, so when both ends fall inside the radius the start
                // wins.
                if(Math.Sqrt((wall.x0-x)*(wall.x0-x)+(wall.y0-y)*(wall.y0-y))<4.0/zoom){
                    curpoint = 0;
                    p = new PointD(wall.x0,wall.y0);
                }else if(Math.Sqrt((wall.x1-x)*(wall.x1-x)+(wall.y1-y)*(wall.y1-y))<4.0/zoom){
                    p = new PointD(wall.x1,wall.y1);
                    curpoint = 1;
                }else{
                    double xm = (wall.x1+wall.x0)/2.0;
                    double ym = (wall.y0+wall.y1)/2.0;
                    // Straight walls use the geometric midpoint. Curved walls use the point
                    // returned by getCurvePoint.
                    if(!wall.curved && Math.Sqrt((xm-x)*(xm-x)+(ym-y)*(ym-y))<4.0/zoom){
                        p = new PointD(xm,ym);
                        curpoint = 2;
                    }else if(wall.curved){
                        PointD m = wall.getCurvePoint();
                        if(Math.Sqrt((m.X-x)*(m.X-x)+(m.Y-y)*(m.Y-y))<4.0/zoom){
                            curpoint = 2;
                            p = m;
                        }
                    }
                }
                if(curpoint >= 0){
                    Pen pen2 = new Pen(Color.Violet);
                    graphics = Graphics.FromImage(planbox.Image);
                    graphics.Clear(Color.White);
                    graphics.DrawImage(plan,new Point(0,0));
                    if(curpoint >= 0){
                        int x3 = (int)(p.X*zoom);
                        int y3 = (int)(p.Y*zoom);
                        // A 12-pixel circle with a cross through it is drawn centred on the hit
                        // point.
                        graphics.DrawEllipse(pen2,x3-6,y3-6,12,12);
                        graphics.DrawLine(pen2,x3,y3-6,x3,y3+6);
                        graphics.DrawLine(pen2,x3-6,y3,x3+6,y3);
                    }
                    planbox.Refresh();
                    pen2.Dispose();
                }else{
                    graphics = Graphics.FromImage(planbox.Image);
                    graphics.Clear(Color.White);
                    graphics.DrawImage(plan,new Point(0,0));
                    planbox.Refresh();
                }
                graphics.Dispose();
            }else{
                Graphics graphics;
                // along becomes true when the cursor lies on the wall's own line, in either
                // direction from x0, within 0.05 rad.
                along = false;
                Pen pen = new Pen(Color.LightBlue);
                pen.DashStyle = DashStyle.Dash;
                gluemode = 0;
                curvesnap = 0;

                 graphics = Graphics.FromImage(planbox.Image);
                double a = getAngle(wall.x0,wall.y0,x,y);
                if(Math.Abs(a - wall.angle)<0.05)
                    along = true;
                // Adding π tests the opposite direction, and the result is wrapped back into
                // range. For example, a = 0.1 becomes 3.24 and is compared again.
                a = a + Math.PI;
                if(a > 2.0*Math.PI)
                    a = a - 2.0*Math.PI;
                if(Math.Abs(a - wall.angle)<0.05)
                    along = true;
                // While the midpoint is dragged, curvesnap is set when the direction from the
                // midpoint to the cursor is perpendicular to the wall within 0.2 rad. It is 1 when
                // that direction is wall.angle − π/2 and 2 when it is wall.angle + π/2.
                if(pointidx == 2){
                    double xm = (wall.x1+wall.x0)/2.0;
                    double ym = (wall.y0+wall.y1)/2.0;
                    double a3 = getAngle(xm,ym,x,y);
                    a3 = a3 + Math.PI/2.0;
                    if(a3 > 2.0*Math.PI)
                        a3 = a3 - 2.0*Math.PI;
                    if(Math.Abs(a3 - wall.angle) < 0.2)
                        curvesnap = 1;
                    a3 = a3 - Math.PI;
                    if(a3 < 0)
                        a3 = a3 + 2.0*Math.PI;
                    if(Math.Abs(a3 - wall.angle) < 0.2)
                        curvesnap = 2;
                }else{
                    // While an end is dragged, gluemode is 1 near wall2's start, 2 near its end,
                    // and 3 when the cursor is on wall2's line.
                    if(wall2 != null && is_wallsnap){
                        if(Math.Sqrt((wall2.x0-x)*(wall2.x0-x)+(wall2.y0-y)*(wall2.y0-y))<4.0/zoom)
                            gluemode = 1;
                        else if(Math.Sqrt((wall2.x1-x)*(wall2.x1-x)+(wall2.y1-y)*(wall2.y1-y))<4.0/zoom)
                            gluemode = 2;
                        else{
                            double a2 = getAngle(wall2.x0,wall2.y0,x,y);
                            if(Math.Abs(a2 - wall2.angle)<0.05)
                                gluemode = 3;
                            a2 = a2 + Math.PI;
                            if(a2 > 2.0*Math.PI)
                                a2 = a2 - 2.0*Math.PI;
                            if(Math.Abs(a2 - wall2.angle)<0.05)
                                gluemode = 3;
                        }
                    }
                    snapangle = -1.0;
                    // hx, hy is the end that stays put: x1 when pointidx 0 drags x0, otherwise x0.
                    // Snapping is measured from this anchor.
                    double hx = wall.x0;
                    double hy = wall.y0;
                    if(pointidx == 0){
                        hx = wall.x1;
                        hy = wall.y1;
                    }
                    double d = getAngle(hx,hy,x,y);
                    if(is_anglesnap){
                        // Snap targets are multiples of 45 degrees with 0.05 rad tolerance. The
                        // difference is wrapped, so values near 2π match 0.
                        for(double I = 0;I<Math.PI*2.0;I+=Math.PI/4.0){
                            if(Math.Abs(Math.IEEERemainder(d - I,Math.PI*2.0)) < 0.05)
                                snapangle = I;
                        }
                    }
                    // When gluing, an angle perpendicular to wall2 overrides the 45° snap. For
                    // example, with wall2.angle = π/2 and d ≈ π, hglueb ≈ π/2 matches, so
                    // snapangle = π/2 + π/2 = π.
                    if(wall2 != null && gluemode > 0 && is_wallsnap && is_anglesnap){
                            double hgluea = d + Math.PI/2.0;
                            double hglueb = d - Math.PI/2.0;
                            if(hgluea > 2.0*Math.PI)
                                hgluea = hgluea - 2.0*Math.PI;
                            if(hglueb < 0)
                                hglueb = hglueb + 2.0*Math.PI;
                            if(Math.Abs(hgluea - wall2.angle) < 0.05){
                                snapangle = wall2.angle - Math.PI/2.0;
                                if(snapangle < 0)
                                    snapangle = snapangle + 2.0*Math.PI;
                            }
                            if(Math.Abs(hglueb - wall2.angle) < 0.05){
                                snapangle = wall2.angle + Math.PI/2.0;
                                if(snapangle > 2.0*Math.PI)
                                    snapangle = snapangle - 2.0*Math.PI;
                            }
                    }
                    sbp_info.Text = "";
                    if(snapangle >= 0){

                        int x1 = (int)(hx*zoom);
                        int y1 = (int)(hy*zoom);
                        graphics.Clear(Color.White);
                        graphics.DrawImage(plan,new Point(0,0));
                        // The guide runs from the anchor along snapangle for plan.Width pixels.
                        // The sine is subtracted because screen y grows downward while the angles
                        // run counterclockwise.
                        graphics.DrawLine(pen,x1,y1,x1 + (int)(Math.Cos(snapangle)*plan.Width),y1 - (int)(Math.Sin(snapangle)*plan.Width));
                        // The refresh is held back when an along or glue overlay below will
                        // refresh after adding its lines.
                        if(gluemode == 0 && !along)
                            planbox.Refresh();
                    }
                }
                if(along){
                    int gx1 = (int)(wall.x0*zoom);
                    int gy1 = (int)(wall.y0*zoom);
                    int gx2 = (int)(wall.x1*zoom);
                    int gy2 = (int)(wall.y1*zoom);

                    // The bitmap is only cleared if no snap or curve guide is already on it this
                    // move, so the overlays stack.
                    if(snapangle<0 && curvesnap == 0){
                        graphics.Clear(Color.White);
                        graphics.DrawImage(plan,new Point(0,0));
                    }
                    // The wall's own line is extended by plan.Width in both directions from x0.
                    graphics.DrawLine(pen,gx1,gy1,gx1+(int)(plan.Width*Math.Cos(wall.angle)),gy1-(int)(plan.Width*Math.Sin(wall.angle)));
                    graphics.DrawLine(pen,gx1,gy1,gx1-(int)(plan.Width*Math.Cos(wall.angle)),gy1+(int)(plan.Width*Math.Sin(wall.angle)));
                    if(gluemode==0 && curvesnap == 0)
                        planbox.Refresh();
                }
                if(gluemode > 0){
                    int gx1 = (int)(wall2.x0*zoom);
                    int gy1 = (int)(wall2.y0*zoom);
                    int gx2 = (int)(wall2.x1*zoom);
                    int gy2 = (int)(wall2.y1*zoom);

                    if(!along && snapangle<0){
                        graphics.Clear(Color.White);
                        graphics.DrawImage(plan,new Point(0,0));
                    }
                    if(gluemode == 1){
                        graphics.DrawEllipse(pen,gx1-6,gy1-6,12,12);
                        graphics.DrawLine(pen,gx1,gy1-6,gx1,gy1+6);
                        graphics.DrawLine(pen,gx1-6,gy1,gx1+6,gy1);
                    }else if(gluemode == 2){
                        graphics.DrawEllipse(pen,gx2-6,gy2-6,12,12);
                        graphics.DrawLine(pen,gx2,gy2-6,gx2,gy2+6);
                        graphics.DrawLine(pen,gx2-6,gy2,gx2+6,gy2);
                    }else if(gluemode == 3){
                        // Type 3 extends wall2's line across the bitmap using slope m and
                        // intercept c in screen pixels, to x = plan.Width and to x = 0. When gx1
                        // equals gx2 the slope is undefined and no line is drawn.
                        if(gx1 != gx2){
                            double m =1.0* (gy2 - gy1)/(gx2-gx1);
                            double c = gy1 - m*gx1;
                            graphics.DrawLine(pen,gx1,gy1,plan.Width,(int)(m*plan.Width+c));
                            graphics.DrawLine(pen,gx1,gy1,0,(int)c);
                        }
                    }
                    planbox.Refresh();
                }
                if(curvesnap != 0){
                    if(!along){
                        graphics.Clear(Color.White);
                        graphics.DrawImage(plan,new Point(0,0));
                    }
                    // The perpendicular guide passes through the dragged point pointd, at
                    // wall.angle + π/2, in both directions.
                    int sx = (int)(pointd.X*zoom);
                    int sy = (int)(pointd.Y*zoom);
                    graphics.DrawLine(pen,sx,sy,(int)(sx+Math.Cos(wall.angle + Math.PI/2.0)*plan.Width),
                        (int)(sy-Math.Sin(wall.angle + Math.PI/2.0)*plan.Width));
                    graphics.DrawLine(pen,sx,sy,(int)(sx-Math.Cos(wall.angle + Math.PI/2.0)*plan.Width),
                        (int)(sy+Math.Sin(wall.angle + Math.PI/2.0)*plan.Width));
                    planbox.Refresh();
                }
                    // When no guide matched, the plain plan is redrawn so the previous move's
                    // overlay is erased.
                    if(!along && snapangle<0 && gluemode==0 && curvesnap == 0){
                        graphics.Clear(Color.White);
                        graphics.DrawImage(plan,new Point(0,0));
                        planbox.Refresh();
                    }
                graphics.Dispose();
                pen.Dispose();
            }
        }else{
            if(wall2 != null && is_wallsnap){
                int gluemode2 = 0;
                // Gluing to wall2 is only checked while fewer than 10 points have been placed.
                // gluemode2 3 means the cursor is inside wall2's outline polygon or, for a
                // straight wall, on its line.
                if(points.Count<10){
                    if(Math.Sqrt((wall2.x0-x)*(wall2.x0-x)+(wall2.y0-y)*(wall2.y0-y))<4.0/zoom)
                        gluemode2 = 1;
                    else if(Math.Sqrt((wall2.x1-x)*(wall2.x1-x)+(wall2.y1-y)*(wall2.y1-y))<4.0/zoom)
                        gluemode2 = 2;
                    else{
                        PointD[] bounds = wall2.getBounds();
                        if(contains(new Point(x,y),pointsFromDouble(bounds)))
                            gluemode2 = 3;
                        else if(!wall2.curved){
                            double ga2 = getAngle(wall2.x0,wall2.y0,x,y);
                            if(Math.Abs(ga2 - wall2.angle)<0.05)
                                gluemode2 = 3;
                            // The status bar shows the cursor angle and wall2's angle in whole
                            // degrees.
                            sbp_info.Text = (int)(ga2*180.0/Math.PI)+" "+(int)(wall2.angle*180.0/Math.PI);
                            ga2 = ga2 + Math.PI;
                            if(ga2 > 2.0*Math.PI)
                                ga2 = ga2 - 2.0*Math.PI;
                            if(Math.Abs(ga2 - wall2.angle)<0.05)
                                gluemode2 = 3;
                        }
                    }
                }

                if(gluemode2 > 0){
                    // marks records that an overlay is on the bitmap, so a later move without a
                    // match clears it.
                    marks = true;
                    Pen pen = new Pen(Color.Violet);
                    Graphics graphics = Graphics.FromImage(planbox.Image);
                    graphics.Clear(Color.White);
                    graphics.DrawImage(plan,new Point(0,0));
                    int gx1 = (int)(wall2.x0*zoom);
                    int gy1 = (int)(wall2.y0*zoom);
                    int gx2 = (int)(wall2.x1*zoom);
                    int gy2 = (int)(wall2.y1*zoom);

                    if(gluemode2 == 1){
                        graphics.DrawEllipse(pen,gx1-6,gy1-6,12,12);
                        graphics.DrawLine(pen,gx1,gy1-6,gx1,gy1+6);
                        graphics.DrawLine(pen,gx1-6,gy1,gx1+6,gy1);
                    }else if(gluemode2 == 2){
                        graphics.DrawEllipse(pen,gx2-6,gy2-6,12,12);
                        graphics.DrawLine(pen,gx2,gy2-6,gx2,gy2+6);
                        graphics.DrawLine(pen,gx2-6,gy2,gx2+6,gy2);
                    }else if(gluemode2 == 3){
                        pen.DashStyle = DashStyle.Dash;
                        // A straight wall2 gets its line extended as in the drag branch. A curved
                        // one has its arcpoints drawn as a dashed curve.
                        if(gx1 != gx2 || wall2.curved){
                            if(!wall2.curved){
                                double m = 1.0*(gy2 - gy1)/(gx2-gx1);
                                double c = gy1 - m*gx1;
                                graphics.DrawLine(pen,gx1,gy1,plan.Width,(int)(m*plan.Width+c));
                                graphics.DrawLine(pen,gx1,gy1,0,(int)c);
                            }else{
                                Point[] arc = new Point[wall2.arcpoints.Length];
                                for(int i = 0;i<arc.Length;i++)
                                    arc[i] = new Point((int)(wall2.arcpoints[i].X * zoom),(int)(wall2.arcpoints[i].Y * zoom));
                                graphics.DrawCurve(pen,arc);
                            }
                        }
                    }
                    // The glue result is copied into gluemode so it outlives this move.
                    gluemode = gluemode2;
                    planbox.Refresh();
                    graphics.Dispose();
                    pen.Dispose();
                }else if(marks){
                    gluemode = 0;
                    Graphics graphics = Graphics.FromImage(planbox.Image);
                    graphics.Clear(Color.White);
                    graphics.DrawImage(plan,new Point(0,0));
                    planbox.Refresh();
                    graphics.Dispose();
                }
            }
            // snapangle is reset here and only set when exactly one point has been placed, so the
            // points[0] reads below always have a point to read.
            snapangle = -1.0;
            if(element != null && element.IndexOf("Wall")>=0 ){
                if(points.Count == 1){
                    double px = ((PointD)points[0]).X;
                    double py = ((PointD)points[0]).Y;
                    double a = getAngle(px,py,x,y);
                    // The first wall point snaps to multiples of 45° within 0.1 rad. Then wall2's
                    // angle plus multiples of 90° are tried, and a match there overrides the 45°
                    // result.
                    for(double I = 0;I<Math.PI*2.0;I+=Math.PI/4.0){
                        if(Math.Abs(Math.IEEERemainder(a - I,Math.PI*2.0)) < 0.1)
                            snapangle = I;
                    }
                    if(wall2 != null){
                        for(double I = 0;I<Math.PI*2.0;I+=Math.PI/2.0){
                            double a1 = wall2.angle + I;
                            if(a1 < 0)
                                a1 = a1 + Math.PI*2.0;
                            else if(a1 > Math.PI*2.0)
                                a1 = a1 - Math.PI*2.0;
                            if(Math.Abs(a - a1) < 0.1)
                                snapangle = a1;
                        }
                    }
                }
            }
            if(snapangle >= 0 && is_anglesnap){
                Pen pen = new Pen(Color.Black);
                pen.DashStyle = DashStyle.DashDot;Graphics graphics = Graphics.FromImage(planbox.Image);

                double px = ((PointD)points[0]).X*zoom;
                double py = ((PointD)points[0]).Y*zoom;

                // When marks is set, the glue branch above has already put the plan (and any glue
                // marks) on the bitmap, so it is not cleared again.
                if(!marks){
                    graphics.Clear(Color.White);
                    graphics.DrawImage(plan,new Point(0,0));
                }
                if(gluemode > 0 && wall2 != null){
                    Pen pen2 = new Pen(Color.Violet);
                    PointD start = (PointD)points[0];
                    // A second point 50 units along snapangle defines the guide line, and
                    // getIntersect finds where it crosses wall2's line. gluemode becomes 4 only if
                    // the crossing differs from the start point after truncation to whole units.
                    // The crossing is marked with two nested circles.
                    double[] cross = getIntersect(wall2.x0,wall2.y0,wall2.x1,wall2.y1,start.X,start.Y,
                        start.X+50.0*Math.Cos(snapangle),start.Y-50.0*Math.Sin(snapangle));
                    if(cross != null && ((int)start.X != (int)cross[0] || (int)start.Y != (int)cross[1])){
                        gluemode = 4;
                        int cx = (int)(cross[0]*zoom);
                        int cy = (int)(cross[1]*zoom);
                        graphics.DrawEllipse(pen2,cx-6,cy-6,12,12);
                        graphics.DrawEllipse(pen2,cx-5,cy-5,10,10);
                    }
                    pen2.Dispose();
                }
                marks = true;
                graphics.DrawLine(pen,(int)px,(int)py,(int)(px+Math.Cos(snapangle)*plan.Width),(int)(py-Math.Sin(snapangle)*plan.Width));
                planbox.Refresh();
                graphics.Dispose();
                pen.Dispose();
            }else if(marks && gluemode == 0){
                // With no snap and no glue, any leftover overlay is wiped.
                Graphics graphics = Graphics.FromImage(planbox.Image);
                graphics.Clear(Color.White);
                graphics.DrawImage(plan,new Point(0,0));
                planbox.Refresh();
                graphics.Dispose();
            }
        }
    }
    /// <summary>
    /// Trims a wall outline so it meets a glued neighbour at the corner. Each end's two edge points
    /// are moved to where its edges cross the neighbour's edges. gluemode 1 joins at the
    /// neighbour's start (outline ends 0 and Length-1). gluemode 2 joins at the neighbour's far end
    /// (around p2index). A copy of the bounds is trimmed and returned; w.bounds itself does not
    /// change.
    /// </summary>
    private PointD[] getWallShape(Wall w){
        PointD[] pts = (PointD[])w.bounds.Clone();
        // bounds runs around the outline. pts[0]–pts[1] and pts[Length-1]–pts[Length-2] are the
        // two edges at the start end, and p2index and p2index+1 are the two points at the far end.
        Wall glue0 = w.gluewall0;
        Wall glue1 = w.gluewall1;
        PointD[] other;
        PointD pt;
        if(glue0 != null){
            other = glue0.bounds;
            if(w.gluemode0 == 1){
                pt = getIntersect(pts[0],pts[1],other[other.Length-1],other[other.Length-2]);
                // If an intersection fails, getIntersect returns null and the untrimmed point is
                // kept.
                if(pt != null)
                    pts[0] = pt;
                pt = getIntersect(pts[pts.Length-1],pts[pts.Length-2],other[0],other[1]);
                if(pt != null)
                    pts[pts.Length-1] = pt;
            }else if(w.gluemode0 == 2){
                pt = getIntersect(pts[0],pts[1],other[glue0.p2index],other[glue0.p2index-1]);
                if(pt != null)
                    pts[0] = pt;
                pt = getIntersect(pts[pts.Length-1],pts[pts.Length-2],other[glue0.p2index+1],other[glue0.p2index+2]);
                if(pt != null)
                    pts[pts.Length-1] = pt;
            }
        }
        if(glue1 != null){
            other = glue1.bounds;
            if(w.gluemode1 == 2){
                // Gluing at this wall's far end trims pts[p2index] and pts[p2index+1] against the
                // matching edges of glue1.
                pt = getIntersect(pts[w.p2index],pts[w.p2index-1],other[glue1.p2index+1],other[glue1.p2index+2]);
                if(pt != null)
                    pts[w.p2index] = pt;
                pt = getIntersect(pts[w.p2index+1],pts[w.p2index+2],other[0],other[1]);
                if(pt != null)
                    pts[w.p2index+1] = pt;
            }else if(w.gluemode1 == 1){
                pt = getIntersect(pts[w.p2index],pts[w.p2index-1],other[0],other[1]);
                if(pt != null)
                    pts[w.p2index] = pt;
                pt = getIntersect(pts[w.p2index+1],pts[w.p2index+2],other[other.Length-1],other[other.Length-2]);
                if(pt != null)
                    pts[w.p2index+1] = pt;
            }
        }
        return pts;
    }
    private Point[] pointsFromDouble(PointD[] points1){
        Point[] result = new Point[points1.Length];
        for(int I = 0;I<points1.Length;I++)
            result[I] = new Point((int)points1[I].X,(int)points1[I].Y);
        return result;
    }
    /// <summary>
    /// Finds where the infinite line through (x1,y1)-(x2,y2) meets a circle. The line is shifted so
    /// the circle's centre is at the origin, and the two points are shifted back. It returns null
    /// when disc is negative; a tangent line gives two equal points. For example, the line
    /// (-5,0)-(5,0) with a circle of radius 3 at the origin gives dr = 10, det = 0, disc = 900, and
    /// the points (3,0) and (-3,0).
    /// </summary>
    private PointD[] getCircleIntersect(double x1, double y1, double x2, double y2, double cx, double cy, double rad){
        x1 -= cx;
        y1 -= cy;
        x2 -= cx;
        y2 -= cy;
        double dx = x2 - x1;
        double dy = y2 - y1;
        double dr = Math.Sqrt(dx*dx + dy*dy);
        double det = x1*y2 - x2*y1;
        double disc = rad*rad*dr*dr - det*det;
        if(disc >= 0){
            // sgn is taken as +1 when dy is 0, so a horizontal line still produces two distinct
            // points.
            double sgn = dy < 0 ? -1 : 1;
            PointD p1 = new PointD((det*dy + sgn*dx*Math.Sqrt(rad*rad*dr*dr - det*det))/(dr*dr) + cx,
                (-det*dx + Math.Abs(dy)*Math.Sqrt(rad*rad*dr*dr - det*det))/(dr*dr) + cy);
            PointD p2 = new PointD((det*dy - sgn*dx*Math.Sqrt(rad*rad*dr*dr - det*det))/(dr*dr) + cx,
                (-det*dx - Math.Abs(dy)*Math.Sqrt(rad*rad*dr*dr - det*det))/(dr*dr) + cy);
            return new PointD[]{p1,p2};
        }else
            return null;
    }
    /// <summary>
    /// Intersection of the infinite lines through (x1,y1)-(x2,y2) and (x3,y3)-(x4,y4), not of the
    /// segments. ua is the parameter along the first line. Parallel or coincident lines divide by
    /// zero in double math, which gives Infinity or NaN rather than throwing; such a point is not
    /// finite and gives null. A negative result is also rejected because the plan has no negative
    /// coordinates.
    /// </summary>
    public static double[] getIntersect(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4){
        try{
            // For example, (0,0)-(10,0) and (5,-5)-(5,5) give ua = 50/100 = 0.5, so the result is
            // (5,0).
            double ua = ((x4-x3)*(y1-y3)-(y4-y3)*(x1-x3))/((y4-y3)*(x2-x1)-(x4-x3)*(y2-y1));
            double gx2 = x1 + ua * (x2 - x1);
            double gy2 = y1 + ua * (y2 - y1);
            if(gx2< 0 || gy2<0 || double.IsNaN(gx2+gy2) || double.IsInfinity(gx2+gy2))
                return null;
            return new double[]{gx2,gy2};
        }catch(Exception){
            return null;
        }
    }
    public static PointD getIntersect(PointD pta0, PointD pta1, PointD ptb0, PointD ptb1){
        // A null from the double overload passes through as null.
        double[] b = getIntersect(pta0.X,pta0.Y,pta1.X,pta1.Y,ptb0.X,ptb0.Y,ptb1.X,ptb1.Y);
        if(b != null)
            return new PointD(b[0],b[1]);
        else
            return null;
    }
    /// <summary>
    /// Returns {m, c, d}. d = 1 means y = m·x + c, chosen when the line is closer to horizontal. d
    /// = -1 means x = m·y + c, used otherwise so m never blows up near vertical. For example,
    /// (0,0)-(10,2) gives m = 0.2, c = 0, d = 1.
    /// </summary>
    private double [] getComponents(double x0, double y0, double x1, double y1){
        double a = getAngle(x0,y0,x1,y1);
        double m,c,d;
        if(Math.Abs(Math.Cos(a)) > Math.Abs(Math.Sin(a))){
            d = 1;
            m = (y1-y0)/(x1-x0);
            c = y0 - m*x0;
        }else{
            d = -1;
            m = (x1-x0)/(y1-y0);
            c = x0 - m*y0;
        }
        return new double[]{m,c,d};
    }
    public static PointD[] getEllipsePoints(double cx, double cy, double rad1, double rad2, double angle){
        // The outline has 37 points at 10° steps. Point 36 lands back on point 0, which closes the
        // outline.
        PointD[] p = new PointD[37];
        for(int I = 0;I<=36;I++){
            double a = I*Math.PI/18.0;
            double x = cx+rad1*Math.Cos(a);
            double y = cy-rad2*Math.Sin(a);
            double dist = Math.Sqrt((cx-x)*(cx-x)+(cy-y)*(cy-y));
            // Each point of the unrotated ellipse is turned about the centre by angle, keeping its
            // distance and adding angle to its polar angle. y is subtracted to match screen
            // coordinates.
            double a2 = getAngle(cx,cy,x,y)+angle;
            p[I] = new PointD(cx+dist*Math.Cos(a2),cy-dist*Math.Sin(a2));
        }
        return p;
    }
    /// <summary>
    /// An even-odd ray-crossing test: each edge that the horizontal ray from p crosses flips
    /// inside. Polygons with fewer than 3 points are never hit.
    /// </summary>
    private bool contains(Point p, Point[] poly){
        Point p1,p2;
        bool inside = false;

        if (poly.Length < 3)
            return inside;

        Point oldPoint = new Point(poly[poly.Length - 1].X, poly[poly.Length - 1].Y);

        for (int i = 0; i < poly.Length; i++) {
            Point newPoint = new Point(poly[i].X,poly[i].Y);

            if (newPoint.X > oldPoint.X) {
                p1 = oldPoint;
                p2 = newPoint;
            }else {
                p1 = newPoint;
                p2 = oldPoint;
            }

            // The half-open X test counts an edge shared at a vertex only once, and vertical edges
            // never count. The cross-multiplication uses long so large coordinates cannot overflow
            // int.
            if ((newPoint.X < p.X) == (p.X <= oldPoint.X)
            && ((long)p.Y-(long)p1.Y)*(long)(p2.X-p1.X)
                 < ((long)p2.Y-(long)p1.Y)*(long)(p.X-p1.X)) {
                inside = !inside;
            }
            oldPoint = newPoint;
        }
        return inside;
    }
    /// <summary>
    /// order selects which field receives the hit: 1 for shape, 2 for shape2, 3 for shape3. A point
    /// inside no shape leaves all three unchanged.
    /// </summary>
    private void selectShape(int x2, int y2,int order){

        double x = x2/zoom;
        double y = y2/zoom;

        int px = (int)x;
        int py = (int)y;

        Point p = new Point(px,py);

        ArrayList list = new ArrayList();

        foreach(Shape sh in shapes){
            // The hit test runs on integer plan coordinates against each shape's truncated bounds.
            if(contains(p,pointsFromDouble(sh.bounds))){
                list.Add(sh);
            }
        }

        if(list.Count == 1){
            if(order == 1)
                shape = (Shape)list[0];
            else if(order == 2)
                shape2 = (Shape)list[0];
            else if(order == 3)
                shape3 = (Shape)list[0];
        }else if(list.Count > 1){
                // When shapes overlap, a menu lists each hit by type and position. Each item's Tag
                // holds its index into list, and the handler uses it to assign the chosen shape.
                ContextMenuStrip popupstrip = new ContextMenuStrip();
                ToolStripMenuItem[] items = new ToolStripMenuItem[list.Count];
                EventHandler handler = delegate(object sender, EventArgs ev){
                    int idx = (int)((ToolStripMenuItem)sender).Tag;
                    if(order == 1)
                        shape = (Shape)list[idx];
                    else if(order == 2)
                        shape2 = (Shape)list[idx];
                    else if(order == 3)
                        shape3 = (Shape)list[idx];
                };
                for(int I=0;I<items.Length;I++){
                    Shape sh = (Shape) list[I];
                    items[I] = new ToolStripMenuItem(sh.type+" ( "+sizeToString(sh.x0)+" , "+sizeToString(sh.y0)+" )");
                    popupstrip.Items.Add(items[I]);
                    items[I].Tag = I;
                    items[I].Click += handler;
                }
                popupstrip.Show(planbox,x2,y2);
        }
    }
    /// <summary>
    /// The menu is built once and reused. The Opened handler re-checks the copied wall and shape
    /// each time, so paste items reflect the current clipboard.
    /// </summary>
    private void rightClick(int x2,int y2){
        if(popupstrip == null){
            popupstrip = new ContextMenuStrip();
            ToolStripMenuItem paste_shape = new ToolStripMenuItem("Paste Shape");
            ToolStripMenuItem paste_wall = new ToolStripMenuItem("Paste Wall");
            ToolStripMenuItem properties = new ToolStripMenuItem("Properties");
            ToolStripMenuItem add = new ToolStripMenuItem("Add");
            popupstrip.Items.Add(paste_wall);
            popupstrip.Items.Add(paste_shape);
            popupstrip.Items.Add(add);
            popupstrip.Items.Add(properties);
            string[] labels = {"Sheetrock Wall","Brick Wall","Single Door","Double Door","Sliding Glass Door",
                "Pocket Door","Single Fold Door","Bi-fold Door","Opening","Single Pane Window","Double Pane Window",
                "Triple Pane Window","Straight Stair","Folding Stair","Spiral Stair","Stair Landing",
                "Kitchen Sink","Bathroom Sink","Toilet","Rectangular Shower","Corner Shower",
                "Bathtub","Jacuzzi","Towel Rack","Refrigerator","Double Refrigerator",
                "Oven","Dishwasher","Washer","Dryer","Washer & Dryer",
                "Television","Plasma TV","Computer","Projector Screen","1 Person Bed",
                "2 Person Bed","Bunk Bed","Crib","Dresser","Dresser+Mirror",
                "Nightstand","Arm Chair","Love Seat","Sofa","Rectangular Table",
                "Round Table","Oval Table","Dining Room Table","Ping-Pong Table","Pool Table",
                "Angle Sofa","Chair","Stool","Bookcase","Piano",
                "Grand Piano","Railing","Compact Car","Mid-Size Car","Full-Size Car",
                "Elevator"};
            ToolStripMenuItem[] items = new ToolStripMenuItem[labels.Length];
            // The labels are sorted before the items are built, so the Add submenu is
            // alphabetical.
            Array.Sort(labels);
            for(int I=0;I<items.Length;I++){
                items[I] = new ToolStripMenuItem(labels[I]);
                add.DropDownItems.Add(items[I]);
            }
            popupstrip.Opened += delegate{
                // paste_wall is disabled while copywall is null, so pasteWall is only reachable
                // with a copied wall.
                if(copyshape == null)
                    paste_shape.Enabled = false;
                else
                    paste_shape.Enabled = true;

                if(copywall == null)
                    paste_wall.Enabled = false;
                else
                    paste_wall.Enabled = true;
            };
            paste_wall.Click += delegate{
                pasteWall(copywall);
            };
            paste_shape.Click += delegate{
                if(copyshape != null)
                    pasteShape(copyshape);
            };
        }
        popupstrip.Show(planbox,x2,y2);
    }
}
