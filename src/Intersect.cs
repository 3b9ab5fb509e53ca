/*
 * Records a point (X, Y) together with two angles, angle1 and angle2, filled in once by the
 * constructor.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

using System.Diagnostics; // process

public class Intersect {
	public double X, Y;
	public double angle1, angle2;

	public Intersect(double x, double y, double a1, double a2) {
		this.X = x;
		this.Y = y;
		this.angle1 = a1;
		this.angle2 = a2;
	}
} // intersect
