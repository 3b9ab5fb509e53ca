/*
 * Handles a click on the floor-plan canvas. It converts the mouse position to plan units by
 * dividing by zoom, then branches on the form's shared selection state: shape, wall, wall2,
 * window, pointd, curpoint, gluemode and the points list. With a shape handle chosen, the first
 * click picks the handle point or toggles rigidity, and the next click resizes, drags,
 * corner-glues or glues the shape to another shape. Otherwise it selects walls, windows or shapes
 * and opens right-click menus. It then places windows, doors and stairs, edits the selected wall's
 * ends or curve, or builds a new wall from two clicks with wall and angle snapping. Most branches
 * end by refreshing properties and calling redrawer, and clearProperties blanks the property text
 * boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public partial class XFloorPlan : System.Windows.Forms.Form
{
	private void planClick(int x2,int y2,MouseEventArgs e)
	{
		// Plan coordinates are the pixel position scaled by zoom, and pt truncates them to
		// integers for the contains hit tests used throughout.
		double x=x2/zoom;
		double y=y2/zoom;
		Point pt=new Point((int)x,(int)y);
		// Snapshot of the snap target before this click's hit tests can replace it. Later branches
		// compare wall2 with oldwall, so snapping only happens when the click lands on the wall
		// that was already the target.
		Wall oldwall=wall2;
		planbox.Focus();
		// modify shape points on mouse point
		if (shape!=null && pointd==null && curpoint>=0) {
			// Handle 8 toggles rigidity, and any other handle index selects that shape point as
			// the one being moved.
			if (curpoint==8) shape.rigid=!shape.rigid;
			else pointd=shape.points[curpoint];
			// Glue state is cleared so the next click starts a fresh glue search.
			gluemode=-1;wall2=null;shape2=null;planbox.Cursor=Cursors.Arrow;
			// start corner glue
			if ((shape.rigid && curpoint == 0) || curpoint == 1 || curpoint == 2 || curpoint == 3) {
				sbp_hint.Text="Select the first shape or wall";
				cornerglue=1;
			}
			redrawer(this,null);
		} else if (shape!=null && pointd!=null) { // modify a shape
			if (curpoint>8) { // drag the shape
				shapeClick(x,y);
			} else if (cornerglue>0) { // corner glue
				cornerGlue(pt);
			} else {
				// find shape2 or wall2 under mouse to glue
				foreach (Shape ss in shapes) {
					// Takes the first other shape whose bounds contain the click. A shape already
					// stored in shape2 is skipped, so shape2 keeps its value and loadIntersects is
					// not called again for it.
					if (shape!=ss && shape2!=ss && contains(pt,pointsFromDouble(ss.bounds))) {
						shape2=ss;loadIntersects();break;
					}
				}
				// found_wall is true only when this click hit a straight wall other than the
				// current wall2. Curved walls are never glue targets here.
				bool found_wall=false;
				foreach (Wall ww in walls) {
					if (wall2!=ww && !ww.curved && contains(pt,pointsFromDouble(ww.bounds))) {
						wall2=ww;found_wall=true;break;
					}
				}
				// normal rectangle size move
				if ((shape2==null && wall2==null) || (wall2!=null && !found_wall)) {
					shape.x0=rectangle.X;shape.y0=rectangle.Y;
					shape.angle=rectangle.angle;
					shape.width=rectangle.Width;shape.length=rectangle.Length;
					shape.recalc();
					pointd=null;
					loadProperties(shape);
				} else if (shape2!=null && gluemode>0) { // glue modes
					// A non-rigid shape ignores glue and applies the rectangle instead.
					if (!shape.rigid) {
						shape.x0=rectangle.X;shape.y0=rectangle.Y;
						shape.angle=rectangle.angle;
						shape.width=rectangle.Width;shape.length=rectangle.Length;
						shape.recalc();
						pointd=null;
						loadProperties(shape);
						redrawer(this,null);
						return;
					}
					// Modes 1 to 4 pick an edge of shape2: 1 is point 0 to 1, 2 is 1 to 2, 3 is 2
					// to 3 and 4 is 3 to 0.
					if (gluemode<5) {
						PointD p1=shape2.points[0],p2=shape2.points[1]; // nearest line
						if (gluemode==2) { p1=shape2.points[1];p2=shape2.points[2]; }
						else if (gluemode==3) { p1=shape2.points[2];p2=shape2.points[3]; }
						else if (gluemode==4) { p1=shape2.points[3];p2=shape2.points[0]; }
						double angle=getAngle(p1.X,p1.Y,p2.X,p2.Y);
						// The click's distance from p1 is laid along the edge direction. For an
						// edge at angle 0 and a click 5 units from p1, pointd becomes p1 plus
						// (5,0). Y is subtracted because angles here grow with Y decreasing.
						double len=Math.Sqrt((x-p1.X)*(x-p1.X)+(y-p1.Y)*(y-p1.Y)); // projected length
						pointd=new PointD(p1.X+len*Math.Cos(angle),p1.Y-len*Math.Sin(angle));
					} else if (gluemode<14) { // corner glue snapping
						// Modes 10 to 13 snap to corner bounds[0..3] and are then reduced to 1 to
						// 4 for glueShape, so 10 becomes 1.
						pointd=shape2.bounds[gluemode-10];
						gluemode=gluemode-9;
					} else if (gluemode<=24) { // middle of edge
						// Modes 21 to 24 snap to the midpoint of a bounds edge and are reduced by
						// 20. For example, 22 gives the midpoint of bounds[1] and bounds[2] and
						// becomes mode 2.
						if (gluemode==21) pointd=new PointD((shape2.bounds[0].X+shape2.bounds[1].X)/2,(shape2.bounds[0].Y+shape2.bounds[1].Y)/2);
						else if (gluemode==22) pointd=new PointD((shape2.bounds[1].X+shape2.bounds[2].X)/2,(shape2.bounds[1].Y+shape2.bounds[2].Y)/2);
						else if (gluemode==23) pointd=new PointD((shape2.bounds[2].X+shape2.bounds[3].X)/2,(shape2.bounds[2].Y+shape2.bounds[3].Y)/2);
						else if (gluemode==24) pointd=new PointD((shape2.bounds[3].X+shape2.bounds[0].X)/2,(shape2.bounds[3].Y+shape2.bounds[0].Y)/2);
						gluemode=gluemode-20;
					}
					glueShape(shape,shape2,curpoint,gluemode);
					shape.recalc();
					loadProperties(shape);
				}
				loadProperties(shape);
				redrawer(this,null);
			}
		} else {
			// do actions or properties load and element selection
			if (e.Button==MouseButtons.Right || !(element.Equals("select") && curpoint>=0 && pointd==null)) {
				if (is_wallsnap) {
					foreach (Wall ww in walls) { // if found a wall
						// Only the first wall whose bounds contain the click is used, because of
						// the break below.
						Point [] pts=pointsFromDouble(ww.getBounds());
						if (contains(pt,pts)) {
							// A right click makes the wall the sole selection. A left click
							// selects it unless an endpoint is being moved without along mode, in
							// which case it becomes the intersect target. Other tools only set it
							// as the snap target.
							if (e.Button==MouseButtons.Right) { // left/right click
								wall=ww;wall2=null;window=null;pointd=null;shape=null;shape2=null;
								loadProperties(wall);
							} else if (element.Equals("select")) {
								if (wall==null || pointd==null || along) { // select wall
									wall=ww;wall2=null;pointd=null;curpoint=-1;
									shape=null;shape2=null;window=null;
									loadProperties(wall);
								} else wall2=ww; // angle intersect line
							} else wall2=ww; // snap intersect or line stretch
							redrawer(this,null);
							break;
						} 
					}
				}
				// Windows are tested after walls, so a window hit replaces the wall selection. The
				// break leaves only the inner loop, so the remaining walls' windows are still
				// scanned.
				if (element.Equals("select")) { // if there is window select
					foreach (Wall ww in walls) { 
						foreach (Window ws in ww.windows) {
							Point [] pts=pointsFromDouble(ws.bounds);
							if (contains(pt,pts)) {
								window=ws;wall2=null;wall=null;
								loadProperties(window);
								redrawer(this,null);
								break;
							}
						}
					}
				}
				if (element.Equals("select")) {
					// selectShape takes the raw screen coordinates, not the zoomed ones.
					selectShape(x2,y2,1);
					// A selected shape clears other selection state and ends a left click, so
					// shapes take priority over drawing; a right click goes on to the menus.
					if (shape!=null) {
						// A selected shape clears other selection state and ends a left click, so
						// shapes take priority over drawing; a right click goes on to the menus.
						reset(false);
						loadProperties(shape);
						redrawer(this,null);
						if (e.Button!=MouseButtons.Right) return;
					}
				}
				if (e.Button==MouseButtons.Right) {
					// check for empty space
					bool ok=false;
					foreach (Shape ss in shapes) {
						if (contains(pt,pointsFromDouble(ss.bounds))) {
							ok=true;break;
						}
					}
					foreach (Wall ww in walls) {
						if (contains(pt,pointsFromDouble(ww.bounds))) { ok=true;break; }
						foreach (Window ws in ww.windows) {
							if (contains(pt,pointsFromDouble(ws.bounds))) { ok=true;break; }
						}
						if (ok) break;
					}
					if (!ok) {
						rightClick(x2,y2);
						return;
					}
				}
				// When an element is selected, the right-click menu is chosen in the order shape,
				// then window, then wall.
				if (e.Button==MouseButtons.Right && shape!=null) {
					shapeRightClick(x2,y2);
					return;
				} else if (e.Button==MouseButtons.Right && window!=null) {
					windowRightClick(x2,y2);
					return;
				} else if (e.Button==MouseButtons.Right && wall!=null) {
					wallRightClick(x2,y2);
					return;
				}
			}
			// draw element
			if (element.IndexOf("Window")>=0 || element.IndexOf("Door")>=0 || element.IndexOf("Opening")>=0) {
				// Openings are placed only on a left click while a wall is the snap target with
				// gluemode 1.
				if (wall2!=null && gluemode==1 && e.Button==MouseButtons.Left) {
					addWindow(x,y);
				}
			} else if (element.IndexOf("Stair")>=0) {
				addStair(x,y);
				loadProperties(shape);
			} else if (element.Equals("select")) {
				// On the first click on a selected wall's handle, pointidx records what is being
				// edited: 0 is the start, 1 is the end and 2 is the middle or curve point.
				if (wall!=null && wall2==null && curpoint>=0 && pointd==null) { // first click on wall select
					if (curpoint==0) { pointd=new PointD(wall.x0,wall.y0);pointidx=0; }
					else if (curpoint==1) { pointd=new PointD(wall.x1,wall.y1);pointidx=1; }
					else if (curpoint==2) { 
						if (!wall.curved) pointd=new PointD((wall.x1+wall.x0)/2,(wall.y0+wall.y1)/2);
						else pointd=wall.getCurvePoint();
						pointidx=2; }
				} else if (pointd!=null && wall2==null) { // second click or drag
					if (pointidx==2) { // curve part
						double mx=(wall.x0+wall.x1)/2,my=(wall.y0+wall.y1)/2;
						// curvesnap chooses which side of the chord the bulge goes. Side 1 lies on
						// the perpendicular rangle (the wall angle plus 90 degrees), and side 2
						// lies on the opposite side. The handle's distance from the chord midpoint
						// is the click's distance from it.
						if (curvesnap!=0) {
							double rangle=wall.angle+Math.PI/2;
							double len=Math.Sqrt((mx-x)*(mx-x)+(my-y)*(my-y));
							if (rangle>2*Math.PI) rangle=rangle-2*Math.PI; // calculos simples
							if (curvesnap==1) {
								pointd.X=mx-len*Math.Cos(rangle);
								pointd.Y=my+len*Math.Sin(rangle);
							} else if (curvesnap==2) {
								pointd.X=mx+len*Math.Cos(rangle);
								pointd.Y=my-len*Math.Sin(rangle);
							}
							wall.curved=true;
							len=Math.Sqrt((pointd.X-mx)*(pointd.X-mx)+(pointd.Y-my)*(pointd.Y-my));
							// This is the circle radius from the sagitta s and chord c:
							// (4s²+c²)/(8s). A chord of 10 with a sagitta of 5 gives (100+100)/40
							// = 5, which is a semicircle.
							wall.rad=(4*len*len+wall.length*wall.length)/(8*len);
							if (curvesnap==2) {
								// The centre sits one radius back from the handle along the same
								// perpendicular. curve stores the sagitta, signed by side.
								wall.radx=pointd.X-wall.rad*Math.Cos(rangle);
								wall.rady=pointd.Y+wall.rad*Math.Sin(rangle);
								wall.curve=len; // positive
							} else if (curvesnap==1) {
								wall.radx=pointd.X+wall.rad*Math.Cos(rangle);
								wall.rady=pointd.Y-wall.rad*Math.Sin(rangle);
								wall.curve=-len; // negative
							}							
						} else if (wall.curved && along) {
							wall.curved=false;
							pointd=new PointD(mx,my);
						}
					} else if (along) { // along the wall
						// Slides the point along the wall's own line. For a mostly horizontal wall
						// it uses y = comps[0]*x + comps[1], and otherwise it uses x as a function
						// of y, which avoids steep slopes.
						if (Math.Abs(Math.Cos(wall.angle))>Math.Abs(Math.Sin(wall.angle))) { // mostly horizontal
							double[] comps=wall.getComponents();
							pointd.Y=comps[0]*x+comps[1];
							pointd.X=x;
						} else {
							double[] comps=wall.getYComponents(); // mostly vertical
							pointd.X=comps[0]*y+comps[1];
							pointd.Y=y;
						}
					}
					// point alignment
					if (snapangle>=0 && is_anglesnap) {
						// The pivot is the opposite end. The moved end keeps the click's distance
						// from the pivot but lies at snapangle.
						double px=wall.x0,py=wall.y0;
						if (pointidx==0) { px=wall.x1;py=wall.y1; }
						double len=Math.Sqrt((x-px)*(x-px)+(y-py)*(y-py));
						System.Console.WriteLine(len);
						pointd.X=px+len*Math.Cos(snapangle);
						pointd.Y=py-len*Math.Sin(snapangle);
					}
					if (pointidx==0) {
						wall.x0=pointd.X;wall.y0=pointd.Y;
					} else if (pointidx==1) {
						wall.x1=pointd.X;wall.y1=pointd.Y;
					}
					// With neither along mode nor angle snap, the endpoint follows the raw click
					// and overrides the values set above.
					if (!along && snapangle<0) { // radial from clicked point
						if (pointidx==0) {
							wall.x0=x;wall.y0=y;
							pointd.X=x;pointd.Y=y;
						} else if (pointidx==1) {
							wall.x1=x;wall.y1=y;
							pointd.X=x;pointd.Y=y;
						}
					}
					wall.recalc();
					// recalc runs first so that walls glued to this one are pulled to its updated
					// geometry.
					wall.pullGlued();
				} else if (pointd!=null && wall2!=null && wall2==oldwall && is_wallsnap) { // snap glue to other wall
					// The old glue at this end is removed before a new link is written.
					wall.unglue(pointidx); // glue is changing
					double px=wall.x0,py=wall.y0;
					if (pointidx==0) { px=wall.x1;py=wall.y1; }
					if (snapangle>=0 && gluemode==3) { // angle glue
						// A 200-unit segment from the fixed end in the snapangle direction is
						// intersected with wall2's line. A null result leaves the wall unchanged.
						double[] s1=getIntersect(px,py,px+200*Math.Cos(snapangle),py-200*Math.Sin(snapangle),wall2.x0,wall2.y0,wall2.x1,wall2.y1);
						if (s1!=null) { // intersect line
							pointd.X=s1[0];pointd.Y=s1[1];
							if (pointidx==0) {
								wall.x0=pointd.X;wall.y0=pointd.Y;
								wall.gluewall0=wall2; // snapped glue to wall2
								wall.gluemode0=3;
							} else if (pointidx==1) {
								wall.x1=pointd.X;wall.y1=pointd.Y;
								wall.gluewall1=wall2;
								wall.gluemode1=3;
							}
						}
					} else if (gluemode==1) { // glue to start of wall2
						if (pointidx==0) {
							wall.x0=wall2.x0;wall.y0=wall2.y0;
							pointd.X=wall2.x0;pointd.Y=wall2.y0;
							wall.gluewall0=wall2;wall.gluemode0=1;
							wall2.gluewall0=wall;wall2.gluemode0=1;
						} else if (pointidx==1) {
							wall.x1=wall2.x0;wall.y1=wall2.y0;
							pointd.X=wall2.x0;pointd.Y=wall2.y0;
							wall.gluewall1=wall2;wall.gluemode1=1;
							wall2.gluewall0=wall;wall2.gluemode0=2;
						}
					} else if (gluemode==2) { // glue to end of wall
						if (pointidx==0) {
							wall.x0=wall2.x1;wall.y0=wall2.y1;
							pointd.X=wall2.x1;pointd.Y=wall2.y1;
							wall.gluewall0=wall2;wall.gluemode0=2;
							wall2.gluewall1=wall;wall2.gluemode1=1;
						} else if (pointidx==1) {
							wall.x1=wall2.x1;wall.y1=wall2.y1;
							pointd.X=wall2.x1;pointd.Y=wall2.y1;
							wall.gluewall1=wall2;wall.gluemode1=2;
							wall2.gluewall1=wall;wall2.gluemode1=2;
						}
					} else if (gluemode==3) { // glue on mid of wall2
						if (Math.Abs(Math.Cos(wall2.angle))>Math.Abs(Math.Sin(wall2.angle))) { // mostly horizontal
							double[] comps=wall2.getComponents();
							pointd.Y=comps[0]*x+comps[1];
							pointd.X=x;
						} else {
							double[] comps=wall2.getYComponents(); // mostly vertical
							pointd.X=comps[0]*y+comps[1];
							pointd.Y=y;
						}
						if (pointidx==0) {
							wall.x0=pointd.X;wall.y0=pointd.Y;
							wall.gluewall0=wall2;wall.gluemode0=3;
						} else if (pointidx==1) {
							wall.x1=pointd.X;wall.y1=pointd.Y;
							wall.gluewall1=wall2;wall.gluemode1=3;
						}
					} else {
						if (pointidx==0) {
							wall.x0=x;wall.y0=y;
							pointd.X=x;pointd.Y=y;
						} else if (pointidx==1) {
							wall.x1=x;wall.y1=y;
							pointd.X=x;pointd.Y=y;
						}
					}
					if (gluemode>0) {
						// extend line if it's not touching inner wall
						extend();
					}
					wall.recalc(); // lines are glued
					wall2.recalc(); // old glue to wall2
				}
				// recompute runs after every select-mode click, even when no edit happened.
				recompute();
				redrawer(this,null);
			} else { // create new element
				// While a wall's second point is pending, a click whose hit test changed the snap
				// target is ignored.
				if (wall2!=oldwall && element.IndexOf("Wall")>=0 && points.Count==1) return;
				if (wall2!=null && wall2==oldwall && gluemode>0 && element.IndexOf("Wall")>=0 && is_wallsnap) {
				// first wall point is snapped
					if (points.Count==0) {
						sbp_hint.Text="Select the second point of the wall";
						double px=-1,py=-1;
						// The snapped start is wall2's start for mode 1 and its end for mode 2.
						// For mode 3 it is the click projected onto wall2. A null components
						// result is treated as a vertical line at x0, and a curved wall projects
						// radially onto its arc.
						if (gluemode==1) { px=wall2.x0;py=wall2.y0; }
						else if (gluemode==2) { px=wall2.x1;py=wall2.y1; }
						else if (gluemode==3) {
							if (!wall2.curved) {
								double[] comps=wall2.getComponents();
								if (comps==null) { px=wall2.x0;py=y; }
								else {
									py=comps[0]*x+comps[1];
									px=x;
								}	
							} else {
								double r=getAngle(wall2.radx,wall2.rady,x,y);
								px=wall2.radx+wall2.rad*Math.Cos(r);
								py=wall2.rady-wall2.rad*Math.Sin(r);
							}
						}
						if (gluemode>0) { 
							// The start glue moves into curgluemode and gluewall so the second
							// click can link it. gluemode is reset for that second click.
							curgluemode=gluemode;gluemode=0;
							gluewall=wall2; // save polyline start wall
						}
						points.Add(new PointD(px,py)); // save start point
						redrawer(this,null);
						return;
					}
				}
				// creating walls
				if (element.IndexOf("Wall")>=0) {
					// An unsnapped first point is taken only when no wall is under the cursor.
					if (points.Count==0 && wall2==null) {
						sbp_hint.Text="Select the second point of the wall";
						points.Add(new PointD(x,y)); // save start point
					} else if (points.Count==1) {
						sbp_hint.Text="";
						PointD p=(PointD)points[0];
						Wall w=new Wall();
						// The new wall's start is linked back to the saved start wall. The
						// reciprocal mode 1 means the new wall's start is attached.
						if (curgluemode>0 && is_wallsnap) {
							w.gluewall0=gluewall;
							w.gluemode0=curgluemode;
							if (w.gluemode0==1) {
								w.gluewall0.gluewall0=w;
								w.gluewall0.gluemode0=1;
							} else if (w.gluemode0==2) {
								w.gluewall0.gluewall1=w;
								w.gluewall0.gluemode1=1;
							}
						}
						if (gluemode==4 && is_wallsnap) { // angle glue
							// In angle glue mode, the end becomes the intersection of wall2's line
							// with a ray from the start at snapangle. If an intersection is found,
							// it is treated as mid glue (mode 3).
							double[] in1=getIntersect(wall2.x0,wall2.y0,wall2.x1,wall2.y1,p.X,p.Y,p.X+50*Math.Cos(snapangle),p.Y-50*Math.Sin(snapangle));
							if (in1!=null) { // intersect line
								x=in1[0];y=in1[1];
								gluemode=3;
							}
						} else if (gluemode>0 && is_wallsnap) {
							if (Math.Abs(Math.Cos(wall2.angle))>Math.Abs(Math.Sin(wall2.angle))) { // mostly horizontal
								double[] comps=wall2.getComponents();
								y=comps[0]*x+comps[1];
							} else {
								double[] comps=wall2.getYComponents(); // mostly vertical
								x=comps[0]*y+comps[1];
							}
						} else if (snapangle>=0 && is_anglesnap) {
							// For a vertical snap angle, only X is copied. Otherwise the length is
							// kept and rotated: from p (0,0) with a click at (3,4) and snapangle
							// 0, the length is 5, so the end is (5,0).
							if (snapangle==Math.PI/2 || snapangle==3*Math.PI/2) x=p.X;
							else {
								double len=Math.Sqrt((x-p.X)*(x-p.X)+(y-p.Y)*(y-p.Y));
								y=p.Y-Math.Sin(snapangle)*len;
								x=p.X+Math.Cos(snapangle)*len;
							}
						}
						if (gluemode>0 && is_wallsnap) { // wall mid glue
							bool ok=false;
							// ok is true when the end lies outside wall2's x or y extent. In that
							// case wall2 is stretched to the new end and glued end-to-end rather
							// than mid-wall.
							if (wall2.x0<wall2.x1 && (x<wall2.x0 || x>wall2.x1)) ok=true;
							else if (wall2.x0>wall2.x1 && (x<wall2.x1 || x>wall2.x0)) ok=true;
							else if (wall2.y0<wall2.y1 && (y<wall2.y0 || y>wall2.y1)) ok=true;
							else if (wall2.y0>wall2.y1 && (y<wall2.y1 || y>wall2.y0)) ok=true;
							// This mid-glue link is the default and is replaced below when ok is
							// true.
							w.gluemode1=gluemode;w.gluewall1=wall2;
							if (ok) { // merge wall ends and snapped walls to this wall
								// The end of wall2 to stretch is chosen by comparing X, and Y is
								// then stretched on its own by the same kind of test.
								if (wall2.x0<wall2.x1) {
									if (x>wall2.x1) {
										wall2.x1=x;wall2.gluewall1=w;wall2.gluemode1=2;
										w.gluewall1=wall2;w.gluemode1=2;
									} else {
										wall2.x0=x;wall2.gluewall0=w;wall2.gluemode0=2;
										w.gluewall1=wall2;w.gluemode1=1;
									}
								} else {
									if (x>wall2.x1) {
										wall2.x0=x;wall2.gluewall0=w;wall2.gluemode0=2;
										w.gluewall1=wall2;w.gluemode1=1;
									} else {
										wall2.x1=x;wall2.gluewall1=w;wall2.gluemode1=2;
										w.gluewall1=wall2;w.gluemode1=2;
									}
								}
								if (wall2.y0<wall2.y1) {
									if (y>wall2.y1) wall2.y1=y;
									else wall2.y0=y;
								} else {
									if (y>wall2.y1) wall2.y0=y;
									else wall2.y1=y;
								}
							}
						}
						w.angle=getAngle(p.X,p.Y,x,y);
						// Whenever a snap angle is set, it replaces the computed angle, even when
						// angle snapping is off.
						if (snapangle>=0) w.angle=snapangle;
						w.x0=p.X;w.y0=p.Y;w.x1=x;w.y1=y;
						// element must start with an integer followed by a double-quote character,
						// which gives the width. For example, "6\"" gives 6. Otherwise Substring
						// or int.Parse throws.
						w.width=int.Parse(element.Substring(0,element.IndexOf("\"")));
						if (element.IndexOf("Brick")>=0)
							w.brick=true;
						else
							w.brick=false;
						w.recalc();
						loadProperties(w);
						walls.Add(w);
						wall=w;
						sbp_hint.Text="Select the first point of the wall";
						// Clearing points makes the next click start a new wall rather than
						// continue a polyline.
						points.Clear(); // delete start and end points
						curgluemode=0;gluewall=null;wall2=null; // the kept start glue and snap target are used
					};
					recompute();
					redrawer(this,null);
				} // was wall element
			} // draw element
		}
	}
	private void clearProperties()
	{
		// Blanks the start, end, width, length and angle fields of the property panel.
		pbt_startx.Text="";
		pbt_starty.Text="";
		pbt_endx.Text="";
		pbt_endy.Text="";
		pbt_width.Text="";
		pbt_length.Text="";
		pbt_angle.Text="";
	}
}
