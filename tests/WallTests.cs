/*
 * These tests draw, select, move and drag walls on a live form and check the wall objects'
 * coordinates, lengths, glue and the pixels drawn. Each test starts from a new form; walls are
 * drawn with the Sheetrock tool, picked with the select tool at a point on them, and dragged by a
 * click on a handle, mouse moves and a second click. Glue links a wall end to another wall through
 * gluewall0/gluewall1 and gluemode0/gluemode1, and several tests check that moving one glued end
 * moves the other. Colours are compared by their RGB parts only, ignoring alpha.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class WallTests
{
    /// <summary>
    /// Walls are drawn in mid-gray with R, G and B all 128, and the empty page is white.
    /// </summary>
    static bool Gray(Color c) { return c.R == 128 && c.G == 128 && c.B == 128; }
    static bool White(Color c) { return c.R == 255 && c.G == 255 && c.B == 255; }

    [Fact]
    public void TwoClicksDrawOneSheetrockWall()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 300, 150);
        Assert.Single(Ui.Get<System.Collections.ArrayList>(f, "walls"));
        Assert.Equal(new[] { 100.0, 100, 300, 150 }, new[] { w.x0, w.y0, w.x1, w.y1 });
        // The length is the straight distance between the ends: √(200² + 50²) ≈ 206.155.
        Assert.Equal(Math.Sqrt(200 * 200 + 50 * 50), w.length, 6);
        // The width of 6 comes from the 6" item picked in DrawWall's pop-up.
        Assert.Equal(6, w.width);
        Assert.False(w.brick);
        f.Close();
    }

    [Fact]
    public void DrawnWallAppearsOnThePlan()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 100, 100, 300, 100);
        Assert.True(Gray(Ui.Pixel(f, 150, 100)));
        // 30 units off a 6-wide wall lies on empty page.
        Assert.True(White(Ui.Pixel(f, 150, 130)));
        f.Close();
    }

    [Fact]
    public void ZoomingInDrawsThePlanToItsFarCorner()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 400, 300, 560, 300);
        Ui.Get<ComboBox>(f, "tp_zoombox").SelectedItem = "400 %";
        Assert.Equal(4.0, Ui.Get<double>(f, "zoom"));
        // At 400 % the plan point 500,300 becomes pixel 2000,1200, so the bitmap must be large
        // enough and drawn out to that far corner.
        Assert.True(Gray(Ui.Pixel(f, 500, 300)));
        f.Close();
    }

    [Fact]
    public void PageZoomFitsThePageIntoThePlanPanel()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.Get<ComboBox>(f, "tp_zoombox").SelectedItem = "Page";
        Size panel = Ui.Get<Panel>(f, "planpanel").ClientSize;
        double zoom = Ui.Get<double>(f, "zoom");
        // The page is 600 by 360 units, and Page zoom takes the smaller of the two ratios so that
        // the whole page fits the panel.
        Assert.Equal(Math.Min(panel.Width / 600.0, panel.Height / 360.0), zoom, 6);
        // The bitmap width is 600 × zoom, cut to an integer.
        Assert.Equal((int)(600 * zoom), Ui.Get<PictureBox>(f, "planbox").Image.Width);
        f.Close();
    }

    [Fact]
    public void SelectedWallMovesWithArrowsAndItsEndIsDragged()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 300, 100);
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Assert.Same(w, Ui.Get<Wall>(f, "wall"));
        Ui.Key(f, Keys.Right);
        // One Right key press moves the whole wall 10 units along x.
        Assert.Equal(new[] { 110.0, 310 }, new[] { w.x0, w.x1 });

        Ui.Move(f, 310, 100);
        Ui.Click(f, 310, 100);
        int paints = 0;
        Ui.Get<PictureBox>(f, "planbox").Paint += (s, e) => paints++;
        // Counting paints shows one move that shows both guides still redraws the plan only once.
        Ui.Move(f, 330, 100);             // along the wall and on a snapped angle: both guides shown
        Assert.Equal(1, paints);
        Ui.Move(f, 330, 150);
        Ui.Click(f, 330, 150);
        // Only the end dragged from 310,100 moves, to 330,150; the start stays at 110,100.
        Assert.Equal(new[] { 110.0, 100, 330, 150 }, new[] { w.x0, w.y0, w.x1, w.y1 });
        f.Close();
    }

    [Fact]
    public void DeleteKeyRemovesTheSelectedWallFromThePlan()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 300, 100);
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Ui.Key(f, Keys.Delete);
        Assert.Empty(Ui.Get<System.Collections.ArrayList>(f, "walls"));
        Assert.True(White(Ui.Pixel(f, 150, 100)));
        f.Close();
    }

    [Fact]
    public void StartSnappedWallDoesNotGlueTheNextWall()
    {
        XFloorPlan f = Ui.NewForm();
        Wall[] corner = Ui.DrawCorner(f);
        Wall a = corner[0], b = corner[1];
        // DrawCorner starts B on A's end, so B's start is glued to A and lies exactly on 300,100.
        Assert.Same(a, b.gluewall0);
        Assert.Equal(new[] { 300.0, 100 }, new[] { b.x0, b.y0 });

        // The tool stays active after the corner, and these two clicks start a third wall, C, away
        // from any wall.
        Ui.Click(f, 450, 50);             // the same tool, two clicks in free space
        Ui.Click(f, 450, 200);
        Wall c = Ui.Get<Wall>(f, "wall");
        Assert.Equal(3, Ui.Get<System.Collections.ArrayList>(f, "walls").Count);
        Assert.Null(c.gluewall0);
        Assert.Null(c.gluewall1);
        Assert.Equal(new[] { 450.0, 50 }, new[] { c.x0, c.y0 });
        // Drawing C must not change A's glue, which still points at B.
        Assert.Same(b, a.gluewall1);
        f.Close();
    }

    // Select A, pick its end 1, click on D (the target), move onto the point and click there.
    static void DragEndOnto(XFloorPlan f, double x, double y)
    {
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Ui.Move(f, 300, 100);
        Ui.Click(f, 300, 100);
        // The click at 350,220 lies on wall D, which picks D as the wall to snap the dragged end
        // to.
        Ui.Click(f, 350, 220);
        Ui.Move(f, x, y);
        Ui.Click(f, x, y);
        // recompute is called directly so that lengths and glue are brought up to date before the
        // asserts.
        Ui.Call(f, "recompute");
    }

    [Fact]
    public void EndDraggedOntoAnotherWallsStartMeetsIt()
    {
        XFloorPlan f = Ui.NewForm();
        Wall a = Ui.DrawWall(f, 100, 100, 300, 100);
        Wall d = Ui.DrawWall(f, 350, 150, 350, 300);
        DragEndOnto(f, 350, 150);
        // Dropped on D's start, A's end and D's start coincide at 350,150, and D keeps its length
        // of 150.
        Assert.Equal(new[] { 350.0, 150, 350, 150 }, new[] { a.x1, a.y1, d.x0, d.y0 });
        Assert.Equal(150, d.length, 6);
        // A now runs from 100,100 to 350,150: √(250² + 50²) ≈ 254.951.
        Assert.Equal(Math.Sqrt(250 * 250 + 50 * 50), a.length, 6);
        f.Close();
    }

    [Fact]
    public void EndDraggedOntoAnotherWallsLineStretchesItAndGluesTheJoinedEnds()
    {
        XFloorPlan f = Ui.NewForm();
        Wall a = Ui.DrawWall(f, 100, 100, 300, 100);
        Wall d = Ui.DrawWall(f, 350, 150, 350, 300);
        DragEndOnto(f, 350, 120);
        Assert.Equal(new[] { 350.0, 120, 350, 120 }, new[] { a.x1, a.y1, d.x0, d.y0 });
        // Dropped on D's line above its start, D's start is stretched up to 350,120 and its length
        // grows from 150 to 180.
        Assert.Equal(180, d.length, 6);
        Assert.Same(d, a.gluewall1);
        Assert.Equal(1, a.gluemode1);
        Assert.Same(a, d.gluewall0);
        Assert.Equal(2, d.gluemode0);
        // The glue is set at the joined ends only; A's start stays unglued with mode 0.
        Assert.Equal(0, a.gluemode0);
        f.Close();
    }

    [Fact]
    public void AngleSnapMatchesJustBelowLevel()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.Tool(f, "Walls", "Sheetrock", "6\"");
        Ui.Click(f, 100, 100);
        Ui.Move(f, 300, 103.5);           // 1 degree below level
        Ui.Click(f, 300, 103.5);
        Wall w = Ui.Get<Wall>(f, "wall");
        Assert.Equal(0, w.angle);
        // With angle snapping on, the end snaps to level: angle 0 and y1 equal to the start's y of
        // 100.
        Assert.Equal(100, w.y1, 6);

        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Ui.Move(f, 300, 100);
        Ui.Click(f, 300, 100);
        Ui.Move(f, 400, 103.5);           // its end dragged 1 degree below level
        Ui.Click(f, 400, 103.5);
        Assert.Equal(100, w.y1, 6);
        // The end dragged while selected also snaps to level; its x is checked only to the nearest
        // unit.
        Assert.Equal(400, w.x1, 0);
        f.Close();
    }

    [Fact]
    public void AWallGoingOnInLineWithAnotherStaysOnTheLine()
    {
        XFloorPlan f = Ui.NewForm();
        Wall a = Ui.DrawWall(f, 75, 52, 225, 52);
        Ui.Click(f, 150, 52);             // picks A to snap to
        Ui.Move(f, 225, 52);
        Ui.Click(f, 225, 52);             // B starts on A's end
        Ui.Move(f, 325, 52);
        // B starts on A's end and goes on along A's line to 325.
        Ui.Click(f, 325, 52);
        foreach (Wall w in Ui.Get<System.Collections.ArrayList>(f, "walls"))
            Assert.Equal(new[] { 52.0, 52 }, new[] { w.y0, w.y1 });
        // A's end ends at 325, so drawing on in line with A extends it to where B ends.
        Assert.Equal(325, a.x1, 6);
        string path = SheetFileTests.TempFile();
        Ui.Call(f, "saveFile", path);
        // The saved file is checked for the text NaN, which a division by a zero-length direction
        // would print.
        Assert.DoesNotContain("NaN", System.IO.File.ReadAllText(path));
        System.IO.File.Delete(path);

        Wall c = Ui.DrawWall(f, 360, 52, 500, 52);
        Ui.SelectTool(f);
        Ui.Click(f, 430, 52);
        Ui.Move(f, 360, 52);
        Ui.Click(f, 360, 52);
        // The click at 150,52 picks A as the wall to snap C's dragged start to.
        Ui.Click(f, 150, 52);             // C's start dragged onto A's end
        Ui.Move(f, 325, 52);
        Ui.Click(f, 325, 52);
        Ui.Click(f, 430, 52);
        Ui.Key(f, Keys.Right);            // C, then A, moved along the line of the wall glued to it
        Ui.Click(f, 150, 52);
        Ui.Key(f, Keys.Right);
        // Two Right presses of 10 units each move the joined point from 325 to 345, with both ends
        // staying on the horizontal line y 52.
        Assert.Equal(new[] { 345.0, 52, 345, 52 }, new[] { a.x1, a.y1, c.x0, c.y0 });
        f.Close();
    }

    [Fact]
    public void AGluedEndThatIsDraggedOrAppliedStaysAndTheGluedWallFollows()
    {
        XFloorPlan f = Ui.NewForm();
        Wall[] corner = Ui.DrawCorner(f);
        Wall a = corner[0], b = corner[1];
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Ui.Move(f, 300, 100);
        Ui.Click(f, 300, 100);
        Ui.Move(f, 350, 120);
        Ui.Click(f, 350, 120);
        // Dragging A's glued end carries B's glued start to the same point, 350,120.
        Assert.Equal(new[] { 350.0, 120, 350, 120 }, new[] { a.x1, a.y1, b.x0, b.y0 });

        Ui.Get<TextBox>(f, "pbt_startx").Text = "8'4\"";
        Ui.Get<TextBox>(f, "pbt_starty").Text = "8'4\"";
        Ui.Get<TextBox>(f, "pbt_angle").Text = "0";
        Ui.Get<TextBox>(f, "pbt_length").Text = "20'";
        Ui.Get<Button>(f, "pb_apply").PerformClick();
        // The typed values put A's start at 100,100 (8'4") with angle 0 and length 240 (20'), so
        // its end and B's glued start land at 340,100.
        Assert.Equal(new[] { 340.0, 100, 340, 100 }, new[] { a.x1, a.y1, b.x0, b.y0 });
        f.Close();
    }

    [Fact]
    public void RightClickOnASelectedWallsHandleOpensTheWallMenu()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 100, 100, 300, 100);
        Ui.SelectTool(f);
        Ui.Click(f, 150, 100);
        Ui.Move(f, 200, 100);             // over the middle handle
        Ui.Click(f, 200, 100, MouseButtons.Right);
        // A right click on the handle must not leave a point object in pointd; it opens the wall's
        // menu instead.
        Assert.Null(Ui.Get<PointD>(f, "pointd"));
        // The wall menu is recognised by its eighth item, so items must not be reordered.
        Assert.Equal("Add Windows and Doors", Ui.LastMenu().Items[7].Text);
        f.Close();
    }

    [Theory]
    [InlineData("Delete")]
    [InlineData("Unglue")]
    public void TheCornerJoinGoesWithTheGlue(string item)
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawCorner(f);
        // 301,98.5 lies just past A's square end at x 300 and inside its 6-unit width, so it is
        // gray only while the corner is mitred.
        Assert.True(Gray(Ui.Pixel(f, 301, 98.5)));   // A's mitred end, outside its own square end
        Ui.SelectTool(f);
        // The right click at 300,200 lands on B, whose menu gives both Delete and Unglue.
        Ui.Click(f, 300, 200, MouseButtons.Right);
        Ui.MenuItem(Ui.LastMenu(), item).PerformClick();
        // After either item the mitre is gone, so the point past A's square end is white again.
        Assert.True(White(Ui.Pixel(f, 301, 98.5)));
        f.Close();
    }
}
