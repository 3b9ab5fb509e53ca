/*
 * Draws door symbols on the floor plan and runs the live preview for editing a stair's end angles.
 * drawDoor takes the two ends of a wall opening in plan units. It uses the door type, and a mode
 * that picks the hinge end and the wall face, to build each leaf or panel as a four-corner
 * polygon. It then scales the polygon by zoom and paints it white with a black outline, adding
 * swing arcs for hinged doors. getPieBounds turns a ring sector into a sampled outline polygon.
 * stairMouseMove clamps a dragged stair angle, stores it on curvedstair, repaints the cached plan
 * with a dashed preview and a degree label, then refreshes planbox.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;

public partial class XFloorPlan : Form
{
	/// <summary>
	/// pt1 and pt2 are the opening's ends in plan units; every point is built in plan units and
	/// multiplied by zoom only when rounded to pixels. Angles turn counterclockwise on screen,
	/// which is why each y term subtracts the sine. For single doors, modes 0 and 1 hinge at pt1
	/// and modes 2 and 3 at pt2; modes 0 and 2 sit on the alpha+π/2 face and modes 1 and 3 on the
	/// opposite face.
	/// </summary>
	void drawDoor (Window door, Graphics g, PointD pt1, PointD pt2)
	{
		Wall wall = door.wall;
		double px = -1, py = -1;
		// Direction from pt1 to pt2; every leaf and panel direction is an offset from it.
		double alpha = getAngle (pt1.X, pt1.Y, pt2.X, pt2.Y);
		Point[] pts = new Point[4];
		PointD[] pts2 = new PointD[4];
		
		if (door.doortype == Window.SINGLE) {

  			// The hinge is pt1 moved half the wall width onto the alpha+π/2 face, and the leaf is
  			// turned by door.angle toward that face. The leaf is a thin quad: hinge, tip at
  			// door.Width, tip moved 1.5 sideways, hinge moved 1 sideways.
  			if (door.mode == 0) { // <--
  				px = pt1.X + wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt1.Y - wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width * Math.Cos (alpha + door.angle), py - door.Width * Math.Sin (alpha + door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha + door.angle - Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha + door.angle - Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha + door.angle - Math.PI / 2), py - Math.Sin (alpha + door.angle - Math.PI / 2));
  			} else if (door.mode == 1) { // -->
  				// Mirror of mode 0: the hinge is on the opposite face and the leaf is turned by
  				// -door.angle.
  				px = pt1.X - wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt1.Y + wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width * Math.Cos (alpha - door.angle), py - door.Width * Math.Sin (alpha - door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha - door.angle + Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha - door.angle + Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha - door.angle + Math.PI / 2), py - Math.Sin (alpha - door.angle + Math.PI / 2));
  			} else if (door.mode == 2) {
  				// Hinged at pt2, so the leaf starts from alpha+π, pointing back toward pt1, and
  				// turns clockwise by door.angle toward the alpha+π/2 face.
  				px = pt2.X + wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt2.Y - wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width * Math.Cos (alpha + Math.PI - door.angle), py - door.Width * Math.Sin (alpha + Math.PI - door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha - door.angle + 3 * Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha - door.angle + 3 * Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha - door.angle + 3 * Math.PI / 2), py - Math.Sin (alpha - door.angle + 3 * Math.PI / 2));
  			} else if (door.mode == 3) {
  				// The same from pt2 on the opposite face, turning counterclockwise.
  				px = pt2.X - wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt2.Y + wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width * Math.Cos (alpha + Math.PI + door.angle), py - door.Width * Math.Sin (alpha + Math.PI + door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha + door.angle + Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha + door.angle + Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha + door.angle + Math.PI / 2), py - Math.Sin (alpha + door.angle + Math.PI / 2));
  			}
  			
  			// Bounding square of the swing circle, centred on the hinge with radius door.Width, as
  			// DrawArc expects; Width 30 at zoom 2 gives a 120-pixel square.
  			Rectangle r = new Rectangle ((int)Math.Round ((px - door.Width) * zoom), (int)Math.Round ((py - door.Width) * zoom), (int)Math.Round (2 * door.Width * zoom), (int)Math.Round (2 * door.Width * zoom));
  			
  			for (int i = 0; i < 4; i++)
  				pts[i] = new Point ((int)Math.Round (pts2[i].X * zoom), (int)Math.Round (pts2[i].Y * zoom));
			// Fill before outlining so the outline stays on top of the white leaf.
			g.FillPolygon (b_white, pts);
			g.DrawPolygon (p_black, pts);
  			
			// The sweep is the leaf's turn away from the wall, negated in modes 1 and 2, where the
			// leaf turned clockwise from its reference direction.
			double delta_angle = door.angle;
			if (door.mode == 1 || door.mode == 2)
				delta_angle = -delta_angle;
  			// The hinge-to-tip direction is negated because DrawArc measures angles clockwise
  			// while the formulas above turn counterclockwise; adding 2π keeps the start positive.
  			double alpha2 = -getAngle (px, py, pts2[1].X, pts2[1].Y) + 2 * Math.PI;
  			
  			// DrawArc always gets a positive sweep: a negative sweep moves the start back by its
  			// size and flips sign. Example: door.angle π/2 in mode 1 gives -π/2, so the start
  			// drops by 90° and the same 90° span is drawn from its other end.
  			if (delta_angle < 0) {
  				alpha2 += delta_angle;
  				delta_angle = -delta_angle;
  			}
  			
  			// Radians are converted to degrees for GDI+.
  			g.DrawArc (p_black, r, (float)(alpha2 * 180 / Math.PI), (float)(delta_angle * 180 / Math.PI));
  			
  			
		} else if (door.doortype == Window.DOUBLE) {

  			// Double doors have two leaves of door.Width/2, one hinged at each end, so only the
  			// face matters here: modes 0 and 2 share the alpha+π/2 face, and modes 1 and 3 the
  			// other. This first leaf is hinged at pt1.
  			if (door.mode == 0 || door.mode == 2) {
  				px = pt1.X + wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt1.Y - wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width / 2 * Math.Cos (alpha + door.angle), py - door.Width / 2 * Math.Sin (alpha + door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha + door.angle - Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha + door.angle - Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha + door.angle - Math.PI / 2), py - Math.Sin (alpha + door.angle - Math.PI / 2));
  			} else if (door.mode == 1 || door.mode == 3) {
  				px = pt1.X - wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt1.Y + wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width / 2 * Math.Cos (alpha - door.angle), py - door.Width / 2 * Math.Sin (alpha - door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha - door.angle + Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha - door.angle + Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha - door.angle + Math.PI / 2), py - Math.Sin (alpha - door.angle + Math.PI / 2));
  			}
  			
  			for (int i = 0; i < 4; i++)
  				pts[i] = new Point ((int)Math.Round (pts2[i].X * zoom), (int)Math.Round (pts2[i].Y * zoom));
			g.FillPolygon (b_white, pts);
			g.DrawPolygon (p_black, pts);
  			
  			// The swing square has radius door.Width/2 to match the half-width leaf.
  			Rectangle r = new Rectangle ((int)Math.Round ((px - door.Width / 2) * zoom), (int)Math.Round ((py - door.Width / 2) * zoom), (int)Math.Round (door.Width * zoom), (int)Math.Round (door.Width * zoom));
  			
			// As for single doors, the pt1 leaf turns clockwise in modes 1 and 3, so their sweep
			// is negated.
			double delta_angle = door.angle;
			if (door.mode == 1 || door.mode == 3)
				delta_angle = -delta_angle;
  			double alpha2 = -getAngle (px, py, pts2[1].X, pts2[1].Y) + 2 * Math.PI;
  			
  			if (delta_angle < 0) {
  				alpha2 += delta_angle;
  				delta_angle = -delta_angle;
  			}
  			
  			g.DrawArc (p_black, r, (float)(alpha2 * 180 / Math.PI), (float)(delta_angle * 180 / Math.PI));

  			// Second leaf, hinged at pt2 and built like single-door modes 2 and 3 at half width;
  			// r, px, py and the angle variables are reused.
  			if (door.mode == 0 || door.mode == 2) {
  				px = pt2.X + wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt2.Y - wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width / 2 * Math.Cos (alpha + Math.PI - door.angle), py - door.Width / 2 * Math.Sin (alpha + Math.PI - door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha - door.angle + 3 * Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha - door.angle + 3 * Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha - door.angle + 3 * Math.PI / 2), py - Math.Sin (alpha - door.angle + 3 * Math.PI / 2));
  			} else if (door.mode == 1 || door.mode == 3) {
  				px = pt2.X - wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  				py = pt2.Y + wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width / 2 * Math.Cos (alpha + Math.PI + door.angle), py - door.Width / 2 * Math.Sin (alpha + Math.PI + door.angle));
  				pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha + door.angle + Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha + door.angle + Math.PI / 2));
  				pts2[3] = new PointD (px + Math.Cos (alpha + door.angle + Math.PI / 2), py - Math.Sin (alpha + door.angle + Math.PI / 2));
  			}
  			
  			for (int i = 0; i < 4; i++)
  				pts[i] = new Point ((int)Math.Round (pts2[i].X * zoom), (int)Math.Round (pts2[i].Y * zoom));
			g.FillPolygon (b_white, pts);
			g.DrawPolygon (p_black, pts);
  			
  			r = new Rectangle ((int)Math.Round ((px - door.Width / 2) * zoom), (int)Math.Round ((py - door.Width / 2) * zoom), (int)Math.Round (door.Width * zoom), (int)Math.Round (door.Width * zoom));

			// At pt2 the turn direction flips, so here modes 0 and 2 get the negative sweep.
			delta_angle = door.angle;
			if (door.mode == 0 || door.mode == 2)
				delta_angle = -delta_angle;
  			alpha2 = -getAngle (px, py, pts2[1].X, pts2[1].Y) + 2 * Math.PI;
  			
  			if (delta_angle < 0) {
  				alpha2 += delta_angle;
  				delta_angle = -delta_angle;
  			}
  			
  			g.DrawArc (p_black, r, (float)(alpha2 * 180 / Math.PI), (float)(delta_angle * 180 / Math.PI));
  			
		} else {
			// pocket, sliding door, folding door, bifolding door

  			if (door.doortype == Window.POCKET) {

  				// For pocket doors, door.angle is read as an opening amount: π/2 means the panel
  				// has slid a full door.Width along the wall. Example: π/4 with Width 30 moves it
  				// 15 units. Modes 0 and 2 slide past pt2's side, and the other modes slide back
  				// past pt1.
  				px = -1;
  				py = -1;

  				if (door.mode == 0 || door.mode == 2) {
  					px = pt1.X + door.angle / (Math.PI / 2) * door.Width * Math.Cos (alpha);
  					py = pt1.Y - door.angle / (Math.PI / 2) * door.Width * Math.Sin (alpha);
  				} else {
  					px = pt1.X - door.angle / (Math.PI / 2) * door.Width * Math.Cos (alpha);
  					py = pt1.Y + door.angle / (Math.PI / 2) * door.Width * Math.Sin (alpha);
  				}
  				
  				// The panel is door.Width long and 2 units thick, centred on the wall line, one
  				// unit to each side of px, py.
  				pts2[0] = new PointD (px + Math.Cos (alpha + Math.PI / 2), py - Math.Sin (alpha + Math.PI / 2));
  				pts2[1] = new PointD (pts2[0].X + door.Width * Math.Cos (alpha), pts2[0].Y - door.Width * Math.Sin (alpha));
  				pts2[2] = new PointD (pts2[1].X + 2 * Math.Cos (alpha - Math.PI / 2), pts2[1].Y - 2 * Math.Sin (alpha - Math.PI / 2));
  				pts2[3] = new PointD (px - Math.Cos (alpha + Math.PI / 2), py + Math.Sin (alpha + Math.PI / 2));
  				
 				for (int i = 0; i < 4; i++)
  					pts[i] = new Point ((int)Math.Round (pts2[i].X * zoom), (int)Math.Round (pts2[i].Y * zoom));
				g.FillPolygon (b_white, pts);
				g.DrawPolygon (p_black, pts);

  			} else if (door.doortype == Window.SLIDING) {

  				// A sliding door has two half-width panels on opposite faces of the wall line, one
  				// fixed and one moving. door.angle/π is the share of door.Width the moving panel
  				// has travelled, so π/2 moves it half the width, fully over the fixed panel.
  				double px2 = -1, py2 = -1;
  				px = -1;
  				py = -1;
  				double w = 1.5, w2 = -1.5;

  				// In modes 0 and 2 the moving panel starts at pt1 and slides toward pt2, and the
  				// fixed panel covers the second half. Otherwise the moving panel starts in the
  				// second half, ending at pt2, and slides back toward the fixed panel at pt1.
  				if (door.mode == 0 || door.mode == 2) {
  					px = pt1.X + door.angle / Math.PI * door.Width * Math.Cos (alpha);
  					py = pt1.Y - door.angle / Math.PI * door.Width * Math.Sin (alpha);
  					px2 = pt1.X + door.Width / 2 * Math.Cos (alpha);
  					py2 = pt1.Y - door.Width / 2 * Math.Sin (alpha);
  				} else {
  					px = pt2.X - (door.angle / Math.PI * door.Width + door.Width / 2) * Math.Cos (alpha);
  					py = pt2.Y + (door.angle / Math.PI * door.Width + door.Width / 2) * Math.Sin (alpha);
  					px2 = pt1.X;
  					py2 = pt1.Y;
  				}
  				
  				// w and w2 are 1.5-unit thickness offsets of opposite sign, putting the panels on
  				// opposite faces; modes 0 and 1 swap the faces.
  				if (door.mode == 0 || door.mode == 1) {
  					w = -1.5;
  					w2 = 1.5;
  				}
  				
  				pts2[0] = new PointD (px, py);
  				pts2[1] = new PointD (px + door.Width / 2 * Math.Cos (alpha), py - door.Width / 2 * Math.Sin (alpha));
  				pts2[2] = new PointD (pts2[1].X + w * Math.Cos (alpha + Math.PI / 2), pts2[1].Y - w * Math.Sin (alpha + Math.PI / 2));
  				pts2[3] = new PointD (px + w * Math.Cos (alpha + Math.PI / 2), py - w * Math.Sin (alpha + Math.PI / 2));
  				
 				for (int i = 0; i < 4; i++)
  					pts[i] = new Point ((int)Math.Round (pts2[i].X * zoom), (int)Math.Round (pts2[i].Y * zoom));
				g.FillPolygon (b_white, pts);
				g.DrawPolygon (p_black, pts);

  				pts2[0] = new PointD (px2, py2);
  				pts2[1] = new PointD (px2 + door.Width / 2 * Math.Cos (alpha), py2 - door.Width / 2 * Math.Sin (alpha));
  				pts2[2] = new PointD (pts2[1].X + w2 * Math.Cos (alpha + Math.PI / 2), pts2[1].Y - w2 * Math.Sin (alpha + Math.PI / 2));
  				pts2[3] = new PointD (px2 + w2 * Math.Cos (alpha + Math.PI / 2), py2 - w2 * Math.Sin (alpha + Math.PI / 2));
  				
 				for (int i = 0; i < 4; i++)
  					pts[i] = new Point ((int)Math.Round (pts2[i].X * zoom), (int)Math.Round (pts2[i].Y * zoom));
				g.FillPolygon (b_white, pts);
				g.DrawPolygon (p_black, pts);

  			} else if (door.doortype == Window.FOLD || door.doortype == Window.BIFOLD) {
  			
				// Each folding side is a zigzag of two panels: the second starts at the outer
				// corner of the first and is turned the other way. FOLD uses one pair of
				// door.Width/2 panels. BIFOLD uses a pair at each end with door.Width/4 panels,
				// and the pt2 pair is kept in pts4 and pts5.
				PointD[] pts3 = new PointD[4];
				PointD[] pts4 = new PointD[4];
				PointD[] pts5 = new PointD[4];
				double w = door.Width / 2;
				
				// BIFOLD has a pair at both ends, so modes 2 and 3 collapse to 0 and 1, leaving
				// only the face choice. This writes back to door.mode, so the door keeps the
				// collapsed value after drawing.
				if (door.doortype == Window.BIFOLD) {
					w = door.Width / 4;
					if (door.mode == 2)
						door.mode = 0;
					else if (door.mode == 3)
						door.mode = 1;
				}
				
  				// The first panel leaves the hinge at pt1 turned by door.angle, like a single-door
  				// leaf. pts3 then runs from its outer corner pts2[2] turned by -door.angle,
  				// folding back toward the wall line.
  				if (door.mode == 0) { // <--
  					px = pt1.X + wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  					py = pt1.Y - wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  					pts2[0] = new PointD (px, py);
  					pts2[1] = new PointD (px + w * Math.Cos (alpha + door.angle), py - w * Math.Sin (alpha + door.angle));
  					pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha + door.angle - Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha + door.angle - Math.PI / 2));
  					pts2[3] = new PointD (px + Math.Cos (alpha + door.angle - Math.PI / 2), py - Math.Sin (alpha + door.angle - Math.PI / 2));

  					pts3[0] = new PointD (pts2[2].X, pts2[2].Y);
  					pts3[1] = new PointD (pts3[0].X + w * Math.Cos (alpha - door.angle), pts3[0].Y - w * Math.Sin (alpha - door.angle));
  					pts3[2] = new PointD (pts3[1].X + 1.5 * Math.Cos (alpha - door.angle + Math.PI / 2), pts3[1].Y - 1.5 * Math.Sin (alpha - door.angle + Math.PI / 2));
  					pts3[3] = new PointD (pts3[0].X + 1.5 * Math.Cos (alpha - door.angle + Math.PI / 2), pts3[0].Y - 1.5 * Math.Sin (alpha - door.angle + Math.PI / 2));
  				}

  				// Mirror of mode 0 on the opposite face, with the two turn signs swapped.
  				if (door.mode == 1) { // -->
  					px = pt1.X - wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  					py = pt1.Y + wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  					pts2[0] = new PointD (px, py);
  					pts2[1] = new PointD (px + w * Math.Cos (alpha - door.angle), py - w * Math.Sin (alpha - door.angle));
  					pts2[2] = new PointD (pts2[1].X + 1.5 * Math.Cos (alpha - door.angle + Math.PI / 2), pts2[1].Y - 1.5 * Math.Sin (alpha - door.angle + Math.PI / 2));
  					pts2[3] = new PointD (px + Math.Cos (alpha - door.angle + Math.PI / 2), py - Math.Sin (alpha - door.angle + Math.PI / 2));

  					pts3[0] = new PointD (pts2[2].X, pts2[2].Y);
  					pts3[1] = new PointD (pts3[0].X + w * Math.Cos (alpha + door.angle), pts3[0].Y - w * Math.Sin (alpha + door.angle));
  					pts3[2] = new PointD (pts3[1].X + 1.5 * Math.Cos (alpha + door.angle - Math.PI / 2), pts3[1].Y - 1.5 * Math.Sin (alpha + door.angle - Math.PI / 2));
  					pts3[3] = new PointD (pts3[0].X + 1.5 * Math.Cos (alpha + door.angle - Math.PI / 2), pts3[0].Y - 1.5 * Math.Sin (alpha + door.angle - Math.PI / 2));
  				}
  				
  				// This pair is hinged at pt2 and built from alpha+π. For FOLD mode 2 it replaces
  				// pts2 and pts3; for BIFOLD it fills the second pair.
  				if (door.mode == 2 || (door.mode == 0 && door.doortype == Window.BIFOLD)) {
  					px = pt2.X + wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  					py = pt2.Y - wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  					PointD[] pts6 = new PointD[4];
  					PointD[] pts7 = new PointD[4];
  					pts6[0] = new PointD (px, py);
  					pts6[1] = new PointD (px + w * Math.Cos (alpha + Math.PI - door.angle), py - w * Math.Sin (alpha + Math.PI - door.angle));
  					pts6[2] = new PointD (pts6[1].X + 1.5 * Math.Cos (alpha - door.angle + 3 * Math.PI / 2), pts6[1].Y - 1.5 * Math.Sin (alpha - door.angle + 3 * Math.PI / 2));
  					pts6[3] = new PointD (px + Math.Cos (alpha - door.angle + 3 * Math.PI / 2), py - Math.Sin (alpha - door.angle + 3 * Math.PI / 2));

  					pts7[0] = new PointD (pts6[2].X, pts6[2].Y);
  					pts7[1] = new PointD (pts7[0].X + w * Math.Cos (alpha + Math.PI + door.angle), pts7[0].Y - w * Math.Sin (alpha + Math.PI + door.angle));
  					pts7[2] = new PointD (pts7[1].X + 1.5 * Math.Cos (alpha + door.angle + Math.PI / 2), pts7[1].Y - 1.5 * Math.Sin (alpha + door.angle + Math.PI / 2));
  					pts7[3] = new PointD (pts7[0].X + 1.5 * Math.Cos (alpha + door.angle + Math.PI / 2), pts7[0].Y - 1.5 * Math.Sin (alpha + door.angle + Math.PI / 2));
  					
  					if (door.doortype == Window.FOLD) { // 1 fold
  						pts2 = pts6;
  						pts3 = pts7;
  					} else { // 2 bifolds
  						pts4 = pts6;
  						pts5 = pts7;
  					}
  				}

  				// The same on the opposite face, for FOLD mode 3 or BIFOLD mode 1.
  				if (door.mode == 3 || (door.mode == 1 && door.doortype == Window.BIFOLD)) {
  					px = pt2.X - wall.width / 2 * Math.Cos (alpha + Math.PI / 2);
  					py = pt2.Y + wall.width / 2 * Math.Sin (alpha + Math.PI / 2);
  					PointD[] pts6 = new PointD[4];
  					PointD[] pts7 = new PointD[4];
  					pts6[0] = new PointD (px, py);
  					pts6[1] = new PointD (px + w * Math.Cos (alpha + Math.PI + door.angle), py - w * Math.Sin (alpha + Math.PI + door.angle));
  					pts6[2] = new PointD (pts6[1].X + 1.5 * Math.Cos (alpha + door.angle + Math.PI / 2), pts6[1].Y - 1.5 * Math.Sin (alpha + door.angle + Math.PI / 2));
  					pts6[3] = new PointD (px + Math.Cos (alpha + door.angle + Math.PI / 2), py - Math.Sin (alpha + door.angle + Math.PI / 2));

  					pts7[0] = new PointD (pts6[2].X, pts6[2].Y);
  					pts7[1] = new PointD (pts7[0].X + w * Math.Cos (alpha - door.angle + Math.PI), pts7[0].Y - w * Math.Sin (alpha - door.angle + Math.PI));
  					pts7[2] = new PointD (pts7[1].X + 1.5 * Math.Cos (alpha - door.angle - Math.PI / 2), pts7[1].Y - 1.5 * Math.Sin (alpha - door.angle - Math.PI / 2));
  					pts7[3] = new PointD (pts7[0].X + 1.5 * Math.Cos (alpha - door.angle - Math.PI / 2), pts7[0].Y - 1.5 * Math.Sin (alpha - door.angle - Math.PI / 2));
  					
  					if (door.doortype == Window.FOLD) { // 1 fold
  						pts2 = pts6;
  						pts3 = pts7;
  					} else { // 2 bifolds
  						pts4 = pts6;
  						pts5 = pts7;
  					}
  				}

  				// Each panel is rounded to pixels and painted white with a black outline, and pts
  				// is reused for every panel.
  				for (int i = 0; i < 4; i++)
  					pts[i] = new Point ((int)Math.Round (pts2[i].X * zoom), (int)Math.Round (pts2[i].Y * zoom));
				g.FillPolygon (b_white, pts);
				g.DrawPolygon (p_black, pts);

  				for (int i = 0; i < 4; i++)
  					pts[i] = new Point ((int)Math.Round (pts3[i].X * zoom), (int)Math.Round (pts3[i].Y * zoom));
				g.FillPolygon (b_white, pts);
				g.DrawPolygon (p_black, pts);
				
  				// Only BIFOLD has the second pair at pt2.
  				if (door.doortype == Window.BIFOLD) {
  					for (int i = 0; i < 4; i++)
  						pts[i] = new Point ((int)Math.Round (pts4[i].X * zoom), (int)Math.Round (pts4[i].Y * zoom));
					g.FillPolygon (b_white, pts);
					g.DrawPolygon (p_black, pts);

  					for (int i = 0; i < 4; i++)
  						pts[i] = new Point ((int)Math.Round (pts5[i].X * zoom), (int)Math.Round (pts5[i].Y * zoom));
					g.FillPolygon (b_white, pts);
					g.DrawPolygon (p_black, pts);
				}	
  			}
		}
	}
	
	/// <summary>
	/// Builds a polygon outlining a ring sector centred at (rx, ry) between radii rad1 and rad2:
	/// the rad2 arc one way, then the rad1 arc back. Points are sampled every 0.1 radians, with
	/// exact corners added. Angles are radians turning counterclockwise on screen, and the loops
	/// expect them between 0 and 2π.
	/// </summary>
	PointD[] getPieBounds (double rx, double ry, double rad1, double rad2,
		double angle1, double angle2)
	{
		ArrayList points = new ArrayList ();
		// If angle1 is below angle2, the sector crosses angle 0. The rad2 arc runs down from
		// angle1 to 0, then from 2π down to angle2, and the rad1 arc returns upward across 2π to
		// angle1. Example: angle1 0.3 and angle2 6.0 cover about 0.58 radians through zero.
		if (angle1 < angle2) {
			for (double theta = angle1; theta > 0; theta -= 0.1)
				points.Add (new PointD (rx + rad2 * Math.Cos (theta), 
					ry - rad2 * Math.Sin (theta)));
			for (double theta = 2 * Math.PI; theta > angle2; theta -= 0.1)
				points.Add (new PointD (rx + rad2 * Math.Cos (theta), 
					ry - rad2 * Math.Sin (theta)));
			// Exact corner at angle2, since the 0.1 steps rarely land on it.
			points.Add (new PointD (rx + rad2 * Math.Cos (angle2), 
					ry - rad2 * Math.Sin (angle2)));
			for (double theta = angle2; theta < 2 * Math.PI; theta += 0.1)
				points.Add (new PointD (rx + rad1 * Math.Cos (theta), 
					ry - rad1 * Math.Sin (theta)));
			for (double theta = 0; theta < angle1; theta += 0.1)
				points.Add (new PointD (rx + rad1 * Math.Cos (theta), 
					ry - rad1 * Math.Sin (theta)));
			points.Add (new PointD (rx + rad1 * Math.Cos (angle1), 
					ry - rad1 * Math.Sin (angle1)));
		} else {
			// Otherwise the sector spans angle2 up to angle1 without wrapping. Example: angle2 0.5
			// and angle1 1.0 give rad2 points every 0.1 from 0.5 plus an exact 1.0, then rad1
			// points back down plus an exact 0.5. Equal angles give just two points.
			for (double theta = angle2; theta < angle1; theta += 0.1)
				points.Add (new PointD (rx + rad2 * Math.Cos (theta), 
					ry - rad2 * Math.Sin (theta)));
			points.Add (new PointD (rx + rad2 * Math.Cos (angle1), 
					ry - rad2 * Math.Sin (angle1)));
			for (double theta = angle1; theta > angle2; theta -= 0.1)
				points.Add (new PointD (rx + rad1 * Math.Cos (theta), 
					ry - rad1 * Math.Sin (theta)));
			points.Add (new PointD (rx + rad1 * Math.Cos (angle2), 
					ry - rad1 * Math.Sin (angle2)));
		}
		// Copies the untyped ArrayList into a typed PointD array.
		PointD[] rv = new PointD[points.Count];
		for (int i = 0; i < rv.Length; i++)
			rv[i] = (PointD) points[i];
		return rv;
	}
	
	/// <summary>
	/// Live preview while a stair end handle is dragged; (x1, y1) is the cursor in plan units, as
	/// the later multiplication by zoom shows. curpoint 9 edits angle0, measured at bounds[0], and
	/// curpoint 10 edits angle1, measured at bounds[3].
	/// </summary>
	void stairMouseMove (int x1, int y1, Graphics g)
	{
		Pen p_blue = new Pen (Color.Blue);
		p_blue.DashStyle = DashStyle.Dash;
		p_blue.Width = 2;
		// The cast throws if shape is not a Stair.
		Stair stair = (Stair) shape;
		
		double angle0 = stair.angle0;
		double angle1 = stair.angle1;
		// Reversed stairs store negated angles, so this method works with positive values and
		// restores the sign when writing back.
		if (stair.reverse) {
			angle0 = -stair.angle0;
			angle1 = -stair.angle1;
		}

		if (curpoint == 9) {
  			// The tilt is the stair direction minus the direction from bounds[0] to the cursor,
  			// flipped for reversed stairs.
  			angle0 = stair.angle - getAngle (stair.bounds[0].X, stair.bounds[0].Y, x1, y1);
  			if (stair.reverse)
  				angle0 = -angle0;
  			// Keeps the tilt between 0 and π/4. A value below -π is a wrap-around and gets 2π
  			// added (-350° becomes 10°); other negatives clamp to 0, and anything above 45° clamps
  			// to 45°.
  			if (angle0 < -Math.PI)
  				angle0 += 2 * Math.PI;
  			else if (angle0 < 0)
  				angle0 = 0;  			
  			if (angle0 > Math.PI / 4)
  				angle0 = Math.PI / 4;
		} else if (curpoint == 10) {
  			// Same as angle0, but subtracting the other way: the cursor direction from bounds[3]
  			// minus the stair direction.
  			angle1 = getAngle (stair.bounds[3].X, stair.bounds[3].Y, x1, y1) - stair.angle;
  			if (stair.reverse)
  				angle1 = -angle1;
  			if (angle1 < -Math.PI)
  				angle1 += 2 * Math.PI;
  			else if (angle1 < 0)
  				angle1 = 0;
  			if (angle1 > Math.PI / 4)
  				angle1 = Math.PI / 4;
		}
		
		// The result goes on curvedstair using the stored sign convention; stair itself is left
		// unchanged here.
		if (!stair.reverse) {
			curvedstair.angle0 = angle0;
			curvedstair.angle1 = angle1;
		} else {
			curvedstair.angle0 = -angle0;
			curvedstair.angle1 = -angle1;
		}
		
		// Repainting from the cached plan image wipes earlier preview frames.
		g.Clear (Color.White);
		g.DrawImage (plan, new Point (0, 0)); 
		
		Point[] pts = new Point[4];
		// a1 and a2 are the directions of the two slanted edges: the stair direction turned by
		// angle0 one way and by angle1 the other, mirrored when reversed.
		double a1 = stair.angle - angle0;
		double a2 = stair.angle + angle1;
		if (stair.reverse) {
			a1 = stair.angle + angle0;
			a2 = stair.angle - angle1;
		}
		pts[0] = new Point ((int)Math.Round (stair.points[0].X * zoom), 
			(int)Math.Round (stair.points[0].Y * zoom));
		// The edge length is stair.length/cos(angle), so the slanted edge still reaches the full
		// stair depth along the untilted direction. At the 45° cap it is about 1.414 times the
		// length, and the clamp keeps cos well away from zero.
		pts[1] = new Point ((int)Math.Round ((stair.points[0].X + stair.length / Math.Cos (angle0) * 
			Math.Cos (a1)) * zoom), (int)Math.Round ((stair.points[0].Y - stair.length / Math.Cos (angle0) * 
			Math.Sin (a1)) * zoom));
		pts[2] = new Point ((int)Math.Round ((stair.points[3].X + stair.length / Math.Cos (angle1) * 
			Math.Cos (a2)) * zoom), (int)Math.Round ((stair.points[3].Y - stair.length / Math.Cos (angle1) * 
			Math.Sin (a2)) * zoom));
		pts[3] = new Point ((int)Math.Round (stair.points[3].X * zoom), 
			(int)Math.Round (stair.points[3].Y * zoom));
		g.DrawPolygon (p_blue, pts);
		p_blue.Dispose ();

		// The label shows the dragged angle in whole degrees, truncated: 0.5 radians shows 28.
		string text = "";
		if (curpoint == 9) {
			text = ((int)(angle0 * 180 / Math.PI)).ToString ();
		} else {
			text = ((int)(angle1 * 180 / Math.PI)).ToString ();
		}
		// The label box is the text width plus 5 pixels wide and 16 high, placed 5 pixels right of
		// and 20 above the cursor.
		int w = (int)g.MeasureString (text, f_10).Width + 5;
  		g.FillRectangle (b_white, (int)(x1 * zoom) + 5, (int)(y1 * zoom) - 20, w, 16);
  		g.DrawRectangle (p_black, (int)(x1 * zoom) + 5, (int)(y1 * zoom) - 20, w, 16);
  		g.DrawString (text, f_10, b_black, (float)(x1 * zoom) + 5, (float)(y1 * zoom) - 20);            
		
		// Asks planbox to repaint so the preview appears.
		planbox.Refresh ();
	}

}
