/*
 * Main window of a mark editor. It imports an audio file by trimming and converting it, running an
 * external tool and detecting marks in the result, then lists saved songs. The user can view,
 * move, retype, delete and play each song's marks. The song list drives everything: selecting a
 * song reloads its samples into the waveform view and its marks into the track panel. Edits go
 * into the selected SongConfig as they happen, and unsaved songs are saved on close. One
 * AudioPlayer at a time plays from a mark, while a timer moves the waveform cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

public sealed class MainForm : Form {
	private IContainer components;
	private WaveformView waveformView;
	private GroupBox songGroupBox;
	private ListBox songListBox;
	private GroupBox marksGroupBox;
	private Button importButton;
	private Button exitButton;
	private CheckBox option4CheckBox;
	private CheckBox option3CheckBox;
	private CheckBox option2CheckBox;
	private CheckBox option1CheckBox;
	private PreviewBox previewBox;
	private TrackPanel trackPanel;
	private Button deleteButton;
	private Timer playbackTimer;
	private Button helpButton;
	/// <summary>
	/// PCM bytes, channel count and rate of the selected song, set together in LoadSelectedSong and
	/// passed to each new AudioPlayer; samples is null when no song is selected.
	/// </summary>
	private byte[] samples;
	private int channels;
	private int sampleRate;
	/// <summary>
	/// Null whenever nothing is playing; only StopPlayback sets it back to null.
	/// </summary>
	private AudioPlayer player;
	/// <summary>
	/// Mark position the current playback started from. StopPlayback finds the playing row by this
	/// value, so it must still match a track item when playback stops.
	/// </summary>
	private int playPosition;

	public MainForm() {
		InitializeComponent();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
		songGroupBox = new GroupBox();
		helpButton = new Button();
		deleteButton = new Button();
		option4CheckBox = new CheckBox();
		option3CheckBox = new CheckBox();
		option2CheckBox = new CheckBox();
		option1CheckBox = new CheckBox();
		waveformView = new WaveformView();
		marksGroupBox = new GroupBox();
		trackPanel = new TrackPanel();
		songListBox = new ListBox();
		importButton = new Button();
		exitButton = new Button();
		playbackTimer = new Timer(components);
		previewBox = new PreviewBox();
		songGroupBox.SuspendLayout();
		marksGroupBox.SuspendLayout();
		SuspendLayout();

		songGroupBox.AccessibleDescription = null;
		songGroupBox.AccessibleName = null;
		resources.ApplyResources(songGroupBox, StringResolver.Resolve(1448546390));
		songGroupBox.BackgroundImage = null;
		songGroupBox.Controls.Add(helpButton);
		songGroupBox.Controls.Add(deleteButton);
		songGroupBox.Controls.Add(option4CheckBox);
		songGroupBox.Controls.Add(option3CheckBox);
		songGroupBox.Controls.Add(option2CheckBox);
		songGroupBox.Controls.Add(option1CheckBox);
		songGroupBox.Controls.Add(waveformView);
		songGroupBox.Controls.Add(marksGroupBox);
		songGroupBox.Controls.Add(songListBox);
		songGroupBox.Font = null;
		songGroupBox.Name = StringResolver.Resolve(1448546390);
		songGroupBox.TabStop = false;

		helpButton.AccessibleDescription = null;
		helpButton.AccessibleName = null;
		resources.ApplyResources(helpButton, StringResolver.Resolve(1448546726));
		helpButton.BackgroundImage = null;
		helpButton.Font = null;
		helpButton.Name = StringResolver.Resolve(1448546726);
		helpButton.UseVisualStyleBackColor = true;
		helpButton.Click += new EventHandler(helpButton_Click);

		deleteButton.AccessibleDescription = null;
		deleteButton.AccessibleName = null;
		resources.ApplyResources(deleteButton, StringResolver.Resolve(1448546739));
		deleteButton.BackgroundImage = null;
		deleteButton.Font = null;
		deleteButton.Name = StringResolver.Resolve(1448546739);
		deleteButton.UseVisualStyleBackColor = true;
		deleteButton.Click += new EventHandler(deleteButton_Click);

		option4CheckBox.AccessibleDescription = null;
		option4CheckBox.AccessibleName = null;
		resources.ApplyResources(option4CheckBox, StringResolver.Resolve(1448546689));
		option4CheckBox.BackgroundImage = null;
		option4CheckBox.Font = null;
		option4CheckBox.Name = StringResolver.Resolve(1448546689);
		option4CheckBox.UseVisualStyleBackColor = true;
		option4CheckBox.Click += new EventHandler(option4CheckBox_Click);

		option3CheckBox.AccessibleDescription = null;
		option3CheckBox.AccessibleName = null;
		resources.ApplyResources(option3CheckBox, StringResolver.Resolve(1448546711));
		option3CheckBox.BackgroundImage = null;
		option3CheckBox.Font = null;
		option3CheckBox.Name = StringResolver.Resolve(1448546711);
		option3CheckBox.UseVisualStyleBackColor = true;
		option3CheckBox.Click += new EventHandler(option3CheckBox_Click);

		option2CheckBox.AccessibleDescription = null;
		option2CheckBox.AccessibleName = null;
		resources.ApplyResources(option2CheckBox, StringResolver.Resolve(1448546789));
		option2CheckBox.BackgroundImage = null;
		option2CheckBox.Font = null;
		option2CheckBox.Name = StringResolver.Resolve(1448546789);
		option2CheckBox.UseVisualStyleBackColor = true;
		option2CheckBox.Click += new EventHandler(option2CheckBox_Click);

		option1CheckBox.AccessibleDescription = null;
		option1CheckBox.AccessibleName = null;
		resources.ApplyResources(option1CheckBox, StringResolver.Resolve(1448546763));
		option1CheckBox.BackgroundImage = null;
		option1CheckBox.Font = null;
		option1CheckBox.Name = StringResolver.Resolve(1448546763);
		option1CheckBox.UseVisualStyleBackColor = true;
		option1CheckBox.Click += new EventHandler(option1CheckBox_Click);

		waveformView.AccessibleDescription = null;
		waveformView.AccessibleName = null;
		resources.ApplyResources(waveformView, StringResolver.Resolve(1448546777));
		waveformView.BackgroundImage = null;
		waveformView.Font = null;
		waveformView.Name = StringResolver.Resolve(1448546777);
		waveformView.MarkMoved += new WaveformView.MarkMovedHandler(waveformView_MarkMoved);
		waveformView.SelectionChanged += new EventHandler(waveformView_SelectionChanged);

		marksGroupBox.AccessibleDescription = null;
		marksGroupBox.AccessibleName = null;
		resources.ApplyResources(marksGroupBox, StringResolver.Resolve(1448546774));
		marksGroupBox.BackgroundImage = null;
		marksGroupBox.Controls.Add(trackPanel);
		marksGroupBox.Font = null;
		marksGroupBox.Name = StringResolver.Resolve(1448546774);
		marksGroupBox.TabStop = false;

		trackPanel.AccessibleDescription = null;
		trackPanel.AccessibleName = null;
		resources.ApplyResources(trackPanel, StringResolver.Resolve(1448546597));
		trackPanel.BackgroundImage = null;
		trackPanel.Font = null;
		trackPanel.Name = StringResolver.Resolve(1448546597);
		trackPanel.PlayClicked += new TrackPanel.TrackEventHandler(trackPanel_PlayClicked);
		trackPanel.DeleteClicked += new TrackPanel.TrackEventHandler(trackPanel_DeleteClicked);
		trackPanel.KindChanged += new TrackPanel.TrackEventHandler(trackPanel_KindChanged);
		trackPanel.ItemSelected += new TrackPanel.TrackEventHandler(trackPanel_ItemSelected);

		songListBox.AccessibleDescription = null;
		songListBox.AccessibleName = null;
		resources.ApplyResources(songListBox, StringResolver.Resolve(1448546614));
		songListBox.BackgroundImage = null;
		songListBox.Font = null;
		songListBox.FormattingEnabled = true;
		songListBox.Name = StringResolver.Resolve(1448546614);
		songListBox.Sorted = true;
		songListBox.SelectedIndexChanged += new EventHandler(songListBox_SelectedIndexChanged);

		importButton.AccessibleDescription = null;
		importButton.AccessibleName = null;
		resources.ApplyResources(importButton, StringResolver.Resolve(1448546565));
		importButton.BackgroundImage = null;
		importButton.Font = null;
		importButton.Name = StringResolver.Resolve(1448546565);
		importButton.UseVisualStyleBackColor = true;
		importButton.Click += new EventHandler(importButton_Click);

		exitButton.AccessibleDescription = null;
		exitButton.AccessibleName = null;
		resources.ApplyResources(exitButton, StringResolver.Resolve(1448546576));
		exitButton.BackgroundImage = null;
		exitButton.Font = null;
		exitButton.Name = StringResolver.Resolve(1448546576);
		exitButton.UseVisualStyleBackColor = true;
		exitButton.Click += new EventHandler(exitButton_Click);

		playbackTimer.Tick += new EventHandler(playbackTimer_Tick);

		previewBox.AccessibleDescription = null;
		previewBox.AccessibleName = null;
		resources.ApplyResources(previewBox, StringResolver.Resolve(1448546669));
		previewBox.BackgroundImage = null;
		previewBox.Font = null;
		previewBox.Picture = AppResources.PreviewImage();
		previewBox.Name = StringResolver.Resolve(1448546669);

		AccessibleDescription = null;
		AccessibleName = null;
		resources.ApplyResources(this, StringResolver.Resolve(1448546325));
		AutoScaleMode = AutoScaleMode.Font;
		BackgroundImage = null;
		Controls.Add(previewBox);
		Controls.Add(exitButton);
		Controls.Add(importButton);
		Controls.Add(songGroupBox);
		Font = null;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		Icon = null;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringResolver.Resolve(1448546686);
		Load += new EventHandler(MainForm_Load);
		FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
		songGroupBox.ResumeLayout(false);
		songGroupBox.PerformLayout();
		marksGroupBox.ResumeLayout(false);
		ResumeLayout(false);
	}

	/// <summary>
	/// F1 and Shift+F1 open help from anywhere in the form; returning true marks the key as
	/// handled.
	/// </summary>
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
		if (keyData == Keys.F1 || keyData == (Keys.F1 | Keys.Shift)) {
			ShowHelp();
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}

	/// <summary>
	/// Import steps: pick a file, confirm overwriting, check the length and choose a trim. The
	/// audio is then converted to a temporary file and the external tool writes audioPath from it.
	/// Marks are detected from that output and saved as a SongConfig. Any exception along the way,
	/// including the custom ones thrown here, ends in the single message box at the bottom.
	/// </summary>
	private void importButton_Click(object sender, EventArgs e) {
		using (OpenFileDialog dialog = new OpenFileDialog()) {
			dialog.Filter = AppResources.AudioFilter() + StringResolver.Resolve(1448546639) +
				AppResources.AllFilesFilter() + StringResolver.Resolve(1448547979);
			if (dialog.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			string fileName = Path.GetFileName(dialog.FileName);
			// Both target files take the chosen file's base name inside the data folder and differ
			// only in extension, so importing a file with the same name replaces the existing
			// song.
			string audioPath = Path.Combine(Launcher.DataFolder, Path.ChangeExtension(fileName, StringResolver.Resolve(1448547994)));
			string configPath = Path.Combine(Launcher.DataFolder, Path.ChangeExtension(fileName, StringResolver.Resolve(1448547991)));
			if (File.Exists(audioPath) || File.Exists(configPath)) {
				if (MessageBox.Show(this, AppResources.OverwritePrompt(), Application.ProductName,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
					return;
				}
			}
			try {
				int trimStart, trimEnd;
				using (AudioStream stream = new AudioStream(dialog.FileName)) {
					// EmptyAudioException is caught by the outer handler below and shown as a
					// message.
					if (stream.GetLength() <= 0L) {
						throw new EmptyAudioException();
					}
					// Lengths under 30000, as GetLength measures them, are refused with a warning
					// instead of an exception.
					if (stream.GetLength() < 30000L) {
						MessageBox.Show(this, AppResources.TooShortMessage(), Application.ProductName,
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
					// When Launcher reports an argument, the user may skip the trim dialog, and
					// trim values of 0 and 0 are passed to the converter.
					if (Launcher.HasArgument() && MessageBox.Show(this, StringResolver.Resolve(1448548076),
						Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
						trimStart = 0;
						trimEnd = 0;
					} else {
						using (TrimDialog trimDialog = new TrimDialog()) {
							trimDialog.Audio = stream;
							if (trimDialog.ShowDialog(this) != DialogResult.OK) {
								return;
							}
							trimStart = trimDialog.TrimStart;
							trimEnd = trimDialog.TrimEnd;
						}
					}
				}
				Cursor.Current = Cursors.WaitCursor;
				try {
					string tempPath = Path.GetTempFileName();
					try {
						// Math.Max clamps a negative trim start to 0.
						using (AudioConverter converter = new AudioConverter(Math.Max(trimStart, 0), trimEnd, dialog.FileName)) {
							converter.Convert(tempPath);
						}
						ProcessStartInfo startInfo = new ProcessStartInfo();
						startInfo.FileName = Path.Combine(Application.StartupPath, StringResolver.Resolve(1448548046));
						startInfo.Arguments = string.Format(StringResolver.Resolve(1448548060), audioPath, tempPath);
						startInfo.UseShellExecute = false;
						startInfo.CreateNoWindow = true;
						// WaitForExit blocks the UI thread until the tool finishes; a nonzero exit
						// code becomes ToolFailedException.
						using (Process process = Process.Start(startInfo)) {
							process.WaitForExit();
							if (process.ExitCode != 0) {
								throw new ToolFailedException();
							}
						}
					} finally {
						// The temporary file is removed whether conversion and the tool succeeded
						// or not. A failed delete is ignored, so it cannot replace the real error.
						try {
							File.Delete(tempPath);
						} catch (Exception) {
						}
					}
					List<int> marks = new List<int>();
					// Marks are read from the tool's output at audioPath, not from the file the
					// user picked.
					DetectMarks(marks, audioPath);
					SongConfig song = new SongConfig(Path.GetFileNameWithoutExtension(fileName), marks);
					song.Save();
					// An equal entry already in the list is replaced in place. If it is the
					// selected one, it is reloaded explicitly, because setting the same item again
					// leaves the index unchanged and raises no SelectedIndexChanged.
					int index = songListBox.Items.IndexOf(song);
					if (index == -1) {
						songListBox.Items.Add(song);
					} else {
						songListBox.Items[index] = song;
						if (songListBox.SelectedIndex == index) {
							LoadSelectedSong();
						}
					}
					songListBox.SelectedItem = song;
				} finally {
					Cursor.Current = Cursors.Default;
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
	}

	/// <summary>
	/// Reads all PCM bytes of the file and runs PeakDetector over them. Each detected note time is
	/// multiplied by 1000 and rounded to whole milliseconds; AwayFromZero turns 12.5 into 13, not
	/// 12.
	/// </summary>
	private void DetectMarks(List<int> marks, string path) {
		int channelCount, rate;
		byte[] data;
		using (AudioFileReader reader = new AudioFileReader(path)) {
			channelCount = reader.GetFormat().GetChannels();
			rate = ((AudioHeader)reader.GetFormat()).GetSampleRate();
			data = CachedAudioStream.ReadStreamBytes(reader);
		}
		SampleReader sampleReader = new SampleReader(data, data.Length, channelCount);
		StreamFormat format = default(StreamFormat);
		format.Count = channelCount;
		format.Rate = rate;
		PeakDetector detector = new PeakDetector();
		detector.Initialize(sampleReader, format);
		detector.Process();
		foreach (NoteEvent note in detector.GetResult().Items) {
			marks.Add((int)Math.Round(note.Time * 1000d, MidpointRounding.AwayFromZero));
		}
	}

	/// <summary>
	/// Rebuilds the editor for the selected song. Playback stops first because the player holds the
	/// previous song's samples.
	/// </summary>
	private void LoadSelectedSong() {
		StopPlayback();
		SongConfig song = (SongConfig)songListBox.SelectedItem;
		if (song == null) {
			deleteButton.Enabled = false;
			samples = null;
			waveformView.ClearData();
			trackPanel.ClearItems();
			waveformView.SetMessage(null);
			option1CheckBox.Checked = false;
			option1CheckBox.Enabled = false;
			option2CheckBox.Checked = false;
			option2CheckBox.Enabled = false;
			option3CheckBox.Checked = false;
			option3CheckBox.Enabled = false;
			option4CheckBox.Checked = false;
			option4CheckBox.Enabled = false;
			return;
		}
		try {
			int channelCount, rate;
			byte[] data;
			// Any read failure is reported as EmptyAudioException, so the user sees that message.
			try {
				using (AudioFileReader reader = new AudioFileReader(song.GetFilePath())) {
					channelCount = reader.GetFormat().GetChannels();
					rate = ((AudioHeader)reader.GetFormat()).GetSampleRate();
					data = CachedAudioStream.ReadStreamBytes(reader);
				}
			} catch (Exception) {
				throw new EmptyAudioException();
			}
			// One peak pair per frame of interleaved 16-bit samples. A stereo frame is 4 bytes, so
			// 10 bytes give 2 frames and the trailing 2 bytes are dropped. Min and max are taken
			// across the channels of each frame.
			WaveformData.PeakPair[] peaks = new WaveformData.PeakPair[data.Length / (channelCount * 2)];
			for (int frame = 0; frame < peaks.Length; frame++) {
				int offset = frame * (channelCount * 2);
				short min = 32767;
				short max = -32768;
				for (int channel = 0; channel < channelCount; channel++) {
					short value = BitConverter.ToInt16(data, offset + channel * 2);
					if (value < min) {
						min = value;
					}
					if (value > max) {
						max = value;
					}
				}
				WaveformData.PeakPair peak = default(WaveformData.PeakPair);
				// Maps -32768..32767 onto 0..255 with rounding: -32768 gives 0, 0 gives
				// 8388607/65535 = 128, and 32767 gives 255.
				peak.Min = (byte)(((min + 32768) * 255 + 32767) / 65535);
				peak.Max = (byte)(((max + 32768) * 255 + 32767) / 65535);
				peaks[frame] = peak;
			}
			waveformView.SetData(peaks, rate);
			samples = data;
			channels = channelCount;
			sampleRate = rate;
		} catch (Exception ex) {
			// Clearing the selection re-enters this method through SelectedIndexChanged with no
			// song, which resets the controls and sets samples to null.
			songListBox.SelectedIndex = -1;
			MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}
		trackPanel.ClearItems();
		waveformView.ClearMarks();
		// Each mark goes into both the track panel and the waveform with the same position value;
		// later handlers find a mark in either view by that value.
		if (song.Marks.Count > 0) {
			waveformView.SetMessage(null);
			foreach (SongConfig.ChartEntry entry in song.Marks) {
				TrackPanel.TrackItem item = default(TrackPanel.TrackItem);
				item.Text = FormatPosition(entry.Position);
				item.Kind = (int)entry.Kind;
				item.Value = entry.Position;
				trackPanel.AddItem(item);
				waveformView.AddMark(entry.Position);
			}
		} else {
			waveformView.SetMessage(AppResources.NoMarksMessage());
		}
		deleteButton.Enabled = true;
		// These Checked assignments do not write back to the song, because the option handlers
		// listen to Click, which programmatic changes do not raise.
		option1CheckBox.Enabled = true;
		option1CheckBox.Checked = (song.GetState() & SongConfig.SongState.Option1) != 0;
		option2CheckBox.Enabled = true;
		option2CheckBox.Checked = (song.GetState() & SongConfig.SongState.Option2) != 0;
		option3CheckBox.Enabled = true;
		option3CheckBox.Checked = (song.GetState() & SongConfig.SongState.Option3) != 0;
		option4CheckBox.Enabled = true;
		option4CheckBox.Checked = (song.GetState() & SongConfig.SongState.Option4) != 0;
	}

	/// <summary>
	/// Positions are milliseconds shown as seconds: 1500 is passed to the format as 1.5, with the
	/// seconds unit, in the current UI culture.
	/// </summary>
	private static string FormatPosition(int position) {
		return string.Format(CultureInfo.CurrentUICulture, StringResolver.Resolve(1448547841),
			position / 1000d, AppResources.SecondsUnit());
	}

	private void exitButton_Click(object sender, EventArgs e) {
		Application.Exit();
	}

	/// <summary>
	/// Installs the track comparer and one kind name for each ChartKind value below MarkKindTotal,
	/// then lists the configs in the data folder. Folder creation, enumeration and per-file errors
	/// are all swallowed, so a broken file is left out of the list.
	/// </summary>
	private void MainForm_Load(object sender, EventArgs e) {
		Icon = AppResources.AppIcon();
		trackPanel.Comparer = new TrackComparer();
		for (int kind = 0; kind < (int)SongConfig.ChartKind.MarkKindTotal; kind++) {
			trackPanel.KindNames.Add(SongConfig.KindName((SongConfig.ChartKind)kind));
		}
		try {
			Directory.CreateDirectory(Launcher.DataFolder);
		} catch (Exception) {
		}
		try {
			foreach (string file in Directory.GetFiles(Launcher.DataFolder, StringResolver.Resolve(1448547856))) {
				try {
					// Only configs that have a companion file with the audio extension are listed.
					if (!File.Exists(Path.ChangeExtension(file, StringResolver.Resolve(1448547994)))) {
						continue;
					}
					songListBox.Items.Add(new SongConfig(Path.GetFileNameWithoutExtension(file)));
				} catch (Exception) {
				}
			}
		} catch (Exception) {
		}
	}

	private void songListBox_SelectedIndexChanged(object sender, EventArgs e) {
		LoadSelectedSong();
	}

	/// <summary>
	/// Asks before deleting the song's files and removing it from the list.
	/// </summary>
	private void deleteButton_Click(object sender, EventArgs e) {
		int index = songListBox.SelectedIndex;
		if (index == -1) {
			return;
		}
		SongConfig song = (SongConfig)songListBox.Items[index];
		if (MessageBox.Show(this, AppResources.DeleteSongPrompt(), Application.ProductName,
			MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
			return;
		}
		song.DeleteFiles();
		songListBox.Items.RemoveAt(index);
	}

	/// <summary>
	/// OldPosition -1 signals a newly created mark: it is inserted with kind 0 and the no-marks
	/// message is cleared. Otherwise the existing row, found by its old position, keeps its kind
	/// and takes the new position.
	/// </summary>
	private void waveformView_MarkMoved(object sender, WaveformView.WaveformEditArgs e) {
		if (e.OldPosition == -1) {
			TrackPanel.TrackItem newItem = default(TrackPanel.TrackItem);
			newItem.Text = FormatPosition(e.NewPosition);
			newItem.Kind = 0;
			newItem.Value = e.NewPosition;
			trackPanel.InsertItem(newItem);
			GetSelectedSong().AddMark(e.NewPosition, (SongConfig.ChartKind)newItem.Kind);
			waveformView.SetMessage(null);
			return;
		}
		// Playback from the moved mark stops first, because StopPlayback finds the row by
		// playPosition and would not find it after the move.
		if (player != null && playPosition == e.OldPosition) {
			StopPlayback();
		}
		int index = trackPanel.IndexOfValue(e.OldPosition);
		TrackPanel.TrackItem oldItem = trackPanel.GetItem(index);
		TrackPanel.TrackItem item = default(TrackPanel.TrackItem);
		item.Text = FormatPosition(e.NewPosition);
		item.Kind = oldItem.Kind;
		item.Value = e.NewPosition;
		trackPanel.SetItem(index, item);
		GetSelectedSong().ReplaceMark(e.OldPosition, e.NewPosition, (SongConfig.ChartKind)item.Kind);
	}

	private SongConfig GetSelectedSong() {
		return (SongConfig)songListBox.SelectedItem;
	}

	private void waveformView_SelectionChanged(object sender, EventArgs e) {
		SyncSelection();
	}

	/// <summary>
	/// Clears only the first selected track row. It then selects and scrolls to the row whose value
	/// equals the waveform's selected mark, so the panel follows the waveform.
	/// </summary>
	private void SyncSelection() {
		int selected = -1;
		foreach (int index in trackPanel.GetSelectedIndices()) {
			selected = index;
			break;
		}
		if (selected != -1) {
			trackPanel.DeselectItem(selected);
		}
		int? mark = waveformView.GetSelectedMark();
		if (mark.HasValue) {
			int markIndex = trackPanel.IndexOfValue(mark.Value);
			trackPanel.SelectItem(markIndex);
			trackPanel.ScrollToItem(markIndex);
		}
	}

	/// <summary>
	/// Saves each song with unsaved changes on close. A failed save is ignored and does not stop
	/// the form from closing.
	/// </summary>
	private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
		StopPlayback();
		foreach (SongConfig song in songListBox.Items) {
			if (song.IsDirty()) {
				try {
					song.Save();
				} catch (Exception) {
				}
			}
		}
	}

	/// <summary>
	/// Selecting a row selects the same position on the waveform, and SyncSelection then makes the
	/// panel match it.
	/// </summary>
	private void trackPanel_ItemSelected(object sender, TrackPanel.TrackEventArgs e) {
		TrackPanel.TrackItem item = trackPanel.GetItem(e.Index);
		waveformView.SelectMark((int)item.Value);
		SyncSelection();
	}

	/// <summary>
	/// Clicking the play button of the row that is playing stops it. Clicking another row stops the
	/// current player and starts a new one from that row's position, swapping the button image and
	/// starting the cursor timer.
	/// </summary>
	private void trackPanel_PlayClicked(object sender, TrackPanel.TrackEventArgs e) {
		TrackPanel.TrackItem item = trackPanel.GetItem(e.Index);
		int position = (int)item.Value;
		if (player != null) {
			if (playPosition == position) {
				StopPlayback();
				return;
			}
			StopPlayback();
		}
		player = new AudioPlayer(samples, channels, sampleRate, position, 0);
		playPosition = position;
		trackPanel.GetRow(e.Index).PlayButton.Image = AppResources.StopImage();
		player.PlaybackEnded += new EventHandler(player_PlaybackEnded);
		player.Play();
		UpdatePlaybackCursor();
		playbackTimer.Start();
	}

	private void player_PlaybackEnded(object sender, EventArgs e) {
		// BeginInvoke queues the work onto the form's thread, so StopPlayback updates controls
		// there, whichever thread raised the event.
		BeginInvoke(new PlaybackEndedHandler(OnPlaybackEnded), new object[] { sender });
	}

	private void OnPlaybackEnded(object sender) {
		// A late event from a player that was already stopped or replaced is ignored.
		if (sender == player) {
			StopPlayback();
		}
	}

	private void StopPlayback() {
		if (player == null) {
			return;
		}
		player.Dispose();
		player.PlaybackEnded -= new EventHandler(player_PlaybackEnded);
		player = null;
		playbackTimer.Stop();
		waveformView.ClearCursor();
		// Restores the play image on the row whose value equals playPosition.
		trackPanel.GetRow(trackPanel.IndexOfValue(playPosition)).PlayButton.Image = AppResources.PlayImage();
	}

	private void trackPanel_DeleteClicked(object sender, TrackPanel.TrackEventArgs e) {
		if (MessageBox.Show(this, AppResources.DeleteMarkPrompt(), Application.ProductName,
			MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
			return;
		}
		TrackPanel.TrackItem item = trackPanel.GetItem(e.Index);
		int position = (int)item.Value;
		// Playback stops before the row is removed, since StopPlayback finds the row by
		// playPosition.
		if (player != null && playPosition == position) {
			StopPlayback();
		}
		trackPanel.RemoveItem(e.Index);
		waveformView.RemoveMarkAt(waveformView.IndexOfMark(position));
		// Once the last mark is gone, the waveform shows the no-marks message again.
		if (waveformView.GetMarks().Count == 0) {
			waveformView.SetMessage(AppResources.NoMarksMessage());
		}
		GetSelectedSong().RemoveMark(position);
	}

	private void trackPanel_KindChanged(object sender, TrackPanel.TrackEventArgs e) {
		TrackPanel.TrackItem item = trackPanel.GetItem(e.Index);
		int position = (int)item.Value;
		// Passing the same old and new position changes only the mark's kind in the song.
		GetSelectedSong().ReplaceMark(position, position, (SongConfig.ChartKind)item.Kind);
	}

	private void playbackTimer_Tick(object sender, EventArgs e) {
		if (player == null) {
			return;
		}
		UpdatePlaybackCursor();
	}

	private void UpdatePlaybackCursor() {
		waveformView.ClearCursor();
		// The player position is added to playPosition, as an offset from the mark that playback
		// started at.
		waveformView.DrawCursor(player.GetPosition() + playPosition, Pens.Red);
	}

	/// <summary>
	/// Sets or clears one flag bit in the selected song's state. With Option1 set, checking option
	/// 3 gives Option1 | Option3, and then unchecking option 1 leaves Option3.
	/// </summary>
	private void UpdateState(CheckBox checkBox, SongConfig.SongState flag) {
		SongConfig song = GetSelectedSong();
		SongConfig.SongState state = song.GetState();
		if (checkBox.Checked) {
			state |= flag;
		} else {
			state &= ~flag;
		}
		song.SetState(state);
	}

	private void helpButton_Click(object sender, EventArgs e) {
		ShowHelp();
	}

	private void ShowHelp() {
		try {
			Process.Start(Path.Combine(Application.StartupPath, StringResolver.Resolve(1448547948)));
		} catch (Exception ex) {
			MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}

	private void option1CheckBox_Click(object sender, EventArgs e) {
		UpdateState(option1CheckBox, SongConfig.SongState.Option1);
	}

	private void option2CheckBox_Click(object sender, EventArgs e) {
		UpdateState(option2CheckBox, SongConfig.SongState.Option2);
	}

	private void option3CheckBox_Click(object sender, EventArgs e) {
		UpdateState(option3CheckBox, SongConfig.SongState.Option3);
	}

	private void option4CheckBox_Click(object sender, EventArgs e) {
		UpdateState(option4CheckBox, SongConfig.SongState.Option4);
	}

	/// <summary>
	/// Orders track item values by unboxing both as int.
	/// </summary>
	private sealed class TrackComparer : IComparer {
		public int Compare(object x, object y) {
			return ((int)x).CompareTo((int)y);
		}
	}

	/// <summary>
	/// Signature used with BeginInvoke in player_PlaybackEnded.
	/// </summary>
	private delegate void PlaybackEndedHandler(object sender);
}
