/*
 * xUnit tests for the property bar: text boxes are filled in and the Apply button is pressed, and
 * the selected wall, window or stair is checked for the expected change. Sizes are typed as feet
 * and inches and stored as inches. Refused input shows a dialog captioned "Error", leaves the
 * object unchanged and puts back the last good text. Ui.Modal returns the caption of any dialog
 * shown, so Apply gives null on success.
 */
using System;
using System.Windows.Forms;
using Xunit;

public class PropertyBarTests
{
    static void Field(XFloorPlan f, string box, string text) { Ui.Get<TextBox>(f, box).Text = text; }

    // Apply, returning the caption of the message it showed, or null.
    static string Apply(XFloorPlan f)
    {
        Button apply = Ui.Get<Button>(f, "pb_apply");
        return Ui.Modal(() => apply.PerformClick());
    }

    /// <summary>
    /// Places a window on a wall, then clicks on it with the select tool so the property bar shows
    /// that window.
    /// </summary>
    static Window SelectWindow(XFloorPlan f, Wall w, string item, string width, double x)
    {
        Window win = WindowTests.Place(f, w, item, width, x, 100);
        Ui.SelectTool(f);
        Ui.Click(f, x, 100);
        Assert.Same(win, Ui.Get<Window>(f, "window"));
        return win;
    }

