/*
 * These xUnit tests drive a live XFloorPlan form to check its sheets, which are separate plans
 * that a user can insert, rename, reorder, delete and switch between, and to check that saving and
 * opening a file restores them. Small helpers press the sheet toolbar buttons, fill the name
 * dialog, switch sheets through the sheet combo box and read private fields through Ui. Each test
 * builds its own form and closes it at the end. Round-trip tests write to a unique temporary file,
 * read it back with XmlDocument or one of the two loaders, and delete it.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

public class SheetFileTests
{
    /// <summary>
    /// Buttons are taken by their position among the toolbar panel's Button controls, so the order
    /// listed below must match the order in which the form adds them.
    /// </summary>
    static Button ToolbarButton(XFloorPlan f, int index)
    {
        // select, selection, Insert, Rename, left, right, delete
        return Ui.Get<Panel>(f, "toolbar").Controls.OfType<Button>().ElementAt(index);
    }

    // Fills the Insert (2) or Rename (3) dialog and presses its button; returns the caption of a
    // refusal message, or null.
    static string SheetDialog(XFloorPlan f, int button, string name)
    {
        // Pressing the toolbar button only opens the dialog; the dialog is then found by its
        // caption, which depends on which of the two buttons was pressed.
        ToolbarButton(f, button).PerformClick();
        Form d = Ui.OpenForm(button == 2 ? "New sheet" : "Rename sheet");
        d.Controls.OfType<TextBox>().First().Text = name;
        // Ui.Modal watches for any new modal form while the dialog's first button is pressed, so a
        // refusal message box is caught and closed, and its caption is returned.
        string caption = Ui.Modal(() => d.Controls.OfType<Button>().First().PerformClick());
        // After a refusal the name dialog is still open, and it is closed here so that the next
        // call finds a fresh dialog by caption.
        if (caption != null) d.Close();
        return caption;
    }

    static void SwitchTo(XFloorPlan f, int index)
    {
        ComboBox box = Ui.Get<ComboBox>(f, "sheetbox");
        // The combo box is focused, and the test stops at once if it is not, before the index
        // changes, so the switch happens as it would when a user picks from the box.
        box.Focus();
        Application.DoEvents();
        Assert.True(box.Focused);
        box.SelectedIndex = index;
    }

    static string[] Names(XFloorPlan f)
    {
        // Reads the form's own sheets array, so the order checked here is the stored order and not
        // only the combo box's items.
        return Ui.Get<Sheet[]>(f, "sheets").Select(s => s.name).ToArray();
    }

    static ArrayList Walls(XFloorPlan f) { return Ui.Get<ArrayList>(f, "walls"); }

    [Fact]
    public void InsertedSheetCopiesThePlanAndEachSheetKeepsItsWalls()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 100, 100, 300, 100);
        // A null caption means the name was accepted with no message shown.
        Assert.Null(SheetDialog(f, 2, "Second"));
        Assert.Equal(new[] { "Floor 1", "Second" }, Names(f));
        Assert.Equal("Second", Ui.Get<Sheet>(f, "cursheet").name);
        // The new sheet starts with a copy of the current plan: the one wall drawn on Floor 1,
        // ending at x 300.
        Assert.Equal(300, ((Wall)Assert.Single(Walls(f))).x1);
        Ui.DrawWall(f, 100, 200, 300, 200);
        // The second wall was drawn on Second only, so Floor 1 still has one wall and Second has
        // two.
        SwitchTo(f, 0);
        Assert.Single(Walls(f));
        SwitchTo(f, 1);
        Assert.Equal(2, Walls(f).Count);
        f.Close();
    }

    [Fact]
    public void EmptyDuplicateAndNonAlphanumericSheetNamesAreRefused()
    {
        XFloorPlan f = Ui.NewForm();
        // An empty name is checked only for some refusal caption, while the duplicate and the name
        // with an ampersand must give "Error".
        Assert.NotNull(SheetDialog(f, 2, ""));
        Assert.Equal("Error", SheetDialog(f, 2, "Floor 1"));
        Assert.Equal("Error", SheetDialog(f, 2, "Bed & Bath"));
        Assert.Equal(new[] { "Floor 1" }, Names(f));
        // Refused names must not leave an entry in the combo box either.
        Assert.Equal(1, Ui.Get<ComboBox>(f, "sheetbox").Items.Count);
        Assert.Null(SheetDialog(f, 2, "Second"));
        // Renaming the current sheet, Second, to the other sheet's name is refused like an insert
        // would be.
        Assert.Equal("Error", SheetDialog(f, 3, "Floor 1"));
        Assert.Equal("Error", SheetDialog(f, 3, "Bed & Bath"));
        Assert.Equal(new[] { "Floor 1", "Second" }, Names(f));
        f.Close();
    }

    [Fact]
    public void TheSelectionAfterASheetSwitchIsTheSheetsOwnItem()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 100, 100, 300, 100);
        Ui.SelectTool(f);
        // Selects the wall before the insert, so the selection fields refer to Floor 1's wall when
        // the sheets are copied.
        Ui.Click(f, 200, 100);
        SheetDialog(f, 2, "Second");
        SwitchTo(f, 0);
        Wall w = Ui.Get<Wall>(f, "wall");
        // After switching back, the selected wall must be the same object as the entry in Floor
        // 1's wall list and not a copy made for the other sheet.
        Assert.Same(Walls(f)[0], w);
        Assert.Equal(new[] { 100.0, 100, 300, 100 }, new[] { w.x0, w.y0, w.x1, w.y1 });
        // Plan units are inches here: a start x of 100 reads as 8'4", that is 8 × 12 + 4.
        Assert.Equal("8'4\"", Ui.Get<TextBox>(f, "pbt_startx").Text.Trim());

        Window win = WindowTests.Place(f, w, "Single Pane Window", "2'", 150, 100);
        Ui.SelectTool(f);
        Ui.Click(f, 150, 100);
        SwitchTo(f, 1);
        SwitchTo(f, 0);
        // The selected window must be the window object held by the wall in the sheet's own list.
        Assert.Same(((Wall)Walls(f)[0]).windows[0], Ui.Get<Window>(f, "window"));

        Shape s = ShapeTests.PlaceStair(f, "Straight Stair", "10 steps", 400, 100);
        SwitchTo(f, 1);
        SwitchTo(f, 0);
        Assert.Same(Ui.Get<ArrayList>(f, "shapes")[0], Ui.Get<Shape>(f, "shape"));
        Ui.SelectTool(f);
        // Deleting the reselected wall empties the live list, which shows that the selection acts
        // on that sheet's own items.
        Ui.Click(f, 200, 100);
        Ui.Key(f, Keys.Delete);
        Assert.Empty(Walls(f));
        f.Close();
    }

    [Fact]
    public void RenameDeleteAndReorderSheets()
    {
        XFloorPlan f = Ui.NewForm();
        // Deleting the only sheet is refused with an "Error" message.
        Assert.Equal("Error", Ui.Modal(() => ToolbarButton(f, 6).PerformClick()));
        Ui.DrawWall(f, 100, 100, 300, 100);
        SheetDialog(f, 2, "Second");
        Ui.DrawWall(f, 100, 200, 300, 200);
        // The rename applies to the current sheet, Second, which the insert above made current.
        Assert.Null(SheetDialog(f, 3, "Upper"));
        Assert.Equal(new[] { "Floor 1", "Upper" }, Names(f));
        ComboBox box = Ui.Get<ComboBox>(f, "sheetbox");
        Assert.Equal("Upper", box.SelectedItem);

        // Button 4 moves the current sheet one place to the left, and the check after it shows the
        // combo box items reordered in step.
        ToolbarButton(f, 4).PerformClick();
        Assert.Equal(new[] { "Upper", "Floor 1" }, Names(f));
        Assert.Equal(new object[] { "Upper", "Floor 1" }, box.Items.Cast<object>().ToArray());
        ToolbarButton(f, 5).PerformClick();
        Assert.Equal(new[] { "Floor 1", "Upper" }, Names(f));

        SwitchTo(f, 0);
        // Deletes Floor 1, the sheet just switched to; Upper becomes current both in the field and
        // in the combo box.
        ToolbarButton(f, 6).PerformClick();
        Assert.Equal(new[] { "Upper" }, Names(f));
        Assert.Equal("Upper", Ui.Get<Sheet>(f, "cursheet").name);
        Assert.Equal("Upper", box.SelectedItem);
        // Upper holds the copied first wall and the one drawn after the insert, so two walls
        // remain.
        Assert.Equal(2, Walls(f).Count);
        f.Close();
    }

    internal static string TempFile()
    {
        // A new GUID per call gives each test its own file, so tests do not read each other's
        // output.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xfp");
    }

    [Fact]
    public void NewThenSaveWritesWhatWasDrawnAfterNew()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.DrawWall(f, 100, 100, 300, 100);
        // File, New must clear the plan left from before, so only the wall drawn after it is
        // saved.
        Ui.MainMenu(f, "File", "New").PerformClick();
        Assert.Empty(Walls(f));
        Ui.DrawWall(f, 50, 200, 250, 200);
        string path = TempFile();
        Ui.Call(f, "saveFile", path);
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        // The XPath expects one root XFloorPlan holding sheet elements named by attribute, with
        // wall elements whose coordinates are attributes.
        XmlNodeList walls = doc.SelectNodes("/XFloorPlan/sheet[@name='Floor 1']/wall");
        Assert.Equal(1, doc.SelectNodes("/XFloorPlan/sheet").Count);
        Assert.Equal(1, walls.Count);
        Assert.Equal("50", ((XmlElement)walls[0]).GetAttribute("x0"));
        File.Delete(path);
        f.Close();
    }

    /// <summary>
    /// Flattens a sheet to text so that two sheets can be compared as strings: each wall's index,
    /// ends, width, glue at each end (-1 when not glued) and its windows, then each shape's type,
    /// position, size and angle. Coordinates and angles keep at most three decimals, so tiny
    /// floating-point differences after a reload do not count.
    /// </summary>
    static string Describe(Sheet s)
    {
        return s.name + ": " + string.Join("; ", s.walls.Cast<Wall>().Select(w =>
            string.Format("wall {0} {1:0.###},{2:0.###} {3:0.###},{4:0.###} w{5} glue {6}/{7} {8}/{9} windows {10}", w.index,
                w.x0, w.y0, w.x1, w.y1, w.width, w.gluewall0 == null ? -1 : w.gluewall0.index, w.gluemode0,
                w.gluewall1 == null ? -1 : w.gluewall1.index, w.gluemode1,
                string.Join(",", w.windows.Cast<Window>().Select(x => x.type + "/" + x.doortype + "@" + x.X + "x" + x.Width)))))
            + " | " + string.Join("; ", s.shapes.Cast<Shape>().Select(x =>
                string.Format("{0} {1},{2} {3}x{4} {5:0.###}", x.type, x.x0, x.y0, x.length, x.width, x.angle)));
    }

    [Theory]
    [InlineData("loadFile")]
    [InlineData("loadFileStreaming")]             // the streaming loader
    public void SaveThenOpenGivesBackSheetsWallsGlueWindowsAndShapes(string loader)
    {
        // The first sheet gets a glued corner, a door on its first wall and a stair; the second
        // sheet is a copy of it with one more wall.
        XFloorPlan f = Ui.NewForm();
        Wall a = Ui.DrawCorner(f)[0];
        WindowTests.Place(f, a, "Single Door", "3'0\"", 160, 100);
        ShapeTests.PlaceStair(f, "Straight Stair", "10 steps", 400, 50);
        SheetDialog(f, 2, "Second");
        Ui.DrawWall(f, 100, 300, 300, 300);
        string path = TempFile();
        Ui.Call(f, "saveFile", path);
        // The expected text is taken from the live form after saving, so the test checks the round
        // trip and not a fixed layout.
        string[] saved = Ui.Get<Sheet[]>(f, "sheets").Select(Describe).ToArray();
        f.Close();

        XFloorPlan g = Ui.NewForm();
        Ui.Call(g, loader, path);
        // The current sheet is passed to uploadSheet before the sheets array is described, so both
        // sides are compared from that array.
        Ui.Call(g, "uploadSheet", Ui.Get<Sheet>(g, "cursheet"));
        Assert.Equal(saved, Ui.Get<Sheet[]>(g, "sheets").Select(Describe).ToArray());
        // Pins the expected content: wall A has a free start and its end glued in mode 1 to the
        // captured wall index, its door sits at X 60 (clicked at 160 on a wall starting at 100)
        // with width 36 (3'0"), and the wall with that same captured index runs 300,100 to
        // 300,250, 6 wide, with its start glued in mode 2.
        Assert.Matches(@"glue -1/0 (\d+)/1 windows 3/4@60x36; wall \1 300,100 300,250 w6 glue \d+/2 ", saved[0]);
        File.Delete(path);
        g.Close();
    }

    [Fact]
    public void ASheetNameWithAnAmpersandIsSavedSoThatItOpensAgain()
    {
        string path = TempFile();
        // The file is written by hand because the sheet dialog refuses an ampersand; the name is
        // escaped as &amp; in the XML.
        File.WriteAllText(path, "<XFloorPlan version=\"1\" width=\"600\" height=\"360\">\n<sheet name=\"Bed &amp; Bath\">\n</sheet>\n</XFloorPlan>\n");
        XFloorPlan f = Ui.NewForm();
        Ui.Call(f, "loadFile", path);
        Ui.Call(f, "saveFile", path);
        f.Close();
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        // XmlDocument unescapes the attribute, so getting "Bed & Bath" back shows the saved file
        // is well-formed and escaped.
        Assert.Equal("Bed & Bath", ((XmlElement)doc.SelectSingleNode("/XFloorPlan/sheet")).GetAttribute("name"));
        File.Delete(path);
    }

    // Bends a selected wall by dragging its middle handle 30 units off the wall.
    static Wall CurvedWall(XFloorPlan f)
    {
        // The wall is horizontal, so its middle handle is at 200,100; the handle is clicked there,
        // moved up to y 70 and dropped.
        Wall w = Ui.DrawWall(f, 100, 100, 300, 100);
        Ui.SelectTool(f);
        Ui.Click(f, 200, 100);
        Ui.Move(f, 200, 100);
        Ui.Click(f, 200, 100);
        Ui.Move(f, 200, 70);
        Ui.Click(f, 200, 70);
        Assert.True(w.curved);
        return w;
    }

    static string Outline(Wall w)
    {
        // Rounding each outline point to three decimals lets outlines recomputed after a copy,
        // switch or load be compared as text.
        return string.Join(" ", w.bounds.Select(p => Math.Round(p.X, 3) + "," + Math.Round(p.Y, 3)));
    }

    [Theory]
    [InlineData("loadFile")]
    [InlineData("loadFileStreaming")]
    public void CurvedWallKeepsItsShapeAcrossASheetSwitchAndSaveAndOpen(string loader)
    {
        XFloorPlan f = Ui.NewForm();
        string outline = Outline(CurvedWall(f));
        SheetDialog(f, 2, "Second");
        // The wall copied into the new sheet must keep the curve, not only the original wall.
        Assert.Equal(outline, Outline((Wall)Walls(f)[0]));
        SwitchTo(f, 0);
        Assert.Equal(outline, Outline((Wall)Walls(f)[0]));
        string path = TempFile();
        Ui.Call(f, "saveFile", path);
        f.Close();

        XFloorPlan g = Ui.NewForm();
        Ui.Call(g, loader, path);
        Assert.Equal(outline, Outline((Wall)Walls(g)[0]));
        // The second sheet, a copy made while the wall was curved, must also come back curved from
        // the file.
        SwitchTo(g, 1);
        Assert.Equal(outline, Outline((Wall)Walls(g)[0]));
        File.Delete(path);
        g.Close();
    }

    [Theory]
    [InlineData("loadFile")]
    [InlineData("loadFileStreaming")]
    public void StairsWithNoRailsKeepThemAcrossSaveAndOpen(string loader)
    {
        XFloorPlan f = Ui.NewForm();
        foreach (string item in new[] { "Straight Stair", "Spiral Stair" })
        {
            // Each stair type is placed with its own size item and position, so the two do not
            // overlap: the spiral stair by a 4'0" size at x 300, the straight stair by 10 steps at
            // x 100.
            ShapeTests.PlaceStair(f, item, item == "Spiral Stair" ? "4'0\"" : "10 steps", item == "Spiral Stair" ? 300 : 100, 100);
            Ui.Get<ComboBox>(f, "pb_box").SelectedItem = "No Rails";
            // Applying the properties must raise no message box.
            Assert.Null(Ui.Modal(() => Ui.Get<Button>(f, "pb_apply").PerformClick()));
        }
        string path = TempFile();
        Ui.Call(f, "saveFile", path);
        f.Close();

        XFloorPlan g = Ui.NewForm();
        Ui.Call(g, loader, path);
        // Shapes are either Stair or CurvedStair here, and both must load with rails off.
        Assert.Equal(new[] { false, false }, Ui.Get<ArrayList>(g, "shapes").Cast<Shape>().Select(x => x is Stair ? ((Stair)x).rails : ((CurvedStair)x).rails));
        File.Delete(path);
        g.Close();
    }
}
