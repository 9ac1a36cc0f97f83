using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Lets the user choose which part of the audio to import, in seconds.
/// </summary>
sealed class TrimDialog : Form {
	private Label startLabel;
	private NumericUpDown startUpDown;
	private Label endLabel;
	private NumericUpDown endUpDown;
	private Label lengthLabel;
	private Button okButton;
	private Button cancelButton;
	private AudioStream audio;
	private string lengthFormat;

	public TrimDialog() {
		InitializeComponent();
	}

	private void InitializeComponent() {
		ComponentResourceManager resources = new ComponentResourceManager(typeof(TrimDialog));
		startLabel = new Label();
		startUpDown = new NumericUpDown();
		endLabel = new Label();
		endUpDown = new NumericUpDown();
		lengthLabel = new Label();
		okButton = new Button();
		cancelButton = new Button();
		((ISupportInitialize)startUpDown).BeginInit();
		((ISupportInitialize)endUpDown).BeginInit();
		SuspendLayout();

		resources.ApplyResources(startLabel, "startLabel");

		resources.ApplyResources(startUpDown, "startUpDown");
		startUpDown.DecimalPlaces = 3;

		resources.ApplyResources(endLabel, "endLabel");

		resources.ApplyResources(endUpDown, "endUpDown");
		endUpDown.DecimalPlaces = 3;

		resources.ApplyResources(lengthLabel, "lengthLabel");
		// The text is a format string for the length in seconds.
		lengthFormat = lengthLabel.Text;

		resources.ApplyResources(okButton, "okButton");
		okButton.DialogResult = DialogResult.OK;
		okButton.UseVisualStyleBackColor = true;

		resources.ApplyResources(cancelButton, "cancelButton");
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.UseVisualStyleBackColor = true;

		resources.ApplyResources(this, "$this");
		AcceptButton = okButton;
		CancelButton = cancelButton;
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(startLabel);
		Controls.Add(startUpDown);
		Controls.Add(endLabel);
		Controls.Add(endUpDown);
		Controls.Add(lengthLabel);
		Controls.Add(okButton);
		Controls.Add(cancelButton);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		((ISupportInitialize)startUpDown).EndInit();
		((ISupportInitialize)endUpDown).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}

	/// <summary>
	/// Gets or sets the audio to trim; setting it bounds both times by its length and selects all of it.
	/// </summary>
	public AudioStream Audio {
		get { return audio; }
		set {
			audio = value;
			decimal seconds = audio.GetLength() / 1000m;
			startUpDown.Maximum = seconds;
			startUpDown.Value = 0;
			endUpDown.Maximum = seconds;
			endUpDown.Value = seconds;
			lengthLabel.Text = string.Format(lengthFormat, seconds);
		}
	}

	/// <summary>Gets the chosen start in milliseconds.</summary>
	public int TrimStart {
		get { return (int)(startUpDown.Value * 1000); }
	}

	/// <summary>Gets the chosen end in milliseconds.</summary>
	public int TrimEnd {
		get { return (int)(endUpDown.Value * 1000); }
	}
}
