/*
 * These tests check how the form starts: the tool images and snap options without a settings file,
 * options menu toggles kept in settings.dat next to the program, the page border drawn at start,
 * and the status bar's position shown in feet and inches. The settings file is deleted before a
 * test, or right after the new form has read it, so one test's saved options do not reach another.
 */
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    /// <summary>
    /// The settings file sits in the program's startup folder, not in the temporary or user folder.
    /// </summary>
    static string SettingsFile { get { return Path.Combine(Application.StartupPath, "settings.dat"); } }

    [Fact]
    public void StartsWithIconsAndAllSnappingOnWithoutSettings()
    {
        File.Delete(SettingsFile);
        XFloorPlan f = Ui.NewForm();
        Assert.NotNull(Ui.Get<Image>(f, "img_select"));
        Assert.NotNull(Ui.Get<Image>(f, "img_right"));
        Assert.True(Ui.Get<bool>(f, "is_anglesnap"));
        Assert.True(Ui.Get<bool>(f, "is_wallsnap"));
        Assert.True(Ui.Get<bool>(f, "is_walllength"));
        f.Close();
        // With no option changed, closing the form must not create a settings file.
        Assert.False(File.Exists(SettingsFile));
    }

    [Fact]
    public void OptionsFlipTheirSettingAndAreKeptInSettingsDat()
    {
        File.Delete(SettingsFile);
        XFloorPlan f = Ui.NewForm();
        Ui.MainMenu(f, "Options", "Snap to angles").PerformClick();
        Ui.MainMenu(f, "Options", "Snap to walls").PerformClick();
        Ui.MainMenu(f, "Options", "Display wall length").PerformClick();
        Assert.False(Ui.Get<bool>(f, "is_anglesnap"));
        Assert.False(Ui.Get<bool>(f, "is_wallsnap"));
        Assert.False(Ui.Get<bool>(f, "is_walllength"));
        // Snap to walls is turned back on, so the reopened form must show a mix of on and off and
        // not just the defaults flipped.
        Ui.MainMenu(f, "Options", "Snap to walls").PerformClick();
        f.Close();

        XFloorPlan g = Ui.NewForm();
        // The file is deleted after the new form has read it, so later tests start from defaults
        // again.
        File.Delete(SettingsFile);
        Assert.False(Ui.Get<bool>(g, "is_anglesnap"));
        Assert.True(Ui.Get<bool>(g, "is_wallsnap"));
        Assert.False(Ui.Get<bool>(g, "is_walllength"));
        Assert.False(Ui.MainMenu(g, "Options", "Snap to angles").Checked);
        g.Close();
    }

    [Fact]
    public void ThePageIsDrawnWithItsBorderAtStart()
    {
        XFloorPlan f = Ui.NewForm();
        // Plan point 0,0 is on the page's black border, while 100,100 is inside the white page.
        Assert.Equal(Color.Black.ToArgb(), Ui.Pixel(f, 0, 0).ToArgb());
        Assert.Equal(Color.White.ToArgb(), Ui.Pixel(f, 100, 100).ToArgb());
        f.Close();
    }

    [Fact]
    public void MouseMoveShowsThePositionInFeetAndInches()
    {
        XFloorPlan f = Ui.NewForm();
        Ui.Move(f, 50, 25);
        // Plan units are inches: 50 reads as 4'2" and 25 as 2'1".
        Assert.Equal("( 4'2\" , 2'1\"  )", Ui.Get<StatusBarPanel>(f, "sbp_position").Text);
        f.Close();
    }
}
