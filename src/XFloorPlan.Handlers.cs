/*
 * Event handlers for the floor-plan form, each kept in a small nested class whose public fields
 * hold the controls it reads and the owning XFloorPlan; those fields must be set before the
 * methods are attached as handlers. The handlers read dialog and menu controls, check the input,
 * then change the plan's shared state directly: its flags, the current wall's window list, or its
 * sheet array and sheet box. Handlers that change what is drawn end by invoking plan.redrawer, and
 * pasting is passed on to the EventHandler delegates stored in the options menu.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

public partial class XFloorPlan : Form
{
    /// <summary>
    /// Runs when the Edit menu opens, so the two paste items reflect whatever has been copied since
    /// the menu was last shown.
    /// </summary>
    private sealed class EditMenu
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

    /// <summary>
    /// Reads the "row of windows" dialog and adds evenly spaced windows, doors or openings to
    /// plan.wall, the currently selected wall.
    /// </summary>
    private sealed class WindowRowDialog
    {
        public Form dialog;
        public ComboBox typebox;
        public ComboBox widthbox;
        public ComboBox orbox;
        public TextBox stepbox;
        public ComboBox numbox;
        public CheckBox cb_midpoint;
        public Label initlabel;
        public TextBox initbox;
        public XFloorPlan plan;

        public void TypeChanged(object sender, EventArgs e)
        {
            // string.Concat turns a null selection into an empty string, so the IndexOf checks
            // below work even when nothing is picked.
            string selected = string.Concat(typebox.SelectedItem);
            string kind = "";
            // When no word matches, kind stays empty and the checkbox reads " at mid-point".
            if (selected.IndexOf("Window") >= 0) kind = "Window";
            else if (selected.IndexOf("Door") >= 0) kind = "Door";
            else if (selected.IndexOf("Opening") >= 0) kind = "Opening";
            cb_midpoint.Text = kind + " at mid-point";
        }

        public void OriginChanged(object sender, EventArgs e)
        {
            string origin = string.Concat(orbox.SelectedItem);
            // Starting from either end uses the initial offset box; the centre origin uses the
            // mid-point checkbox instead, so only one of the two is enabled at a time.
            if (origin.Equals("Point 0") || origin.Equals("Point 1"))
            {
                initlabel.Enabled = true;
                initbox.Enabled = true;
                cb_midpoint.Enabled = false;
            }
            else
            {
                initlabel.Enabled = false;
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
            // The count comes from the list position, so index 0 means no limit (every count test
            // below needs count > 0). Index 3 places at most three.
            double count = numbox.SelectedIndex;
            // The box's text holds a picked width as well as a typed one.
            double width = plan.parseSize(widthbox.Text);
            int type = -1;
            int doortype = -1;
            int panes = 1;
            // A step of zero or less would never move pos in the loops below, so it is refused,
            // reset to 4' and nothing is placed.
            if (step <= 0.0)
            {
                MessageBox.Show("Invalid step specified!", "Error");
                stepbox.Text = "4'";
                return;
            }
            if (initial < 0.0)
            {
                MessageBox.Show("Invalid initial step specified!", "Error");
                initbox.Text = "4'";
                return;
            }
            // A width that does not parse adds nothing.
            if (width <= 0.0) return;

            string selected = string.Concat(typebox.SelectedItem);
            // The order of checks matters. Door item names are tested for "Single Fold" before
            // "Single", because "Single" alone would also match a single-fold door.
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
                if (selected.IndexOf("Single Fold") >= 0) doortype = Window.FOLD;
                else if (selected.IndexOf("Bi-fold") >= 0) doortype = Window.BIFOLD;
                else if (selected.IndexOf("Single") >= 0) doortype = Window.SINGLE;
                else if (selected.IndexOf("Double") >= 0) doortype = Window.DOUBLE;
                else if (selected.IndexOf("Pocket") >= 0) doortype = Window.POCKET;
                else if (selected.IndexOf("Sliding") >= 0) doortype = Window.SLIDING;
            }

            // placed counts each position tried, including the one that ends the loop. So count 2
            // stops at the third position, before that window is added.
            int placed = 0;
            bool added = false;
            Wall wall = plan.wall;
            if (orbox.SelectedIndex == 0)
            {
                // Works forward from point 0. Example: length 100, initial 10, step 30, width 20
                // gives 10, 40 and 70; 100 is not below the length. A window stops the loop only
                // when its far half would pass the end.
                for (double pos = initial; pos < wall.length; pos += step)
                {
                    placed++;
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
                // Works back from point 1, but pos is still measured from point 0. With length 100
                // and initial 10, the first window sits at 90.
                for (double pos = wall.length - initial; pos > 0.0; pos -= step)
                {
                    placed++;
                    // A window whose near half would pass point 0 ends the row.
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
                    // mirror always equals length minus pos, so this end test also keeps the
                    // mirrored window at least half a width from point 0.
                    if (pos + width / 2.0 > wall.length) break;
                    Window window = new Window(wall, pos);
                    window.Width = width;
                    window.type = type;
                    window.doortype = doortype;
                    window.panes = panes;
                    // Both windows of a pair count toward the limit. With the mid-point box
                    // checked and count 3 you get the centre and one pair; unchecked with count 3,
                    // the second pair stops after its first window (12, 8, 16).
                    placed++;
                    if (count > 0.0 && placed > count) break;
                    wall.windows.Add(window);
                    added = true;
                    // pos equals mirror only at the centre window placed when the mid-point box is
                    // checked, so that window is added just once.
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
            // Only redraws when at least one window was added.
            if (added) plan.redrawer.Invoke(plan, null);
        }
    }

    private sealed class SheetNameDialog
    {
        public TextBox tb_sheet;
        public XFloorPlan plan;

        /// <summary>
        /// Refuses a name already in the sheet box or one that fails validString; otherwise adds
        /// the sheet and switches to it.
        /// </summary>
        public void AddSheet(object sender, EventArgs e)
        {
            string name = tb_sheet.Text;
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
                plan.sheetbox.Items.Add(name);
                // The sheet array is grown by copying into a new array one longer, and the new
                // Sheet takes the last slot.
                Sheet[] sheets = new Sheet[plan.sheets.Length + 1];
                for (int i = 0; i < plan.sheets.Length; i++) sheets[i] = plan.sheets[i];
                sheets[plan.sheets.Length] = new Sheet(name);
                plan.sheetbox.SelectedIndex = plan.sheetbox.Items.Count - 1;
                // The zoom shown now is read before the switch and written back afterwards, so the
                // new sheet opens at the same zoom as the one being left.
                int zoom = plan.tp_zoombox.SelectedIndex;
                // The current sheet's state is uploaded before cursheet is replaced and the new
                // sheet is downloaded into the form.
                plan.uploadSheet(plan.cursheet);
                plan.cursheet = sheets[plan.sheets.Length];
                plan.downloadSheet(plan.cursheet);
                // This still reads the old plan.sheets length, which is the new sheet's slot, so
                // plan.sheets must be replaced only after this line.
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
                // Only other entries count as duplicates, so renaming a sheet to its own name is
                // allowed.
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
                // Relies on plan.sheets being in the same order as the sheet box items.
                plan.sheets[plan.sheetbox.SelectedIndex].name = name;
                plan.sheetbox.Items[plan.sheetbox.SelectedIndex] = name;
            }
        }
    }

    /// <summary>
    /// Copies the Options menu check marks into the plan's flags and sends Paste to the handler for
    /// whatever was last copied.
    /// </summary>
    private sealed class OptionsMenu
    {
        public ToolStripMenuItem m5_anglesnap;
        public ToolStripMenuItem m5_wallsnap;
        public ToolStripMenuItem m5_walllength;
        public EventHandler shapepaste;
        public EventHandler wallpaste;
        public EventHandler windowpaste;
        public XFloorPlan plan;

        public void AngleSnapChanged(object sender, EventArgs e)
        {
            plan.is_anglesnap = m5_anglesnap.Checked;
        }

        public void WallSnapChanged(object sender, EventArgs e)
        {
            plan.is_wallsnap = m5_wallsnap.Checked;
        }

        public void WallLengthChanged(object sender, EventArgs e)
        {
            plan.is_walllength = m5_walllength.Checked;
            // Of the three options, only the wall-length display triggers a redraw here.
            plan.redrawer.Invoke(plan, null);
        }

        public void Paste(object sender, EventArgs e)
        {
            // The paste used depends on copymode. If the matching copied item is null, nothing
            // happens, and pasting a window also needs a selected wall.
            if (plan.copymode == plan.CopyShape && plan.copyshape != null) shapepaste.Invoke(plan, null);
            else if (plan.copymode == plan.CopyWall && plan.copywall != null) wallpaste.Invoke(plan, null);
            else if (plan.copymode == plan.CopyWindow && plan.copywindow != null && plan.wall != null) windowpaste.Invoke(plan, null);
        }
    }
}
