/*
 * Holds one named drawing page: its shapes, walls and points lists, its view settings (zoom,
 * offset) and the state of an edit in progress, such as the current walls, shapes, window and
 * intersection.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Collections;

using System.Diagnostics; // process


class Sheet {
	public int cornerglue, curpoint;
	public int index;

	public int gluemode, zoom;
	public string name;
	public double snapangle;
	public Point offset;
	public ArrayList shapes = null;
	public ArrayList walls = null;
	public ArrayList points = null;
	public Wall wall = null;
	public Wall wall2 = null;
	public Wall wall3 = null;
	public PointD pointd = null;
	public Shape shape = null;
	public Shape shape2 = null;
	public Shape shape3 = null;
	public Window window = null;
	public Intersect[] intersects = null;
	public Intersect isect = null;

	public Sheet(string name) {
		this.name = name;
		shapes = new ArrayList();
		walls = new ArrayList();
		points = new ArrayList();
	} // Sheet

	/// <summary>
	/// Ends the edit in progress by clearing the points list and every current-item reference, and
	/// sets curpoint and snapangle back to -1. It keeps the shapes, walls, name, zoom, offset and
	/// index.
	/// </summary>
	public void reset() {
		points.Clear();
		this.wall = null;
		this.pointd = null;
		this.wall2 = null;
		this.window = null;
		this.shape2 = null;
		this.shape3 = null;
		this.wall3 = null;
		this.cornerglue = 0;
		this.curpoint = -1;
		this.isect = null;
		this.snapangle = -1;
		this.gluemode = 0;
		this.intersects = null;
		this.shape = null;
	}
}
