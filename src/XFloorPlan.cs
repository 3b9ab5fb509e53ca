/*
 * Runs a Windows Forms floor-plan editor: the constructor builds the form, a scrollable picture
 * box for the plan and a status bar, then stores the empty starting state in the first sheet. The
 * fields hold the editing state of the floor being edited, and downloadSheet and uploadSheet
 * deep-copy that state from and to a Sheet, using copyWalls to link each glued wall to the copy
 * with the same index. Snap settings are read from settings.dat at startup and written on close
 * only when they changed. Key presses move, resize, rotate or delete the selected window, wall or
 * shape, then recalculate it and call redrawer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Text;
using System.Diagnostics;
using System.Drawing.Text;

public partial class XFloorPlan : Form
{
    private ToolTip tooltip;
    /// <summary>
    /// Code numbers for the kinds of item that can be copied; copymode starts at 0, which matches
    /// none of them.
    /// </summary>
    private int CopyShape = 1;
    private int CopyWall = 2;
    private int CopyWindow = 3;
    private int CopyGroup = 4;
    
    // images
    private Image img_new;
    private Image img_open;
    private Image img_close;
    private Image img_save;
    private Image img_saveas;
    private Image img_print;
    private Image img_undo;
    private Image img_redo;
    private Image img_cut;
    private Image img_copy;
    private Image img_paste;
    private Image img_delete;
    private Image img_help;
    private Image img_info;
    private Image img_exit;
    private Image img_selection;
    private Image img_select;
    private Image img_right;
    private Image img_left;
    
    // environment
    private Panel propbar;
    private Panel toolpanel;
    private Panel toolbar;
    
    private Label pbl_name;
    private Label pbl_startx;
    private Label pbl_starty;
    private Label pbl_length;
    private Label pbl_endx;
    private Label pbl_endy;
    private Label pbl_angle;
    private Label pbl_width;
    private Label pbl_glue;
    
    private TextBox pbt_startx;
    private TextBox pbt_starty;
    private TextBox pbt_length;
    private TextBox pbt_endx;
    private TextBox pbt_endy;
    private TextBox pbt_angle;
    private TextBox pbt_width;
    
    private ComboBox pb_box;
    private Button pb_apply;
    
    private Label tpl_zoom;
    
    private ComboBox tp_zoombox;
    private ListBox tp_groups;
    private ListBox tp_items;

    private StatusBar statusbar;
    private StatusBarPanel sbp_hint;
    private StatusBarPanel sbp_position;
    private StatusBarPanel sbp_info;
    
    // plan panel
    private Panel planpanel;
    private PictureBox planbox;
    private Image plan;
    private Form addwindowsframe;
    
    private ComboBox sheetbox;
    
    // shape resources
    private Size pagesize;
    private Brush b_white;
    private Brush b_black;
    private Brush b_orange;
    
    private Pen p_black;
    private Pen p_purple;
    private Pen p_purple2;
    private Font f_10;
    private Font f_12;

    // values
    private double zoom;
    /// <summary>
    /// The angle step used when snapping, kept alongside the is_anglesnap flag that settings.dat
    /// switches on or off.
    /// </summary>
    private double snapangle;
    private string root;
    private string element;
    private string pb_mode;
    private string filename;
    
    private bool marks = false;
    private bool along;
    
    private bool is_anglesnap;
    private bool is_wallsnap;
    private bool is_walllength;
    private bool newsettings = false;
    
    /// <summary>
    /// Tracked through key down and key up, because planKeyPress combines Shift and Control with
    /// later keys that arrive as separate events.
    /// </summary>
    private bool shift_key = false;
    private bool control_key = false;
    
    /// <summary>
    /// gluemode and curpoint hold the glue choice while a shape is being attached; glueShape resets
    /// them to 0 and -1, so -1 means no connection point is picked.
    /// </summary>
    private int gluemode = 0;
    private int curgluemode = 0;
    private int curpoint = -1;
    private int pointidx;
    private int curvesnap;
    private int cornerglue = 0;
    private int lastnearest = -1;
    private int copymode = 0;
       
    // shape lists
    private ArrayList points;
    private ArrayList walls;
    private ArrayList shapes;
    
    /// <summary>
    /// The selected wall; planKeyPress acts on it after the selected window and before the selected
    /// shape.
    /// </summary>
    private Wall wall;
    private Wall wall2;
    private Wall gluewall = null;
    private Wall wall3 = null;
    private Wall copywall = null;
    
    /// <summary>
    /// The selected window; it is reached through window.wall, whose windows list owns it.
    /// </summary>
    private Window window = null;
    private Window copywindow = null;
    
    /// <summary>
    /// The point a shape is glued at; glueShape reads it and sets it back to null after use.
    /// </summary>
    private PointD pointd = null;
    
    private Shape shape = null;
    private Shape shape2 = null;
    private Shape shape3 = null;
    private Shape copyshape = null;
    
    /// <summary>
    /// Snapshot of the snap flags as loaded, which saveSettings compares against to decide whether
    /// to write.
    /// </summary>
    private Settings settings;
    
    private RectangleD rectangle = new RectangleD(0, 0, 0, 0);
    private Intersect[] intersects = null;
    private Intersect isect = null;
    
    private CurvedStair curvedstair = null;
    
    private ContextMenuStrip popupstrip = null;
    
    /// <summary>
    /// One Sheet per floor, each holding its own deep copy of the editing state; cursheet is the
    /// one shown.
    /// </summary>
    private Sheet[] sheets = null;
    private Sheet cursheet = null;

    /// <summary>
    /// Called as redrawer(this, null) after every change that needs the plan painted again.
    /// </summary>
    EventHandler redrawer;


    /// <summary>
    /// Windows Forms needs a single-threaded apartment for its UI thread.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.Run(new XFloorPlan());
    }

    /// <summary>
    /// The order of steps matters: settings load first, the controls are built next, and
    /// uploadSheet comes last because it reads planbox.AutoScrollOffset and
    /// tp_zoombox.SelectedIndex, which must already exist.
    /// </summary>
    public XFloorPlan() 
	{
        // The startup folder plus a separator, so root + "settings.dat" forms a path to the
        // settings file.
        root = Application.StartupPath + Path.DirectorySeparatorChar;
		
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.Color.White;
		this.Name = "XFloorPlan";
		this.Text = "XFloorPlan";
        // User painting with double buffering keeps the form from flickering when it is redrawn.
        this.SetStyle(ControlStyles.UserPaint 
                      | ControlStyles.AllPaintingInWmPaint 
                      | ControlStyles.DoubleBuffer, true);

        this.Resize += new System.EventHandler((object a, EventArgs b) => {
            resizeComponents();
        });

        this.MinimumSize = new Size(700,500);
        WindowState = FormWindowState.Maximized;
        // The snap flags are saved once, when the form closes, and not each time they change.
        Closed += new System.EventHandler((object a, EventArgs b) => {
            saveSettings();
        });

        tooltip = new ToolTip();

        // zoom scales page units to pixels: planbox is pagesize times zoom, and mouse positions
        // are divided by zoom.
        zoom = 1;
        marks = false;
        gluemode = 0;
        curgluemode = 0;
        newsettings = false;
        shift_key = false;
        pb_mode = "wall";

        control_key = false;

        // The page size in page units; at zoom 1 this gives a 600 by 360 pixel plan image.
        pagesize = new Size(600, 360);

        // The document starts with a single floor, and the constructor's final uploadSheet call
        // fills it.
        sheets = new Sheet[1];
        sheets[0] = new Sheet("Floor 1");
        sheets[0].index = 0;
        
        cursheet = sheets[0];

        points = new ArrayList();
        walls = new ArrayList();
        shapes = new ArrayList();
        
        //set base resources for shapes, just once
        b_white = new SolidBrush(Color.White);
        p_black = new Pen(Color.Black);
        b_orange = new SolidBrush(Color.Orange);
        b_black = new SolidBrush(Color.Black);
        f_10 = new Font(FontFamily.GenericSerif, 10, FontStyle.Regular);
        f_12 = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);
        p_purple = new Pen(Color.FromArgb(255, 0, 255));
        p_purple.DashStyle = DashStyle.DashDot;
        p_purple2 = new Pen(Color.FromArgb(255, 0, 255));
        p_purple2.Width = 2;
        
        element = "";
        copymode = 0;
        
        // The stair is created once with zero values.
        curvedstair = new CurvedStair(0, 0);
        
        loadSettings();
        
        loadImages();
        loadMenu();
        loadpropbar();
        loadToolPanel();
        loadToolBar();
        // This must come before uploadSheet, which reads planbox.
        loadPlanBox();

        statusbar = new StatusBar();
        sbp_hint = new StatusBarPanel();
        sbp_position = new StatusBarPanel();
        sbp_info = new StatusBarPanel();

        sbp_hint.Width = 500;
        sbp_position.Width = 200;
        sbp_info.Width = 100;
        statusbar.Panels.Add(sbp_hint);
        statusbar.Panels.Add(sbp_position);
        statusbar.Panels.Add(sbp_info);
        statusbar.ShowPanels = true;
        
        this.Controls.Add(statusbar);

        uploadSheet(sheets[0]);
    }

    /// <summary>
    /// Restores the editing state from sheet s by deep copying it, so later edits don't change the
    /// stored sheet. Fields whose value in the sheet is null keep whatever reset(true) left in
    /// them.
    /// </summary>
    private void downloadSheet(Sheet s)
    {
        // Clears the current state first, so nothing from the previous floor remains.
        reset(true);

        cornerglue = s.cornerglue;
        curpoint = s.curpoint;
        gluemode = s.gluemode;
        if (s.intersects != null)
        {
            intersects = new Intersect[s.intersects.Length];
            for (int i = 0; i < s.intersects.Length; i++)
            {
                Intersect inter = s.intersects[i];
                intersects[i] = new Intersect(inter.X, inter.Y, inter.angle1, inter.angle2);
            }
        }
        if (s.isect != null)
            isect = new Intersect(s.isect.X, s.isect.Y, s.isect.angle1, s.isect.angle2);

        // Restores the scroll position stored by uploadSheet.
        planbox.AutoScrollOffset = s.offset;

        if (s.pointd != null)
            pointd = new PointD(s.pointd.X, s.pointd.Y);
        if (s.points != null)
        {
            points = new ArrayList();
            for (int i = 0; i < s.points.Count; i++)
            {
                PointD p = (PointD)s.points[i];
                points.Add(new PointD(p.X, p.Y));
            }
        }

        if (s.shape2 != null)
            shape2 = s.shape2.clone();
        if (s.shape3 != null)
            shape3 = s.shape3.clone();

	    if (s.wall2 != null)
	       wall2 = s.wall2.clone();
		if (s.wall3 != null)
	       wall3 = s.wall3.clone();

        // cloneKeepingIndex copies each wall with its index, and copyWalls then points the glue
        // references at the new copies. Without that second step they would still point at the
        // walls owned by the sheet.
        if (s.walls != null)
        {
            walls = new ArrayList();
            foreach (Wall w in s.walls)
                walls.Add(w.cloneKeepingIndex());
		    copyWalls(s.walls, walls);
		}
        else
            walls.Clear();

        if (s.shapes != null)
        {
            shapes = new ArrayList();
            foreach (Shape s2 in s.shapes)
                shapes.Add(s2.clone());
        }
        else
            shapes.Clear();

        // The selection is the restored shape, wall and window at the same place in the lists.
        // loadProperties fills the property bar for each restored selection. If a shape, a wall
        // and a window are all restored, the last call wins, and that is the window.
        if (s.shape != null)
        {
            shape = (Shape)shapes[s.shapes.IndexOf(s.shape)];
            loadProperties(shape);
        }
        if (s.wall != null)
        {
            wall = (Wall)walls[s.walls.IndexOf(s.wall)];
            loadProperties(wall);
        }
        if (s.window != null)
        {
            // Two lookups: first the copied wall at its old place in walls, then the window at its
            // old place in that wall's windows list.
            Wall w = (Wall)walls[s.walls.IndexOf(s.window.wall)];
            window = (Window)w.windows[s.window.wall.windows.IndexOf(s.window)];
            loadProperties(window);
        }
    }

    /// <summary>
    /// Saves the current editing state into sheet s as deep copies, the reverse of downloadSheet,
    /// so the sheet and the form don't share shapes, walls or points.
    /// </summary>
    private void uploadSheet(Sheet s)
    {
        // Drops whatever the sheet held before it is filled again.
        s.reset();

        s.cornerglue = cornerglue;
        s.curpoint = curpoint;
        s.gluemode = gluemode;
        if (intersects != null)
        {
            s.intersects = new Intersect[intersects.Length];
            for (int i = 0; i < intersects.Length; i++)
            {
                Intersect inter = intersects[i];
                s.intersects[i] = new Intersect(inter.X, inter.Y, inter.angle1, inter.angle2);
            }
        }
        if (isect != null)
            s.isect = new Intersect(isect.X, isect.Y, isect.angle1, isect.angle2);
        
        // Keeps the scroll position, so downloadSheet can put it back.
        s.offset = planbox.AutoScrollOffset;
        if (pointd != null)
            s.pointd = new PointD(pointd.X, pointd.Y);
        if (points != null)
        {
            s.points = new ArrayList();
            for (int i = 0; i < points.Count; i++)
            {
                PointD p = (PointD)points[i];
                s.points.Add(new PointD(p.X, p.Y));
            }
        }

        if (shape2 != null)
            s.shape2 = shape2.clone();
        if (shape3 != null)
            s.shape3 = shape3.clone();

		if (wall2 != null)
	       s.wall2 = wall2.clone();
	    if (wall3 != null)
	       s.wall3 = wall3.clone();
		
		// Stores the position in the zoom list, not the zoom factor.
		s.zoom = tp_zoombox.SelectedIndex;
        
        // The walls are cloned with their indexes first, because copyWalls finds the copies by
        // index.
        if (walls != null)
        {
            s.walls = new ArrayList();
            foreach (Wall w in walls)
                s.walls.Add(w.cloneKeepingIndex());
		    copyWalls(walls, s.walls);
        }
        else
            s.walls.Clear();

        if (shapes != null)
        {
            s.shapes = new ArrayList();
            foreach (Shape s2 in shapes)
                s.shapes.Add(s2.clone());
        }
        else
	        s.shapes.Clear();

        // The selection is kept as the sheet's own copies, at the same place in its lists.
        if (shape != null)
            s.shape = (Shape)s.shapes[shapes.IndexOf(shape)];
        if (wall != null)
            s.wall = (Wall)s.walls[walls.IndexOf(wall)];
        // The window's wall is found in walls by its position, and the window by its position in
        // that wall's list.
        if (window != null)
        {
            Wall w = (Wall)s.walls[walls.IndexOf(window.wall)];
            s.window = (Window)w.windows[window.wall.windows.IndexOf(window)];
        }
    }
    /// <summary>
    /// Gives each wall in dest the same glue links and glue modes as the wall in source with the
    /// same index. Precondition: every source index is in dest, and indexes are unique there, since
    /// each linear search stops at the first match. Example: if source wall 3 is glued at its start
    /// to wall 7, dest wall 3 gets the dest wall with index 7 as gluewall0.
    /// </summary>
    private void copyWalls(ArrayList source, ArrayList dest)
    {
        foreach (Wall w in source)
        {
            // Finds the copy of w, the wall whose links are set.
            int idx0 = w.index;
            Wall wall = null;
            for (int i = 0; i < dest.Count; i++)
            {
                if (((Wall)dest[i]).index == idx0)
                {
                    wall = (Wall) dest[i];
                    break;
                }
            }

            // The glue mode is copied only together with a link; an end that isn't glued keeps the
            // mode it already has in dest.
            if (w.gluewall0 != null)
            {
                int idx1 = w.gluewall0.index;
                wall.gluemode0 = w.gluemode0;
                Wall wall2 = null;
                for (int i = 0; i < dest.Count; i++)
                {
                    if (((Wall)dest[i]).index == idx1)
                    {
                        wall2 = (Wall)dest[i];
                        break;
                    }
                }
                wall.gluewall0 = wall2;
            }

            // Same lookup for the glue at the wall's end.
            if (w.gluewall1 != null)
            {
                int idx2 = w.gluewall1.index;
                wall.gluemode1 = w.gluemode1;
                Wall wall3 = null;
                for (int i = 0; i < dest.Count; i++)
                {
                    if (((Wall)dest[i]).index == idx2)
                    {
                        wall3 = (Wall)dest[i];
                        break;
                    }
                }
                wall.gluewall1 = wall3;
            }
        }
    }

    /// <summary>
    /// Reads the three snap flags from settings.dat. A line counts for a flag when it contains the
    /// tag, and the flag is true only if the same line also contains lowercase "true". Example:
    /// "&lt;wallsnap&gt;false" sets is_wallsnap to false.
    /// </summary>
    private void loadSettings()
    {
        string path = root + "settings.dat";
        
        // With no file, all three snaps default to on; a flag with no line in an existing file
        // stays at the bool default, false.
        if (File.Exists(path) == false)
        {
            is_anglesnap = true;
            is_walllength = true;
            is_wallsnap = true;
        }
        else
        {
            string[] lines = File.ReadAllLines(path);
            foreach (string s in lines)
            {
                if (s.IndexOf("<anglesnap>") >= 0)
                    is_anglesnap = s.IndexOf("true") >= 0;
                else if (s.IndexOf("<walllength>") >= 0)
                    is_walllength = s.IndexOf("true") >= 0;
                else if (s.IndexOf("<wallsnap>") >= 0)
                    is_wallsnap = s.IndexOf("true") >= 0;
            }
        }
        
        // Recorded here so saveSettings can tell whether the user changed anything.
        settings = new Settings();
        settings.anglesnap = is_anglesnap;
        settings.walllength = is_walllength;
        settings.wallsnap = is_wallsnap;
    }

    /// <summary>
    /// Writes the flags one per line as tag and value, the format loadSettings reads.
    /// </summary>
    private void saveSettings()
    {
        string path = root + "settings.dat";

        Settings s2 = new Settings();
        s2.anglesnap = is_anglesnap;
        s2.wallsnap = is_wallsnap;
        s2.walllength = is_walllength;

        // The file is written only when s2.Equals(settings) returns false.
        if (!s2.Equals(settings))
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<anglesnap>" + is_anglesnap + "\n");
            sb.Append("<walllength>" + is_walllength + "\n");
            sb.Append("<wallsnap>" + is_wallsnap + "\n");
            // ToLower turns the "True" and "False" of bool.ToString into the lowercase words
            // loadSettings looks for; for example "<anglesnap>True" becomes "<anglesnap>true".
            File.WriteAllText(path, sb.ToString().ToLower());
        }
    }

    /// <summary>
    /// Builds the auto-scrolling panel and the picture box that shows the plan, then wires mouse
    /// and key input to the plan handlers and draws once. Any exception stops the rest of this
    /// setup and is only written to the console, so later fields can be left unset.
    /// </summary>
    private void loadPlanBox()
    {
        try
        {
            planpanel = new Panel();
            this.Controls.Add(planpanel);
            planpanel.AutoScroll = true;
            planbox = new PictureBox();
            planpanel.Controls.Add(planbox);
            // checked makes an overflowing size throw OverflowException instead of wrapping
            // around.
            planbox.SetBounds(0, 0, checked((int)(pagesize.Width * zoom)), checked((int)(pagesize.Height * zoom)));
            planbox.Image = checked(new Bitmap((int)(pagesize.Width * zoom), (int)(pagesize.Height * zoom)));
            planbox.Cursor = Cursors.Cross;
            planbox.MouseMove += new MouseEventHandler((object sender, MouseEventArgs e) => {
                // Shows the mouse position in page units; at zoom 2, a pixel position of (300,
                // 100) shows as (150, 50).
                sbp_position.Text = "( " + sizeToString(e.X / zoom) + ", " + sizeToString(e.Y / zoom) + " )";
            });
            // A second MouseMove handler follows; both run on every move, one for the status bar
            // and one for editing.
            planbox.MouseDown += new MouseEventHandler((object sender, MouseEventArgs e) =>
            {
                planClick(e.X, e.Y, e);
            });
            planbox.MouseMove += new MouseEventHandler((object sender, MouseEventArgs e) =>
                {
                    planMouseMove(e.X, e.Y);
                });
            planbox.KeyDown += new KeyEventHandler((object sender, KeyEventArgs e) =>
            {
                planKeyPress(e.KeyCode);
            });
            planbox.KeyUp += new KeyEventHandler((object sender, KeyEventArgs e) =>
            {
                planKeyRelease(e.KeyCode);
            });

            
            // redrawer is called right after this, so loadRedrawer has to leave it set.
            loadRedrawer();
            redrawer(this, null);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message + "\n" + ex.StackTrace);
        }
    }

    /// <summary>
    /// Turns and places s1 so that it sits against s2 at pointd. cpoint picks the point of s1 that
    /// touches (4 start, 5 end, 6 upper side, 7 lower side), and gmode 1 to 4 picks one of four
    /// quarter-turn angles relative to s2. Precondition: pointd is set. Any other cpoint or gmode
    /// leaves that step unchanged. Afterwards the glue selection is cleared, so the next glue needs
    /// a new pick.
    /// </summary>
    private void glueShape(Shape s1, Shape s2, int cpoint, int gmode)
    {
        double angle1 = Math.PI / 2;
        double angle2 = -Math.PI / 2;
        // angle1 and angle2 turn s1's new angle into its two perpendiculars. When s2 is reversed
        // they swap, so "upper" and "lower" keep their meaning.
        if (s2.reverse == true)
        {
            angle2 = Math.PI / 2;
            angle1 = -Math.PI / 2;
        }

        // Example: if s2.angle is 3π/2 and gmode is 1, the angle becomes 5π/2, and the wrap below
        // brings it to π/2.
        if (cpoint == 4) // start point
        {
            if (gmode == 1)
                s1.angle = s2.angle + Math.PI;
            else if (gmode == 2)
                s1.angle = s2.angle - Math.PI / 2;
            else if (gmode == 3)
                s1.angle = s2.angle;
            else if (gmode == 4)
                s1.angle = s2.angle + Math.PI / 2;

            // A single wrap keeps the angle in 0 to 2π for inputs up to one turn outside; 2π
            // exactly is left as it is.
            if (s1.angle > Math.PI * 2)
                s1.angle -= Math.PI * 2;
            else if (s1.angle < 0)
                s1.angle += Math.PI * 2;

            // The direction of an angle on screen is (cos, -sin), because y grows downward.
            // Stepping back half the length therefore puts pointd at the middle of s1's start
            // edge.
            s1.x0 = pointd.X - ((s1.length / 2) * Math.Cos(s1.angle));
            s1.y0 = pointd.Y + ((s1.length / 2) * Math.Sin(s1.angle));
        }
        else
        {
            if (cpoint == 5) // end point
            {
                if (gmode == 1)
                    s1.angle = s2.angle + Math.PI / 2;
                else if (gmode == 2)
                    s1.angle = s2.angle - Math.PI;
                else if (gmode == 3)
                    s1.angle = s2.angle - Math.PI / 2;
                else if (gmode == 4)
                    s1.angle = s2.angle;

                if (s1.angle > Math.PI * 2)
                    s1.angle -= Math.PI * 2;
                else if (s1.angle < 0)
                    s1.angle += Math.PI * 2;

                // First the point half a width beside pointd, then a full length back along the
                // angle; this gives the anchor so that pointd ends up at the middle of the end
                // edge.
                double x = pointd.X - ((s1.width / 2) * Math.Cos(s1.angle + angle1));
                double y = pointd.Y + ((s1.width / 2) * Math.Sin(s1.angle + angle1));

                s1.x0 = x - (s1.length * Math.Cos(s1.angle));
                s1.y0 = y + (s1.length * Math.Sin(s1.angle));
            }
            else if (cpoint == 6) // upper side
            {
                if (gmode == 1)
                    s1.angle = s2.angle;
                else if (gmode == 2)
                    s1.angle = s2.angle + Math.PI / 2;
                else if (gmode == 3)
                    s1.angle = s2.angle + Math.PI;
                else if (gmode == 4)
                    s1.angle = s2.angle - Math.PI / 2;

                if (s1.angle > Math.PI * 2)
                    s1.angle -= Math.PI * 2;
                else if (s1.angle < 0)
                    s1.angle += Math.PI * 2;

                // Half a length back, then a full width across along angle2, so pointd lands at
                // the middle of the upper side.
                double x = pointd.X - (s1.length / 2 * Math.Cos(s1.angle));
                double y = pointd.Y + (s1.length / 2 * Math.Sin(s1.angle));

                s1.x0 = x + (s1.width * Math.Cos(s1.angle + angle2));
                s1.y0 = y - (s1.width * Math.Sin(s1.angle + angle2));
            }
            else if (cpoint == 7) // lower side
            {
                if (gmode == 1)
                    s1.angle = s2.angle - Math.PI / 2;
                else if (gmode == 2)
                    s1.angle = s2.angle;
                else if (gmode == 3)
                    s1.angle = s2.angle + Math.PI / 2;
                else if (gmode == 4)
                    s1.angle = s2.angle + Math.PI;

                if (s1.angle > Math.PI * 2)
                    s1.angle -= Math.PI * 2;
                else if (s1.angle < 0)
                    s1.angle += Math.PI * 2;
                // Half a width across from pointd gives the anchor for the lower side.
                s1.x0 = pointd.X + (s1.width / 2 * Math.Cos(s1.angle + angle2));
                s1.y0 = pointd.Y - (s1.width / 2 * Math.Sin(s1.angle + angle2));
            }
        }

        // Records the shape field, not s2, as the glue partner, along with the mode used.
        s1.glueshape = shape;
        s1.gluemode = gmode;

        // Clears the pick state, so a second click doesn't glue again with a stale point.
        pointd = null;
        curpoint = -1;
        gluemode = 0;
        shape2 = null;
    }

    /// <summary>
    /// Ends the modifier state set by planKeyPress.
    /// </summary>
    private void planKeyRelease(Keys key)
    {
        if (key == Keys.ShiftKey)
            shift_key = false;
        else if (key == Keys.ControlKey)
            control_key = false;
    }

    /// <summary>
    /// Applies a key to the selected window, then the selected wall, then the selected shape. The
    /// blocks aren't exclusive, so one key can act on several selections, except that deleting a
    /// wall returns early. Each change recalculates what changed and redraws.
    /// </summary>
    private void planKeyPress(Keys key)
    {
        // Shows the last key's name in the info panel of the status bar.
        sbp_info.Text = key+"";
        if (key == Keys.ShiftKey)
            shift_key = true;
        else if (key == Keys.ControlKey)
            control_key = true;

        if (window != null)
        {
            // Set when something changed and the plan must be redrawn.
            bool red = false;
            // Ctrl+R cycles a door's mode through 0, 1, 2, 3 and back to 0.
            if (key == Keys.R && control_key && window.type == Window.DOOR)
            {
                red = true;
                if (window.mode < 3)
                    window.mode += 1;
                else
                    window.mode = 0;
            }
            else if (key == Keys.Left || key == Keys.Up)
            {
                if (control_key && window.type == Window.DOOR)
                {
                    // Ctrl with Left or Up turns a door 10 degrees toward 0. If it would go below
                    // 0 it is clamped to 0 and red is cleared, so nothing is redrawn.
                    window.angle -= Math.PI / 18;  // 10 degrees

                    red = true;
                    if (window.angle < 0)
                    {
                        red = false;
                        window.angle = 0;
                    }
                    else
                        red = true;

                }
                else if (window.X - window.Width / 2 > 3 * zoom && shift_key == false)
                {
                    // Moves the window 3·zoom toward the wall's start while its left edge stays
                    // more than 3·zoom from it. Example at zoom 1: X 10 and Width 8 give an edge
                    // at 6, which is more than 3, so X becomes 7.
                    window.X -= 3 * zoom;
                    red = true;
                }
                else if (shift_key == true && window.Width > 6)
                {
                    // Shift shrinks the window by 3 while it is wider than 6, so the width stays
                    // above 3.
                    window.Width -= 3;
                    red = true;
                }
            }
            else if (key == Keys.Right || key == Keys.Down)
            {
                if (control_key && window.type == Window.DOOR)
                {
                    window.angle += Math.PI / 18; // 10 degrees
                    red = true;
                    // The door angle is capped at a quarter turn, π/2.
                    if (window.angle > Math.PI / 2)
                    {
                        red = false;
                        window.angle = Math.PI / 2;
                    }
                    else
                        red = true;
                }
                else if (window.X + window.Width / 2 < window.wall.length - (3 * zoom) && shift_key == false)
                {
                    // Moves toward the wall's end while the right edge stays more than 3·zoom
                    // short of the wall's length.
                    window.X += 3 * zoom;
                    red = true;
                }
                else if (shift_key == true)
                {
                    // Shift widens the window by 3 only while both edges are more than 2 units
                    // inside the wall.
                    double dl = window.X - window.Width / 2 - 2;
                    double dr = window.X + window.Width / 2 + 2;
                    if (dl > 0 && dr < window.wall.length)
                    {
                        window.Width += 3;
                        red = true;
                    }
                }
            }
            else if (key == Keys.Delete)
            {
                // Removing the window from its wall's list deletes it; window is cleared so that
                // no recalc runs on it below.
                window.wall.windows.Remove(window);
                window = null;
                red = true;
            }

            // loadProperties shows the changed values in the property bar; after a delete only the
            // redraw runs.
            if (red == true)
            {
                if (window != null)
                {
                    window.recalc();
                    loadProperties(window);
                }
                redrawer(this, null);
            }
        }

        // The wall's glue links are read before the wall moves, since the glued ends are solved
        // against these walls.
        if (wall != null)
        {
            Wall gluewall0 = wall.gluewall0;
            Wall gluewall1 = wall.gluewall1;

            if (key == Keys.Delete)
            {
                // Clears the wall, its partner, the pick point and the points list, then returns,
                // so a selected shape doesn't also get this Delete.
                wall.delete();
                walls.Remove(wall);
                wall = null;
                wall2 = null;
                pointd = null;
                points.Clear();
                redrawer(this, null);
                return;
            }

            // Arrow keys give a step of 5·zoom on one axis; any other key leaves both at 0.
            double mx = 0;
            double my = 0;
            if (key == Keys.Up)
                my = -5 * zoom;
            else if (key == Keys.Down)
                my = 5 * zoom;
            else if (key == Keys.Right)
                mx = 5 * zoom;
            else if (key == Keys.Left)
                mx = -5 * zoom;

            // A glued wall is shifted first, and its glued ends are moved back onto the
            // neighbouring walls further down.
            if (gluewall0 != null || gluewall1 != null)
            {
                wall.x0 += mx;
                wall.x1 += mx;
                wall.y0 += my;
                wall.y1 += my;
            }

            // A free wall moves by the same 5·zoom step. The recompute and redraw below run for
            // every key, arrow or not.
            if (gluewall0 == null && gluewall1 == null)
            {
                double d2 = 5 * zoom;
                if (key == Keys.Up)
                {
                    wall.y0 -= d2;
                    wall.y1 -= d2;
                }
                else if (key == Keys.Down)
                {
                    wall.y0 += d2;
                    wall.y1 += d2;
                }
                else if (key == Keys.Left)
                {
                    wall.x0 -= d2;
                    wall.x1 -= d2;
                }
                else if (key == Keys.Right)
                {
                    wall.x0 += d2;
                    wall.x1 += d2;
                }
				
				recompute();
                redrawer(this, null);
            }
            else
            {
                // Only arrow keys move a glued wall; other keys change nothing here.
                if (mx != 0 || my != 0)
                {
                    double[] xy = null;
                    if (gluewall0 != null)
                    { // before line
                        // The new start is where this wall crosses gluewall0's line, or stays
                        // where it is when the lines are parallel. gluemode0 says which end of
                        // gluewall0 follows: 1 for its start, 2 for its end.
                        xy = getIntersect(gluewall0.x0, gluewall0.y0, gluewall0.x1, gluewall0.y1,
                            wall.x0, wall.y0, wall.x1, wall.y1) ?? new double[] { wall.x0, wall.y0 };
                        wall.x0 = xy[0];
                        wall.y0 = xy[1];
                        if (wall.gluemode0 == 1)
                        {
                            gluewall0.x0 = xy[0];
                            gluewall0.y0 = xy[1];
                        }
                        else if (wall.gluemode0 == 2)
                        {
                            gluewall0.x1 = xy[0];
                            gluewall0.y1 = xy[1];
                        }
                    }

                    if (gluewall1 != null)
                    {
                        // Same for the end: the new end is where the shifted line crosses
                        // gluewall1's line, and it stays where it is when they are parallel.
                        // gluemode1 picks which end of gluewall1 follows.
                        xy = getIntersect(gluewall1.x0, gluewall1.y0, gluewall1.x1, gluewall1.y1,
                            wall.x0, wall.y0, wall.x1, wall.y1) ?? new double[] { wall.x1, wall.y1 };
                        wall.x1 = xy[0];
                        wall.y1 = xy[1];
                        if (wall.gluemode1 == 1)
                        {
                            gluewall1.x0 = xy[0];
                            gluewall1.y0 = xy[1];
                        }
                        else if (wall.gluemode1 == 2)
                        {
                            gluewall1.x1 = xy[0];
                            gluewall1.y1 = xy[1];
                        }
                    }

                    // The wall and the plan are recalculated only after both ends are final.
                    wall.recalc();
                    recompute();
                    redrawer(this, null);
                }
            }

        }

        if (shape != null)
        {
            bool red = false;
            // The shape moves 4·zoom per key press.
            double pp = 4 * zoom;
            if (key == Keys.Delete)
            {
                // Removing the shape from the list deletes it; shape is cleared so that no recalc
                // runs on it.
                shapes.Remove(shape);
                shape = null;
                red = true;
            }
            else if (key == Keys.Left)
            { //left
                // The arrow moves the shape along whichever of its own axes is nearest the screen
                // direction, chosen by quarter-turn sectors of its angle, so Left moves it to the
                // left on screen. Example: at angle 0, x0 drops by pp and y0 stays the same; at
                // angle π/2 the second branch also lowers x0 by pp.
                if (shape.angle < Math.PI / 4 || shape.angle > 3 * Math.PI / 2 + Math.PI / 4)
                {
                    shape.x0 -= pp * Math.Cos(shape.angle);
                    shape.y0 += pp * Math.Sin(shape.angle);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI / 2)
                {
                    shape.x0 += pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 -= pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI)
                {
                    shape.x0 += pp * Math.Cos(shape.angle);
                    shape.y0 -= pp * Math.Sin(shape.angle);
                }
                else
                {
                    shape.x0 -= pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 += pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                red = true;
            }
            else if (key == Keys.Right)
            { //right
                // Right mirrors Left in each sector.
                if (shape.angle < Math.PI / 4 || shape.angle > 3 * Math.PI / 2 + Math.PI / 4)
                {
                    shape.x0 += pp * Math.Cos(shape.angle);
                    shape.y0 -= pp * Math.Sin(shape.angle);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI / 2)
                {
                    shape.x0 -= pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 += pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI)
                {
                    shape.x0 -= pp * Math.Cos(shape.angle);
                    shape.y0 += pp * Math.Sin(shape.angle);
                }
                else
                {
                    shape.x0 += pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 -= pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                red = true;
            }
            else if (key == Keys.Up)
            { //up
                // Up uses the same sectors; at angle 0, x0 stays the same and y0 drops by pp,
                // which is up on screen.
                if (shape.angle < Math.PI / 4 || shape.angle > 3 * Math.PI / 2 + Math.PI / 4)
                {    
                    shape.x0 += pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 -= pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI / 2)
                {
                    shape.x0 += pp * Math.Cos(shape.angle);
                    shape.y0 -= pp * Math.Sin(shape.angle);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI)
                {
                    shape.x0 -= pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 += pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                else
                {
                    shape.x0 -= pp * Math.Cos(shape.angle);
                    shape.y0 += pp * Math.Sin(shape.angle);
                }
                red = true;
            }
            else if (key == Keys.Down)
            { //down
                // Down mirrors Up in each sector.
                if (shape.angle < Math.PI / 4 || shape.angle > 3 * Math.PI / 2 + Math.PI / 4)
                {
                    shape.x0 -= pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 += pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI / 2)
                {
                    shape.x0 -= pp * Math.Cos(shape.angle);
                    shape.y0 += pp * Math.Sin(shape.angle);
                }
                else if (shape.angle < Math.PI / 4 + Math.PI)
                {
                    shape.x0 += pp * Math.Cos(shape.angle + Math.PI / 2);
                    shape.y0 -= pp * Math.Sin(shape.angle + Math.PI / 2);
                }
                else
                {
                    shape.x0 += pp * Math.Cos(shape.angle);
                    shape.y0 -= pp * Math.Sin(shape.angle);
                }
                red = true;
            }
            else if (key == Keys.R && control_key == true)
            {
                // Ctrl+R flips the shape. It takes the new anchor from the corners cached in
                // shape.points, which must be read before recalc changes them. Flipping from
                // normal also turns the shape half a turn and wraps the angle back into range.
                if (shape.reverse == false)
                {
                    shape.x0 = shape.points[1].X;
                    shape.y0 = shape.points[1].Y;
                    shape.angle += Math.PI;
                    if (shape.angle > Math.PI * 2)
                        shape.angle -= Math.PI * 2;
                }
                else
                {
                    // Flipping back takes the anchor from corner 3 and keeps the angle.
                    shape.x0 = shape.points[3].X;
                    shape.y0 = shape.points[3].Y;
                }
                shape.reverse = !shape.reverse;
                red = true;
            }

            // After a delete, shape is null, so only the redraw runs.
            if (red)
            {
                if (shape != null)
                {
                    shape.recalc();
                    loadProperties(shape);
                }
                redrawer(this, null);
            }
        }
    }
}