    [Fact]
    public void ApplyMovesAndResizesAWallAndADoor()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 400, 100);
        Field(f, "pbt_startx", "5'");
        Field(f, "pbt_starty", "10'");
        Field(f, "pbt_length", "20'");
        Field(f, "pbt_width", "8\"");
        Field(f, "pbt_angle", "90");
        Assert.Null(Apply(f));
        // 5' and 10' become 60 and 120 inches, and 20' becomes 240. At 90 degrees the far end
        // keeps x at 60 while y drops by the length, to 120 - 240.
        Assert.Equal(new[] { 60.0, 120, 240, 8 }, new[] { w.x0, w.y0, w.length, w.width });
        Assert.Equal(60, w.x1, 6);
        Assert.Equal(120 - 240, w.y1, 6);

        Wall w2 = Ui.DrawWall(f, 100, 100, 400, 100);
        Window door = SelectWindow(f, w2, "Single Door", "3'0\"", 200);
        Field(f, "pbt_startx", "5'");
        Field(f, "pbt_width", "2'6\"");
        Field(f, "pbt_angle", "45");
        Assert.Null(Apply(f));
        // 5' is 60 and 2'6" is 30, and the 45 typed in degrees is stored in radians as π/4.
        Assert.Equal(new[] { 60.0, 30, Math.PI / 4 }, new[] { door.X, door.Width, door.angle });
        f.Close();
    }

    [Fact]
    public void AWallWidthOutsideItsRangeIsRefusedAndRestored()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 400, 100);
        Field(f, "pbt_startx", "5'");
        Field(f, "pbt_width", "50\"");
        Assert.Equal("Error", Apply(f));
        // A 50" wall width is refused, so the start x typed in the same apply is not used either,
        // and the width box goes back to 6".
        Assert.Equal(new[] { 100.0, 6 }, new[] { w.x0, w.width });
        Assert.Equal("6\"", Ui.Get<TextBox>(f, "pbt_width").Text.Trim());
        f.Close();
    }

    [Fact]
    public void AWindowsMiddlePaneIsKeptAsPercentOrSize()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 400, 100);
        Window win = SelectWindow(f, w, "Triple Pane Window", "3'", 200);
        // For a window the angle box holds the middle pane width: "50 %" sets a percent and a size
        // such as 10" sets inches, and the pane count is kept.
        Field(f, "pbt_angle", "50 %");
        Assert.Null(Apply(f));
        Assert.True(win.percent);
        Assert.Equal(50, win.panewidth);
        Field(f, "pbt_angle", "10\"");
        Assert.Null(Apply(f));
        Assert.False(win.percent);
        Assert.Equal(10, win.panewidth);
        Assert.Equal(3, win.panes);
        f.Close();
    }

    [Fact]
    public void AnOpeningsNewPositionIsApplied()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 400, 100);
        Window opening = SelectWindow(f, w, "Opening", "2'", 200);
        Field(f, "pbt_startx", "20'");
        Assert.Null(Apply(f));
        // 20' is stored as 240 inches.
        Assert.Equal(240, opening.X);
        f.Close();
    }

    [Fact]
    public void ASpiralStairSetToNoRailsKeepsIt()
    {
        XFloorPlan f = Ui.NewForm();
        CurvedStair s = (CurvedStair)ShapeTests.PlaceStair(f, "Spiral Stair", "4'0\"", 200, 100);
        Ui.Get<ComboBox>(f, "pb_box").SelectedItem = "No Rails";
        Assert.Null(Apply(f));
        Assert.False(s.rails);
        f.Close();
    }

    [Fact]
    public void ARefusedStepSizeLeavesTheStairUnchanged()
    {
        XFloorPlan f = Ui.NewForm();
        Stair s = (Stair)ShapeTests.PlaceStair(f, "Straight Stair", "10 steps", 200, 100);
        Field(f, "pbt_startx", "5'");
        Field(f, "pbt_endx", "2\"");
        Assert.Equal("Error", Apply(f));
        // A 2" step size is refused, so the position typed alongside it is not applied either, and
        // the stair keeps 200,100 and its step size of 8.
        Assert.Equal(new[] { 200.0, 100, 8 }, new[] { s.x0, s.y0, s.stepsize });
        Assert.Equal(s.x0, s.points[0].X);
        f.Close();
    }

    [Fact]
    public void TheLandingBarHidesTheStairsLabels()
    {
        XFloorPlan f = Ui.NewForm();
        ShapeTests.PlaceStair(f, "Spiral Stair", "4'0\"", 200, 100);
        Assert.True(Ui.Get<Label>(f, "pbl_endy").Visible);
        ShapeTests.PlaceStair(f, "Stair Landing", "2'0\"", 400, 100);
        Assert.False(Ui.Get<Label>(f, "pbl_endx").Visible);
        Assert.False(Ui.Get<Label>(f, "pbl_endy").Visible);
        f.Close();
    }

    [Fact]
    public void BlankSizesGiveTheDefaultsAndATextLengthIsRefused()
    {
        XFloorPlan f = Ui.NewForm();
        // A null popup leaves the size blank, so each stair takes its default size.
        Shape straight = ShapeTests.PlaceStair(f, "Straight Stair", null, 100, 50);
        Assert.Equal(new[] { 70.0, 36 }, new[] { straight.length, straight.width });
        Shape landing = ShapeTests.PlaceStair(f, "Stair Landing", null, 300, 50);
        Assert.Equal(new[] { 36.0, 36 }, new[] { landing.length, landing.width });
        Shape spiral = ShapeTests.PlaceStair(f, "Spiral Stair", null, 450, 50);
        Assert.Equal(new[] { 70.0, 36 }, new[] { spiral.length, spiral.width });

        Wall w = Ui.DrawWall(f, 100, 250, 400, 250);
        Field(f, "pbt_length", "abc");
        Assert.Equal("Error", Apply(f));
        Assert.Equal(300, w.length, 6);
        // A text length is refused and the box is refilled from the wall's 300 inches, shown as
        // 25'0".
        Assert.Equal("25'0\"", Ui.Get<TextBox>(f, "pbt_length").Text.Trim());
        f.Close();
    }

    [Fact]
    public void ARefusedWindowPositionOrWidthIsRestoredAsASize()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 400, 100);
        Window win = SelectWindow(f, w, "Single Pane Window", "3'", 200);
        Field(f, "pbt_startx", "30'");
        Assert.Equal("Error", Apply(f));
        Field(f, "pbt_width", "30'");
        Assert.Equal("Error", Apply(f));
        Field(f, "pbt_width", "abc");
        Assert.Equal("Error", Apply(f));
        // After three refusals the boxes hold the window's last good values, and applying them
        // again leaves X at 100 and the width at 36.
        Assert.Null(Apply(f));            // the restored texts apply as they stand
        Assert.Equal(new[] { 100.0, 36 }, new[] { win.X, win.Width });
        f.Close();
    }

    [Fact]
    public void ARefusedSpiralAngleLeavesTheStairAndIsRestoredWithItsDecimals()
    {
        XFloorPlan f = Ui.NewForm();
        CurvedStair s = (CurvedStair)ShapeTests.PlaceStair(f, "Spiral Stair", "4'0\"", 200, 100);
        Field(f, "pbt_endx", "12.5");
        Field(f, "pbt_angle", "33.69");
        Assert.Null(Apply(f));
        Field(f, "pbt_startx", "5'");
        Field(f, "pbt_endx", "x");
        Assert.Equal("Error", Apply(f));
        Assert.Equal(200, s.x0);
        // The restored angle-box texts keep their decimals, within one place, rather than being
        // rounded to whole numbers.
        Assert.Equal(12.5, double.Parse(Ui.Get<TextBox>(f, "pbt_endx").Text), 1);
        Field(f, "pbt_angle", "x");
        Assert.Equal("Error", Apply(f));
        Assert.Equal(33.69, double.Parse(Ui.Get<TextBox>(f, "pbt_angle").Text), 1);
        f.Close();
    }
}
