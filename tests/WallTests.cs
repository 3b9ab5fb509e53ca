using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class WallTests
{
    static bool Gray(Color c) { return c.R == 128 && c.G == 128 && c.B == 128; }
    static bool White(Color c) { return c.R == 255 && c.G == 255 && c.B == 255; }

    [Fact]
    public void TwoClicksDrawOneSheetrockWall()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 300, 150);
        Assert.Single(Ui.Get<System.Collections.ArrayList>(f, "walls"));
        Assert.Equal(new[] { 100.0, 100, 300, 150 }, new[] { w.x0, w.y0, w.x1, w.y1 });
        Assert.Equal(Math.Sqrt(200 * 200 + 50 * 50), w.length, 6);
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
        Assert.Equal(Math.Min(panel.Width / 600.0, panel.Height / 360.0), zoom, 6);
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
        Assert.Equal(new[] { 110.0, 310 }, new[] { w.x0, w.x1 });

        Ui.Move(f, 310, 100);
        Ui.Click(f, 310, 100);
        Ui.Move(f, 330, 150);
        Ui.Click(f, 330, 150);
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
        Assert.Same(a, b.gluewall0);
        Assert.Equal(new[] { 300.0, 100 }, new[] { b.x0, b.y0 });

        Wall c = Ui.DrawWall(f, 450, 50, 450, 200);
        Assert.Null(c.gluewall0);
        Assert.Null(c.gluewall1);
        Assert.Equal(new[] { 450.0, 50 }, new[] { c.x0, c.y0 });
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
        Ui.Click(f, 350, 220);
        Ui.Move(f, x, y);
        Ui.Click(f, x, y);
        Ui.Call(f, "recompute");
    }

    [Fact]
    public void EndDraggedOntoAnotherWallsStartMeetsIt()
    {
        XFloorPlan f = Ui.NewForm();
        Wall a = Ui.DrawWall(f, 100, 100, 300, 100);
        Wall d = Ui.DrawWall(f, 350, 150, 350, 300);
        DragEndOnto(f, 350, 150);
        Assert.Equal(new[] { 350.0, 150, 350, 150 }, new[] { a.x1, a.y1, d.x0, d.y0 });
        Assert.Equal(150, d.length, 6);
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
        Assert.Equal(180, d.length, 6);
        Assert.Same(d, a.gluewall1);
        Assert.Equal(1, a.gluemode1);
        Assert.Same(a, d.gluewall0);
        Assert.Equal(2, d.gluemode0);
        Assert.Equal(0, a.gluemode0);
        f.Close();
    }
}
