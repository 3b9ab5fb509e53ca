/*
 * Builds the floor plan form's toolbar and its left tool panel. The toolbar holds the select tool
 * and the sheet controls, and the tool panel holds zoom and a two-level catalogue of drawable
 * elements. The sheet handlers keep three things in step: the `sheets` array, the `sheetbox` items
 * (same order, matched by index) and `cursheet`. Before another sheet is shown, uploadSheet stores
 * the current one; downloadSheet then loads the target and redrawer repaints. Picking a catalogue
 * item sets `element` and default property texts, may switch `pb_mode` and relayout the property
 * bar, pops up a size menu, and clears half-built drawing state through reset. `propbar` must
 * exist before loadToolPanel runs, because it ends with toolPanelLayout.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public partial class XFloorPlan : Form
{
/// <summary>
/// Places the toolbar controls left to right and wires their handlers. `c` is the running x
/// position: each control is set at `c`, then `c` grows by the control's width plus a small gap.
/// For example, select sits at x 5 with width 23, so the next control starts at 30.
/// </summary>
private void loadToolBar()
{ int c = 5;

  // backgrounds
  toolbar = new Panel();
  toolbar.BackColor = Color.FromArgb(240,240,240);
  toolbar.BorderStyle = BorderStyle.FixedSingle;
  Controls.Add(toolbar);

  // select
  Button select = new Button();
  select.SetBounds(c,1,23,23);
  toolbar.Controls.Add(select);
  c = c + 25;
  select.Image = img_select;
  select.ImageAlign = ContentAlignment.MiddleCenter;

  // selection
  Button selection = new Button();
  selection.SetBounds(c,1,30,23);
  toolbar.Controls.Add(selection);
  c = c + 35;
  selection.Image = img_selection;
  selection.ImageAlign = ContentAlignment.MiddleCenter;
  // The separator takes the 6 pixels added next, so the sheet label starts just past it.
  addSeparator(toolbar,c,1,23,false);
  c = c + 6;

  // sheet
  addLabel(toolbar, new Rectangle(c,4,50,20), "Sheets:");
  c = c + 50;
  sheetbox = new ComboBox();
  sheetbox.Items.Add("Floor 1");
  // The combo starts with one entry, and every handler below indexes `sheets` with the combo's
  // SelectedIndex, so the two lists must stay the same length and order.
  sheetbox.SelectedIndex = 0;
  toolbar.Controls.Add(sheetbox);
  sheetbox.SetBounds(c,1,120,20);
  c = c + 125;

  // name
  addLabel(toolbar, new Rectangle(c,4,50,20), "Name:");
  c = c+55;
  TextBox tb_sheet = new TextBox();
  tb_sheet.SetBounds(c,1,120,20);
  toolbar.Controls.Add(tb_sheet);
  c = c + 125;

  // buttons
  Button left = new Button();
  Button right = new Button();
  Button bdelete = new Button();
  Button binsert = new Button();
  Button brename = new Button();

  binsert.Text = "Insert";
  binsert.SetBounds(c,1,65,20);
  toolbar.Controls.Add(binsert);
  c = c + 70;

  brename.Text = "Rename";
  brename.SetBounds(c,1,65,20);
  toolbar.Controls.Add(brename);
  c = c + 70;

  left.Image = img_left;
  left.SetBounds(c,1,25,20);
  toolbar.Controls.Add(left);
  c = c + 30;

  right.Image = img_right;
  right.SetBounds(c,1,25,20);
  toolbar.Controls.Add(right);
  c = c + 30;

  bdelete.Image = img_delete;
  bdelete.SetBounds(c,1,25,20);
  toolbar.Controls.Add(bdelete);
  c = c + 30;

  // events
  binsert.Click += delegate(object a, EventArgs b)
  { Form window = new Form();
    window.SuspendLayout();
    window.Size = new System.Drawing.Size(200,120);
    window.ShowInTaskbar = false;
    window.MaximizeBox = false;
    window.Text = "New sheet";
    TextBox name = new TextBox();
    name.SetBounds(100,0,100,20);
    window.Controls.Add(name);
    addLabel(window, new Rectangle(0,2,100,20), "Name the sheet:");
    Button button = new Button();
    button.SetBounds(0,60,100,25);
    window.Controls.Add(button);
    button.Text = "Add a New Sheet";
    button.Click += delegate(object sender, EventArgs e)
    { if (name.Text.Equals(""))
      { MessageBox.Show("Can't be empty!");
      }
      else if (sheetbox.Items.Contains(name.Text) || !validString(name.Text))
      { // The sheet name dialog's own Add refuses such a name, with its message, and adds nothing.
        new SheetNameDialog { tb_sheet = name, plan = this }.AddSheet(sender, e);
      }
      else
      { uploadSheet(cursheet);
        // The current sheet is stored before the new one is loaded, so its edits stay with it when
        // the view switches.
        Sheet[] temp = new Sheet[sheets.Length+1];
        // Copies every sheet into an array one slot longer, leaving the last slot free. If a sheet
        // of the same name turns up, the copy is dropped with a message and nothing changes. With
        // 2 sheets, temp has 3 slots and the new sheet goes in slot 2.
        for (int i=0; i<sheets.Length; i++) if (!sheets[i].name.Equals(name.Text))
        { temp[i] = sheets[i];
        }
        else
        { MessageBox.Show(name.Text+" already exists!");
          return;
        }
        temp[sheets.Length] = new Sheet(name.Text);
        uploadSheet(temp[sheets.Length]);
        sheets = temp;
        // The new sheet goes last and becomes current, and the combo selection is moved to its
        // name to match.
        cursheet = sheets[sheets.Length-1];
        downloadSheet(cursheet);
        sheetbox.Items.Add(name.Text);
        sheetbox.SelectedItem = name.Text;
        window.Close();
      }
    };
    window.Show();
  };

  // The handler acts only while the combo has focus. Selection changes made in code by the insert,
  // delete and move handlers therefore don't store and load sheets a second time. The old sheet is
  // uploaded before the new one is downloaded and made current.
  sheetbox.SelectedIndexChanged += delegate(object a, EventArgs b)
  { if (sheetbox.Focused)
    { uploadSheet(cursheet);
      downloadSheet(sheets[sheetbox.SelectedIndex]);
      cursheet = sheets[sheetbox.SelectedIndex];
      redrawer(this,null);
    }
  };

  // The select tool sets an arrow cursor and the "select" element, then drops all drawing state,
  // including the shape, before repainting.
  select.Click += delegate(object a, EventArgs b)
  { planbox.Cursor = Cursors.Arrow;
    element = "select";
    reset(true);
    redrawer(this,null);
  };

  brename.Click += delegate(object a, EventArgs b)
  { Form window = new Form();
    window.SuspendLayout();
    window.Size = new System.Drawing.Size(200,120);
    window.ShowInTaskbar = false;
    window.MaximizeBox = false;
    window.Text = "Rename sheet";
    TextBox name = new TextBox();
    name.SetBounds(100,0,100,20);
    window.Controls.Add(name);
    addLabel(window, new Rectangle(0,2,100,20), "New sheet name:");
    Button button = new Button();
    button.SetBounds(0,60,100,25);
    window.Controls.Add(button);
    button.Text = "Change Name";
    button.Click += delegate(object sender, EventArgs e)
    { if (name.Text.Equals(""))
      { MessageBox.Show("Can't be empty!","Error");
      }
      else
      { // The sheet name dialog's Rename refuses a name it can't take, with its message, and
        // renames the selected sheet and its combo box item otherwise.
        new SheetNameDialog { tb_sheet = name, plan = this }.RenameSheet(sender, e);
        // The window closes only when the current sheet now has the typed name, that is, when the
        // rename took effect; otherwise it stays open for another try.
        if (cursheet.name.Equals(name.Text)) window.Close();
      }
    };
    window.Show();
  };

  // Deleting is refused below two sheets, so there is always a current sheet left to fall back on.
  bdelete.Click += delegate(object a, EventArgs b)
  { if (sheetbox.Items.Count < 2)
    { MessageBox.Show("Can not remove the only sheet!","Error");
    }
    else
    { int id = sheetbox.SelectedIndex;
      // Copies around the selected index to drop it. With 3 sheets and id 1, temp gets sheets 0
      // and 2.
      Sheet[] temp = new Sheet[sheets.Length-1];
      for (int i=0; i<id; i++) temp[i] = sheets[i];
      for (int i=id; i<temp.Length; i++) temp[i] = sheets[i+1];
      sheets = temp;
      // Runs only if the deleted sheet was current, compared by name, since the combo still holds
      // the old items at this point. The sheet that moved into its index becomes current. If the
      // last one was deleted, the one before it does: id 2 of 3 leaves 2 sheets, and 2 is not
      // below 2, so sheets[1] is chosen.
      if (sheetbox.SelectedItem.Equals(cursheet.name))
      { if (id < sheets.Length) cursheet = sheets[id];
        else cursheet = sheets[id-1];
        downloadSheet(cursheet);
        redrawer(this,null);
      }
      // The combo is rebuilt from the new array and reselected by the current sheet's name, which
      // assumes names are unique.
      sheetbox.Items.Clear();
      for (int i=0; i<sheets.Length; i++) sheetbox.Items.Add(sheets[i].name);
      sheetbox.SelectedItem = cursheet.name;
    }
  };

  // Swaps the selected sheet with the next one; nothing happens when it is already last. With 4
  // sheets and k 1, slots 0 and 3 are copied as they are, slot 1 gets sheet 2 and slot 2 gets
  // sheet 1.
  right.Click += delegate(object a, EventArgs b)
  { if (sheetbox.SelectedIndex == sheetbox.Items.Count-1) return;
    Sheet[] temp = new Sheet[sheets.Length];
    int k = sheetbox.SelectedIndex;
    for (int i=0; i<k; i++) temp[i] = sheets[i];
    for (int i=k+2; i<sheets.Length; i++) temp[i] = sheets[i];
    temp[k] = sheets[k+1];
    temp[k+1] = sheets[k];
    sheets = temp;
    sheetbox.Items.Clear();
    for (int i=0; i<sheets.Length; i++) sheetbox.Items.Add(sheets[i].name);
    // Selection is restored by the current sheet's name, so it follows the current sheet, not
    // necessarily the one that moved.
    sheetbox.SelectedItem = cursheet.name;
  };

  // Mirror of the right move. With 4 sheets and k 2, slots 0 and 3 stay, slot 1 gets sheet 2 and
  // slot 2 gets sheet 1; nothing happens at index 0.
  left.Click += delegate(object a, EventArgs b)
  { if (sheetbox.SelectedIndex == 0) return;
    Sheet[] temp = new Sheet[sheets.Length];
    int k = sheetbox.SelectedIndex;
    for (int i=0; i<k-1; i++) temp[i] = sheets[i];
    for (int i=k+1; i<sheets.Length; i++) temp[i] = sheets[i];
    temp[k] = sheets[k-1];
    temp[k-1] = sheets[k];
    sheets = temp;
    sheetbox.Items.Clear();
    for (int i=0; i<sheets.Length; i++) sheetbox.Items.Add(sheets[i].name);
    sheetbox.SelectedItem = cursheet.name;
  };
}

/// <summary>
/// Accepts only ASCII letters, digits and spaces, so "Floor 2" passes and "Floor-2" fails. An empty
/// string passes because the loop never runs, which is why callers test for empty first.
/// </summary>
private bool validString(string str)
{ for (int i=0; i<str.Length; i++)
  { if ( (str[i] != ' ') && (str[i] < 'A' || str[i] > 'Z') &&
         (str[i] < 'a' || str[i] > 'z') && (str[i] < '0' || str[i] > '9') )
      return false;
  }
  return true;
}

private void loadToolPanel()
{ // panel
  toolpanel = new Panel();
  Controls.Add(toolpanel);
  toolpanel.BackColor = Color.FromArgb(240,240,240);
  toolpanel.BorderStyle = BorderStyle.FixedSingle;

  // labels
  tpl_zoom = new Label();
  tpl_zoom.Text = "Zoom:";
  toolpanel.Controls.Add(tpl_zoom);

  // combos
  tp_zoombox = new ComboBox();
  toolpanel.Controls.Add(tp_zoombox);
  tp_zoombox.Items.AddRange(new string[] {"1000 %","800 %","600 %","400 %","300 %","200 %","150 %","100 %","75 %","50 %","Page"});
  // 200 % is the starting zoom, and the call to the handler below applies it.
  tp_zoombox.SelectedItem = "200 %";

  EventHandler zoombox = delegate (object a, EventArgs b)
  { string str = (string)tp_zoombox.SelectedItem;
    // Percent entries are cut at the space, so "200 %" gives 200 and zoom 2.0. "Page" has no
    // percent sign and takes the zoom at which the whole page fits the plan panel.
    if (str.IndexOf("%") >= 0) zoom = int.Parse(str.Substring(0,str.IndexOf(" ")))/100.0;
    else zoom = Math.Min((double)planpanel.ClientSize.Width/pagesize.Width,(double)planpanel.ClientSize.Height/pagesize.Height);
    // planbox may not exist yet when the handler first runs. Otherwise the plan image is rebuilt
    // at page size times zoom, truncated to whole pixels: a page 850 wide at zoom 2.0 gives 1700.
    if (planbox != null)
    { planbox.Size = new Size((int)(pagesize.Width*zoom),(int)(pagesize.Height*zoom));
      // The old bitmap is disposed only after the new one is assigned, so the box never holds a
      // disposed image.
      Image old = planbox.Image;
      planbox.Image = new Bitmap((int)(pagesize.Width*zoom),(int)(pagesize.Height*zoom));
      old.Dispose();
      if (redrawer != null) redrawer(this,null);
    }
  }; tp_zoombox.SelectedIndexChanged += zoombox;
  // Called once directly, so `zoom` has a value before anything is drawn.
  zoombox(this,null);

  tp_groups = new ListBox();
  toolpanel.Controls.Add(tp_groups);
  tp_groups.Items.AddRange(new string[] {"Walls","Doors & Windows","Stairs","Columns","Bath & Kitchen","Appliances","Furniture","Other"});


  // Refills the item list to match the chosen group. The strings compared here must match the
  // group names added above exactly; a group with no match leaves the list empty.
  EventHandler adder = delegate (object a, EventArgs b)
  { // add items to tp_items
    tp_items.Items.Clear();
    if (tp_groups.SelectedItem.Equals("Walls"))
    { tp_items.Items.AddRange(new string[] {"Sheetrock","Brick"});
    }
    else if (tp_groups.SelectedItem.Equals("Doors & Windows"))
    { tp_items.Items.AddRange(new string[] {"Single Door","Double Door","Sliding Glass Door","Pocket Door","Single Fold Door","Bi-fold Door","Opening","Single Pane Window","Double Pane Window","Triple Pane Window"});
    }
    else if (tp_groups.SelectedItem.Equals("Stairs"))
    { tp_items.Items.AddRange(new string[] {"Straight Stair","Folding Stair","Spiral Stair","Stair Landing"});
    }
    else if (tp_groups.SelectedItem.Equals("Columns"))
    { tp_items.Items.AddRange(new string[] {"6\" Square",
                                            "6\" Round",
                                            "8\" Square",
                                            "8\" Round",
                                            "12\" Square",
                                            "12\" Round",
                                            "18\" Square",
                                            "18\" Round",
                                            "2' Square",
                                            "2' Round"}
                                           );
    }
    else if (tp_groups.SelectedItem.Equals("Bath & Kitchen"))
    { tp_items.Items.AddRange(new string[] {"Kitchen Sink",
                                            "Bathroom Sink",
                                            "Toilet",
                                            "Rectangular Shower",
                                            "Corner Shower",
                                            "Bathtub",
                                            "Jacuzzi",
                                            "Towel Rack"}
                                            );
    }
    else if (tp_groups.SelectedItem.Equals("Appliances"))
    { tp_items.Items.AddRange(new string[] {"Refrigerator",
                                            "Double Refrigerator",
                                            "Oven",
                                            "Dishwasher",
                                            "Washer",
                                            "Dryer",
                                            "Washer & Dryer",
                                            "Television",
                                            "Plasma TV",
                                            "Computer",
                                            "Projector Screen"}
                                            );
    }
    else if (tp_groups.SelectedItem.Equals("Furniture"))
    { tp_items.Items.AddRange(new string[] {"1 Person Bed",
                                            "2 Person Bed",
                                            "Bunk Bed",
                                            "Crib",
                                            "Dresser",
                                            "Dresser+Mirror",
                                            "Nightstand",
                                            "Arm Chair",
                                            "Love Seat",
                                            "Sofa",
                                            "Rectangular Table",
                                            "Round Table",
                                            "Oval Table",
                                            "Dining Room Table",
                                            "Ping-Pong Table",
                                            "Pool Table",
                                            "Angle Sofa",
                                            "Chair",
                                            "Stool",
                                            "Bookcase",
                                            "Piano",
                                            "Grand Piano"}
                           );
    }
    else if (tp_groups.SelectedItem.Equals("Other"))
    { tp_items.Items.AddRange(new string[] {"Railing","Compact Car","Mid-Size Car","Full-Size Car","Elevator"});
    }
  };

  // tp_items is created after `adder` is defined but before it is first called, because the
  // handler reads the field when it runs.
  tp_items = new ListBox();
  toolpanel.Controls.Add(tp_items);
  tp_groups.SelectedIndex = 0;

  // Selecting index 0 above happened before the handler was attached, so the first fill is done by
  // hand.
  adder(this,null);
  tp_groups.SelectedIndexChanged += adder;

  // bind tp_items
  tp_items.SelectedIndexChanged += delegate(object a, EventArgs b)
  { string group = ""+tp_groups.SelectedItem;
    string item = ""+tp_items.SelectedItem;
    int i;
    clearProperties();
    if (group.Equals("Walls"))
    { pbt_width.Text = "2\"";
      ContextMenuStrip cms = new ContextMenuStrip();
      // Builds 11 wall width choices in three runs: i 0–3 gives 3, 4, 5 and 6 inches; i 4–6 gives
      // 8, 10 and 12; i 7–10 gives 15, 18, 21 and 24.
      ToolStripMenuItem[] items = new ToolStripMenuItem[4+3+4];
      for (i=0; i<4; i++) items[i] = new ToolStripMenuItem((i+3)+"\"");
      for (; i<7; i++) items[i] = new ToolStripMenuItem(2*i+"\"");
      for (; i<11; i++) items[i] = new ToolStripMenuItem((3*i-6)+"\"");
      for (i=0; i<11; i++)
      { items[i].Tag = i;
        cms.Items.Add(items[i]);
        items[i].Click += delegate (object sender, EventArgs e)
        {
          pbt_width.Text = ((ToolStripMenuItem)sender).Text;
          // The element name is rebuilt from the chosen width, so picking 6" for Brick gives "6\"
          // Brick Wall".
          element = pbt_width.Text + " " + tp_items.SelectedItem + " Wall";
        };
      }
      sbp_hint.Text = "Select the first point of the wall.";
      element = pbt_width.Text + " " + tp_items.SelectedItem + " Wall";
      // The menu pops up next to the clicked row, 18 pixels lower for each row index.
      cms.Show(tp_items,10,tp_items.SelectedIndex*18);

      // The property bar is relaid out only when the mode actually changes.
      if (!pb_mode.Equals("wall"))
      { pb_mode = "wall";
        propbarLayout();
      }
    }
    else element = ""+tp_items.SelectedItem;
    if (group.IndexOf("Doors") >= 0)
    { ContextMenuStrip cms = new ContextMenuStrip();
      ToolStripMenuItem[] items = null;

      // Window and opening widths alternate whole and half feet over 9 entries. Entry i shows
      // i/2+1 feet, with 6" added when i is odd, so 0 gives 1', 1 gives 1'6" and 8 gives 5'.
      if (item.IndexOf("Window") >= 0 || item.IndexOf("Opening") >= 0)
      { items = new ToolStripMenuItem[4*2+1];
        pbt_width.Text = "2'";
        for (i=0; i<items.Length; i++)
        { if (i%2 == 0) items[i] = new ToolStripMenuItem((i/2+1)+"'");
          else items[i] = new ToolStripMenuItem((i/2+1)+"'6\"");
          items[i].Tag = i;
          cms.Items.Add(items[i]);
          items[i].Click += delegate (object sender, EventArgs e)
          { pbt_width.Text = ((ToolStripMenuItem)sender).Text;
          };
        }
      }
      else if (item.IndexOf("Door") >= 0)
      { items = new ToolStripMenuItem[12];
        pbt_width.Text = "2'6\"";
        pbt_angle.Text = "90";
        for (i=0; i<items.Length; i++)
        { items[i] = new ToolStripMenuItem(sizeToString(3*6+i*6));
          items[i].Tag = i;
          cms.Items.Add(items[i]);
          items[i].Click += delegate (object sender, EventArgs e)
          { pbt_width.Text = ((ToolStripMenuItem)sender).Text;
          };
        }
      }
      // Every item in this group contains Window, Opening or Door, so one of the two branches
      // above always fills the menu.
      cms.Show(tp_items,10,tp_items.SelectedIndex*18);
      sbp_hint.Text = "Select a wall.";

      // Only a change into this group sets the mode. While already in window, opening or door
      // mode, picking another item here leaves pb_mode as it was.
      if ( !(pb_mode.Equals("window") || pb_mode.Equals("opening") || pb_mode.Equals("door")) )
      { if (item.IndexOf("Window") >= 0) pb_mode = "window";
        else if (item.IndexOf("Opening") >= 0) pb_mode = "opening";
        else if (item.IndexOf("Door") >= 0) pb_mode = "door";
        propbarLayout();
      }
    }
    else if (group.IndexOf("Stairs") >= 0)
    { ContextMenuStrip cms = new ContextMenuStrip();
      ToolStripMenuItem[] items = null;

      if (item.IndexOf("Folding") >= 0 || item.IndexOf("Straight") >= 0)
      { if (!pb_mode.Equals("stair"))
        { pb_mode = "stair";
          propbarLayout();
        }
        // The menu offers 1 to 15 steps. A click reads the Tag, set above as an int, and sets the
        // length to sizeToString of 8 per step, so "3 steps" (Tag 2) gives 24.
        items = new ToolStripMenuItem[15];
        pbt_endx.Text = "8\"";
        pbt_angle.Text = "270";
        pbt_width.Text = "3'";
        for (i=0; i<15; i++)
        { items[i] = new ToolStripMenuItem((i+1)+" steps");
          items[i].Tag = i;
          cms.Items.Add(items[i]);
          items[i].Click += delegate (object sender, EventArgs e)
          { int num = (int)((ToolStripMenuItem)sender).Tag;
            pbt_length.Text = sizeToString(8*(num+1));
          };
        }
      }
      else if (item.IndexOf("Spiral") >= 0)
      { if (!pb_mode.Equals("Spiral Stair"))
        { pb_mode = "Spiral Stair";
          propbarLayout();
        }
        pbt_endx.Text = "0";
        pbt_endy.Text = "180";
        pbt_angle.Text = "0";
        items = new ToolStripMenuItem[15];
        // On a click, both length and width become sizeToString of 96 plus 24 per Tag, so Tag 0
        // gives 96 and Tag 14 gives 432.
        for (i=0; i<15; i++)
        { items[i] = new ToolStripMenuItem(sizeToString(4*12+12*i));
          items[i].Tag = i;
          cms.Items.Add(items[i]);
          items[i].Click += delegate (object sender, EventArgs e)
          { int num = (int)((ToolStripMenuItem)sender).Tag;
            pbt_length.Text = sizeToString(8*12+num*2*12);
            pbt_width.Text = sizeToString(8*12+num*2*12);
          };
        }
      }
      else if (item.IndexOf("Landing") >= 0)
      { if (!pb_mode.Equals("Stair Landing"))
        { pb_mode = "Stair Landing";
          propbarLayout();
        }
        items = new ToolStripMenuItem[15];
        for (i=0; i<15; i++)
        { items[i] = new ToolStripMenuItem(sizeToString(2*12+4*i));
          items[i].Tag = i;
          cms.Items.Add(items[i]);
          items[i].Click += delegate (object sender, EventArgs e)
          { int num = (int)((ToolStripMenuItem)sender).Tag;
            pbt_length.Text = sizeToString(2*12+4*num);
            pbt_width.Text = sizeToString(2*12+4*num);
          };
        }
        pb_box.SelectedIndex = 2;
      }
      cms.Show(tp_items,10,tp_items.SelectedIndex*18);
    }

    // Every selection ends the same way: the element name is shown, the cursor becomes a cross,
    // pending drawing state including the shape is cleared, and the plan is repainted.
    pbl_name.Text = element;
    planbox.Cursor = Cursors.Cross;
    reset(true);
    curpoint = -1;
    redrawer(this,null);
  };

  toolPanelLayout();
}

/// <summary>
/// Casts a ray 500 units long from the active point of `shape`, along its angle, or at a right
/// angle when the point is 4 or 6. Y is subtracted because screen y grows downward. Each crossing
/// with the four edges of shape2 is collected, edge i running from point i to point (i+1)%4, so
/// edge 3 closes back to point 0. A null result from getIntersect means no crossing, and with none
/// at all `intersects` ends up empty but not null.
/// </summary>
private void loadIntersects()
{ double a = shape.angle;
  if (curpoint == 4 || curpoint == 6) a = shape.angle+Math.PI/2;
  System.Collections.ArrayList ars = new System.Collections.ArrayList();
  for (int i=0; i<4; i++)
  { // new ray to edge of shape2.points[i]-shape2.points[i+1]
    PointD p2 = getIntersect(shape.points[curpoint],new PointD(shape.points[curpoint].X+500*Math.Cos(a),shape.points[curpoint].Y-500*Math.Sin(a)),shape2.points[i],shape2.points[(i+1)%4]);

    if (p2 != null) ars.Add(new Intersect(p2.X,p2.Y,0,0));
  }
  intersects = new Intersect[ars.Count];
  for (int i=0; i<intersects.Length; i++) intersects[i] = (Intersect)ars[i];
}

/// <summary>
/// Clears every piece of in-progress drawing state. Passing false keeps `shape`, so callers can
/// drop the helpers and still hold the shape being edited.
/// </summary>
private void reset(bool delete_shape)
{ points.Clear();
  wall = null;
  pointd = null;
  wall2 = null;
  window = null;
  shape2 = null;
  shape3 = null;
  wall3 = null;
  cornerglue = 0;
  curpoint = -1;
  isect = null;
  snapangle = -1;
  gluemode = 0;
  intersects = null;
  if (delete_shape) shape = null;
}

/// <summary>
/// Returns early until the panel is built. Otherwise the panel goes 25 pixels down plus the
/// property bar's height, 150 wide, with 50 pixels plus the bar's height taken off the client
/// height. For a client height of 600 and a bar of 30, it sits at y 55 and is 520 high, and the
/// item list gets 520 − 195 = 325 pixels.
/// </summary>
private void toolPanelLayout()
{ if (toolpanel == null) return;
  int width = ClientSize.Width;
  int height = ClientSize.Height;
  toolpanel.SetBounds(0,25+propbar.Height,150,height-50-propbar.Height);
  tpl_zoom.SetBounds(2,5,50,20);
  tp_zoombox.SetBounds(55,2,80,20);
  tp_groups.SetBounds(2,30,145,150);
  tp_items.SetBounds(2,185,145,toolpanel.Height-195);
}
}
