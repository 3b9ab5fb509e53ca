/*
 * xUnit tests for stairs placed on the page and then selected, flipped, turned, glued to walls or
 * other stairs, or reshaped by dragging their handles. PlaceStair chooses a stair tool and size
 * from the toolbar, clicks once and returns the plan's selected shape. PickRigid then selects a
 * stair and picks one of its handles. The tests check the stair's corner points, angles and sizes,
 * and the property bar text, after each series of clicks and moves.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ShapeTests
{
    /// <summary>
    /// The angle text, when given, must be in the bar before the click, because the click places
    /// the stair with the bar's values.
    /// </summary>
    internal static Shape PlaceStair(XFloorPlan f, string item, string popup, double x, double y, string angle = null)
    {
        Ui.Tool(f, "Stairs", item, popup);
        if (angle != null) Ui.Get<TextBox>(f, "pbt_angle").Text = angle;
        Ui.Click(f, x, y);
        return Ui.Get<Shape>(f, "shape");
    }

    [Fact]
    public void EachStairIsPlacedWhereClickedWithTheBarsSizes()
    {
        XFloorPlan f = Ui.NewForm();
        Stair straight = (Stair)PlaceStair(f, "Straight Stair", "10 steps", 100, 50);
        // 10 steps of 8 give a length of 80. A new stair faces 3π/2.
        Assert.Equal(new[] { 100.0, 50, 80, 36, 8 }, new[] { straight.x0, straight.y0, straight.length, straight.width, straight.stepsize });
        Assert.Equal(10, straight.steps);
        Assert.Equal(3 * Math.PI / 2, straight.angle, 6);
        Assert.False(straight.folding);

        Stair folding = (Stair)PlaceStair(f, "Folding Stair", "12 steps", 200, 50);
        // 12 steps give 96.
        Assert.Equal(new[] { 200.0, 50, 96, 36 }, new[] { folding.x0, folding.y0, folding.length, folding.width });
        Assert.True(folding.folding);

        CurvedStair spiral = (CurvedStair)PlaceStair(f, "Spiral Stair", "4'0\"", 300, 50);
        // The 4'0" size (48) is given back as 96 for both length and width, with the turn running
        // from 0 to π.
        Assert.Equal(new[] { 300.0, 50, 96, 96, 0, Math.PI, 0 }, new[] { spiral.x0, spiral.y0, spiral.length, spiral.width, spiral.angle0, spiral.angle1, spiral.angle });

        StairLanding landing = (StairLanding)PlaceStair(f, "Stair Landing", "2'4\"", 450, 50);
        // 2'4" is 28, used for both sides.
        Assert.Equal(new[] { 450.0, 50, 28, 28 }, new[] { landing.x0, landing.y0, landing.length, landing.width });
        Assert.Equal(3, landing.steps);
        Assert.Equal(4, Ui.Get<System.Collections.ArrayList>(f, "shapes").Count);
        f.Close();
    }

    static ContextMenuStrip RightClickShape(XFloorPlan f, double x, double y)
    {
        Ui.SelectTool(f);
        Ui.Click(f, x, y, MouseButtons.Right);
        return Ui.LastMenu();
    }

    [Fact]
    public void RightClickInSelectModeOpensTheShapeMenuAndItsProperties()
    {
        XFloorPlan f = Ui.NewForm();
        Shape s = PlaceStair(f, "Straight Stair", "10 steps", 200, 100);
        ContextMenuStrip menu = RightClickShape(f, 218, 140);
        Assert.Equal(new[] { "Cut", "Copy", "Delete", "Flip", "Properties" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
        // The boxes are cleared first so the test shows that Properties refills them: 200 is
        // 16'8", 100 is 8'4", 80 is 6'8" and 36 is 3'0".
        Ui.Get<TextBox>(f, "pbt_startx").Text = "";
        Ui.Get<TextBox>(f, "pbt_length").Text = "";
        Ui.MenuItem(menu, "Properties").PerformClick();
        Assert.Equal("16'8\"", Ui.Get<TextBox>(f, "pbt_startx").Text.Trim());
        Assert.Equal("8'4\"", Ui.Get<TextBox>(f, "pbt_starty").Text.Trim());
        Assert.Equal("6'8\"", Ui.Get<TextBox>(f, "pbt_length").Text.Trim());
        Assert.Equal("3'0\"", Ui.Get<TextBox>(f, "pbt_width").Text.Trim());
        f.Close();
    }

    static string[] Corners(PointD[] p)
    {
        // Rounds the first four points and sorts them, so two point sets match whatever order
        // their corners come in.
        return p.Take(4).Select(q => Math.Round(q.X, 6) + "," + Math.Round(q.Y, 6)).OrderBy(q => q).ToArray();
    }

    [Theory]
    [InlineData("Straight Stair", "10 steps", 218, 140)]
    [InlineData("Spiral Stair", "4'0\"", 248, 16)]
    public void FlipKeepsTheFootprint(string item, string popup, double x, double y)
    {
        XFloorPlan f = Ui.NewForm();
        Shape s = PlaceStair(f, item, popup, 200, 100);
        string[] before = Corners(s.points);
        Ui.MenuItem(RightClickShape(f, x, y), "Flip").PerformClick();
        Assert.Equal(before, Corners(s.points));
        // Flipping keeps points[0] at the stair's x0,y0.
        Assert.Equal(new[] { s.x0, s.y0 }, new[] { s.points[0].X, s.points[0].Y });
        f.Close();
    }

    // A rigid stair, selected with its handle `point` picked for a drag.
    static Shape PickRigid(XFloorPlan f, Shape s, int point, bool reverse = false)
    {
        s.rigid = true;
        s.reverse = reverse;
        s.recalc();
        Ui.SelectTool(f);
        Ui.Click(f, s.points[8].X, s.points[8].Y);
        Assert.Same(s, Ui.Get<Shape>(f, "shape"));
        PointD p = s.points[point];
        Ui.Move(f, p.X, p.Y);
        Ui.Click(f, p.X, p.Y);
        Assert.Equal(point, Ui.Get<int>(f, "curpoint"));
        return s;
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(3, true)]
    public void CornerGlueOfAWidthCornerPutsThatCornerOnThePickedCorner(int corner, bool reverse)
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 100, 300, 400, 300);
        Ui.DrawWall(f, 250, 150, 250, 350);
        Shape s = PickRigid(f, PlaceStair(f, "Straight Stair", "10 steps", 450, 50), corner, reverse);
        Ui.Click(f, 150, 300);            // first wall
        Ui.Click(f, 250, 200);            // second wall
        Ui.Move(f, 253, 297);             // the corner where the two faces meet
        Ui.Click(f, 253, 297);
        Ui.Move(f, 293, 297);             // along the first wall
        Ui.Click(f, 293, 297);
        Assert.Equal(253, s.points[corner].X, 6);
        Assert.Equal(297, s.points[corner].Y, 6);
        // After the glue the start-x box shows the stair's new x0.
        Assert.Equal(Ui.Call(f, "sizeToString", s.x0), Ui.Get<TextBox>(f, "pbt_startx").Text);
        f.Close();
    }

    static double Distance(PointD p, Wall w)
    {
        double dx = w.x1 - w.x0, dy = w.y1 - w.y0;
        // Distance from the point to the wall's centre line: the cross product of the wall
        // direction and the point's offset, divided by the wall's length.
        return Math.Abs(dy * (p.X - w.x0) - dx * (p.Y - w.y0)) / Math.Sqrt(dx * dx + dy * dy);
    }

    [Theory]
    [InlineData(100, 300, 300, 100, 4, true, 150, 150)]
    [InlineData(100, 100, 300, 300, 6, false, 250, 150)]
    public void MidpointGlueSetsTheGluedEdgeOnTheWallsFace(double x0, double y0, double x1, double y1, int point, bool reverse, double cx, double cy)
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, x0, y0, x1, y1);
        Shape s = PickRigid(f, PlaceStair(f, "Straight Stair", "10 steps", 450, 50), point, reverse);
        Ui.Click(f, (x0 + x1) / 2, (y0 + y1) / 2);   // the wall to glue to
        Ui.Move(f, cx, cy);
        Ui.Click(f, cx, cy);
        // Handle 4 lies on the edge through corners 0 and 1, and handle 6 on the edge through
        // corners 2 and 3.
        int a = point == 4 ? 0 : 2, b = point == 4 ? 1 : 3;
        // 3 is half the 6" width a new wall gets, so all three points sit on the wall's face.
        Assert.Equal(3, Distance(s.points[point], w), 1);
        Assert.Equal(3, Distance(s.points[a], w), 1);
        Assert.Equal(3, Distance(s.points[b], w), 1);
        // The centre is about half the stair width past the face, so the stair sits outside the
        // wall, not across it.
        Assert.True(Distance(s.points[8], w) > 3 + s.width / 2 - 1);
        f.Close();
    }

    [Theory]
    [InlineData(5, 180, 282)]
    [InlineData(7, 100, 282)]
    public void GlueByEndOrLowerSidePutsThatPointOnTheOtherStairsEdge(int point, double px, double py)
    {
        XFloorPlan f = Ui.NewForm();
        Shape other = PlaceStair(f, "Straight Stair", "10 steps", 300, 200, "0");
        Shape s = PlaceStair(f, "Straight Stair", "10 steps", 100, 300, "0");
        // Confirms where the handle starts before it is picked.
        Assert.Equal(new[] { px, py }, new[] { Math.Round(s.points[point].X), Math.Round(s.points[point].Y) });
        PickRigid(f, s, point);
        Ui.Click(f, 340, 180);            // the other stair
        Ui.Move(f, 330, 200);             // on its edge 0-1
        Ui.Click(f, 330, 200);
        Assert.Equal(330, s.points[point].X, 6);
        Assert.Equal(200, s.points[point].Y, 6);
        // The centre ends below y 200, on the far side of the other stair's edge.
        Assert.True(s.points[8].Y > 200);
        f.Close();
    }

    [Fact]
    public void FlipReloadsThePropertyBar()
    {
        XFloorPlan f = Ui.NewForm();
        Shape s = PlaceStair(f, "Straight Stair", "10 steps", 200, 100);
        Ui.MenuItem(RightClickShape(f, 218, 140), "Flip").PerformClick();
        Assert.Equal(Ui.Call(f, "sizeToString", s.x0), Ui.Get<TextBox>(f, "pbt_startx").Text);
        Assert.Equal("90.00", Ui.Get<TextBox>(f, "pbt_angle").Text);
        Assert.Null(Ui.Modal(() => Ui.Get<Button>(f, "pb_apply").PerformClick()));
        Assert.Equal(Math.PI / 2, s.angle, 6);
        f.Close();
    }

    [Fact]
    public void TurningMatchesADirectionJustBelowLevel()
    {
        XFloorPlan f = Ui.NewForm();
        Shape s = PlaceStair(f, "Straight Stair", "10 steps", 450, 100);
        Ui.SelectTool(f);
        Ui.Click(f, s.points[8].X, s.points[8].Y);
        Ui.Move(f, 450, 100);
        Ui.Click(f, 450, 100);
        // 510,101 from 450,100 is about one degree below level, and the angle snaps to 0.
        Ui.Move(f, 510, 101);             // turned to 1 degree below level
        Ui.Click(f, 510, 101);
        Assert.Equal(0, s.angle);
        f.Close();
    }

    [Theory]
    [InlineData(150, 300, 305, 245)]
    [InlineData(305, 245, 150, 300)]
    public void CornerGlueMatchesADirectionJustBelowLevel(double x1, double y1, double x2, double y2)
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 100, 300, 400, 300);
        Ui.DrawWall(f, 350, 200, 260, 290);   // at 225 degrees, so no side runs at 360
        Shape s = PickRigid(f, PlaceStair(f, "Straight Stair", "10 steps", 30, 30), 0);
        Ui.Click(f, x1, y1);              // the two walls, in either order
        Ui.Click(f, x2, y2);
        Ui.Move(f, 257, 297);             // where the first wall's upper face meets the second
        Ui.Click(f, 257, 297);
        Ui.Move(f, 297, 298);             // along the first wall, just below level
        Ui.Click(f, 297, 298);
        // The stair's start sits at the corner picked and its angle runs along the first wall,
        // whichever wall was clicked first.
        Assert.Equal(new[] { 257.24, 297, 0 }, new[] { Math.Round(s.x0, 2), s.y0, s.angle });
        f.Close();
    }

    [Fact]
    public void ASpiralsStartHandleDraggedBelowItsTurnKeepsAnAngleWithinOneTurn()
    {
        XFloorPlan f = Ui.NewForm();
        CurvedStair s = (CurvedStair)PlaceStair(f, "Spiral Stair", "4'0\"", 200, 200, "270");
        Ui.SelectTool(f);
        Ui.Click(f, s.cx + 36, s.cy);     // on the treads
        PointD p = s.points[10];
        Ui.Move(f, p.X, p.Y);
        Ui.Click(f, p.X, p.Y);
        Ui.Move(f, s.cx + 30, s.cy - 30); // 45 degrees on the page, 3/4 of a half turn on the stair
        Ui.Click(f, s.cx + 30, s.cy - 30);
        Assert.Equal(3 * Math.PI / 4, s.angle0, 6);
        // Only the start angle moves; angle1 stays at π.
        Assert.Equal(Math.PI, s.angle1);
        f.Close();
    }

    [Theory]
    [InlineData(4, 595, 5)]
    [InlineData(5, 5, 5)]
    [InlineData(6, 595, 5)]
    [InlineData(7, 2, 2)]
    public void ASideHandleMovedWhereItsCrossingIsNegativeLeavesTheDrag(int point, double x, double y)
    {
        XFloorPlan f = Ui.NewForm();
        // A stair turned to 160 degrees, so its sides run at a slant and can meet the page edge.
        Shape s = PlaceStair(f, "Straight Stair", "10 steps", 100, 100, "160");
        Ui.SelectTool(f);
        Ui.Click(f, s.points[8].X, s.points[8].Y);
        PointD p = s.points[point];
        Ui.Move(f, p.X, p.Y);
        Ui.Click(f, p.X, p.Y);
        Ui.Move(f, p.X, p.Y);
        Ui.Move(f, x, y);                 // a side's line meets the page edge before this point
        Ui.Click(f, x, y);
        Assert.InRange(s.length, 79.0, 81.0);  // the size of the last move that had a crossing
        Assert.InRange(s.width, 35.0, 37.0);
        f.Close();
    }
}
