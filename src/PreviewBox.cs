using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows a picture at its own size in the top left corner.
/// </summary>
public sealed class PreviewBox : Control {
	private Image picture;

	public PreviewBox() {
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
			| ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
	}

	public Image Picture {
		get { return picture; }
		set {
			picture = value;
			Invalidate();
		}
	}

	protected override void OnPaint(PaintEventArgs e) {
		base.OnPaint(e);
		if (picture != null) {
			e.Graphics.DrawImage(picture, 0, 0, picture.Width, picture.Height);
		}
	}
}
