/*
 * Draws the live preview while a floor-plan shape is hovered or dragged: a mouse move repaints
 * planbox.Image from the plan bitmap and draws the proposed rectangle, guide lines or grab markers
 * over it, then refreshes the control. The kind of preview comes from form state, checked in a
 * fixed order: no drag (pointd null) gives hover highlighting, grab points above 8 go to the stair
 * handlers, then corner snapping (cornerglue), wall snapping (wall2), free resize or rotation, and
 * snapping to another shape (shape2). The computed placement is left in rectangle, gluemode,
 * isect, curpoint, lastnearest and snapangle. Plan coordinates are multiplied by zoom for drawing.
 * Angles follow the rule that a step of L at angle a moves by (L cos a, −L sin a), because screen
 * y grows downward.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.Windows.Forms;

	public partial class XFloorPlan : System.Windows.Forms.Form {
		/// <summary>
		/// Per-move handler while a shape is being edited: with no drag in progress (pointd null)
		/// it only highlights the grab point under the cursor; during a drag it picks one snap mode
		/// (corner, wall side, free resize or rotate, nearby shape) and redraws the preview over a
		/// fresh copy of plan. The caller owns these fields; this method reads them and updates
		/// curpoint, isect, rectangle, gluemode, lastnearest and snapangle.
		/// </summary>
		private void shapeMouseMove(int x1, int y1, Shape s) {
			// Draws straight into the image that planbox shows, so each branch first clears to
			// white and draws plan to wipe the previous preview, then calls planbox.Refresh to
			// show the result.
			Graphics g = Graphics.FromImage( planbox.Image);

			// Default preview pen is dashed blue at 2 px; the guide-line branches drop it to 1 px
			// before drawing.
			Pen pen = new Pen( Color.Blue);
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			pen.Width = 2;

			// Reset on each move; only the rotation branch sets it, to the 45-degree direction it
			// snapped to, and -1 means no snap guide is drawn.
			snapangle = -1;

			int ip, q;
			double d;
			// Hover mode: the first grab point within 6/zoom plan units of the cursor is taken,
			// which is 6 screen pixels at any zoom; at zoom 2 that is 3 plan units.
			if (pointd == null) {
				ip = -1;
				curpoint = -1;
				for (q = 0; q < s.points.Length; q++) {
					// Point 0 and every point past 3 are candidates; points 1 to 3 are tested only
					// when shape.rigid is set.
					if (shape.rigid || q == 0 || q > 3) {
						d = Math.Sqrt((x1 - s.points[q].X) * (x1 - s.points[q].X) +
							(y1 - s.points[q].Y) * (y1 - s.points[q].Y));
						if (d < 6 / zoom) {
							ip = q;
							break;
						}
					}
				}
				// A hit is stored in curpoint and marked; a miss leaves curpoint at -1 and just
				// repaints the plan.
				if (ip >= 0) {
					g.Clear( Color.White);
					g.DrawImage( plan, new Point( 0, 0));
					curpoint = ip;
					// Corners get an L-shaped marker of two 10-unit arms, one along the shape's
					// axis and one across it, both pointing away from the shape; any other grab
					// point gets a ring.
					if ((shape.rigid && ip == 0) || ip == 1 || ip == 2 || ip == 3) {
						// The cross arm's sign flips for reversed shapes, whose width lies on the
						// other side of the axis, so the arm still points outward.
						int phase = 10;
						if (shape.reverse == true) phase = -10;
                        if (ip == 0 || ip == 3) {
                            g.DrawLine(p_purple2, (int) Math.Round(s.points[ip].X * zoom), (int) Math.Round(s.points[ip].Y * zoom),
                                (int) Math.Round((s.points[ip].X - 10.0 * Math.Cos(s.angle)) * zoom), (int) Math.Round((s.points[ip].Y + 10.0 * Math.Sin(s.angle)) * zoom));
                        }
                        else {
                            g.DrawLine(p_purple2, (int) Math.Round(s.points[ip].X * zoom), (int) Math.Round(s.points[ip].Y * zoom),
                                (int) Math.Round((s.points[ip].X + 10.0 * Math.Cos(s.angle)) * zoom), (int) Math.Round((s.points[ip].Y - 10.0 * Math.Sin(s.angle)) * zoom));
                        }
                        if (ip < 2) {
                            g.DrawLine(p_purple2, (int) Math.Round(s.points[ip].X * zoom), (int) Math.Round(s.points[ip].Y * zoom),
                                (int) Math.Round((s.points[ip].X + phase * Math.Cos(s.angle - Math.PI / 2)) * zoom), (int) Math.Round((s.points[ip].Y - phase * Math.Sin(s.angle - Math.PI / 2)) * zoom));
                        }
                        else {
                            g.DrawLine(p_purple2, (int) Math.Round(s.points[ip].X * zoom), (int) Math.Round(s.points[ip].Y * zoom),
                                (int) Math.Round((s.points[ip].X - phase * Math.Cos(s.angle - Math.PI / 2)) * zoom), (int) Math.Round((s.points[ip].Y + phase * Math.Sin(s.angle - Math.PI / 2)) * zoom));
                        }
					}
					else {
						// Ring of radius 6 screen pixels centred on the point; the offsets are
						// pixels, not plan units, so its size does not change with zoom.
						Rectangle r = new Rectangle( (int) Math.Round(s.points[ip].X * zoom) - 6, (int) Math.Round(s.points[ip].Y * zoom) - 6, 12, 12);
						g.DrawEllipse( p_purple2, r);
					}
					planbox.Refresh();
				}
				else {
					g.Clear( Color.White);
					g.DrawImage( plan, new Point( 0, 0));
					planbox.Refresh();
				}
			}
			else if (pointd != null && curpoint > 8) {
                // Grab points above 8 belong to stairs; the handler draws with this same Graphics,
                // which is disposed at the end of this method.
                if (shape.shapetype == Shape.CurvedStair) {
                    curvedStairMouseMove(x1, y1, g);
                }
                else if (shape.shapetype == Shape.Stair) {
					stairMouseMove( x1, y1, g);
				}
			}
			else if (pointd != null && cornerglue > 0) {
				bool found = false;
				int j;

				// Corner snapping has two phases: with cornerglue 1 the cursor picks one of the
				// intersects, and with cornerglue 2 the shape is laid out from the chosen isect.
				if (intersects != null && cornerglue == 1) {
					sbp_info.Text = "";
					for (j = 0; j < intersects.Length; j++) {
						Intersect i = intersects[j];
						d = Math.Sqrt((x1 - i.X) * (x1 - i.X) + (y1 - i.Y) * (y1 - i.Y));
						// The first intersect within 10/zoom plan units wins; when none is near,
						// isect keeps whatever it held before.
						if (d < 10 / zoom) {
							isect = i;
							found = true;
							break;
						}
					}
					if (found) {
						pen.Width = 1;
						g.Clear( Color.White);
						g.DrawImage( plan, new Point( 0, 0));
						int x = (int) Math.Round(isect.X * zoom);
						int y = (int) Math.Round(isect.Y * zoom);
						g.DrawEllipse( p_purple2,  x - 6, y - 6, 12, 12);
						// Guides run 1000 screen pixels each way along both crossing directions; x
						// and y are already scaled, so these lengths are not multiplied by zoom.
						g.DrawLine( pen, x, y, (int) (x + 1000 * Math.Cos(isect.angle1)), (int) (y - 1000 * Math.Sin(isect.angle1)));
						g.DrawLine( pen, x, y, (int) (x - 1000 * Math.Cos(isect.angle1)), (int) (y + 1000 * Math.Sin(isect.angle1)));
						g.DrawLine( pen, x, y, (int) (x + 1000 * Math.Cos(isect.angle2)), (int) (y - 1000 * Math.Sin(isect.angle2)));
						g.DrawLine( pen, x, y, (int) (x - 1000 * Math.Cos(isect.angle2)), (int) (y + 1000 * Math.Sin(isect.angle2)));
						planbox.Refresh();
					}
					else {
						g.Clear( Color.White);
						g.DrawImage( plan, new Point( 0, 0));
						planbox.Refresh();
					}
				}
				else if (cornerglue == 2) {
					// Direction from the snapped corner to the cursor, used to choose which way
					// the shape extends from it.
					double angle = getAngle(isect.X, isect.Y, x1, y1);
					double matchAngle = -1;
					// The loop tries 0, 90, 180 and 270 degrees; the difference is wrapped, so
					// directions either side of the 0/2 PI seam match.
					for (d = 0; d < 2 * Math.PI; d += Math.PI / 2) {
						// Example: angle1 0.2, angle2 0.9, cursor at 1.75 rad. At d 0 the
						// candidates are 1.55 and 0.85 away, so neither matches; at d PI/2 the
						// angle1 candidate 1.77 is only 0.02 off, so matchAngle becomes 1.77.
						double _rectAngle1 = isect.angle1 + d;
						double _rectAngle2 = isect.angle2 + d;
						if (_rectAngle1 > 2 * Math.PI) _rectAngle1 -= 2 * Math.PI;
						if (Math.Abs(Math.IEEERemainder(_rectAngle1 - angle, 2 * Math.PI)) < 0.3) {
							matchAngle = _rectAngle1;
							break;
						}
						if (_rectAngle2 > 2 * Math.PI) _rectAngle2 -= 2 * Math.PI;
						if (Math.Abs(Math.IEEERemainder(_rectAngle2 - angle, 2 * Math.PI)) < 0.3) {
							matchAngle = _rectAngle2;
							break;
						}
					}
					// Width stays -1 unless a direction matched below; the crossing axes are
					// redrawn either way so the corner being snapped to stays visible.
					rectangle.Width = -1;
					g.Clear( Color.White);
					g.DrawImage( plan, new Point( 0, 0));
					pen.Width = 1;
					int x = (int) Math.Round(isect.X * zoom);
					int y = (int) Math.Round(isect.Y * zoom);
					g.DrawLine( pen, x, y, (int) (x + 1000 * Math.Cos(isect.angle1)), (int) (y - 1000 * Math.Sin(isect.angle1)));
					g.DrawLine( pen, x, y, (int) (x - 1000 * Math.Cos(isect.angle1)), (int) (y + 1000 * Math.Sin(isect.angle1)));
					g.DrawLine( pen, x, y, (int) (x + 1000 * Math.Cos(isect.angle2)), (int) (y - 1000 * Math.Sin(isect.angle2)));
					g.DrawLine( pen, x, y, (int) (x - 1000 * Math.Cos(isect.angle2)), (int) (y + 1000 * Math.Sin(isect.angle2)));

					// curpoint names the corner of the shape that must land on isect, and the
					// origin (corner 0) and angle are solved so it does. For curpoint 1 the origin
					// sits one length out along matchAngle and the angle is turned half a turn, so
					// origin plus one length along the new angle returns to isect.
					if (matchAngle >= 0) {
						rectangle.Width = shape.width;
						rectangle.Length = shape.length;
						if (curpoint == 0) {
							rectangle.X = isect.X;
							rectangle.Y = isect.Y;
							rectangle.angle = matchAngle;
						}
						else if (curpoint == 1) {
							rectangle.X = isect.X + shape.length * Math.Cos(matchAngle);
							rectangle.Y = isect.Y - shape.length * Math.Sin(matchAngle);
							rectangle.angle = matchAngle + Math.PI;
						}
						else if (curpoint == 2) {
							double ex = isect.X + shape.length * Math.Cos(matchAngle);
							double ey = isect.Y - shape.length * Math.Sin(matchAngle);
							// Corner 2 is diagonally opposite the origin: step one length along
							// matchAngle, then one width across, with the across direction flipped
							// for reversed shapes, and turn the angle half a turn.
							rectangle.X = ex + shape.width * Math.Cos(matchAngle + (shape.reverse ? -Math.PI / 2 : Math.PI / 2));
							rectangle.Y = ey - shape.width * Math.Sin(matchAngle + (shape.reverse ? -Math.PI / 2 : Math.PI / 2));
							rectangle.angle = matchAngle + Math.PI;
						}
						else if (curpoint == 3) {
							// Corner 3 lies one width across from the origin, so only the width
							// step is needed and the angle is kept.
							rectangle.X = isect.X + shape.width * Math.Cos(matchAngle + (shape.reverse ? Math.PI / 2 : -Math.PI / 2));
							rectangle.Y = isect.Y - shape.width * Math.Sin(matchAngle + (shape.reverse ? Math.PI / 2 : -Math.PI / 2));
							rectangle.angle = matchAngle;
						}
						// Wraps once, so an angle of 2 PI + 0.5 becomes 0.5.
						if (rectangle.angle > 2 * Math.PI) rectangle.angle -= 2 * Math.PI;
                        pen.Width = 2;
                        double sideAngle = rectangle.angle + Math.PI / 2;
						if (shape.reverse) sideAngle = rectangle.angle - Math.PI / 2;

						// Corner order of the preview: 0 is the origin, 1 is one length along the
						// angle, 2 is one width from 1 along sideAngle, and 3 is one width from
						// the origin; sideAngle is the angle plus 90 degrees, or minus 90 for
						// reversed shapes.
						PointD[] _p = new PointD[4];
						_p[0] = new PointD( rectangle.X, rectangle.Y);
						_p[1] = new PointD( rectangle.X + rectangle.Length * Math.Cos(rectangle.angle), rectangle.Y - rectangle.Length * Math.Sin(rectangle.angle));
						_p[2] = new PointD( _p[1].X + rectangle.Width * Math.Cos(sideAngle), _p[1].Y - rectangle.Width * Math.Sin(sideAngle));
						_p[3] = new PointD( rectangle.X + rectangle.Width * Math.Cos(sideAngle), rectangle.Y - rectangle.Width * Math.Sin(sideAngle));

						Point[] sp = new Point[4];
						for (j = 0; j < 4; j++) sp[j] = new Point( (int) Math.Round(_p[j].X * zoom), (int) Math.Round(_p[j].Y * zoom));
						g.DrawPolygon( pen, sp);
					}
					planbox.Refresh();
				}
			}
			else if (pointd != null && wall2 != null) {
				// Wall snapping: a non-rigid shape is stretched so the dragged side reaches the
				// wall; a rigid one keeps its size and is laid against the wall face on the
				// cursor's side.
				if (!shape.rigid) {
					rectangle.X = shape.x0;
					rectangle.Y = shape.y0;
					// Ray direction from the dragged midpoint runs along the axis for points 5 and
					// 7 and across it for 4 and 6, matching how each point moves when its side is
					// stretched.
					double gluerad = shape.angle;
					if (curpoint == 4 || curpoint == 6) {
						if (!shape.reverse) gluerad = shape.angle + Math.PI / 2;
						else gluerad = shape.angle - Math.PI / 2;
					}
					// The 500-unit ray is cast against both long edges of the wall, bounds 0-1 and
					// 2-3, so either face can be reached.
					PointD p1 = getIntersect( shape.points[curpoint], 
						new PointD( shape.points[curpoint].X + 500 * Math.Cos(gluerad),
						shape.points[curpoint].Y - 500 * Math.Sin(gluerad)),
						wall2.bounds[0], wall2.bounds[1]);
					PointD p2i = getIntersect( shape.points[curpoint],
						new PointD( shape.points[curpoint].X + 500 * Math.Cos(gluerad),
						shape.points[curpoint].Y - 500 * Math.Sin(gluerad)),
						wall2.bounds[2], wall2.bounds[3]);
					// Squared distances to the cursor; 100000 stands for a miss, so a null hit
					// loses and the face nearer the cursor wins. If both miss, p2 stays null and
					// only the origin set above changes.
					d = 100000;
					double d2 = 100000;
					if (p1 != null) d = (x1 - p1.X) * (x1 - p1.X) + (y1 - p1.Y) * (y1 - p1.Y);
					if (p2i != null) d2 = (x1 - p2i.X) * (x1 - p2i.X) + (y1 - p2i.Y) * (y1 - p2i.Y);
					PointD p2 = null;
					if (d < d2) p2 = p1; else p2 = p2i;
					if (p2 != null) {
						// The new size is the distance from the hit to the midpoint of the
						// opposite side: 6 is measured from 4, 5 from 7, 4 from 6 and 7 from 5.
						// Example: points[4] at (100,50) and a hit at (100,80) give a width of 30.
						if (curpoint == 6) {
							rectangle.Length = shape.length;
							rectangle.angle = shape.angle;
							rectangle.Width = Math.Sqrt((p2.X - shape.points[4].X) * (p2.X - shape.points[4].X) +
								(p2.Y - shape.points[4].Y) * (p2.Y - shape.points[4].Y));
						}
						else if (curpoint == 5) {
							rectangle.Width = shape.width;
							rectangle.angle = shape.angle;
							rectangle.Length = Math.Sqrt((p2.X - shape.points[7].X) * (p2.X - shape.points[7].X) +
								(p2.Y - shape.points[7].Y) * (p2.Y - shape.points[7].Y));
						}
						else if (curpoint == 4) {
							rectangle.Length = shape.length;
							rectangle.angle = shape.angle;
							rectangle.Width = Math.Sqrt((p2.X - shape.points[6].X) * (p2.X - shape.points[6].X) +
								(p2.Y - shape.points[6].Y) * (p2.Y - shape.points[6].Y));

							// Dragging 4 or 7 also moves the origin, placing it half a length (for
							// 4) or half a width (for 7) from the hit.
							rectangle.X = p2.X - shape.length / 2 * Math.Cos(shape.angle);
							rectangle.Y = p2.Y + shape.length / 2 * Math.Sin(shape.angle);
						}
						else if (curpoint == 7) {
							rectangle.Width = shape.width;
							rectangle.angle = shape.angle;
							rectangle.Length = Math.Sqrt((p2.X - shape.points[5].X) * (p2.X - shape.points[5].X) +
								(p2.Y - shape.points[5].Y) * (p2.Y - shape.points[5].Y));

							rectangle.X = p2.X + shape.width / 2 * Math.Cos(shape.angle - Math.PI / 2);
							rectangle.Y = p2.Y - shape.width / 2 * Math.Sin(shape.angle - Math.PI / 2);
						}
					}
				}
				else {
					// Rigid case: the shape keeps its width and length; this X is kept only for a
					// horizontal wall, and the sloped-wall case below replaces it.
					rectangle.X = x1;		// point in middle of wall and window or door
					if (wall2.y0 == wall2.y1) {		// simple case, horizontal wall has no angle
						// Screen y grows downward, so y1 above wall2.y0 in value means the cursor
						// is above the wall and the shape goes on the upper face, half the wall
						// width from its centre line. Each grab point has its own origin row and
						// angle; for point 5 the origin is one length further up and the angle is
						// 270 degrees, so the length runs back down to the face.
						if (y1 < wall2.y0) {
							if (curpoint == 4) {
								rectangle.Y = wall2.y0 - wall2.width / 2;
								if (!shape.reverse) rectangle.angle = 0;
								else rectangle.angle = Math.PI;
							}
							else if (curpoint == 5) {
								rectangle.Y = wall2.y0 - wall2.width / 2 - shape.length;
								rectangle.angle = 3 * Math.PI / 2;
							}
							else if (curpoint == 6) {
								rectangle.Y = wall2.y0 - wall2.width / 2 - shape.width;
								if (!shape.reverse) rectangle.angle = Math.PI;
								else rectangle.angle = 0;
							}
							else if (curpoint == 7) {
								rectangle.Y = wall2.y0 - wall2.width / 2;
								rectangle.angle = Math.PI / 2;
							}
						}
						else {
							// Below the wall the same layout is mirrored: the offsets are added
							// instead of subtracted and each angle is turned half a turn.
							if (curpoint == 4) {
								rectangle.Y = wall2.y0 + wall2.width / 2;
								if (!shape.reverse) rectangle.angle = Math.PI;
								else rectangle.angle = 0;
							}
							else if (curpoint == 5) {
								rectangle.Y = wall2.y0 + wall2.width / 2 + shape.length;
								rectangle.angle = Math.PI / 2;
							}
							else if (curpoint == 6) {
								rectangle.Y = wall2.y0 + wall2.width / 2 + shape.width;
								if (!shape.reverse) rectangle.angle = 0;
								else rectangle.angle = Math.PI;
							}
							else if (curpoint == 7) {
								rectangle.Y = wall2.y0 + wall2.width / 2;
								rectangle.angle = 3 * Math.PI / 2;
							}
						}
						rectangle.Width = shape.width;
						rectangle.Length = shape.length;
					}
					else {		// must compute angle
						double[] _res = null;		// intersection of aligned horizontal with wall
						double wallX = -1;		// original window point relative to wall
						double wallY = -1;
						// For a sloped wall, a 500-unit ray runs from the cursor across the wall
						// direction; _res is its crossing with the wall's centre line, as an x,y
						// pair.
						double perpAngle = wall2.angle - Math.PI / 2;	// perpendicular angle
						_res = getIntersect( x1, y1,	
							x1 + 500 * Math.Cos(perpAngle),
							y1 - 500 * Math.Sin(perpAngle), 
							wall2.x0, wall2.y0, wall2.x1, wall2.y1);		// end of perpendicular
						// A crossing to the right of the cursor means the cursor is on the left.
						// Together with the sign of cos(wall angle + 90 degrees), this picks the
						// perpendicular that points back toward the cursor, and wallX, wallY is
						// the crossing moved half a wall width onto that face. The four grab
						// points then get the horizontal-wall angle pattern, turned by the wall
						// angle.
						if (_res != null && _res[0] > x1) {  // on the right
							if (Math.Cos(wall2.angle + Math.PI / 2) < 0) {
								wallX = _res[0] + wall2.width / 2 * Math.Cos(wall2.angle + Math.PI / 2);
								wallY = _res[1] - wall2.width / 2 * Math.Sin(wall2.angle + Math.PI / 2);
								if (curpoint == 4) {
									if (!shape.reverse) rectangle.angle = wall2.angle;
									else rectangle.angle = wall2.angle + Math.PI;
								}
								else if (curpoint == 5) rectangle.angle = wall2.angle - Math.PI / 2;
								else if (curpoint == 6) {
									if (!shape.reverse) rectangle.angle = wall2.angle + Math.PI;
									else rectangle.angle = wall2.angle;
								}
								else if (curpoint == 7) rectangle.angle = wall2.angle + Math.PI / 2;
							}
							else {
								wallX = _res[0] + wall2.width / 2 * Math.Cos(wall2.angle - Math.PI / 2);
								wallY = _res[1] - wall2.width / 2 * Math.Sin(wall2.angle - Math.PI / 2);
								if (curpoint == 4) {
									if (!shape.reverse) rectangle.angle = wall2.angle + Math.PI;
									else rectangle.angle = wall2.angle;
								}
								else if (curpoint == 5) rectangle.angle = wall2.angle + Math.PI / 2;
								else if (curpoint == 6) {
									if (!shape.reverse) rectangle.angle = wall2.angle;
									else rectangle.angle = wall2.angle + Math.PI;
								}
								else if (curpoint == 7) rectangle.angle = wall2.angle - Math.PI / 2;
							}
						}
						else if (_res != null && _res[0] <= x1) {	// on the left
							if (Math.Cos(wall2.angle + Math.PI / 2) < 0) {
								wallX = _res[0] + wall2.width / 2 * Math.Cos(wall2.angle - Math.PI / 2);
								wallY = _res[1] - wall2.width / 2 * Math.Sin(wall2.angle - Math.PI / 2);
								if (curpoint == 4) {
									if (!shape.reverse) rectangle.angle = wall2.angle + Math.PI;
									else rectangle.angle = wall2.angle;
								}
								else if (curpoint == 5) rectangle.angle = wall2.angle + Math.PI / 2;
								else if (curpoint == 6) {
									if (!shape.reverse) rectangle.angle = wall2.angle;
									else rectangle.angle = wall2.angle + Math.PI;
								}
								else if (curpoint == 7) rectangle.angle = wall2.angle - Math.PI / 2;
							}
							else {
								wallX = _res[0] + wall2.width / 2 * Math.Cos(wall2.angle + Math.PI / 2);
								wallY = _res[1] - wall2.width / 2 * Math.Sin(wall2.angle + Math.PI / 2);
								if (curpoint == 4) {
									if (!shape.reverse) rectangle.angle = wall2.angle;
									else rectangle.angle = wall2.angle + Math.PI;
								}
								else if (curpoint == 5) rectangle.angle = wall2.angle - Math.PI / 2;
								else if (curpoint == 6) {
									if (!shape.reverse) rectangle.angle = wall2.angle + Math.PI;
									else rectangle.angle = wall2.angle;
								}
								else if (curpoint == 7) rectangle.angle = wall2.angle + Math.PI / 2;
							}
						}
						// Origin placement mirrors the horizontal case: for 4 the top midpoint
						// lands on wallX, wallY, so the origin is half a length back along the
						// angle; 5 and 6 first take a half step along the face, then a full length
						// or width step to reach corner 0.
						if (curpoint == 4) {
							rectangle.X = wallX + shape.length / 2 * Math.Cos(rectangle.angle + Math.PI);
							rectangle.Y = wallY - shape.length / 2 * Math.Sin(rectangle.angle + Math.PI);
						}
						else if (curpoint == 5) {
							double mx = wallX + shape.width / 2 * Math.Cos(rectangle.angle + Math.PI / 2);
							double my = wallY - shape.width / 2 * Math.Sin(rectangle.angle + Math.PI / 2);
							rectangle.X = mx - shape.length * Math.Cos(rectangle.angle);
							rectangle.Y = my + shape.length * Math.Sin(rectangle.angle);
						}
						else if (curpoint == 6) {
							double mx = wallX - shape.length / 2 * Math.Cos(rectangle.angle);
							double my = wallY + shape.length / 2 * Math.Sin(rectangle.angle);
							rectangle.X = mx + shape.width * Math.Cos(rectangle.angle - Math.PI / 2);
							rectangle.Y = my - shape.width * Math.Sin(rectangle.angle - Math.PI / 2);
						}
						else if (curpoint == 7) {
							rectangle.X = wallX + Math.Cos(rectangle.angle + Math.PI / 2);
							rectangle.Y = wallY - Math.Sin(rectangle.angle + Math.PI / 2);
						}
						rectangle.Width = shape.width;
						rectangle.Length = shape.length;
					}
				}
				// Wraps once in each direction, so −0.5 becomes 2 PI − 0.5.
				if (rectangle.angle > 2 * Math.PI) rectangle.angle -= 2 * Math.PI;
				else if (rectangle.angle < 0) rectangle.angle += 2 * Math.PI;
				// Only a placement with a positive origin is drawn; otherwise the plan is shown
				// bare, though the status text still reports the origin.
				if (rectangle.X > 0 && rectangle.Y > 0) {
					g.Clear( Color.White);
					g.DrawImage( plan, new Point( 0, 0));
                    double sideAngle = rectangle.angle + Math.PI / 2;
					if (shape.reverse) sideAngle = rectangle.angle - Math.PI / 2;

					PointD[] _p = new PointD[4];
					_p[0] = new PointD( rectangle.X, rectangle.Y);
					_p[1] = new PointD( rectangle.X + rectangle.Length * Math.Cos(rectangle.angle), 
						rectangle.Y - rectangle.Length * Math.Sin(rectangle.angle));
					_p[2] = new PointD( _p[1].X + rectangle.Width * Math.Cos(sideAngle),
						_p[1].Y - rectangle.Width * Math.Sin(sideAngle));
					_p[3] = new PointD( rectangle.X + rectangle.Width * Math.Cos(sideAngle),
						rectangle.Y - rectangle.Width * Math.Sin(sideAngle));

					Point[] sp = new Point[4];
					for (q = 0; q < 4; q++) sp[q] = new Point( (int) Math.Round(_p[q].X * zoom), (int) Math.Round(_p[q].Y * zoom));
					g.DrawPolygon( pen, sp);
				}
				else {
					g.Clear( Color.White);
					g.DrawImage( plan, new Point( 0, 0));
				}
				// The status bar shows the origin truncated to whole plan units, so 123.9, 40.2
				// shows as 123,40.
				sbp_info.Text = ((int) rectangle.X).ToString() + "," + ((int) rectangle.Y).ToString();
				planbox.Refresh();
			}
			else if (pointd != null && shape2 == null && wall2 == null) {
				PointD p1 = null, p2 = null, p3 = null, p4 = null;
                // normAngle points from side 0-1 toward side 3-2, and antiAngle points the other
                // way; a reversed shape has its width on the other side of the axis, so the two
                // swap.
                double normAngle = shape.angle + Math.PI / 2;
				double antiAngle = shape.angle - Math.PI / 2;
				if (shape.reverse) {
                    normAngle = shape.angle - Math.PI / 2;
					antiAngle = shape.angle + Math.PI / 2;
				}
				if (curpoint == 7) {		// right mid
					// The dragged side is the line through the cursor parallel to it; each of its
					// new corners is where that line meets the ray that carries the old side
					// outward. getIntersect returns null for a crossing at a negative coordinate;
					// then the drag is left as it was.
					PointD p5 = new PointD( x1 + 1000 * Math.Cos(antiAngle), y1 - 1000 * Math.Sin(antiAngle));
					PointD p6 = new PointD( shape.points[3].X + 1000 * Math.Cos(shape.angle + Math.PI),	// 6 from 3
						shape.points[3].Y - 1000 * Math.Sin(shape.angle + Math.PI));
					p4 = getIntersect( shape.points[3], p6, new PointD(x1, y1), p5);
					p6 = new PointD( shape.points[0].X + 1000 * Math.Cos(shape.angle + Math.PI),
						shape.points[0].Y - 1000 * Math.Sin(shape.angle + Math.PI));
					p1 = getIntersect( shape.points[0], p6, new PointD( x1, y1), p5);
					if (p1 == null || p4 == null) return;
					p2 = shape.points[1];
					p3 = shape.points[2];
					// Rigid: corners 1 and 2 are rebuilt one length ahead of the new 0 and 3, so
					// the shape slides instead of changing length.
					if (shape.rigid) {
						p2 = new PointD( p1.X + shape.length * Math.Cos(shape.angle), p1.Y - shape.length * Math.Sin(shape.angle));
						p3 = new PointD( p4.X + shape.length * Math.Cos(shape.angle), p4.Y - shape.length * Math.Sin(shape.angle));
					}
				}		// end right mid
				else if (curpoint == 6) {		// bottom mid
                    // Bottom mid: the new side is the line through the cursor parallel to the
                    // axis, and corners 3 and 2 move along normAngle until they meet it.
                    PointD p5 = new PointD(x1 + 1000 * Math.Cos(shape.angle + Math.PI), y1 - 1000 * Math.Sin(shape.angle + Math.PI));
					PointD p6 = new PointD(shape.points[3].X + 1000 * Math.Cos(normAngle),
						shape.points[3].Y - 1000 * Math.Sin(normAngle));
					p4 = getIntersect(shape.points[3], p6, new PointD(x1, y1), p5);
					p6 = new PointD(shape.points[2].X + 1000 * Math.Cos(normAngle),
						shape.points[2].Y - 1000 * Math.Sin(normAngle));
					p3 = getIntersect(shape.points[2], p6, new PointD(x1, y1), p5);
					if (p3 == null || p4 == null) return;
					p2 = shape.points[1];
					p1 = shape.points[0];
					// Rigid: the opposite side is rebuilt one width back along antiAngle, so the
					// width is kept and the whole rectangle moves.
					if (shape.rigid) {
						p1 = new PointD(p4.X + shape.width * Math.Cos(antiAngle), p4.Y - shape.width * Math.Sin(antiAngle));
						p2 = new PointD(p3.X + shape.width * Math.Cos(antiAngle), p3.Y - shape.width * Math.Sin(antiAngle));
					}
				}		// end bottom mid
				else if (curpoint == 5) {		// left mid
                    // Left mid: rays run forward along the axis from corners 1 and 2 and meet the
                    // line through the cursor across the axis, which gives their new positions.
                    PointD p5 = new PointD(x1 + 1000 * Math.Cos(normAngle), y1 - 1000 * Math.Sin(normAngle));
					PointD p6 = new PointD(shape.points[1].X + 1000 * Math.Cos(shape.angle),
						shape.points[1].Y - 1000 * Math.Sin(shape.angle));
					p2 = getIntersect(shape.points[1], p6, new PointD(x1, y1), p5);
					p6 = new PointD(shape.points[2].X + 1000 * Math.Cos(shape.angle),
						shape.points[2].Y - 1000 * Math.Sin(shape.angle));
					p3 = getIntersect(shape.points[2], p6, new PointD(x1, y1), p5);
					if (p2 == null || p3 == null) return;
					p4 = shape.points[3];
					p1 = shape.points[0];
					if (shape.rigid) {
						p1 = new PointD(p2.X - shape.length * Math.Cos(shape.angle), p2.Y + shape.length * Math.Sin(shape.angle));
						p4 = new PointD(p3.X - shape.length * Math.Cos(shape.angle), p3.Y + shape.length * Math.Sin(shape.angle));
					}
				}		// end left mid
				else if (curpoint == 4) {		// top mid
                    // Top mid: corners 0 and 1 move along normAngle to the line through the cursor
                    // parallel to the axis; a rigid shape carries 2 and 3 along one width beyond
                    // them.
                    PointD p5 = new PointD(x1 + 1000 * Math.Cos(shape.angle + Math.PI), y1 - 1000 * Math.Sin(shape.angle + Math.PI));
					PointD p6 = new PointD(shape.points[0].X + 1000 * Math.Cos(normAngle),
						shape.points[0].Y - 1000 * Math.Sin(normAngle));
					p1 = getIntersect(shape.points[0], p6, new PointD(x1, y1), p5);
					p6 = new PointD(shape.points[1].X + 1000 * Math.Cos(normAngle),
						shape.points[1].Y - 1000 * Math.Sin(normAngle));
					p2 = getIntersect(shape.points[1], p6, new PointD(x1, y1), p5);
					if (p1 == null || p2 == null) return;
					p3 = shape.points[2];
					p4 = shape.points[3];
					if (shape.rigid) {
						p3 = new PointD(p2.X + shape.width * Math.Cos(normAngle), p2.Y - shape.width * Math.Sin(normAngle));
						p4 = new PointD(p1.X + shape.width * Math.Cos(normAngle), p1.Y - shape.width * Math.Sin(normAngle));
					}
				}		// top mid
				else if (curpoint == 0) {		// rotation, angle, not move
					// Rotation turns the shape about corner 0 toward the cursor; the size and
					// corner 0 stay fixed.
					double _rectAngle = getAngle( shape.points[0].X, shape.points[0].Y, x1, y1);
					// With angle snapping on, a direction within 0.1 rad of a multiple of 45
					// degrees is pulled onto it. IEEERemainder measures across the 0 / 2 PI seam,
					// so a cursor angle of 6.25 is 0.033 from 0 and snaps to 0. The multiples are
					// 0.785 apart, so at most one can match.
					if (is_anglesnap) {
						for (double ii = 0; ii < 2 * Math.PI; ii += Math.PI / 4) {
							if (Math.Abs(Math.IEEERemainder(_rectAngle - ii, 2 * Math.PI)) < 0.1) {
								_rectAngle = ii;
								snapangle = ii;
							}
						}
					}
					p1 = shape.points[0];
					// Corners are rebuilt from corner 0: corner 1 is one length along the new
					// angle, corner 4 is one width along its normal, and corner 3 combines both
					// steps.
					double normal = _rectAngle + Math.PI / 2;
					if (shape.reverse) normal = _rectAngle - Math.PI / 2;
					p2 = new PointD( p1.X + shape.length * Math.Cos(_rectAngle),
						p1.Y - shape.length * Math.Sin(_rectAngle));
					p4 = new PointD( p1.X + shape.width * Math.Cos(normal),
						p1.Y - shape.width * Math.Sin(normal));
					p3 = new PointD( p4.X + shape.length * Math.Cos(_rectAngle),
						p4.Y - shape.length * Math.Sin(_rectAngle));
					rectangle.X = p1.X;
					rectangle.Y = p1.Y;
					rectangle.Length = shape.length;
					rectangle.Width = shape.width;
					rectangle.angle = _rectAngle;
				}
				// Side drags start from the new corner 0 with the old size and angle. A non-rigid
				// shape then takes its changed size from the new corners: the length is |p1 p2|
				// for 5 and 7, and the width is |p1 p4| for 4 and 6. Example: p1 at (0,0) and p2
				// at (30,40) give a length of 50.
				if (curpoint >= 4 && curpoint <= 7) {
					rectangle.X = p1.X;
					rectangle.Y = p1.Y;
					rectangle.Length = shape.length;
					rectangle.Width = shape.width;
					rectangle.angle = shape.angle;
					if (!shape.rigid) {
						if (curpoint == 7 || curpoint == 5) {
							rectangle.Length = Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
						}
						else {
							rectangle.Width = Math.Sqrt((p1.X - p4.X) * (p1.X - p4.X) + (p1.Y - p4.Y) * (p1.Y - p4.Y));
						}
					}
				}
				// Corners 1 to 3, and any point not handled above, leave p2 null, so only the plan
				// is repainted.
				if (p2 != null) {
					g.Clear( Color.White);
					g.DrawImage( plan, new Point( 0, 0));
					g.DrawLine( pen,
						(int) Math.Round(p1.X * zoom), (int) Math.Round(p1.Y * zoom),
						(int) Math.Round(p2.X * zoom), (int) Math.Round(p2.Y * zoom));
					g.DrawLine( pen,
						(int) Math.Round(p2.X * zoom), (int) Math.Round(p2.Y * zoom),
						(int) Math.Round(p3.X * zoom), (int) Math.Round(p3.Y * zoom));
					g.DrawLine( pen,
						(int) Math.Round(p3.X * zoom), (int) Math.Round(p3.Y * zoom),
						(int) Math.Round(p4.X * zoom), (int) Math.Round(p4.Y * zoom));
					g.DrawLine( pen,
						(int) Math.Round(p1.X * zoom), (int) Math.Round(p1.Y * zoom),
						(int) Math.Round(p4.X * zoom), (int) Math.Round(p4.Y * zoom));
					// Snap guide: a thin dashed line running 1000 plan units out from corner 0
					// along the snapped direction.
					if (snapangle >= 0) {
						Pen p9 = new Pen( Color.Blue);		// dashes only
						p9.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
						g.DrawLine( p9, (int) Math.Round(p1.X * zoom), (int) Math.Round(p1.Y * zoom),
							(int) Math.Round((p1.X + 1000 * Math.Cos(snapangle)) * zoom),
							(int) Math.Round((p1.Y - 1000 * Math.Sin(snapangle)) * zoom));
						p9.Dispose();
					}
					// Side drags label the preview with length x width through sizeToString;
					// rotation shows the angle in whole degrees, truncated, so 0.8 rad shows as
					// 45.
					String notes = "";
                    if (curpoint >= 4) notes = sizeToString(rectangle.Length) + " x " + sizeToString(rectangle.Width);
                    else notes = ((int)(rectangle.angle * 180 / Math.PI)).ToString();
					// The label sits 5 px right of and 20 px above the cursor, in a framed white
					// box 16 px high and 5 px wider than the text.
					int notes_width = (int) g.MeasureString( notes, f_10).Width + 5;
					g.FillRectangle( b_white,		// note background
						(int) (x1 * zoom) + 5, (int) (y1 * zoom) - 20, notes_width, 16);
					g.DrawRectangle( p_black,		// note frame
						(int) (x1 * zoom) + 5, (int) (y1 * zoom) - 20, notes_width, 16);
					g.DrawString( notes, f_10, b_black,	// the note
						(float) (x1 * zoom) + 5, (float) (y1 * zoom) - 20);
					planbox.Refresh();
				}
				else {
					g.Clear( Color.White);
					g.DrawImage( plan, new Point( 0, 0));
					planbox.Refresh();
				}
			}
			else if (pointd != null && shape2 != null) {

				// Shape snapping, non-rigid: the dragged side is stretched to whichever entry of
				// intersects lies nearest the cursor by squared distance, and gluemode is set to
				// 1.
				if (!shape.rigid) {
					if (intersects == null) return;
					rectangle.X = shape.x0;
					rectangle.Y = shape.y0;

					double[] dist = new double[4];
					for (q = 0; q < intersects.Length; q++) dist[q] = 
						(intersects[q].X - x1) * (intersects[q].X - x1) +
						(intersects[q].Y - y1) * (intersects[q].Y - y1);

					// Starting bound for the nearest search, in squared plan units.
					double d9 = 100000;
					int nearest = -1;
					PointD p2 = null;
					for (q = 0; q < intersects.Length; q++) if (dist[q] < d9) { nearest = q; d9 = dist[q]; }
					p2 = new PointD(intersects[nearest].X, intersects[nearest].Y);
					if (p2 != null) {		// begin insert
						gluemode = 1;
						// Same sizing rule as wall snapping: each size is measured from the
						// opposite midpoint, and 4 and 7 also move the origin; for 7 the
						// half-width step uses antiAngle, so it flips for reversed shapes.
						if (curpoint == 6) {
							rectangle.Length = shape.length;
							rectangle.angle = shape.angle;
							rectangle.Width = Math.Sqrt((p2.X - shape.points[4].X) * (p2.X - shape.points[4].X) +
								(p2.Y - shape.points[4].Y) * (p2.Y - shape.points[4].Y));
						}
						else if (curpoint == 5) {
							rectangle.Width = shape.width;
							rectangle.angle = shape.angle;
							rectangle.Length = Math.Sqrt((p2.X - shape.points[7].X) * (p2.X - shape.points[7].X) +
								(p2.Y - shape.points[7].Y) * (p2.Y - shape.points[7].Y));
						}
						else if (curpoint == 4) {
							rectangle.Length = shape.length;
							rectangle.angle = shape.angle;
							rectangle.Width = Math.Sqrt((p2.X - shape.points[6].X) * (p2.X - shape.points[6].X) +
								(p2.Y - shape.points[6].Y) * (p2.Y - shape.points[6].Y));

							rectangle.X = p2.X - shape.length / 2 * Math.Cos(shape.angle);
							rectangle.Y = p2.Y + shape.length / 2 * Math.Sin(shape.angle);
						}
						else if (curpoint == 7) {
							rectangle.Width = shape.width;
							rectangle.angle = shape.angle;
							rectangle.Length = Math.Sqrt((p2.X - shape.points[5].X) * (p2.X - shape.points[5].X) +
								(p2.Y - shape.points[5].Y) * (p2.Y - shape.points[5].Y));

                            double antiAngle = shape.angle - Math.PI / 2;
							if (shape.reverse) antiAngle = shape.angle + Math.PI / 2;
							rectangle.X = p2.X + shape.width / 2 * Math.Cos(antiAngle);
							rectangle.Y = p2.Y - shape.width / 2 * Math.Sin(antiAngle);
						}
					}
					// The preview is redrawn only when the nearest intersect changes, so moving
					// near the same target causes no repaint; lastnearest is then updated for the
					// next move.
					if (lastnearest != nearest) {
						g.Clear( Color.White);
						g.DrawImage( plan, new Point( 0, 0));
                        double sideAngle = rectangle.angle + Math.PI / 2;
						if (shape.reverse) sideAngle = rectangle.angle - Math.PI / 2;

						PointD[] _p = new PointD[4];
						_p[0] = new PointD( rectangle.X, rectangle.Y);
						_p[1] = new PointD( rectangle.X + rectangle.Length * Math.Cos(rectangle.angle), 
							rectangle.Y - rectangle.Length * Math.Sin(rectangle.angle));
						_p[2] = new PointD( _p[1].X + rectangle.Width * Math.Cos(sideAngle),
							_p[1].Y - rectangle.Width * Math.Sin(sideAngle));
						_p[3] = new PointD(rectangle.X + rectangle.Width * Math.Cos(sideAngle), 
							rectangle.Y - rectangle.Width * Math.Sin(sideAngle));

						Point[] sp = new Point[4];
						for (q = 0; q < 4; q++) {
							sp[q] = new Point( (int) Math.Round(_p[q].X * zoom), (int) Math.Round(_p[q].Y * zoom));
						}
						g.DrawPolygon( pen, sp);		// insert
						planbox.Refresh();
					}
					lastnearest = nearest;
				}
				else {		// full glue mode, tricky
					// Rigid snapping tries three tests in order and keeps the first hit. A corner
					// of shape2 within 6/zoom gives glue 10 to 13. Otherwise a side midpoint gives
					// 21 to 24, where side q runs from point q to point q+1 and wraps from 3 to 0.
					// Otherwise an alignment with one of shape2's side lines gives 1 to 4.
					int glue = 0;
					PointD p2 = null;
					for (q = 0; q < 4; q++) {
						d = Math.Sqrt((x1 - shape2.points[q].X) * (x1 - shape2.points[q].X) +
							(y1 - shape2.points[q].Y) * (y1 - shape2.points[q].Y));
						if (d < 6 / zoom) {
							p2 = shape2.points[q];
							glue = 10 + q; break;
						}
					}
					if (p2 == null) {
						for (q = 0; q < 4; q++) {
							double x = (shape2.points[q].X + shape2.points[(q + 1) % 4].X) / 2;
							double y = (shape2.points[q].Y + shape2.points[(q + 1) % 4].Y) / 2;
							d = Math.Sqrt((x1 - x) * (x1 - x) +
								(y1 - y) * (y1 - y));
							if (d < 6 / zoom) {
								p2 = new PointD(x, y);
								glue = 21 + q; break;
							}
						}
					}
					if (p2 == null) {		// aligned glue mode
						// Alignment: the cursor counts as on a side's line when the direction from
						// its first point to the cursor, or from the cursor to its second point,
						// is within 0.1 rad of that line. Test 1 uses side 0-1 along shape2.angle,
						// 2 the line through point 1 across it, 3 side 3-2, and 4 the line through
						// point 0 across it; the cross tests accept either sign of 90 degrees.
						double _rectAngle = getAngle( shape2.points[0].X, shape2.points[0].Y, x1, y1);
						double matchAngle = getAngle( x1, y1, shape2.points[1].X, shape2.points[1].Y);
						if (Math.Abs(_rectAngle - shape2.angle) < 0.1 || Math.Abs(matchAngle - shape2.angle) < 0.1) glue = 1;
						else {
							_rectAngle = getAngle( shape2.points[1].X, shape2.points[1].Y, x1, y1);
							matchAngle = getAngle( x1, y1, shape2.points[2].X, shape2.points[2].Y);
							if (Math.Abs(shape2.angle - Math.PI / 2 - _rectAngle) < 0.1 ||
								Math.Abs(shape2.angle - Math.PI / 2 - matchAngle) < 0.1 ||
								Math.Abs(shape2.angle + Math.PI / 2 - _rectAngle) < 0.1 ||
								Math.Abs(shape2.angle + Math.PI / 2 - matchAngle) < 0.1) glue = 2;
							else {
								_rectAngle = getAngle( x1, y1, shape2.points[2].X, shape2.points[2].Y);
								matchAngle = getAngle( shape2.points[3].X, shape2.points[3].Y, x1, y1);
								if (Math.Abs(shape2.angle - _rectAngle) < 0.1 ||
									Math.Abs(shape2.angle - matchAngle) < 0.1) glue = 3;
								else {
									_rectAngle = getAngle( shape2.points[0].X, shape2.points[0].Y, x1, y1);
									matchAngle = getAngle( x1, y1, shape2.points[3].X, shape2.points[3].Y);
									if (Math.Abs(shape2.angle - Math.PI / 2 - _rectAngle) < 0.1 ||
										Math.Abs(shape2.angle - Math.PI / 2 - matchAngle) < 0.1 ||
										Math.Abs(shape2.angle + Math.PI / 2 - _rectAngle) < 0.1 ||
										Math.Abs(shape2.angle + Math.PI / 2 - matchAngle) < 0.1) glue = 4;
								}
							}
						}
					}
					// A hit repaints with a 1 px dashed guide through the matched side, or with
					// rings around the matched corner or midpoint, and then stores glue in
					// gluemode; with no hit, gluemode keeps its previous value.
					if (glue > 0) {
						pen.Width = 1;
						g.Clear( Color.White);
						g.DrawImage( plan, new Point( 0, 0));
						// Each guide runs 1000 plan units each way through the matched side's
						// corner, along or across shape2.angle.
						if (glue == 1) {		// aligned with length
							g.DrawLine( pen, (int) Math.Round((shape2.points[0].X - 1000 * Math.Cos(shape2.angle)) * zoom),
								(int) Math.Round((shape2.points[0].Y + 1000 * Math.Sin(shape2.angle)) * zoom),
								(int) Math.Round((shape2.points[0].X + 1000 * Math.Cos(shape2.angle)) * zoom),
								(int) Math.Round((shape2.points[0].Y - 1000 * Math.Sin(shape2.angle)) * zoom));
						}
						else if (glue == 2) {		// aligned with width
							g.DrawLine( pen, (int) Math.Round((shape2.points[1].X - 1000 * Math.Cos(shape2.angle - Math.PI / 2)) * zoom),
								(int) Math.Round((shape2.points[1].Y + 1000 * Math.Sin(shape2.angle - Math.PI / 2)) * zoom),
								(int) Math.Round((shape2.points[1].X + 1000 * Math.Cos(shape2.angle - Math.PI / 2)) * zoom),
								(int) Math.Round((shape2.points[1].Y - 1000 * Math.Sin(shape2.angle - Math.PI / 2)) * zoom));
						}
						else if (glue == 3) {		// aligned with left
							g.DrawLine( pen, (int) Math.Round((shape2.points[2].X - 1000 * Math.Cos(shape2.angle)) * zoom),
								(int) Math.Round((shape2.points[2].Y + 1000 * Math.Sin(shape2.angle)) * zoom),
								(int) Math.Round((shape2.points[2].X + 1000 * Math.Cos(shape2.angle)) * zoom),
								(int) Math.Round((shape2.points[2].Y - 1000 * Math.Sin(shape2.angle)) * zoom));
						}
						else if (glue == 4) {		// aligned with right
							g.DrawLine( pen, (int) Math.Round((shape2.points[3].X - 1000 * Math.Cos(shape2.angle - Math.PI / 2)) * zoom),
								(int) Math.Round((shape2.points[3].Y + 1000 * Math.Sin(shape2.angle - Math.PI / 2)) * zoom),
								(int) Math.Round((shape2.points[3].X + 1000 * Math.Cos(shape2.angle - Math.PI / 2)) * zoom),
								(int) Math.Round((shape2.points[3].Y - 1000 * Math.Sin(shape2.angle - Math.PI / 2)) * zoom));
						}
						else if (glue > 4) {
							// Corner and midpoint hits get a solid 2 px ring of radius 6 px with a
							// thinner dashed ring of radius 4 px inside it.
							Pen ring = new Pen(Color.Blue);
							ring.Width = 2;
							g.DrawEllipse(ring,
								(int)Math.Round(p2.X * zoom) - 6, (int)Math.Round(p2.Y * zoom) - 6, 12, 12);
							g.DrawEllipse( pen, (int) Math.Round(p2.X * zoom) - 4,
								(int) Math.Round(p2.Y * zoom) - 4, 8, 8);
							ring.Dispose();
						}
						planbox.Refresh();
						gluemode = glue;
					}
					else {
						g.Clear( Color.White);
						g.DrawImage( plan, new Point( 0, 0));
						planbox.Refresh();
					}
				}		// end glue mode
			}
			// Releases the Graphics and pen created at the top of the method.
			g.Dispose();
			pen.Dispose();
		}
    }
