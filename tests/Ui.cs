using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the real form: its private members by reflection, its controls through their own
/// events, and modal dialogs from a timer.
/// </summary>
static class Ui
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static XFloorPlan NewForm()
    {
        XFloorPlan f = new XFloorPlan();
        f.Show();
        f.Size = new Size(1200, 800);
        Application.DoEvents();
        return f;
    }

    public static T Get<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, All).GetValue(o);
    }

    public static void Set(object o, string name, object value)
    {
        o.GetType().GetField(name, All).SetValue(o, value);
    }

    public static object Call(object o, string name, params object[] args)
    {
        MethodInfo m = o.GetType().GetMethods(All).First(x => x.Name == name && x.GetParameters().Length == args.Length
            && x.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(b => b));
        return m.Invoke(o, args);
    }

    public static void Raise(Control c, string on, EventArgs e)
    {
        typeof(Control).GetMethod(on, All).Invoke(c, new object[] { e });
    }

    // A click at plan position (x, y), in plan units, through the picture box's own mouse handler.
    public static void Click(XFloorPlan f, double x, double y, MouseButtons b = MouseButtons.Left)
    {
        double z = Get<double>(f, "zoom");
        Raise(Get<PictureBox>(f, "planbox"), "OnMouseDown", new MouseEventArgs(b, 1, (int)Math.Round(x * z), (int)Math.Round(y * z), 0));
    }

    public static void Move(XFloorPlan f, double x, double y)
    {
        double z = Get<double>(f, "zoom");
        Raise(Get<PictureBox>(f, "planbox"), "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)Math.Round(x * z), (int)Math.Round(y * z), 0));
    }

    public static void Key(XFloorPlan f, Keys k)
    {
        Raise(Get<PictureBox>(f, "planbox"), "OnKeyDown", new KeyEventArgs(k));
    }

    // Picks a tool panel item the way a user does: the group, then the item, then an entry of the
    // pop-up it opens (when given).
    public static void Tool(XFloorPlan f, string group, string item, string popup = null)
    {
        Get<ListBox>(f, "tp_groups").SelectedItem = group;
        Get<ListBox>(f, "tp_items").SelectedIndex = -1;
        Get<ListBox>(f, "tp_items").SelectedItem = item;
        if (popup != null) MenuItem(LastMenu(), popup).PerformClick();
    }

    public static void SelectTool(XFloorPlan f)
    {
        ((Button)Get<Panel>(f, "toolbar").Controls[0]).PerformClick();
    }

    // The newest context menu shown, found through Mono's list of tool strips.
    public static ContextMenuStrip LastMenu()
    {
        IList list = (IList)typeof(ToolStripManager).GetField("toolstrips", All).GetValue(null);
        return list.Cast<WeakReference>().Select(w => w.Target).OfType<ContextMenuStrip>().Last(m => m.Visible);
    }

    public static ToolStripMenuItem MenuItem(ToolStrip strip, string text)
    {
        return strip.Items.OfType<ToolStripMenuItem>().First(i => i.Text.Trim() == text);
    }

    public static ToolStripMenuItem MainMenu(XFloorPlan f, string menu, params string[] path)
    {
        ToolStripMenuItem item = MenuItem(f.MainMenuStrip, menu);
        foreach (string p in path) item = item.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == p);
        return item;
    }

    // Runs open (which shows a modal dialog) and hands the dialog to handle, from a timer.
    // Returns the caption of the dialog, or null when none was shown.
    public static string Modal(Action open, Action<Form> handle = null)
    {
        string caption = null;
        Form[] before = Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToArray();
        Timer t = new Timer { Interval = 30 };
        t.Tick += (s, e) => {
            Form d = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && !before.Contains(x));
            if (d == null) return;
            t.Stop();
            caption = d.Text;
            if (handle != null) handle(d); else d.Close();
        };
        t.Start();
        open();
        t.Stop();
        return caption;
    }

    public static Form OpenForm(string text)
    {
        return Application.OpenForms.Cast<Form>().Last(x => x.Text == text);
    }

    public static Color Pixel(XFloorPlan f, double x, double y)
    {
        double z = Get<double>(f, "zoom");
        return ((Bitmap)Get<PictureBox>(f, "planbox").Image).GetPixel((int)Math.Round(x * z), (int)Math.Round(y * z));
    }

    public static Wall DrawWall(XFloorPlan f, double x0, double y0, double x1, double y1, string width = "6\"")
    {
        Tool(f, "Walls", "Sheetrock", width);
        Click(f, x0, y0);
        Click(f, x1, y1);
        return Get<Wall>(f, "wall");
    }

    // Draws wall A, then wall B starting on A's end (snapped), so the two are glued at that corner.
    public static Wall[] DrawCorner(XFloorPlan f)
    {
        Wall a = DrawWall(f, 100, 100, 300, 100);
        Click(f, 200, 100);               // picks A as the wall to snap to
        Move(f, 300, 100);
        Click(f, 300, 100);
        Move(f, 300, 250);
        Click(f, 300, 250);
        return new[] { a, Get<Wall>(f, "wall") };
    }
}
