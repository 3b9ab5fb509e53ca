/*
 * These tests place doors and windows on walls, singly or in rows from the Add Windows and Doors
 * dialog, and check each item's position along the wall, its width, type and panes, as well as the
 * wall menu's Remove Doors, Cut and Paste, and the drawn arc of a double door. Positions are X,
 * measured along the wall from its start in inches, and sizes are typed in feet and inches, so
 * 3'0" becomes 36. Row tests fill the dialog from a timer through Ui.Modal and read back the X
 * values of the wall's items in the order they were added.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class WindowTests
{
    // Picks a door or window item with its width pop-up and places it on the wall at (x, y).
    internal static Window Place(XFloorPlan f, Wall w, string item, string width, double x, double y)
    {
        Ui.Tool(f, "Doors & Windows", item, width);
        Ui.Click(f, x, y);                // picks the wall
        Ui.Move(f, x, y);
        Ui.Click(f, x, y);
        // The new item is the wall's last window, so callers get it without a search.
        return (Window)w.windows[w.windows.Count - 1];
    }

    [Fact]
    public void DoorLandsAtTheClickedDistanceWithItsType()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 300, 100);
        Window d = Place(f, w, "Double Door", "3'0\"", 160, 100);
        // X is the distance from the wall start to the click: 160 − 100 = 60, and 3'0" gives a
        // width of 36.
        Assert.Equal(60, d.X, 6);
        Assert.Equal(36, d.Width, 6);
        Assert.Equal(Window.DOOR, d.type);
        Assert.Equal(Window.DOUBLE, d.doortype);
        f.Close();
    }

    [Fact]
    public void WallMenuRemoveDoorsKeepsTheWindows()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 400, 100);
        Place(f, w, "Single Door", "3'0\"", 150, 100);
        Window win = Place(f, w, "Single Pane Window", "2'", 300, 100);
        Ui.Click(f, 220, 100, MouseButtons.Right);
        Ui.MenuItem(Ui.LastMenu(), "Remove Doors").PerformClick();
        // Only the window remains, and it is the same object as before.
        Assert.Equal(new object[] { win }, w.windows.Cast<object>().ToArray());
        f.Close();
    }

    [Fact]
    public void WindowCutFromItsMenuIsPastedOntoAnotherWall()
    {
        XFloorPlan f = Ui.NewForm();
        Wall a = Ui.DrawWall(f, 100, 100, 400, 100);
        Wall b = Ui.DrawWall(f, 100, 250, 400, 250);
        Window win = Place(f, a, "Double Pane Window", "3'", 200, 100);
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100, MouseButtons.Right);
        Ui.MenuItem(Ui.LastMenu(), "Cut").PerformClick();
        Assert.Empty(a.windows);
        Ui.Click(f, 300, 250, MouseButtons.Right);
        Ui.MenuItem(Ui.LastMenu(), "Paste").PerformClick();
        Window pasted = (Window)Assert.Single(b.windows);
        // The pasted window keeps the cut window's X and width, even though it lands on another
        // wall.
        Assert.Equal(new[] { win.X, win.Width }, new[] { pasted.X, pasted.Width });
        Assert.Equal(2, pasted.panes);
        f.Close();
    }

    // Double door hinged at the wall start's jamb: its first arc must run from the open leaf back
    // to the wall, so the arc's middle lies at 45 degrees between the two.
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void DoubleDoorsFirstArcRunsFromTheLeafBackToTheWall(int mode)
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 150, 400, 150, "4\"");
        Window d = Place(f, w, "Double Door", "6'0\"", 160, 150);
        // The mode is set straight on the door, and redraw is then called by hand to draw it.
        d.mode = mode;
        Ui.Call(f, "redraw", f, EventArgs.Empty);
        // Modes 0 and 2 open the leaf to one face of the wall and modes 1 and 3 to the other.
        double side = (mode == 0 || mode == 2) ? -1 : 1;   // the face the leaf opens to
        // A 6'0" door is 72 wide and centred at 160, so its first jamb is at 124; a 4" wall has
        // faces 2 off its line; each leaf is 36 long, and r = 36/√2 puts the arc's middle at 45°
        // from the hinge.
        double hx = 160 - 36, hy = 150 + side * 2, r = 36 / Math.Sqrt(2);
        Bitmap img = (Bitmap)Ui.Get<PictureBox>(f, "planbox").Image;
        bool dark = false;
        // A 5 by 5 block around the expected point is searched for a dark pixel, so rounding does
        // not fail the test; the point is scaled by 2 to pixel coordinates.
        for (int dx = -2; dx <= 2; dx++)
            for (int dy = -2; dy <= 2; dy++)
                dark |= img.GetPixel((int)Math.Round((hx + r) * 2) + dx, (int)Math.Round((hy + side * r) * 2) + dy).R < 100;
        Assert.True(dark);
        f.Close();
    }

    static void RowDialog(XFloorPlan f, Action<Form> fill)
    {
        // A right click on a wall drawn from 50,100 to 290,100 opens the wall menu used by every
        // row test.
        Ui.Click(f, 150, 100, MouseButtons.Right);
        ToolStripMenuItem add = Ui.MenuItem(Ui.LastMenu(), "Add Windows and Doors");
        Ui.Modal(() => add.PerformClick(), fill);
    }

    static T Box<T>(Form d, int index) where T : Control
    {
        // Controls are picked by their place among controls of the same type, so the dialog's
        // control order must stay as it is.
        return d.Controls.OfType<T>().ElementAt(index);
    }

    // Sets the row dialog's fields: type, width, origin, step, number, mid-point box, initial step.
    static Action<Form> Row(string type, string width, string origin, string step, int number, bool mid, string init, bool apply = true)
    {
        return d => {
            Box<ComboBox>(d, 0).SelectedItem = type;
            Box<ComboBox>(d, 1).Text = width;
            Box<ComboBox>(d, 2).SelectedItem = origin;
            Box<TextBox>(d, 0).Text = step;
            // SelectedIndex 0 is passed where no count is wanted; 2 and 4 are the counts of the
            // two tests that limit the row.
            Box<ComboBox>(d, 3).SelectedIndex = number;
            Box<CheckBox>(d, 0).Checked = mid;
            Box<TextBox>(d, 1).Text = init;
            Button b = d.Controls.OfType<Button>().First(x => x.Text == (apply ? "Apply" : "Cancel"));
            if (apply)
            {
                // Apply runs inside Ui.Modal so that any message it raises is closed, and the
                // dialog is then closed by hand.
                Ui.Modal(() => b.PerformClick());
                d.Close();
            }
            else b.PerformClick();
        };
    }

    static double[] Positions(Wall w)
    {
        return w.windows.Cast<Window>().Select(x => x.X).ToArray();
    }

    [Fact]
    public void RowFromPointZeroFillsTheWall()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 50, 100, 290, 100);
        RowDialog(f, Row("Single Pane Window", "2'6\"", "Point 0", "4'", 0, false, "4'"));
        // The wall is 240 long; with a 48 (4') initial step and 48 step, items are expected at 48,
        // 96, 144 and 192 only.
        Assert.Equal(new[] { 48.0, 96, 144, 192 }, Positions(w));
        Window first = (Window)w.windows[0];
        Assert.Equal(30, first.Width);
        Assert.Equal(Window.WINDOW, first.type);
        Assert.Equal(1, first.panes);
        f.Close();
    }

    [Fact]
    public void RowFromTheMidPointPlacesPairsEitherSide()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 50, 100, 290, 100);
        RowDialog(f, Row("Single Pane Window", "2'6\"", "Mid-Point", "4'", 0, true, "4'"));
        // From the mid-point at 120, the mid box adds an item there, then pairs 48 apart either
        // side: 168 and 72, then 216 and 24.
        Assert.Equal(new[] { 120.0, 168, 72, 216, 24 }, Positions(w));
        f.Close();
    }

    [Fact]
    public void RowOfANumberPlacesThatMany()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 50, 100, 290, 100);
        RowDialog(f, Row("Single Door", "2'6\"", "Point 1", "4'", 2, false, "2'"));
        // From Point 1, the wall end at 240: the first is 24 (2') in, at 216, the next a 48 step
        // further, at 168, and the count of 2 stops it.
        Assert.Equal(new[] { 216.0, 168 }, Positions(w));
        Assert.Equal(Window.SINGLE, ((Window)w.windows[0]).doortype);
        f.Close();
    }

    [Fact]
    public void RowCancelledOrWithAZeroStepPlacesNothing()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 50, 100, 290, 100);
        // Cancel must hide the dialog form and add nothing.
        RowDialog(f, Row("Single Pane Window", "2'6\"", "Point 0", "4'", 0, false, "4'", false));
        Assert.False(Ui.Get<Form>(f, "addwindowsframe").Visible);
        // A step of 0 places nothing.
        RowDialog(f, Row("Single Pane Window", "2'6\"", "Point 0", "0", 0, false, "4'"));
        Assert.Empty(w.windows);
        f.Close();
    }

    [Fact]
    public void AnItemPlacedNearAWallsEndIsKeptInsideIt()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 50, 100, 350, 100);
        Window d = Place(f, w, "Single Door", "4'0\"", 338, 100);
        // Clicked at 288 along the 300-long wall, the 48-wide door is pulled back so that its half
        // width of 24 ends at the wall end: 300 − 24 = 276.
        Assert.Equal(new[] { 276.0, 48 }, new[] { d.X, d.Width });
        Assert.NotNull(d.bounds);
        Ui.SelectTool(f);
        // The wall must still be picked by a click away from the door, which needs the door's
        // bounds to have been set.
        Ui.Click(f, 100, 100);
        Assert.Same(w, Ui.Get<Wall>(f, "wall"));
        f.Close();
    }

    [Fact]
    public void RowOfATypedWidthFromPointOneOrTheMidPointPlacesWhatFits()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 50, 100, 290, 100);
        RowDialog(f, Row("Double Door", "3'", "Point 1", "5'", 4, false, "3'"));
        // From Point 1, a 36 initial step gives 240 − 36 = 204, then steps of 60: 144, 84, 24,
        // four in all.
        Assert.Equal(new[] { 204.0, 144, 84, 24 }, Positions(w));
        Assert.Equal(36, ((Window)w.windows[0]).Width);
        w.windows.Clear();
        RowDialog(f, Row("Single Pane Window", "3'3\"", "Mid-Point", "4'", 0, false, "4'"));
        // Without the mid box, items stand 24 either side of 120, then 72: 144, 96, 192, 48, each
        // 39 (3'3") wide.
        Assert.Equal(new[] { 144.0, 96, 192, 48 }, Positions(w));
        Assert.Equal(39, ((Window)w.windows[0]).Width);
        w.windows.Clear();
        RowDialog(f, Row("Single Pane Window", "3'3\"", "Mid-Point", "4'", 2, true, "4'"));
        // With the mid box and a count of 2, only the middle item and the first one after it are
        // placed.
        Assert.Equal(new[] { 120.0, 168 }, Positions(w));
        w.windows.Clear();
        // A width that cannot be read places nothing.
        RowDialog(f, Row("Single Pane Window", "abc", "Point 0", "4'", 0, false, "4'"));
        Assert.Empty(w.windows);
        f.Close();
    }
}
