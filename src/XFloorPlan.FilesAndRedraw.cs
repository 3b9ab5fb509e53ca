/*
 * Reads and writes the plan's XML file format, converts between inch values and feet-and-inch
 * text, and paints the plan. loadFile parses the file with XmlDocument, and loadFileStreaming
 * reads the same format with a forward-only XmlReader. Both loaders build the sheets, turn stored
 * glue indices into wall references, set Wall.INDEX one past the largest wall index, and pass each
 * sheet through downloadSheet, recompute and uploadSheet, leaving sheet 0 as cursheet. saveFile
 * writes the elements and attributes the loaders read back. redraw paints into an off-screen
 * bitmap and copies it onto planbox.Image. The two menus pick a shape into one of three slots or
 * paste a copied wall or shape at a clicked point.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.IO;

public partial class XFloorPlan : Form {

  /// <summary>
  /// Any exception while parsing lands in the catch below, such as a missing attribute (null
  /// .Value) or a number double.Parse rejects. If it is thrown before pagesize and sheets are
  /// assigned, the plan already open keeps its sheets and page size.
  /// </summary>
  private void loadFile(string path) {
    try {
      XmlDocument doc = new XmlDocument();
      doc.Load(path);
      XmlElement fp = doc.DocumentElement;
		
      // The page size comes from the root element, whose children are all taken to be sheets.
      // The plan's page size and sheets are replaced only once the whole file has been read.
      Size size = new Size(int.Parse(fp.GetAttribute("width")),
                          int.Parse(fp.GetAttribute("height")));

      Sheet[] loaded = new Sheet[fp.ChildNodes.Count];
      for (int s=0;s<fp.ChildNodes.Count;s++) {
        XmlNode s_node = fp.ChildNodes[s];
        // A sheet element without a name attribute makes Attributes["name"] null, so reading Value
        // throws and the load stops in the catch.
        Sheet sheet = new Sheet(s_node.Attributes["name"].Value);
        loaded[s] = sheet;

        // Enumerate all child nodes in the sheet
        for (int c=0;c<s_node.ChildNodes.Count;c++) {
          XmlNode c_node = s_node.ChildNodes[c];
          // Only "shape" and "wall" children are read; a child with any other name is passed over.
          if (c_node.Name.Equals("shape")) {
            // The shapetype number chooses the subclass. A number that matches none of the three
            // branches leaves shape1 null, and the assignment after the branches then throws into
            // the catch.
            int shapetype = int.Parse(c_node.Attributes["shapetype"].Value);
            double x0=double.Parse(c_node.Attributes["x0"].Value);
            double y0=double.Parse(c_node.Attributes["y0"].Value);
            Shape shape1=null; 
            if (shapetype == Shape.CurvedStair) {
              shape1 = new CurvedStair(x0,y0);
              CurvedStair curvedstair = (CurvedStair)shape1;
              curvedstair.angle0 = double.Parse(c_node.Attributes["angle0"].Value);
              curvedstair.angle1 = double.Parse(c_node.Attributes["angle1"].Value);
              curvedstair.stepwidth = double.Parse(c_node.Attributes["stepwidth"].Value);
              curvedstair.stepsize = double.Parse(c_node.Attributes["stepsize"].Value);
              curvedstair.steps = int.Parse(c_node.Attributes["steps"].Value);
              // string.Equals is ordinal and case-sensitive, so only the exact text "true" gives
              // true; "True" or any other value reads as false.
              curvedstair.rails = c_node.Attributes["rails"].Value.Equals("true");
            } else if (shapetype == Shape.Stair) {
              shape1 = new Stair(x0,y0);
              Stair stair = (Stair)shape1;
              stair.angle0 = double.Parse(c_node.Attributes["angle0"].Value);
              stair.angle1 = double.Parse(c_node.Attributes["angle1"].Value);
              stair.folding = c_node.Attributes["folding"].Value.Equals("true");
              stair.stepsize = double.Parse(c_node.Attributes["stepsize"].Value);
              stair.steps = int.Parse(c_node.Attributes["steps"].Value);
              stair.rails = c_node.Attributes["rails"].Value.Equals("true");
            } else if (shapetype == Shape.StairLanding) {
              shape1 = new StairLanding(x0,y0);
              StairLanding stairlanding = (StairLanding)shape1;
              stairlanding.steps = int.Parse(c_node.Attributes["steps"].Value);
            }
            // The fields shared by every shape are set after the subclass fields, and recalc runs
            // only once all of them hold file values.
            shape1.shapetype = shapetype;
            shape1.angle   = double.Parse(c_node.Attributes["angle"].Value);
            shape1.length  = double.Parse(c_node.Attributes["length"].Value);
            shape1.reverse = c_node.Attributes["reverse"].Value.Equals("true");
            shape1.type    = c_node.Attributes["type"].Value;
            shape1.width   = double.Parse(c_node.Attributes["width"].Value);
            shape1.recalc();
            sheet.shapes.Add(shape1);
          } else if (c_node.Name.Equals("wall")) {
            // Create the wall and ad it to the sheet
            Wall wall1 = new Wall();
            wall1.angle   = double.Parse(c_node.Attributes["angle"].Value);
            wall1.brick   = c_node.Attributes["brick"].Value.Equals("true");
            wall1.curve   = double.Parse(c_node.Attributes["curve"].Value);
            wall1.curved  = c_node.Attributes["curved"].Value.Equals("true");
            wall1.index   = int.Parse(c_node.Attributes["index"].Value);
            wall1.length  = double.Parse(c_node.Attributes["length"].Value);
            wall1.width   = double.Parse(c_node.Attributes["width"].Value);
            wall1.x0      = double.Parse(c_node.Attributes["x0"].Value);
            wall1.y0      = double.Parse(c_node.Attributes["y0"].Value);
            // The end point is derived, not stored: x1 = x0 + length·cos(angle) and y1 = y0 −
            // length·sin(angle), with angle in radians and y growing downward. For x0=0, y0=100,
            // length=120, angle=π/2, this gives x1≈0 and y1=−20.
            wall1.x1      = wall1.x0 + wall1.length*Math.Cos(wall1.angle);
            wall1.y1      = wall1.y0 - wall1.length*Math.Sin(wall1.angle);
            wall1.recalc();
            sheet.walls.Add(wall1);
            // Enumerate the child nodes in a wall
            foreach (XmlNode node in c_node.ChildNodes) {
              if (node.Name.Equals("gluewall0")) {
                wall1.gluemode0 = int.Parse(node.Attributes["mode"].Value);
                wall1.gwall0index = int.Parse(node.Attributes["index"].Value);
              } else if (node.Name.Equals("gluewall1")) {
                wall1.gluemode1 = int.Parse(node.Attributes["mode"].Value);
                wall1.gwall1index = int.Parse(node.Attributes["index"].Value);
              } else if (node.Name.Equals("window")) {
                // We found a window.. nicely indented, add as a node
                Window window = new Window(wall1,double.Parse(node.Attributes["x"].Value));
                window.angle     = double.Parse(node.Attributes["angle"].Value);
                window.doortype  = int.Parse(node.Attributes["doortype"].Value);
                window.mode      = int.Parse(node.Attributes["mode"].Value);
                window.opening   = node.Attributes["opening"].Value.Equals("true");
                window.panes     = int.Parse(node.Attributes["panes"].Value);
                window.panewidth = double.Parse(node.Attributes["panewidth"].Value);
                window.percent   = node.Attributes["percent"].Value.Equals("true");
                window.type      = int.Parse(node.Attributes["type"].Value);
								window.Width  = double.Parse(node.Attributes["width"].Value);
								window.recalc();
                wall1.windows.Add(window);
              }
            }
          } 
        }
      }

      // These fields are replaced only after every sheet has been parsed.
      pagesize = size;
      sheets = loaded;
      sheetbox.Items.Clear();
			
      // lastindex ends one past the largest wall index across all sheets; for indices 0, 3 and 7
      // it becomes 8, which goes to Wall.INDEX.
      int lastindex = 0;
      for (int s=0;s<sheets.Length;s++) {
        Sheet sheet = sheets[s];
        sheetbox.Items.Add(sheet.name);
        // We assume here that wall0 and wall1 are only walls involved
        foreach (Wall wall1 in sheet.walls) { 
          if (wall1.index >= lastindex) lastindex = wall1.index+1;
					
          // A non-negative glue index is looked up among walls of the same sheet only; the first
          // wall with that index wins, and an index that matches none leaves the reference as it
          // was.
          if (wall1.gwall0index >= 0) {
            foreach (Wall w in sheet.walls) {
              if (w.index==wall1.gwall0index) { wall1.gluewall0 = w; break; }
            }
          }
          if (wall1.gwall1index >= 0) {
            foreach (Wall w in sheet.walls) {
              if (w.index==wall1.gwall1index) { wall1.gluewall1 = w; break; }
            }
          }
        }
      }
      Wall.INDEX = lastindex;
			
      sheetbox.SelectedIndex = 0;
			
      // Curved walls are read without their centres, so recompute gives each sheet's walls theirs.
      for (int s=sheets.Length-1;s>0;s--) { downloadSheet(sheets[s]); recompute(); uploadSheet(sheets[s]); }
      // The loop above stops at sheet 1, so sheet 0 is loaded last, made current and recomputed
      // without being uploaded.
      downloadSheet(sheets[0]);
      cursheet = sheets[0];
      recompute();
      redrawer(this,null);
    } catch (Exception e) {
      // The error goes to the console with its stack trace and to a message box; nothing is
      // rethrown.
      Console.WriteLine(e.Message + "\n" + e.StackTrace);
      MessageBox.Show("Can't open " + path + ": " + e.Message, "Error");
    }
  }

  /// <summary>
  /// Reads the same format as loadFile but element by element. Unlike loadFile, an absent attribute
  /// is returned as null by GetAttribute: a missing sheet name gives the sheet a null name, while a
  /// missing number or flag still throws (Parse of null, or Equals on null) and reaches the catch.
  /// </summary>
  private void loadFileStreaming(string path) {
    // Load xml document

    try {
      XmlReader reader = XmlReader.Create(path);
      ArrayList sheetlist = new ArrayList();
      Sheet sheet        = null;
      Wall wall1          = null;
      // The page size keeps the plan's current value unless an XFloorPlan element supplies one.
      Size size           = pagesize;

      // This streaming variant relies on element order: glue and window elements are attached to
      // the most recently read wall, and walls and shapes to the most recently read sheet. End tags
      // carry no attributes and are passed over.
      using (reader) while (reader.Read()) {
        // Attributes are read only from start elements, so text, comments, end tags and other node
        // types are passed over.
        if (reader.NodeType != XmlNodeType.Element) continue;

        if (reader.Name.Equals("XFloorPlan")) {
          size = new Size(int.Parse(reader.GetAttribute("width")),
                             int.Parse(reader.GetAttribute("height")));
        }

        // Starting a new sheet
        else if (reader.Name.Equals("sheet")) {
          sheet = new Sheet(reader.GetAttribute("name"));
          sheetlist.Add(sheet);
        }

        // We found a wall.. directly inside sheet element
        else if (reader.Name.Equals("wall")) {
           // A wall met before any sheet element finds sheet null and throws into the catch.
           wall1 = new Wall();
           wall1.angle   = double.Parse(reader.GetAttribute("angle"));
           wall1.brick   = reader.GetAttribute("brick").Equals("true");
           wall1.curve   = double.Parse(reader.GetAttribute("curve"));
           wall1.curved  = reader.GetAttribute("curved").Equals("true");
           wall1.index   = int.Parse(reader.GetAttribute("index"));
           wall1.length  = double.Parse(reader.GetAttribute("length"));
           wall1.width   = double.Parse(reader.GetAttribute("width"));
           wall1.x0      = double.Parse(reader.GetAttribute("x0"));
           wall1.y0      = double.Parse(reader.GetAttribute("y0"));
           wall1.x1      = wall1.x0 + wall1.length*Math.Cos(wall1.angle);
           wall1.y1      = wall1.y0 - wall1.length*Math.Sin(wall1.angle);
           wall1.recalc();
           sheet.walls.Add(wall1);

        } else if (reader.Name.Equals("gluewall0")) {
           wall1.gluemode0 = int.Parse(reader.GetAttribute("mode"));
           wall1.gwall0index = int.Parse(reader.GetAttribute("index"));
        } else if (reader.Name.Equals("gluewall1")) {
           wall1.gluemode1 = int.Parse(reader.GetAttribute("mode"));
           wall1.gwall1index = int.Parse(reader.GetAttribute("index"));
        } else if (reader.Name.Equals("window")) {
           // We found a window.. nicely indented, add as a node
           Window window = new Window(wall1,double.Parse(reader.GetAttribute("x")));
           window.angle     = double.Parse(reader.GetAttribute("angle"));
           window.doortype  = int.Parse(reader.GetAttribute("doortype"));
           window.mode      = int.Parse(reader.GetAttribute("mode"));
           window.opening   = reader.GetAttribute("opening").Equals("true");
           window.panes     = int.Parse(reader.GetAttribute("panes"));
           window.panewidth = double.Parse(reader.GetAttribute("panewidth"));
           window.percent   = reader.GetAttribute("percent").Equals("true");
           window.type      = int.Parse(reader.GetAttribute("type"));
					 window.Width  = double.Parse(reader.GetAttribute("width"));
           wall1.windows.Add(window);
        } else if (reader.Name.Equals("shape")) {
          int shapetype = int.Parse(reader.GetAttribute("shapetype"));
          double x0=double.Parse(reader.GetAttribute("x0"));
          double y0=double.Parse(reader.GetAttribute("y0"));
          Shape shape = null; 
          // As in loadFile, an unknown shapetype leaves shape null and the assignment after the
          // branches throws.
          if (shapetype == Shape.CurvedStair) {
            shape = new CurvedStair(x0,y0);
            CurvedStair curvedstair = (CurvedStair)shape;
            curvedstair.angle0 = double.Parse(reader.GetAttribute("angle0"));
            curvedstair.angle1 = double.Parse(reader.GetAttribute("angle1"));
            curvedstair.stepwidth = double.Parse(reader.GetAttribute("stepwidth"));
            curvedstair.stepsize = double.Parse(reader.GetAttribute("stepsize"));
            curvedstair.steps = int.Parse(reader.GetAttribute("steps"));
            curvedstair.rails = reader.GetAttribute("rails").Equals("true");
          } else if (shapetype == Shape.Stair) {
            shape = new Stair(x0,y0);
            Stair stair = (Stair)shape;
            stair.angle0 = double.Parse(reader.GetAttribute("angle0"));
            stair.angle1 = double.Parse(reader.GetAttribute("angle1"));
            stair.folding = reader.GetAttribute("folding").Equals("true");
            stair.stepsize = double.Parse(reader.GetAttribute("stepsize"));
            stair.steps = int.Parse(reader.GetAttribute("steps"));
            stair.rails = reader.GetAttribute("rails").Equals("true");
          } else if (shapetype == Shape.StairLanding) {
            shape = new StairLanding(x0,y0);
            StairLanding stairlanding = (StairLanding)shape;
            stairlanding.steps = int.Parse(reader.GetAttribute("steps"));
          }
          shape.shapetype = shapetype;
          shape.angle   = double.Parse(reader.GetAttribute("angle"));
          shape.length  = double.Parse(reader.GetAttribute("length"));
          shape.reverse = reader.GetAttribute("reverse").Equals("true");
          shape.type    = reader.GetAttribute("type");
          shape.width   = double.Parse(reader.GetAttribute("width"));
          shape.recalc();
          sheet.shapes.Add(shape);
        }
      }

      // The sheet array is sized only after the whole stream is read, because the number of sheets
      // is not known in advance; the page size is also taken only then.
      pagesize = size;
      // Sheets are copied from the list into the array in file order while their names fill
      // sheetbox.
      sheets = new Sheet[sheetlist.Count];

      sheetbox.Items.Clear();
      int lastindex = 0;
      for (int s=0;s<sheets.Length;s++) {
        Sheet sheet1 = (Sheet)sheetlist[s];
        sheets[s] = sheet1;
        sheetbox.Items.Add(sheet1.name);
				
        // We assume here that wall0 and wall1 are only walls involved
        foreach (Wall sheetwall in sheet1.walls) { 
          if (sheetwall.index >= lastindex) lastindex = sheetwall.index+1;

          // Same glue resolution as in loadFile: same sheet only, first matching index wins.
          if (sheetwall.gwall0index >= 0) {
            foreach (Wall w in sheet1.walls) {
              if (w.index==sheetwall.gwall0index) { sheetwall.gluewall0 = w; break; }
            }
          }
          if (sheetwall.gwall1index >= 0) {
            foreach (Wall w in sheet1.walls) {
              if (w.index==sheetwall.gwall1index) { sheetwall.gluewall1 = w; break; }
            }
          }
        }
      }
      Wall.INDEX = lastindex;

      sheetbox.SelectedIndex = 0;
      // As in loadFile, recompute gives the curved walls of each sheet their centres.
      for (int s=sheets.Length-1;s>0;s--) { downloadSheet(sheets[s]); recompute(); uploadSheet(sheets[s]); }
      downloadSheet(sheets[0]);
      cursheet = sheets[0];
      recompute();
      redrawer(this,null);
    } catch (Exception e) {
      Console.WriteLine(e.Message + "\n" + e.StackTrace);
      MessageBox.Show("Can't open " + path + ": " + e.Message, "Error");
    }
  }

  /// <summary>
  /// Builds the XML text by hand and writes it in one call. The extension is added only when ".xfp"
  /// appears nowhere in the path, so "plan" becomes "plan.xfp" while "a.xfp.bak" is kept as given.
  /// IO errors are not caught here.
  /// </summary>
  private void saveFile(string path) {
    if (path.IndexOf(".xfp") == -1) path = path + ".xfp";
    // uploadSheet runs on the current sheet before sheets is walked, just as the loaders call it
    // after recomputing a sheet.
    uploadSheet(cursheet);
    StringBuilder output = new StringBuilder();

    // The version attribute is written, but neither loader reads it.
    output.Append("<XFloorPlan version=\"1\" width=\"" + pagesize.Width + 
                                             "\" height=\"" + pagesize.Height + "\">\n");

    for (int s=0;s<sheets.Length;s++) {
      Sheet sheet = sheets[s];
      // SecurityElement.Escape replaces <, >, &, " and ' in the sheet name with entities, so the
      // name cannot break the attribute quoting.
      output.Append("<sheet name=\"" + System.Security.SecurityElement.Escape(sheet.name) + "\">\n");
      foreach (Wall wall in sheet.walls) {
        // Numbers are written with default ToString, which uses the current culture, and the
        // loaders parse with double.Parse under the current culture as well.
        output.Append("<wall index=\"" + wall.index + 
                            "\" x0=\"" + wall.x0 + 
                            "\" y0=\"" + wall.y0 + 
                            "\" length=\"" + wall.length + 
                            "\" angle=\"" + wall.angle + 
                            "\" width=\"" + wall.width +
                            "\" curved=\"" + (wall.curved?"true":"false") +
                            "\" brick=\"" + (wall.brick?"true":"false") + 
                            "\" curve=\"" + wall.curve + "\">\n");
        // The index written is the referenced wall's own index, which the loaders read back into
        // gwall0index; a wall without a reference gets no glue element at all.
        if (wall.gluewall0 != null) {
          output.Append("<gluewall0 index=\"" + wall.gluewall0.index + "\" mode=\"" + wall.gluemode0 + "\"></gluewall0>\n");
        }
        if (wall.gluewall1 != null) {
          output.Append("<gluewall1 index=\"" + wall.gluewall1.index + "\" mode=\"" + wall.gluemode1 + "\"></gluewall1>\n");
        }
        // Windows are written inside their wall element, which loadFile needs to find them as
        // children and loadFileStreaming needs to attach them to the last wall read.
        foreach (Window wind in wall.windows) {
          output.Append("<window angle=\"" + wind.angle + 
                              "\" doortype=\"" + wind.doortype +
                              "\" mode=\"" + wind.mode +
                              "\" opening=\"" + (wind.opening?"true":"false") + 
                              "\" panes=\"" + wind.panes +
                              "\" panewidth=\"" + wind.panewidth +
                              "\" percent=\"" + (wind.percent?"true":"false") +
                              "\" type=\"" + wind.type +
                              "\" width=\"" + wind.Width +
                              "\" x=\"" + wind.X +
                              "\"></window>\n");
        }
        output.Append("</wall>\n");
      }
      foreach (Shape shape in sheet.shapes) {
        // The trailing space closes the common attributes; subclass attributes follow, and a shape
        // of any other shapetype ends its start tag right after that space.
        output.Append("<shape angle=\"" + shape.angle + 
                           "\" length=\"" + shape.length + 
                           "\" reverse=\"" + (shape.reverse?"true":"false") + 
                           "\" shapetype=\"" + shape.shapetype + 
                           "\" type=\"" + shape.type + 
                           "\" width=\"" + shape.width + 
                           "\" x0=\"" + shape.x0 + 
                           "\" y0=\"" + shape.y0 + 
                           "\" ");
        if (shape.shapetype == Shape.CurvedStair) {
          CurvedStair curvedstair = (CurvedStair)shape;
          output.Append("angle0=\"" + curvedstair.angle0 +
                            "\" angle1=\"" + curvedstair.angle1 + 
                            "\" stepwidth=\"" + curvedstair.stepwidth +
                            "\" stepsize=\"" + curvedstair.stepsize +
                            "\" rails=\"" + (curvedstair.rails?"true":"false") +
                            "\" steps=\"" + curvedstair.steps + "\"" );
        } else if (shape.shapetype == Shape.Stair) {
          Stair stair = (Stair)shape;
          output.Append("angle0=\"" + stair.angle0 +
                            "\" angle1=\"" + stair.angle1 + 
                            "\" folding=\"" + (stair.folding?"true":"false") + 
                            "\" stepsize=\"" + stair.stepsize +
                            "\" rails=\"" + (stair.rails?"true":"false") +
                            "\" steps=\"" + stair.steps + "\"");
        } else if (shape.shapetype == Shape.StairLanding) {
          StairLanding stairlanding = (StairLanding)shape;
          output.Append("steps=\"" + stairlanding.steps + "\"");
        }
        output.Append("></shape>\n");
      }
      output.Append("</sheet>\n");
    }
    output.Append("</XFloorPlan>\n");

    // File.WriteAllText replaces any existing file with the text, encoded as UTF-8.
    File.WriteAllText(path,output.ToString());
  }

  // Size to string
  private string sizeToString(double inches) {
		// Splits inches into feet, whole inches and eighths. For 15.375: feet=1, _inches=3,
		// frac=round(0.375·8)=3, giving 1'3" 3/8. For 11.97, frac rounds to 8, so _inches carries
		// to 12, then to 0 with feet=1, giving 1'0". Even eighths are shown reduced (2 as 1/4),
		// and an empty fraction leaves a trailing space.
		int feet = (int)inches / 12;
		int _inches = (int)inches - feet*12;
		int frac = (int)Math.Round((inches-(int)inches)*8);
		string fracstring = "";
		if (frac == 2) fracstring = "1/4";
		else if (frac == 4) fracstring = "1/2";
		else if (frac == 6) fracstring = "3/4";
		else if (frac == 8) { 
			_inches++;
			if (_inches == 12) { _inches = 0; feet++; }
		} else if (frac % 2 == 1) fracstring = frac + "/8";
    if (feet > 0) return feet + "'" + _inches + "\" " + fracstring;
    else return _inches + "\" " + fracstring;
  }

  /// <summary>
  /// Adds a 4-pixel-thick sunken panel to comp; len1 is its width when horizontal and its height
  /// otherwise.
  /// </summary>
  private Panel addSeparator(Control comp, int x1, int y1, int len1, bool horizontal) {
    Panel s1 = new Panel();
    if (horizontal) s1.SetBounds(x1,y1,len1,4);
    else s1.SetBounds(x1,y1,4,len1);
    s1.BorderStyle = BorderStyle.Fixed3D;
    comp.Controls.Add(s1);
    return s1;
  }

  /// <summary>
  /// Adds a label with the given text and bounds to comp and returns it.
  /// </summary>
  private Label addLabel(Control comp,Rectangle bounds, string text) {
    Label l1 = new Label();
    l1.Text = text;
    l1.Bounds = bounds;
    comp.Controls.Add(l1);
    return l1;
  }

  // Accept sizes like 15'7" or 1/4 or 3" 1/4
  private double parseSize(string str) {
    // Spaces are removed first, so "3\" 1/4" becomes 3"1/4, and each mark is found at its first
    // position.
    str = str.Replace(" ","");
    try {
      int feetindex = str.IndexOf("'");
      int inchesindex = str.IndexOf("\"");
      int fracindex  = str.IndexOf("/");
      // A text with no foot mark, inch mark or fraction, such as "" or "150", is not a size.
      if (feetindex < 0 && inchesindex < 0 && fracindex < 0) return -1;
      double feet = 0;
      double inches = 0;
      if (feetindex >= 0) feet = double.Parse(str.Substring(0,feetindex));
      if (inchesindex >= 0) {
        // With no foot mark, feetindex is −1, so the inch number starts at 0. For 15'7": feet=15,
        // inches=7, result 187.
        inches = double.Parse(str.Substring(feetindex+1,inchesindex-feetindex-1));
      }
      if (fracindex >= 0) {
        // The numerator starts right after the inch mark, or at 0 when there is none. For 3"1/4
        // this gives 3 + 1/4 = 3.25, and for 1/4 alone 0.25. A fraction after feet with no inch
        // mark, such as 5'1/2, reads "5'1" as the numerator, fails to parse and returns −1.
        double num =   double.Parse(str.Substring(inchesindex+1,fracindex-inchesindex-1));
        double denom = double.Parse(str.Substring(fracindex+1,str.Length-fracindex-1));
        if (denom == 0) return -1;
        inches = inches + num/denom;
      }
      return feet*12 + inches;
    } catch (Exception) {}
    return -1;
  }

  /// <summary>
  /// Repaints the whole plan on every call: walls and their windows, optional length labels,
  /// handles for the selected walls and window, free points, shapes, shape handles and the current
  /// point. Plan coordinates are multiplied by zoom to get pixels. Each handle is a 6×6 rectangle
  /// offset by 3 so it sits centred on its point.
  /// </summary>
  private void redraw(object sender,EventArgs e) {
    // The off-screen bitmap is made at the picture box image size, and made again, the old one
    // released, when a zoom has changed that size.
    if (plan != null && plan.Size != planbox.Image.Size) { plan.Dispose(); plan = null; }
    // After the step above, plan is either null or already the image size, so a new bitmap is made
    // only when it is null.
    if (plan == null || plan.Size != planbox.Image.Size) plan = new Bitmap(planbox.Image.Width,planbox.Image.Height);
    Graphics g = Graphics.FromImage(plan);
    // Only this pen is created per call and disposed at the end; the other pens and brushes used
    // here are shared fields.
    Pen p_gray = new Pen(b_gray);
    g.Clear(Color.White);
    g.DrawRectangle(p_black,new Rectangle(0,0,planbox.Image.Width-1,planbox.Image.Height-1));


    foreach (Wall wall1 in walls) {
      // getWallShape returns the outline in plan units; each vertex is scaled by zoom and rounded
      // to a pixel.
      PointD[] wallshape = getWallShape(wall1);
      Point[] list = new Point[wallshape.Length];
      for (int i=0;i<list.Length;i++) 
        list[i] = new Point((int)Math.Round(wallshape[i].X*zoom),(int)Math.Round(wallshape[i].Y*zoom));
      g.FillPolygon(b_gray,list);
      
      g.DrawPolygon(p_gray,list);

      foreach (Window wind in wall1.windows) {
        // A window is drawn only when its far edge, its center plus half its width, lies before
        // or at the wall end.
        if (wind.X + wind.Width / 2 <= wall1.length) {
          // recalc runs just before drawing, so the window's drawn geometry follows the wall's
          // current state.
          wind.recalc();
          drawWindow(wind,g);
        }
      }

			// Display wall length indicator
      if (is_walllength) {
      	PointD midpoint = wall1.midpoint;
        // The length text is placed 20 pixels left of and 18 pixels above the scaled wall
        // midpoint.
        g.DrawString(sizeToString(wall1.length),font8,b_black,
					(float)(midpoint.X*zoom-20),(float)(midpoint.Y*zoom-18));
      }
    } 

    // Draw wall endpoints
    if (wall != null) {
      Rectangle r;
      r = new Rectangle((int)(wall.x0*zoom)-3,(int)(wall.y0*zoom)-3,6,6);
      g.FillEllipse(b_green, r);
      g.DrawEllipse(p_black, r);
      r = new Rectangle((int)(wall.x1*zoom)-3,(int)(wall.y1*zoom)-3,6,6);
      g.FillRectangle(b_green, r);
      g.DrawRectangle(p_black, r);
      if (wall.curved) {
        // A curved wall's middle handle sits at getCurvePoint, and a 10-pixel cross marks radx,
        // rady.
        PointD point = wall.getCurvePoint();
        r = new Rectangle((int)(point.X*zoom)-3,(int)(point.Y*zoom)-3,6,6);
        g.FillRectangle(b_green, r);
        g.DrawRectangle(p_black, r);
        int centerx = (int)(wall.radx*zoom); 
        int centery = (int)(wall.rady*zoom);
        g.DrawLine(p_black,centerx,centery-5,centerx,centery+5);
        g.DrawLine(p_black,centerx-5,centery,centerx+5,centery);
      } else {
        // A straight wall's middle handle is the average of its end points, scaled by zoom.
        r = new Rectangle((int)((wall.x1+wall.x0)*zoom/2)-3,(int)((wall.y0+wall.y1)*zoom/2)-3,6,6);
        g.FillRectangle(b_green, r);
        g.DrawRectangle(p_black, r);
      }
    }
    // Draw endpoints of wall 2
    if (wall2 != null) {
      Rectangle r;
      r = new Rectangle((int)(wall2.x0*zoom)-3,(int)(wall2.y0*zoom)-3,6,6);
      g.FillEllipse(b_red, r);
      g.DrawEllipse(p_black, r);
      r = new Rectangle((int)(wall2.x1*zoom)-3,(int)(wall2.y1*zoom)-3,6,6);
      g.FillRectangle(b_red, r);
      g.DrawRectangle(p_black, r);
    }
    // Draw endpoints of wall 3
    if (wall3 != null) {
      Rectangle r;
      r = new Rectangle((int)(wall3.x0*zoom)-3,(int)(wall3.y0*zoom)-3,6,6);
      g.FillEllipse(b_orange, r);
      g.DrawEllipse(p_black, r);
      r = new Rectangle((int)(wall3.x1*zoom)-3,(int)(wall3.y1*zoom)-3,6,6);
      g.FillRectangle(b_orange, r);
      g.DrawRectangle(p_black, r);
    }

    // Draw window snap points
    if (window != null) {
      PointD p0 = null;
      PointD p1 = null;
      Wall wall1 = window.wall;
      if (!wall1.curved) {
        // On a straight wall the window's edges lie at X ± Width/2 along the wall direction, with
        // the same y-minus convention as the loaders. For x0=0, y0=0, angle 0, X=30, Width=20, the
        // edges are (20,0) and (40,0).
        p0 = new PointD(wall1.x0 + (window.X-window.Width/2)*Math.Cos(wall1.angle),wall1.y0-(window.X-window.Width/2)*Math.Sin(wall1.angle));
        p1 = new PointD(wall1.x0 + (window.X+window.Width/2)*Math.Cos(wall1.angle),wall1.y0-(window.X+window.Width/2)*Math.Sin(wall1.angle));
      } else {
        // On a curved wall, half the width turns into an angle Width/2/rad (arc length over
        // radius) on either side of wallangle around radx, rady. For rad=100 and Width=20 that is
        // ±0.1 radians.
        p0 = new PointD(wall1.radx+wall1.rad*Math.Cos(window.wallangle+window.Width/2/wall1.rad),wall1.rady-wall1.rad*Math.Sin(window.wallangle+window.Width/2/wall1.rad));
        p1 = new PointD(wall1.radx+wall1.rad*Math.Cos(window.wallangle-window.Width/2/wall1.rad),wall1.rady-wall1.rad*Math.Sin(window.wallangle-window.Width/2/wall1.rad));
      } 
      Rectangle r;
      r = new Rectangle((int)(p0.X*zoom)-3,(int)(p0.Y*zoom)-3,6,6);
      g.FillEllipse(b_green, r);
      g.DrawEllipse(p_black, r);
      r = new Rectangle((int)(p1.X*zoom)-3,(int)(p1.Y*zoom)-3,6,6);
      g.FillRectangle(b_green, r);
      g.DrawRectangle(p_black, r);
    }

    // Draw points
    foreach (PointD p in points) {
      Rectangle r = new Rectangle((int)(p.X*zoom)-3,(int)(p.Y*zoom)-3,6,6);
      g.FillRectangle(b_green, r);
      g.DrawRectangle(p_black, r);
    }

    // Draw shapes
    foreach (Shape shape1 in shapes) {
      // Each shape draws itself at the given zoom.
      shape1.paint(g,zoom);
    }

    // Draw boundary checkpoints for shape
    if (shape != null) {
    	for (int i=0;i<shape.points.Length;i++) {
	      Rectangle r = new Rectangle((int)Math.Round(shape.points[i].X*zoom)-3,(int)Math.Round(shape.points[i].Y*zoom)-3,6,6);
	      // A rigid shape shows every point as a square. Otherwise only point 0 and points after
	      // index 3 are drawn, as circles, and points 1 to 3 get no handle.
	      if (shape.rigid) {
	        g.FillRectangle(b_green, r);
	        g.DrawRectangle(p_black, r);
	      } else if (i == 0 || i > 3) {
	        g.FillEllipse(b_green,r);
	        g.DrawEllipse(p_black,r);
	      }
      }
    }

    // Draw boundary checkpoints for shape2
    if (shape2 != null) {
    	for (int i=0;i<shape2.points.Length;i++) {
	      Rectangle r = new Rectangle((int)Math.Round(shape2.points[i].X*zoom)-3,(int)Math.Round(shape2.points[i].Y*zoom)-3,6,6);
	      g.FillRectangle(b_red, r);
	      g.DrawRectangle(p_black, r);
      }
    }

    // Draw boundary checkpoints for shape3
    if (shape3 != null) {
    	for (int i=0;i<shape3.points.Length;i++) {
	      Rectangle r = new Rectangle((int)Math.Round(shape3.points[i].X*zoom)-3,(int)Math.Round(shape3.points[i].Y*zoom)-3,6,6);
	      g.FillRectangle(b_orange, r);
	      g.DrawRectangle(p_black, r);
      }
    }

    // Draw the current point
    if (pointd != null) {
      Rectangle r = new Rectangle((int)(pointd.X*zoom)-3,(int)(pointd.Y*zoom)-3,6,6);
      g.FillRectangle(b_blue, r);
      g.DrawRectangle(p_black, r);
    }

    // The finished bitmap is copied onto the picture box image, and Refresh makes the control
    // repaint it.
    Graphics g2 = Graphics.FromImage(planbox.Image);
    g2.DrawImage(plan,new Point(0,0));
    planbox.Refresh();
    g.Dispose();
    g2.Dispose();
    p_gray.Dispose();
  }

  /// <summary>
  /// Offers the shapes in list1 by position number. Each item's Tag holds its index, and the click
  /// handler captures list1 and order. Order 1 makes the choice the selected shape, resets with
  /// false and loads its properties; orders 2 and 3 only fill shape2 or shape3, and any other order
  /// does nothing on click.
  /// </summary>
  private void showShapePickMenu(ArrayList list1,int order) {
    ContextMenuStrip menu = new ContextMenuStrip();
    ToolStripMenuItem[] items = new ToolStripMenuItem[list1.Count];
    for (int i=0;i<items.Length;i++) {
      items[i] = new ToolStripMenuItem(i.ToString());
      items[i].Tag = i;
      items[i].Click += delegate(object sender, EventArgs e) {
        int index = (int)((ToolStripMenuItem)sender).Tag;
        if (order == 1) {
          shape = (Shape)list1[index];
          reset(false);
          loadProperties(shape);
          redrawer(this,null);
        } else if (order == 2) {
          shape2 = (Shape)list1[index];
          redrawer(this,null);
        } else if (order == 3) {
          shape3 = (Shape)list1[index];
          redrawer(this,null);
        }
      };
    }

    menu.Items.AddRange(items);
    // The label is inserted ahead of the shape items, which shift down one place; the handlers
    // read the index from Tag, so the shift does not change which shape is chosen.
    menu.Items.Insert(0,new ToolStripLabel());
    menu.Items.Add(new ToolStripSeparator());
    // Cancel has no handler; choosing it only closes the menu.
    menu.Items.Add("Cancel");
    // Item 0 is the label inserted above, so setting its text labels the menu with the slot
    // number.
    menu.Items[0].Text = (order==1?1:order==2?2:3).ToString();

    menu.Bounds = new Rectangle(0,0,75,200);
    Point p1 = MousePosition;
    // The menu position is the mouse position shifted by the form's location plus 10 and 35
    // pixels.
    p1.X -= Location.X + 10;
    p1.Y -= Location.Y + 35;
    menu.Show(p1);
  }

  /// <summary>
  /// x2 and y2 are pixel positions that are divided by zoom to get plan units. Each item is enabled
  /// only when there is something to paste, and each handler checks again for null before cloning.
  /// Pasting a clone keeps the copy for further pastes.
  /// </summary>
  private void showPasteMenu(int x2,int y2) {
    ContextMenuStrip menu = new ContextMenuStrip();
    ToolStripMenuItem paste_wall = new ToolStripMenuItem("Paste wall");
    ToolStripMenuItem paste_shape = new ToolStripMenuItem("Paste shape");
    paste_wall.Enabled = copywall != null;
    paste_shape.Enabled = copyshape != null;
    paste_wall.Click += delegate(object a, EventArgs b) {
      if (copywall == null) return;
      // This local wall2 is not the wall2 field that redraw marks in red; the pasted wall becomes
      // the selected wall instead.
      Wall wall2 = copywall.clone();
      wall2.x0 = x2 / zoom;
      wall2.y0 = y2 / zoom;
      // The clone keeps its length and angle, so the end point is derived again from the new
      // start, as in the loaders.
      wall2.x1 = wall2.x0 + wall2.length*Math.Cos(wall2.angle);
      wall2.y1 = wall2.y0 - wall2.length*Math.Sin(wall2.angle);
      wall2.recalc();
      wall = wall2;
      walls.Add(wall2);
      loadProperties(wall);
      redrawer(this,null);
    };
    paste_shape.Click += delegate(object a, EventArgs b) {
      if (copyshape == null) return;
      // This local shape2 is not the shape2 field; the pasted shape is added to shapes and made
      // the selected shape.
      Shape shape2 = copyshape.clone();
      shape2.x0 = x2 / zoom;
      shape2.y0 = y2 / zoom;
			shapes.Add(shape2);
      shape2.recalc();
      shape = shape2;
      loadProperties(shape);
      redrawer(this,null);
      // Every shape's start point is written to the console after each paste.
      foreach (Shape s in shapes) Console.WriteLine(s.x0 + "," + s.y0);
    };
    menu.Items.Add(paste_wall);
    menu.Items.Add(paste_shape);
    menu.Items.Add(new ToolStripSeparator());
    menu.Items.Add("Cancel");

    menu.Bounds = new Rectangle(0,0,75,200);
    Point p1 = MousePosition;
    p1.X -= Location.X + 10;
    p1.Y -= Location.Y + 35;
    menu.Show(p1); 
  }

  /// <summary>
  /// Each resize of the form lays out the controls again.
  /// </summary>
  private void onResize(object a,EventArgs b) { resizeComponents(); }

  private void onSaveSettings(object a,EventArgs b) { saveSettings(); }
}
