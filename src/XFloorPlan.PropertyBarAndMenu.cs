/*
 * Builds the floor-plan form's property bar and main menu, and keeps glued walls joined after
 * edits. The Apply button reads the bar's text boxes and checks them against whichever wall,
 * window or shape is selected. It writes accepted values onto that object, then reloads the bar
 * and redraws. A rejected field is reset from the object and nothing is written. recompute walks
 * every wall and moves each glued end onto a neighbour's end, or onto the line or arc it meets,
 * using pointInCurve to pick the intersection that lies on the drawn arc. The menu handlers share
 * the selection fields and the copy buffers with the paste helpers, which clone the buffer so it
 * stays available for further pastes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;

public partial class XFloorPlan: Form {

    /// <summary>
    /// Creates one strip of labels and text boxes that every object kind shares. Each box's meaning
    /// depends on the selection. For a window, X1 holds the position, Length the pane count, Angle
    /// the middle pane or door angle and Width the size. For a stair, X2 holds the step size. For a
    /// curved stair, X2 and Y2 hold the start and end angles. propbarLayout is called only after
    /// all controls exist, so it can place each of them.
    /// </summary>
    private void loadpropbar() {

        int w = ClientSize.Width, h = ClientSize.Height;

        propbar = new Panel();
        // The fixed width of 2000 lets the strip cover wide windows without resizing, and y = 25
        // places it below the top 25 pixels of the client area.
        propbar.SetBounds(0, 25, 2000, 25);
        Controls.Add(propbar);
        propbar.BackColor = Color.FromArgb(240, 240, 240);

        pbl_name = new Label();
        pbl_name.Text = "-";
        pbl_name.Font = new Font(propbar.Font.FontFamily, 8, FontStyle.Bold);
        propbar.Controls.Add(pbl_name);

        pbl_startx = new Label();
        propbar.Controls.Add(pbl_startx);
        pbl_startx.Text = " X1:";
        pbt_startx = new TextBox();
        propbar.Controls.Add(pbt_startx);
        pbl_starty = new Label();
        propbar.Controls.Add(pbl_starty);
        pbl_starty.Text = " Y1:";
        pbt_starty = new TextBox();
        propbar.Controls.Add(pbt_starty);
        pbl_length = new Label();
        propbar.Controls.Add(pbl_length);
        pbl_length.Text = "Length:";
        pbt_length = new TextBox();
        propbar.Controls.Add(pbt_length);
        pbl_endx = new Label();
        propbar.Controls.Add(pbl_endx);
        pbl_endx.Text = " X2:";
        pbt_endx = new TextBox();
        propbar.Controls.Add(pbt_endx);
        pbl_endy = new Label();
        propbar.Controls.Add(pbl_endy);
        pbl_endy.Text = " Y2:";
        pbt_endy = new TextBox();
        propbar.Controls.Add(pbt_endy);
        pbl_angle = new Label();
        pbl_angle.Text = "Angle:";
        propbar.Controls.Add(pbl_angle);
        pbt_angle = new TextBox();
        propbar.Controls.Add(pbt_angle);
        pbl_width = new Label();
        pbl_width.Text = "Width:";
        propbar.Controls.Add(pbl_width);
        pbt_width = new TextBox();
        propbar.Controls.Add(pbt_width);

        pbl_glue = new Label();
        pbl_glue.Text = "Pivot:";
        propbar.Controls.Add(pbl_glue);
        pb_box = new ComboBox();
        // The meaning of this combo's index depends on the selection. For doors it is stored as
        // window.mode (0 to 2). For straight and curved stairs, index 0 turns rails on. For a
        // landing, the step count is index + 1.
        pb_box.Items.AddRange(new string[] { "---", "Pt 0", "Pt 1" });
        propbar.Controls.Add(pb_box);
        // Selecting index 0 at start means Apply always reads a valid index from this combo.
        pb_box.SelectedIndex = 0;

        pb_apply = new Button();
        pb_apply.Text = "Apply";
        propbar.Controls.Add(pb_apply);

        propbarLayout();
        Controls.Add(propbar);

        // Only the first non-null of wall, window and shape is edited. In every branch, a failed
        // check shows a message, restores just that box from the object and returns before any
        // field is written. The object is therefore either fully updated or left as it was.
        pb_apply.Click += (a, b) => {

            double startx, starty, length, width, angle;

            // wall property bar
            if (wall != null) {
                startx = parseSize(pbt_startx.Text);
                starty = parseSize(pbt_starty.Text);
                length = parseSize(pbt_length.Text);
                width = parseSize(pbt_width.Text);
                angle = -1;
                // The angle is typed in degrees. On failure, the box is refilled from wall.angle,
                // converted from radians and rounded to whole degrees.
                if (!Double.TryParse(pbt_angle.Text, out angle)) {
                    MessageBox.Show("Invalid angle!", "Error");
                    pbt_angle.Text = (int) Math.Round(wall.angle * 180 / Math.PI) + "";
                    return;
                }
                // The start point must lie on the page, from 0 up to pagesize in each axis, with
                // both limits accepted.
                if (startx < 0 || startx > pagesize.Width) {
                    MessageBox.Show("Invalid X coordinate of starting point!", "Error");
                    pbt_startx.Text = sizeToString(wall.x0);
                    return;
                }
                if (starty < 0 || starty > pagesize.Height) {
                    MessageBox.Show("Invalid Y coordinate of starting point!", "Error");
                    pbt_starty.Text = sizeToString(wall.y0);
                    return;
                }
                // A length of zero is accepted, so the end point can coincide with the start.
                if (length < 0) {
                    MessageBox.Show("Invalid length!", "Error");
                    pbt_length.Text = sizeToString(wall.length);
                    return;
                }
                // Wall thickness is limited to 3 to 48 plan units, inclusive.
                if (width < 3 || width > 48) {
                    MessageBox.Show("Invalid width!", "Error");
                    pbt_width.Text = sizeToString(wall.width);
                    return;
                }
                while (angle < 0) angle += 360;
                while (angle > 360) angle -= 360;
                // The loops above fold the angle into 0 to 360 degrees before it is converted. For
                // example, -90 becomes 270, which is then 3π/2 radians.
                angle = angle * Math.PI / 180;

                wall.x0 = startx;
                wall.y0 = starty;
                wall.length = length;
                wall.width = width;
                wall.angle = angle;
                // The end point is derived from start, length and angle. y is subtracted because
                // screen y grows downward. For example, start (50, 200), length 100 and angle 90°
                // give an end of about (50, 100).
                wall.x1 = startx + length * Math.Cos(angle);
                wall.y1 = starty - length * Math.Sin(angle);
                // recalc runs on the new coordinates before pullGlued moves the glued walls' ends
                // onto this wall. recompute then re-snaps every wall, and loadProperties runs
                // again at its end.
                wall.recalc();
                wall.pullGlued();
                loadProperties(wall);
                recompute();
                redrawer(this, null);

            // window property bar
            } else if (window != null) {
                // position is the centre along the host wall and size is the opening width, both
                // read through parseSize. panesize and panes keep -1 when their branch does not
                // apply.
                double position = parseSize(pbt_startx.Text);
                double panesize = -1;
                double size = parseSize(pbt_width.Text);
                int panes = -1;
                string kind = "";
                if (window.type == Window.WINDOW) kind = "window";
                else if (window.type == Window.OPENING) kind = "opening";
                else if (window.type == Window.DOOR) kind = "door";
                // kind is only used in messages. kindTitle capitalises its first letter for
                // sentence starts, so "door" becomes "Door".
                string kindTitle = kind.Substring(0, 1).ToUpper() + kind.Substring(1);
                // A pane count is parsed and required only for the window type. Openings and doors
                // skip this check.
                if (window.type == Window.WINDOW && (
                    !Int32.TryParse(pbt_length.Text, out panes) || panes < 1 || panes > 3)) {
                    MessageBox.Show("The number of panes must be 1, 2 or 3", "Error");
                    pbt_length.Text = window.panes + "";
                    return;
                }
                // The position is the centre along the host wall, checked with the narrower of the
                // old and new widths. The next check also makes sure the full new width, centre ±
                // width/2, stays inside the wall's length.
                if (position < 0 || position > window.wall.length - Math.Min(window.Width, size) / 2) {
                    MessageBox.Show("Illegal " + kind + " position!", "Error");
                    pbt_startx.Text = sizeToString(window.X);
                    return;
                }
                if (size < 0) {
                    MessageBox.Show("Illegal " + kind + " size!", "Error");
                    pbt_width.Text = sizeToString(window.Width);
                    return;
                }
                // For example, on a wall of length 120, a position of 100 with size 40 spans 80 to
                // 120 and is accepted. A size of 50 would reach 125 and is rejected.
                if (position - size / 2 < 0 || position + size / 2 > window.wall.length) {
                    MessageBox.Show(kindTitle + " dimensions exceed wall length!", "Error");
                    pbt_width.Text = sizeToString(window.Width);
                    return;
                }
                // Spaces are stripped so that an entry like "30 %" parses as a percentage.
                string pane = pbt_angle.Text.Replace(" ", "");
                sbp_info.Text = pane;
                // For a window, a middle-pane value containing % is stored as a percentage from 0
                // to 100. Without % it is read as a size.
                if (window.type == Window.WINDOW && pane.IndexOf("%") >= 0) {
                    pane = pane.Replace("%", "");
                    if (!Double.TryParse(pane, out panesize) || panesize < 0 || panesize > 100) {
                        MessageBox.Show("Size of middle pane must be between 0% and 100%",
                            "Error");
                        // On failure, the box shows the stored middle pane in its stored form: a
                        // number followed by " %" when percent is set, otherwise a size.
                        pbt_angle.Text = window.percent ? window.panewidth + " %" :
                            sizeToString(window.panewidth);
                        return;
                    }
                    window.percent = true;
                    window.panewidth = panesize;
                } else if (window.type == Window.WINDOW) {
                    // A middle-pane size must not exceed the window's width.
                    panesize = parseSize(pane);
                    // The limit is the new width typed in this Apply, not the window's stored
                    // width.
                    if (panesize < 0 || panesize > size) {
                        MessageBox.Show("Middle pane size is illegal!", "Error");
                        pbt_angle.Text = window.percent ? window.panewidth + " %" :
                            sizeToString(window.panewidth);
                        return;
                    }
                    window.percent = false;
                    window.panewidth = panesize;
                }
                // The door angle is limited to 0 to 90 degrees and stored in radians. The pivot
                // combo's index is kept as the door's mode.
                if (window.type == Window.DOOR) {
                    double doorangle;
                    if (!Double.TryParse(pbt_angle.Text, out doorangle) || doorangle < 0 || doorangle > 90) {
                        MessageBox.Show("Door angle must be between 0 degrees and 90 degrees!",
                            "Error");
                        pbt_angle.Text = ((int) Math.Round(window.angle * 180 / Math.PI)) + "";
                        return;
                    }
                    window.angle = doorangle * Math.PI / 180;
                    window.mode = pb_box.SelectedIndex;
                }
                // panes stays -1 unless the item is a window, so doors and openings always get panes
                // = -1.
                window.panes = panes;
                // Position and width are written last, after every check has passed. Windows do
                // not call recompute, because their host wall is not moved.
                window.X = position;
                window.Width = size;
                loadProperties(window);
                redrawer(this, null);

            // shape property bar
            } else if (shape != null) {
                // For shapes, each field is checked right after it is parsed, and all writes wait
                // until every check has passed.
                startx = parseSize(pbt_startx.Text);
                if (startx < 0 || startx > pagesize.Width) {
                    MessageBox.Show("Invalid X coordinate of starting point!", "Error");
                    pbt_startx.Text = sizeToString(shape.x0);
                    return;
                }
                starty = parseSize(pbt_starty.Text);
                if (starty < 0 || starty > pagesize.Height) {
                    MessageBox.Show("Invalid Y coordinate of starting point!", "Error");
                    pbt_starty.Text = sizeToString(shape.y0);
                    return;
                }
                angle = -1;
                length = parseSize(pbt_length.Text);
                if (length < 0) {
                    MessageBox.Show("Invalid length!", "Error");
                    pbt_length.Text = sizeToString(shape.length);
                    return;
                }
                width = parseSize(pbt_width.Text);
                if (width < 0) {
                    MessageBox.Show("Invalid width!", "Error");
                    pbt_width.Text = sizeToString(shape.width);
                    return;
                }
                if (!Double.TryParse(pbt_angle.Text, out angle)) {
                    MessageBox.Show("Invalid angle!", "Error");
                    // This shows the angle in degrees, cut to two decimals.
                    pbt_angle.Text = ((int) (100 * shape.angle * 180 / Math.PI) / 100.0) + "";
                    return;
                }
                // The angle is converted to radians and then folded into 0 to 2π. For example,
                // 450° becomes 5π/2, which folds to π/2.
                angle = angle * Math.PI / 180;
                while (angle > 2 * Math.PI) angle -= 2 * Math.PI;
                while (angle < 0) angle += 2 * Math.PI;

                // The X2 box is parsed as a size here and again as an angle below. Only the
                // reading that fits the shape type is checked and used.
                double stepsize = parseSize(pbt_endx.Text);
                // For a straight stair, the step size must be 4 to 30, inclusive.
                if (shape.shapetype == Shape.Stair && (stepsize < 4 || stepsize > 30)) {
                    MessageBox.Show("Step size must be between 4\" and 30\"!", "Error");
                    pbt_endx.Text = sizeToString(((Stair) shape).stepsize);
                    return;
                }
                // For a curved stair, a negative parseAngle result counts as invalid.
                double a0 = parseAngle(pbt_endx.Text);
                double a1 = parseAngle(pbt_endy.Text);
                if (shape.shapetype == Shape.CurvedStair) {
                    CurvedStair stair = (CurvedStair) shape;
                    if (a0 < 0) {
                        MessageBox.Show("Invalid starting angle specified!", "Error");
                        pbt_endx.Text = ((int) (100 * stair.angle0 * 180 / Math.PI) / 100.0) + "";
                        return;
                    }
                    if (a1 < 0) {
                        MessageBox.Show("Invalid ending angle specified!", "Error");
                        pbt_endy.Text = ((int) (100 * stair.angle1 * 180 / Math.PI) / 100.0) + "";
                        return;
                    }
                }
                shape.x0 = startx;
                shape.y0 = starty;
                shape.length = length;
                shape.width = width;
                shape.angle = angle;

                if (shape.shapetype == Shape.Stair) {
                    Stair stair = (Stair) shape;
                    stair.stepsize = stepsize;
                    // The step count is the length divided by the step size, rounded. For example,
                    // 120 / 10 gives 12. 125 / 10 = 12.5 also gives 12, because Math.Round rounds
                    // halves to even.
                    stair.steps = (int) Math.Round(stair.length / stair.stepsize);
                    stair.rails = pb_box.SelectedIndex == 0;

                // Curved stair
                } else if (shape.shapetype == Shape.CurvedStair) {
                    CurvedStair stair = (CurvedStair) shape;
                    stair.angle0 = a0;
                    stair.angle1 = a1;
                    stair.rails = pb_box.SelectedIndex == 0;

                // StairLanding
                } else if (shape.shapetype == Shape.StairLanding) {
                    StairLanding stair = (StairLanding) shape;
                    // Combo indices 0, 1 and 2 give landings with 1, 2 and 3 steps.
                    stair.steps = pb_box.SelectedIndex + 1;
                }
                // recalc runs once, after every field of the shape and its subtype has been set.
                shape.recalc();
                loadProperties(shape);
                redrawer(this, null);
            }
        };
    }

    // forced wall size / arc redraw
    private void recompute() {
        // Walls are updated in list order, and each reads its neighbours' current coordinates. A
        // wall glued to one later in the list therefore sees that wall's position before the later
        // wall has been recomputed in this pass, so an edited end is first put on the glued walls
        // (planKeyPress, Wall.pullGlued).
        foreach(Wall wall in walls) {
            // gluewall0 and gluemode0 describe the start end, and gluewall1 and gluemode1 the far
            // end. Mode 1 snaps to the neighbour's start, mode 2 to its end, and mode 3 to where
            // this wall meets the neighbour's line or arc. Any other mode leaves the end where it
            // is.
            Wall w0 = wall.gluewall0, w1 = wall.gluewall1;
            int mode0 = wall.gluemode0, mode1 = wall.gluemode1;
            double[] intersect;
            PointD[] intersects;

            // recompute radx,rady,rad
            if (wall.curved) {
                sbp_info.Text = wall.curve + "";
                // The radius comes from the chord length L and the sagitta s = curve: r = (4s² +
                // L²) / (8|s|). For example, L = 100 and s = 25 give (2500 + 10000) / 200 = 62.5.
                // These values are read before this pass moves the wall's ends.
                wall.rad = (4 * wall.curve * wall.curve + wall.length * wall.length)
                    / (8 * Math.Abs(wall.curve));
                double x1 = (wall.x0 + wall.x1) / 2, y1 = (wall.y0 + wall.y1) / 2;
                // The centre lies on the perpendicular through the chord midpoint, at rad −
                // |curve| from it, on a side set by the sign of curve. With r = 62.5 and curve =
                // 25, that distance is 37.5. The x and y terms use opposite signs because screen y
                // grows downward.
                if (wall.curve > 0) {
                    wall.radx = x1 - (wall.rad - wall.curve) * Math.Cos(wall.angle + Math.PI / 2);
                    wall.rady = y1 + (wall.rad - wall.curve) * Math.Sin(wall.angle + Math.PI / 2);
                } else {
                    wall.radx = x1 + (wall.rad + wall.curve) * Math.Cos(wall.angle + Math.PI / 2);
                    wall.rady = y1 - (wall.rad + wall.curve) * Math.Sin(wall.angle + Math.PI / 2);
                }
            }

            if (w0 != null) {
                if (mode0 == 1) {
                    wall.x0 = w0.x0;
                    wall.y0 = w0.y0;
                } else if (mode0 == 2) {
                    wall.x0 = w0.x1;
                    wall.y0 = w0.y1;
                } else if (mode0 == 3) {
                    if (!w0.curved) {
                        // getIntersect receives both walls' end points. A null result leaves this
                        // end where it was.
                        intersect = getIntersect(wall.x0, wall.y0, wall.x1, wall.y1,
                            w0.x0, w0.y0, w0.x1, w0.y1);
                        if (intersect != null) {
                            wall.x0 = intersect[0];
                            wall.y0 = intersect[1];
                        }
                    } else {
                        // A line can meet the neighbour's circle at two points. The first one that
                        // pointInCurve finds on the drawn arc is used. If neither lies on the arc,
                        // or there is no intersection, the end is not moved.
                        intersects = getCircleIntersect(wall.x0, wall.y0, wall.x1, wall.y1,
                            w0.radx, w0.rady, w0.rad);
                        if (intersects != null) {
                            if (pointInCurve(intersects[0], w0)) {
                                wall.x0 = intersects[0].X;
                                wall.y0 = intersects[0].Y;
                            } else if (pointInCurve(intersects[1], w0)) {
                                wall.x0 = intersects[1].X;
                                wall.y0 = intersects[1].Y;
                            }
                        }
                    }
                }
            }
            if (w1 != null) {
                if (mode1 == 1) {
                    wall.x1 = w1.x0;
                    wall.y1 = w1.y0;
                } else if (mode1 == 2) {
                    wall.x1 = w1.x1;
                    wall.y1 = w1.y1;
                } else if (mode1 == 3) {
                    // This is the same intersection logic as for the start end, applied to the far
                    // end against gluewall1.
                    if (!w1.curved) {
                        intersect = getIntersect(wall.x0, wall.y0, wall.x1, wall.y1,
                            w1.x0, w1.y0, w1.x1, w1.y1);
                        if (intersect != null) {
                            wall.x1 = intersect[0];
                            wall.y1 = intersect[1];
                        }
                    } else {
                        intersects = getCircleIntersect(wall.x0, wall.y0, wall.x1, wall.y1,
                            w1.radx, w1.rady, w1.rad);
                        if (intersects != null) {
                            if (pointInCurve(intersects[0], w1)) {
                                wall.x1 = intersects[0].X;
                                wall.y1 = intersects[0].Y;
                            } else if (pointInCurve(intersects[1], w1)) {
                                wall.x1 = intersects[1].X;
                                wall.y1 = intersects[1].Y;
                            }
                        }
                    }
                }
            }
            // recalc runs only after both ends have settled, so it sees the final coordinates for
            // this pass.
            wall.recalc();
        }
        // After all walls move, the bar is refreshed for whichever wall or window is selected, so
        // its boxes match the snapped coordinates.
        if (wall != null) loadProperties(wall);
        if (window != null) loadProperties(window);
    }
    /// <summary>
    /// Tests whether p lies on w's drawn arc by comparing angles measured around the arc's centre.
    /// After sorting, the arc covers either the span between the start and end angles or the rest
    /// of the circle. |curve| &lt; rad marks an arc smaller than a half circle, and |curve| ≥ rad
    /// marks one of at least a half circle. A point exactly at the start or end angle returns
    /// false.
    /// </summary>
    private bool pointInCurve(PointD p, Wall w) {
        double startangle = getAngle(w.radx, w.rady, w.x0, w.y0);
        double endangle = getAngle(w.radx, w.rady, w.x1, w.y1);
        double middleangle = getAngle(w.radx, w.rady, p.X, p.Y);
        if (startangle > endangle) {
            double aux = startangle;
            startangle = endangle;
            endangle = aux;
        }
        // For a small arc, a sorted span of π or more means the arc wraps through angle 0. For
        // example, start 0.2 and end 6.0 give a span of 5.8: a point at 0.1 is on the arc and one
        // at 3.0 is not. A large arc with a span below π likewise lies outside the span.
        if (Math.Abs(w.curve) < w.rad && endangle - startangle >= Math.PI
            || Math.Abs(w.curve) >= w.rad && endangle - startangle < Math.PI) {
            if (middleangle < startangle || middleangle > endangle)
                return true;
        } else if (Math.Abs(w.curve) < w.rad && endangle - startangle < Math.PI
            || Math.Abs(w.curve) >= w.rad && endangle - startangle >= Math.PI) {
            if (middleangle > startangle && middleangle < endangle)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the menu strip with seven top-level menus and wires its handlers. The copy, cut,
    /// delete and paste handlers act on the same selection fields that the Apply button uses.
    /// </summary>
    private void loadMenu() {
        MenuStrip ms = new MenuStrip();
        ToolStripMenuItem m0 = new ToolStripMenuItem("File");
        ToolStripMenuItem m1 = new ToolStripMenuItem("Edit");
        ToolStripMenuItem m2 = new ToolStripMenuItem("View");
        ToolStripMenuItem m3 = new ToolStripMenuItem("Insert");
        ToolStripMenuItem m4 = new ToolStripMenuItem("Tools");
        ToolStripMenuItem m5 = new ToolStripMenuItem("Options");
        ToolStripMenuItem m6 = new ToolStripMenuItem("Help");

        ToolStripMenuItem m0_new = new ToolStripMenuItem("New");
        ToolStripMenuItem m0_open = new ToolStripMenuItem("Open");
        ToolStripMenuItem m0_close = new ToolStripMenuItem("Close");
        ToolStripMenuItem m0_save = new ToolStripMenuItem("Save");
        ToolStripMenuItem m0_saveas = new ToolStripMenuItem("Save As...");

        ToolStripMenuItem m0_print = new ToolStripMenuItem("Print");
        ToolStripMenuItem m0_recent = new ToolStripMenuItem("Recent Files");

        ToolStripMenuItem m1_undo = new ToolStripMenuItem("Undo");
        ToolStripMenuItem m1_redo = new ToolStripMenuItem("Redo");
        ToolStripMenuItem m1_cut = new ToolStripMenuItem("Cut");
        ToolStripMenuItem m1_copy = new ToolStripMenuItem("Copy");
        ToolStripMenuItem m1_paste = new ToolStripMenuItem("Paste");
        ToolStripMenuItem m1_delete = new ToolStripMenuItem("Delete");
        ToolStripMenuItem m1_selectall = new ToolStripMenuItem("Select All");
        ToolStripMenuItem m1_spaste = new ToolStripMenuItem("Paste...");
        ToolStripMenuItem m1_shape = new ToolStripMenuItem("Shape");
        ToolStripMenuItem m1_wall = new ToolStripMenuItem("Wall");
        ToolStripMenuItem m1_window = new ToolStripMenuItem("Window, door, opening");
        ToolStripMenuItem m1_group = new ToolStripMenuItem("Group");

        ToolStripMenuItem m2_zoom = new ToolStripMenuItem("Zoom");

        ToolStripMenuItem m5_anglesnap = new ToolStripMenuItem("Snap to angles");
        ToolStripMenuItem m5_wallsnap = new ToolStripMenuItem("Snap to walls");
        ToolStripMenuItem m5_walllength = new ToolStripMenuItem("Display wall length");

        ToolStripMenuItem m6_contents = new ToolStripMenuItem("Contents");
        ToolStripMenuItem m6_about = new ToolStripMenuItem("About");

        m0.DropDownItems.Add(m0_new);
        m0.DropDownItems.Add(m0_open);
        m0.DropDownItems.Add(m0_close);
        m0.DropDownItems.Add(new ToolStripSeparator());
        m0.DropDownItems.Add(m0_save);
        m0.DropDownItems.Add(m0_saveas);
        m0.DropDownItems.Add(new ToolStripSeparator());
        m0.DropDownItems.Add(m0_print);
        m0.DropDownItems.Add(m0_recent);

        m1.DropDownItems.Add(m1_undo);
        m1.DropDownItems.Add(m1_redo);
        m1.DropDownItems.Add(new ToolStripSeparator());
        m1.DropDownItems.Add(m1_cut);
        m1.DropDownItems.Add(m1_copy);
        m1.DropDownItems.Add(m1_paste);
        m1.DropDownItems.Add(m1_spaste);
        // The Paste... submenu offers one item per buffer kind, so a specific buffer can be pasted
        // whatever copymode says.
        m1_spaste.DropDownItems.Add(m1_wall);
        m1_spaste.DropDownItems.Add(m1_shape);
        m1_spaste.DropDownItems.Add(m1_window);
        m1_spaste.DropDownItems.Add(m1_group);
        m1.DropDownItems.Add(m1_delete);
        m1.DropDownItems.Add(new ToolStripSeparator());
        m1.DropDownItems.Add(m1_selectall);

        m2.DropDownItems.Add(m2_zoom);

        m6.DropDownItems.Add(m6_contents);
        m6.DropDownItems.Add(m6_about);

        m5.DropDownItems.Add(m5_anglesnap);
        m5.DropDownItems.Add(m5_wallsnap);
        m5.DropDownItems.Add(m5_walllength);

        // CheckOnClick lets each click toggle the tick. The initial ticks come from the form's
        // flags, and the OptionsMenu handlers below receive the items.
        m5_anglesnap.CheckOnClick = true;
        m5_anglesnap.Checked = is_anglesnap;
        m5_wallsnap.CheckOnClick = true;
        m5_wallsnap.Checked = is_wallsnap;
        m5_walllength.CheckOnClick = true;
        m5_walllength.Checked = is_walllength;

        m0_new.Image = img_new;
        // Scaling is turned off so the images keep their own size.
        m0_new.ImageScaling = ToolStripItemImageScaling.None;
        m0_open.Image = img_open;
        m0_open.ImageScaling = ToolStripItemImageScaling.None;
        m0_close.Image = img_close;
        m0_close.ImageScaling = ToolStripItemImageScaling.None;
        m0_save.Image = img_save;
        m0_save.ImageScaling = ToolStripItemImageScaling.None;
        m0_saveas.Image = img_saveas;
        m0_saveas.ImageScaling = ToolStripItemImageScaling.None;
        m0_print.Image = img_print;
        m0_print.ImageScaling = ToolStripItemImageScaling.None;
        m1_undo.Image = img_undo;
        m1_undo.ImageScaling = ToolStripItemImageScaling.None;
        m1_redo.Image = img_redo;
        m1_redo.ImageScaling = ToolStripItemImageScaling.None;
        m1_cut.Image = img_cut;
        m1_cut.ImageScaling = ToolStripItemImageScaling.None;
        m1_copy.Image = img_copy;
        m1_copy.ImageScaling = ToolStripItemImageScaling.None;
        m1_paste.Image = img_paste;
        m1_paste.ImageScaling = ToolStripItemImageScaling.None;
        m1_delete.Image = img_delete;
        m1_delete.ImageScaling = ToolStripItemImageScaling.None;
        m6_contents.Image = img_help;
        m6_contents.ImageScaling = ToolStripItemImageScaling.None;
        m6_about.Image = img_info;
        m6_about.ImageScaling = ToolStripItemImageScaling.None;

        // Shortcuts are set only on these nine items. Delete and the other items are reached
        // through the menu.
        m0_new.ShortcutKeys = Keys.Control | Keys.N;
        m0_open.ShortcutKeys = Keys.Control | Keys.O;
        m0_save.ShortcutKeys = Keys.Control | Keys.S;
        m0_print.ShortcutKeys = Keys.Control | Keys.P;
        m1_undo.ShortcutKeys = Keys.Control | Keys.Z;
        m1_redo.ShortcutKeys = Keys.Control | Keys.Y;
        m1_cut.ShortcutKeys = Keys.Control | Keys.X;
        m1_copy.ShortcutKeys = Keys.Control | Keys.C;
        m1_paste.ShortcutKeys = Keys.Control | Keys.V;

        ms.Items.Add(m0);
        ms.Items.Add(m1);
        ms.Items.Add(m2);
        ms.Items.Add(m3);
        ms.Items.Add(m4);
        ms.Items.Add(m5);
        ms.Items.Add(m6);
        // Making this the form's MainMenuStrip marks it as the form's main menu before it is added
        // to the controls.
        MainMenuStrip = ms;
        Controls.Add(ms);
        ms.Width = 490;

        // Starts a plan with one sheet, named "Floor 1", selected in the sheet box. reset runs
        // before the wall and shape lists are replaced with empty ones.
        m0_new.Click += (a, b) => {
            sheets = new Sheet[1];
            sheets[0] = new Sheet("Floor 1");
            cursheet = sheets[0];
            sheetbox.Items.Clear();
            sheetbox.Items.Add("Floor 1");
            sheetbox.SelectedIndex = 0;
            reset(true);
            walls = new ArrayList();
            shapes = new ArrayList();
            redrawer(this, null);
        };
        // The dialog is always shown, even when a file name is already known. Cancelling changes
        // nothing. The title shows only the file name, without its directory.
        m0_save.Click += (a, b) => {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "XFloorPlan files (*.xfp)|*.xfp|All files (*.*)|*.*";
            if(dlg.ShowDialog()==DialogResult.OK) {
                filename = dlg.FileName;
                FileInfo fi = new FileInfo(filename);
                Text = fi.Name;
                saveFile(filename);
            }
        };
        // The title and filename are set before loadFile reads the chosen file.
        m0_open.Click += (a, b) => {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "XFloorPlan files (*.xfp)|*.xfp|All files (*.*)|*.*";
            if(dlg.ShowDialog()==DialogResult.OK) {
                filename = dlg.FileName;
                FileInfo fi = new FileInfo(filename);
                Text = fi.Name;
                loadFile(filename);
            }
        };
        // Copy checks the selection in the order shape, window, wall and fills one buffer.
        // copymode records which buffer was filled last. window.clone(null) stores the window
        // without a host wall; a paste attaches it later.
        m1_copy.Click += (a, b) => {
            if (shape != null) {
                copyshape = shape.clone();
                copymode = CopyShape;
            } else if (window != null) {
                copywindow = window.clone(null);
                copymode = CopyWindow;
            } else if (wall != null) {
                copywall = wall.clone();
                copymode = CopyWall;
            }
        };
        // Cut uses the same order as copy. It fills the buffer, removes the item from the
        // collection that holds it (the shape list, the host wall's windows or the wall list), and
        // clears the selection. flag makes reset and redraw run only when something was cut.
        m1_cut.Click += (a, b) => {
            bool flag = false;
            if (shape != null) {
                copymode = CopyShape;
                copyshape = shape.clone();
                shapes.Remove(shape);
                shape = null;
                flag = true;
            } else if (window != null) {
                copymode = CopyWindow;
                copywindow = window.clone(null);
                window.wall.windows.Remove(window);
                window = null;
                flag = true;
            } else if (wall != null)  {
                copymode = CopyWall;
                copywall = wall.clone();
                // The wall's own delete clears the glue links other walls hold to it before it
                // leaves the list.
                wall.delete();
                walls.Remove(wall);
                wall = null;
                flag = true;
            }
            if (flag) {
                reset(false);
                redrawer(this, null);
            }
        };
        // Unlike copy and cut, delete checks the wall before the window, so when both are selected
        // the wall is removed. No buffer is filled.
        m1_delete.Click += (a, b) => {
            if (shape != null) {
                shapes.Remove(shape);
                shape = null;
                reset(true);
                redrawer(this, null);
            } else if (wall != null) {
                wall.delete();
                walls.Remove(wall);
                wall = null;
                reset(true);
                redrawer(this, null);
            } else if (window != null) {
                window.wall.windows.Remove(window);
                window = null;
                reset(true);
                redrawer(this, null);
            }
        };
        // These paste handlers are defined as EventHandler values so that the Paste... submenu
        // items and the OptionsMenu object share the same code.
        EventHandler shapepaste = (a, b) => pasteShape(copyshape);
        EventHandler wallpaste = (a, b) => pasteWall(copywall);
        EventHandler windowpaste = (a, b) => {
            // A window can only be pasted onto the currently selected wall. clone(wall) attaches
            // the copy to that wall.
            if (copywindow!=null && wall!=null) {
                Window wi = copywindow.clone(wall);
                wall.windows.Add(wi);
                reset(true);
                window = wi;
                wi.recalc();
                redrawer(this, null);
            }
        };
        // OptionsMenu holds the option items, the three paste handlers and this form. Its methods
        // handle the option toggles and the generic Paste item.
        OptionsMenu options = new OptionsMenu { m5_anglesnap = m5_anglesnap, m5_wallsnap = m5_wallsnap,
            m5_walllength = m5_walllength, shapepaste = shapepaste, wallpaste = wallpaste,
            windowpaste = windowpaste, plan = this };
        m5_anglesnap.Click += options.AngleSnapChanged;
        m5_wallsnap.Click += options.WallSnapChanged;
        m5_walllength.Click += options.WallLengthChanged;
        m1_paste.Click += options.Paste;
        m1_shape.Click += shapepaste;
        m1_wall.Click += wallpaste;
        m1_window.Click += windowpaste;
        // EditMenuOpening runs each time the Edit menu drops down, with the wall and shape paste
        // items and this form.
        m1.DropDownOpening += new EditMenu { paste_wall = m1_wall, paste_shape = m1_shape, plan = this }.EditMenuOpening;
    }

    /// <summary>
    /// Does nothing when the buffer is null. Otherwise a clone of the buffer is placed and
    /// selected, so the buffer stays available for further pastes.
    /// </summary>
    private void pasteShape(Shape sh) {
        // A pasted item is placed a quarter of the visible panel in from the scroll position,
        // converted from screen to plan units by dividing by zoom.
        double x1 = (-planpanel.AutoScrollPosition.X + planpanel.Width / 4) / zoom;
        // For example, a scroll position of (-200, -100), an 800×600 panel and zoom 2 give x =
        // (200 + 200) / 2 = 200 and y = (100 + 150) / 2 = 125. Width/4 uses integer division.
        double y1 = (-planpanel.AutoScrollPosition.Y + planpanel.Height / 4) / zoom;
        if (sh!=null) {
            Shape sh2 = sh.clone();
            sh2.x0 = x1;
            sh2.y0 = y1;
            shapes.Add(sh2);
            shape = sh2;
            shape.recalc();
            loadProperties(sh2);
            reset(false);
            redrawer(this, null);
        }
    }

    /// <summary>
    /// Uses the same placement as pasteShape. The pasted wall becomes the selected wall and is
    /// appended to the wall list.
    /// </summary>
    private void pasteWall(Wall w) {
        double x1 = (-planpanel.AutoScrollPosition.X + planpanel.Width / 4) / zoom;
        double y1 = (-planpanel.AutoScrollPosition.Y + planpanel.Height / 4) / zoom;
        if (w!=null) {
            Wall wa = w.clone();
            wa.x0 = x1;
            wa.y0 = y1;
            // Only the start point was moved, so the end is rebuilt from the clone's length and
            // angle with y flipped. For example, length 100 at angle 0 puts the end 100 units to
            // the right.
            wa.x1 = wa.x0 + wa.length * Math.Cos(wa.angle);
            wa.y1 = wa.y0 - wa.length * Math.Sin(wa.angle);
            wall = wa;
            walls.Add(wa);
            wa.recalc();
            reset(true);
            redrawer(this, null);
        }
    }
}
