using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

/// <summary>
/// A scrolling list of marks, one row per item, kept in Comparer order. Child index equals item index.
/// </summary>
public sealed partial class TrackPanel : System.Windows.Forms.ScrollableControl
{
	public struct TrackItem {
		public string Text;
		public int Kind;
		public object Value;
		public bool Selected;
	}

	public sealed class TrackEventArgs : EventArgs {
		public readonly int Index;

		public TrackEventArgs(int index) {
			Index = index;
		}
	}

	public delegate void TrackEventHandler(object sender, TrackEventArgs e);

	public event TrackEventHandler ItemSelected;
	public event TrackEventHandler PlayClicked;
	public event TrackEventHandler DeleteClicked;
	public event TrackEventHandler KindChanged;

	public IComparer Comparer { get; set; }
	// Filled before any item is added; each new row's combo copies it.
	public List<string> KindNames { get; } = new List<string>();

	public TrackPanel() {
		AutoScroll = true;
	}

	public void ClearItems() {
		while (Controls.Count > 0) {
			Controls[0].Dispose();
		}
	}

	public void AddItem(TrackItem item) {
		TrackRow row = new TrackRow(this);
		row.Display(item);
		Controls.Add(row);
	}

	public void InsertItem(TrackItem item) {
		AddItem(item);
		MoveToPlace(Controls.Count - 1);
	}

	public int IndexOfValue(object value) {
		for (int index = 0; index < Controls.Count; index++) {
			if (Comparer.Compare(GetItem(index).Value, value) == 0) {
				return index;
			}
		}
		return -1;
	}

	public TrackItem GetItem(int index) {
		return (TrackItem)Controls[index].Tag;
	}

	public void SetItem(int index, TrackItem item) {
		GetRow(index).Display(item);
		MoveToPlace(index);
	}

	public void RemoveItem(int index) {
		Controls[index].Dispose();
	}

	public TrackRow GetRow(int index) {
		return (TrackRow)Controls[index];
	}

	public void SelectItem(int index) {
		SetSelected(index, true);
	}

	public void DeselectItem(int index) {
		SetSelected(index, false);
	}

	public void ScrollToItem(int index) {
		ScrollControlIntoView(Controls[index]);
	}

	private void SetSelected(int index, bool selected) {
		TrackItem item = GetItem(index);
		item.Selected = selected;
		GetRow(index).Display(item);
	}

	// Moves the row to where its value belongs among the others, after any equal values.
	private void MoveToPlace(int index) {
		Control row = Controls[index];
		object value = ((TrackItem)row.Tag).Value;
		int place = 0;
		foreach (Control other in Controls) {
			if (other != row && Comparer.Compare(((TrackItem)other.Tag).Value, value) <= 0) {
				place++;
			}
		}
		Controls.SetChildIndex(row, place);
		PerformLayout();
	}

	private void Raise(TrackEventHandler handler, Control row) {
		if (handler != null) {
			handler(this, new TrackEventArgs(Controls.IndexOf(row)));
		}
	}

	protected override void OnLayout(LayoutEventArgs e) {
		// Rows stack from the top in child order, shifted by the scroll position. Being anchored
		// right, they never make the panel scroll sideways, and DisplayRectangle leaves out the
		// vertical scroll bar.
		int top = AutoScrollPosition.Y;
		foreach (Control row in Controls) {
			row.SetBounds(AutoScrollPosition.X, top, DisplayRectangle.Width, row.Height);
			top += row.Height;
		}
		base.OnLayout(e);
	}

	public sealed class TrackRow : Panel {
		private readonly TrackPanel owner;
		private readonly Label textLabel = new Label();
		private readonly ComboBox kindBox = new ComboBox();
		private readonly Button deleteButton = new Button();
		public readonly Button PlayButton = new Button();

		public TrackRow(TrackPanel owner) {
			this.owner = owner;
			kindBox.DropDownStyle = ComboBoxStyle.DropDownList;
			kindBox.Items.AddRange(owner.KindNames.ToArray());
			Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Padding = new Padding(1);
			// Mono draws no button text when the button is only as tall as the combo.
			Height = kindBox.Height + 4;
			PlayButton.Image = AppResources.PlayImage();
			deleteButton.Text = "X";
			// Docking runs from the last child back, so the buttons take the right edge first
			// and the label fills what is left.
			textLabel.Dock = DockStyle.Fill;
			textLabel.TextAlign = ContentAlignment.MiddleLeft;
			kindBox.Dock = DockStyle.Right;
			PlayButton.Dock = DockStyle.Right;
			PlayButton.Width = kindBox.Height;
			deleteButton.Dock = DockStyle.Right;
			deleteButton.Width = kindBox.Height;
			Controls.AddRange(new Control[] { textLabel, kindBox, PlayButton, deleteButton });
			Click += (sender, e) => owner.Raise(owner.ItemSelected, this);
			textLabel.Click += (sender, e) => owner.Raise(owner.ItemSelected, this);
			PlayButton.Click += (sender, e) => owner.Raise(owner.PlayClicked, this);
			deleteButton.Click += (sender, e) => owner.Raise(owner.DeleteClicked, this);
			kindBox.SelectedIndexChanged += kindBox_SelectedIndexChanged;
		}

		internal void Display(TrackItem item) {
			Tag = item;
			textLabel.Text = item.Text;
			kindBox.SelectedIndex = item.Kind;
			BackColor = item.Selected ? SystemColors.Highlight : Color.Empty;
			textLabel.ForeColor = item.Selected ? SystemColors.HighlightText : Color.Empty;
		}

		private void kindBox_SelectedIndexChanged(object sender, EventArgs e) {
			// Display stores the item before it sets the index, so only the user's picks get past
			// this. (Mono raises no SelectionChangeCommitted for keyboard picks.)
			TrackItem item = (TrackItem)Tag;
			if (item.Kind == kindBox.SelectedIndex) {
				return;
			}
			item.Kind = kindBox.SelectedIndex;
			Tag = item;
			owner.Raise(owner.KindChanged, this);
		}
	}

	#region Indices of the flagged child controls.

	public System.Collections.Generic.IEnumerable<int> GetSelectedIndices()
	{
		for (int index = 0; index < Controls.Count; index++)
		{
			// Every child's Tag must be a TrackItem, or the cast throws. The iterator is lazy, so
			// Controls is read at enumeration time.
			if (((TrackItem)Controls[index].Tag).Selected)
			{
				yield return index;
			}
		}
	}
	#endregion
}
