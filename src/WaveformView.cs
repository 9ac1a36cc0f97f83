/*
 * Draws a song's per-frame peaks as a waveform fitted to the control's width, with mark lines and
 * a playback cursor, and lets the left button add, select and drag marks. Marks, the selection and
 * the cursor are all positions in milliseconds, mapped to pixel columns through the duration
 * derived from the peak count and sample rate. A press away from any mark adds one and raises
 * MarkMoved with old position -1. A press near a mark starts a drag and raises SelectionChanged,
 * and release or lost capture ends it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Draws a song's waveform with its marks and the playback cursor. A click adds a mark, a press
/// on a mark selects it and a drag moves it.
/// </summary>
public sealed class WaveformView : Control {
	public delegate void MarkMovedHandler(object sender, WaveformEditArgs e);

	/// <summary>
	/// Describes a mark that moved; an old position of -1 means the mark was just added.
	/// </summary>
	public sealed class WaveformEditArgs : EventArgs {
		private readonly int oldPosition;
		private readonly int newPosition;

		public WaveformEditArgs(int oldPosition, int newPosition) {
			this.oldPosition = oldPosition;
			this.newPosition = newPosition;
		}

		public int OldPosition {
			get { return oldPosition; }
		}

		public int NewPosition {
			get { return newPosition; }
		}
	}

	// How many pixels away from a mark a press still picks it up.
	private const int MarkTolerance = 4;
	private static readonly Pen SelectedMarkPen = new Pen(Color.Orange, 3);

	private WaveformData.PeakPair[] peaks;
	private int sampleRate;
	// The extremes of each pixel column, rebuilt when the width changes.
	private WaveformData.PeakPair[] columns;
	private readonly List<int> marks = new List<int>();
	/// <summary>
	/// Holds the selected mark's position, not its index, so painting and removal match it by
	/// value.
	/// </summary>
	private int? selectedMark;
	private int? cursorPosition;
	private Pen cursorPen;
	private string message;
	/// <summary>
	/// Index in marks of the mark being dragged, or -1 when no drag is in progress; dragOrigin
	/// keeps that mark's position from the press.
	/// </summary>
	private int dragIndex = -1;
	private int dragOrigin;

	public event MarkMovedHandler MarkMoved;
	public event EventHandler SelectionChanged;

	public WaveformView() {
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
			| ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		BackColor = SystemColors.Window;
	}

	public void SetData(WaveformData.PeakPair[] peaks, int sampleRate) {
		this.peaks = peaks;
		this.sampleRate = sampleRate;
		columns = null;
		Invalidate();
	}

	public void ClearData() {
		peaks = null;
		columns = null;
		cursorPosition = null;
		ClearMarks();
	}

	public void AddMark(int position) {
		marks.Add(position);
		Invalidate();
	}

	public void ClearMarks() {
		marks.Clear();
		selectedMark = null;
		dragIndex = -1;
		Invalidate();
	}

	public List<int> GetMarks() {
		return new List<int>(marks);
	}

	public int IndexOfMark(int position) {
		return marks.IndexOf(position);
	}

	public void RemoveMarkAt(int index) {
		// Comparing with the nullable selection is false when nothing is selected, so the
		// selection is cleared only if it was the removed mark.
		if (marks[index] == selectedMark) {
			selectedMark = null;
		}
		marks.RemoveAt(index);
		Invalidate();
	}

	/// <summary>
	/// Raises no SelectionChanged; the caller syncs its own selection.
	/// </summary>
	public void SelectMark(int position) {
		selectedMark = position;
		Invalidate();
	}

	public int? GetSelectedMark() {
		return selectedMark;
	}

	public void DrawCursor(int position, Pen pen) {
		cursorPosition = position;
		cursorPen = pen;
		Invalidate();
	}

	public void ClearCursor() {
		cursorPosition = null;
		Invalidate();
	}

	public void SetMessage(string text) {
		message = text;
		Invalidate();
	}

	private bool HasData() {
		// Also keeps GetDuration and the pixel mappings away from a zero sample rate, empty peaks
		// and a zero width.
		return peaks != null && peaks.Length > 0 && sampleRate > 0 && ClientSize.Width > 0;
	}

	private double GetDuration() {
		return peaks.Length * 1000d / sampleRate;
	}

	private int PositionToX(int position) {
		int width = ClientSize.Width;
		// With width 500 and duration 10000 ms, position 2500 maps to x 125; positions past the
		// end are clamped into the last column.
		return Math.Max(0, Math.Min(width - 1, (int)(position * width / GetDuration())));
	}

	/// <summary>
	/// Maps a column back to its centre: with width 500 and duration 10000 ms, x 125 gives 125.5 ×
	/// 10000 / 500 = 2510, which PositionToX maps back to 125.
	/// </summary>
	private int XToPosition(int x) {
		int width = ClientSize.Width;
		x = Math.Max(0, Math.Min(width - 1, x));
		// The middle of the column, so that the mark is drawn in the column that was clicked.
		return (int)((x + 0.5) * GetDuration() / width);
	}

	private void BuildColumns(int width) {
		columns = new WaveformData.PeakPair[width];
		for (int column = 0; column < width; column++) {
			// 1000 frames over 400 columns give column 1 frames 2 to 4; when columns outnumber
			// frames, end becomes start + 1 so each column reads one frame.
			int start = (int)((long)column * peaks.Length / width);
			int end = Math.Max(start + 1, (int)((long)(column + 1) * peaks.Length / width));
			byte min = 255;
			byte max = 0;
			for (int frame = start; frame < end; frame++) {
				min = Math.Min(min, peaks[frame].Min);
				max = Math.Max(max, peaks[frame].Max);
			}
			columns[column].Min = min;
			columns[column].Max = max;
		}
	}

	protected override void OnPaint(PaintEventArgs e) {
		base.OnPaint(e);
		Graphics graphics = e.Graphics;
		int width = ClientSize.Width;
		int height = ClientSize.Height;
		if (HasData()) {
			if (columns == null || columns.Length != width) {
				BuildColumns(width);
			}
			int right = Math.Min(width, e.ClipRectangle.Right);
			for (int x = Math.Max(0, e.ClipRectangle.Left); x < right; x++) {
				// Byte 255 maps to the top row and 0 to the bottom; with height 101, Max 192 gives
				// top 24 and Min 64 gives bottom 74.
				int top = (255 - columns[x].Max) * (height - 1) / 255;
				int bottom = (255 - columns[x].Min) * (height - 1) / 255;
				graphics.FillRectangle(Brushes.SteelBlue, x, top, 1, bottom - top + 1);
			}
			foreach (int mark in marks) {
				if (mark != selectedMark) {
					int x = PositionToX(mark);
					graphics.DrawLine(Pens.Green, x, 0, x, height);
				}
			}
			// The selected mark is skipped in the loop above and drawn afterwards, so it lies over
			// the other marks, and the cursor over both.
			if (selectedMark.HasValue) {
				int x = PositionToX(selectedMark.Value);
				graphics.DrawLine(SelectedMarkPen, x, 0, x, height);
			}
			if (cursorPosition.HasValue) {
				int x = PositionToX(cursorPosition.Value);
				graphics.DrawLine(cursorPen, x, 0, x, height);
			}
		}
		if (message != null) {
			TextRenderer.DrawText(graphics, message, Font, ClientRectangle, ForeColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
		}
	}

	private int FindMark(int x) {
		int found = -1;
		// Starting at tolerance + 1 accepts only marks within 4 pixels; the strict comparison lets
		// the earlier index win a tie.
		int best = MarkTolerance + 1;
		for (int index = 0; index < marks.Count; index++) {
			int distance = Math.Abs(PositionToX(marks[index]) - x);
			if (distance < best) {
				best = distance;
				found = index;
			}
		}
		return found;
	}

	protected override void OnMouseDown(MouseEventArgs e) {
		base.OnMouseDown(e);
		if (e.Button != MouseButtons.Left || !HasData()) {
			return;
		}
		int index = FindMark(e.X);
		if (index == -1) {
			int position = XToPosition(e.X);
			AddMark(position);
			if (MarkMoved != null) {
				MarkMoved(this, new WaveformEditArgs(-1, position));
			}
			return;
		}
		dragIndex = index;
		dragOrigin = marks[index];
		selectedMark = dragOrigin;
		Invalidate();
		if (SelectionChanged != null) {
			SelectionChanged(this, EventArgs.Empty);
		}
	}

	protected override void OnMouseMove(MouseEventArgs e) {
		base.OnMouseMove(e);
		if (dragIndex == -1) {
			return;
		}
		int position = XToPosition(e.X);
		// A mark is never dropped onto another, because MainForm finds marks by position.
		if (IndexOfMark(position) == -1) {
			// A move onto an occupied position is ignored, so the mark stays at its last free
			// spot.
			marks[dragIndex] = position;
			selectedMark = position;
			Invalidate();
		}
	}

	protected override void OnMouseUp(MouseEventArgs e) {
		base.OnMouseUp(e);
		EndDrag();
	}

	protected override void OnMouseCaptureChanged(EventArgs e) {
		base.OnMouseCaptureChanged(e);
		// A drag cut short by a lost capture still reports where the mark was left.
		EndDrag();
	}

	private void EndDrag() {
		if (dragIndex == -1) {
			return;
		}
		// Clearing dragIndex first makes the second of the mouse-up and capture-change calls
		// return at once.
		int position = marks[dragIndex];
		dragIndex = -1;
		// A press and release without movement raises only the press's SelectionChanged.
		if (position != dragOrigin && MarkMoved != null) {
			MarkMoved(this, new WaveformEditArgs(dragOrigin, position));
		}
	}
}
