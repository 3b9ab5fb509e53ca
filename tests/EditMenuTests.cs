/*
 * xUnit tests that drive a real XFloorPlan through the Ui helpers: clicking, opening menus and
 * reading private fields by name. They cover cut, copy and paste of stairs and walls, the disabled
 * paste items when nothing is copied, how deleting a wall releases the wall glued to it, and which
 * item Cut acts on after the selection changes. Each test builds a new form and closes it at the
 * end.
 */
using System.Collections;
using System.Windows.Forms;
using Xunit;

public class EditMenuTests
{
    [Fact]
    public void CutStairIsGivenBackByPaste()
    {
        XFloorPlan f = Ui.NewForm();
        Shape s = ShapeTests.PlaceStair(f, "Straight Stair", "10 steps", 200, 100);
        Ui.SelectTool(f);
        // This point lies inside the footprint of the stair placed at 200,100, so the select tool
        // picks it.
        Ui.Click(f, 218, 140);
        Ui.MainMenu(f, "Edit", "Cut").PerformClick();
        ArrayList shapes = Ui.Get<ArrayList>(f, "shapes");
        Assert.Empty(shapes);
        Ui.MainMenu(f, "Edit", "Paste").PerformClick();
        // The same shapes list fetched earlier is checked again, so paste must add to that list
        // rather than replace it.
        Stair back = Assert.IsType<Stair>(Assert.Single(shapes));
        Assert.Equal(new[] { s.length, s.width, s.angle }, new[] { back.length, back.width, back.angle });
        f.Close();
    }

    [Fact]
    public void CopiedWallIsPastedFromEmptySpace()
    {
        XFloorPlan f = Ui.NewForm();
        Wall w = Ui.DrawWall(f, 100, 100, 300, 200);
        Ui.SelectTool(f);
        Ui.Click(f, 200, 150);
        Ui.MainMenu(f, "Edit", "Copy").PerformClick();
        // A right click on empty space opens the context menu that holds "Paste Wall".
        Ui.Click(f, 450, 300, MouseButtons.Right);
        ToolStripMenuItem paste = Ui.MenuItem(Ui.LastMenu(), "Paste Wall");
        Assert.True(paste.Enabled);
        paste.PerformClick();
        ArrayList walls = Ui.Get<ArrayList>(f, "walls");
        Wall copy = (Wall)walls[1];
        Assert.Equal(2, walls.Count);
        Assert.Equal(w.length, copy.length, 6);
        Assert.Equal(w.angle, copy.angle, 6);

        Ui.Call(f, "showPasteMenu", 400, 300);    // the picked-point paste menu, at zoom 2
        Ui.MenuItem(Ui.LastMenu(), "Paste wall").PerformClick();
        Wall second = Ui.Get<Wall>(f, "wall");
        // The point picked at zoom 2 is halved, so 400,300 on screen becomes a wall starting at
        // 200,150.
        Assert.Equal(new[] { 200.0, 150 }, new[] { second.x0, second.y0 });
        f.Close();
    }

    [Fact]
    public void PasteShapeIsDisabledWithNothingCopied()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.SelectTool(f);
        Ui.Click(f, 450, 300, MouseButtons.Right);
        Assert.False(Ui.MenuItem(Ui.LastMenu(), "Paste Shape").Enabled);
        ToolStripMenuItem edit = Ui.MainMenu(f, "Edit");
        // The drop-down is opened so the menu's opening handler runs and sets the paste items
        // before they are checked.
        edit.ShowDropDown();
        Assert.False(Ui.MainMenu(f, "Edit", "Paste...", "Shape").Enabled);
        Assert.False(Ui.MainMenu(f, "Edit", "Paste...", "Wall").Enabled);
        edit.HideDropDown();
        f.Close();
    }

    [Fact]
    public void EditDeleteOfAGluedWallUngluesItsNeighbour()
    {
        XFloorPlan f = Ui.NewForm();
        Wall[] corner = Ui.DrawCorner(f);
        Wall a = corner[0], b = corner[1];
        // DrawCorner leaves b's start glued to a; deleting a must clear that link as well as
        // removing a from walls.
        Assert.Same(a, b.gluewall0);
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Ui.MainMenu(f, "Edit", "Delete").PerformClick();
        Assert.Null(b.gluewall0);
        Assert.Equal(new object[] { b }, Ui.Get<ArrayList>(f, "walls").ToArray());
        f.Close();
    }

    [Fact]
    public void EditCutAfterAWallIsClickedCutsThatWallNotTheWindowSelectedBefore()
    {
        XFloorPlan f = Ui.NewForm();
        Wall a = Ui.DrawWall(f, 100, 100, 400, 100);
        Wall d = Ui.DrawWall(f, 100, 250, 400, 250);
        Window win = WindowTests.Place(f, a, "Double Pane Window", "3'", 200, 100);
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Assert.Same(win, Ui.Get<Window>(f, "window"));
        // Clicking the second wall replaces the window selection, so Cut removes wall d, and a
        // keeps its window.
        Ui.Click(f, 300, 250);
        Ui.MainMenu(f, "Edit", "Cut").PerformClick();
        Assert.Equal(new object[] { a }, Ui.Get<ArrayList>(f, "walls").ToArray());
        Assert.Equal(new object[] { win }, a.windows.ToArray());
        f.Close();
    }
}
