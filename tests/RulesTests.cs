/*
 * Tests the parts the main window builds on, each without the form. They cover SongConfig reading
 * and writing a .marks file, and TrackPanel's value ordering, item replacement and kind events.
 * They also cover PeakDetector on synthetic mono audio.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The rules the jobs rest on: the .marks file, the marks panel's order and events, and onset
/// detection over a steady sound.
/// </summary>
public class RulesTests {
	[Fact]
	public void MarksFilesKeepStateKindsAndOrder() {
		string folder = Songs.NewDataFolder();
		string path = Path.Combine(folder, "a.marks");
		File.WriteAllText(path, "6\n100 Stop\n300\n200 CalmDance\n");
		SongConfig song = new SongConfig("a");
		Assert.Equal(SongConfig.SongState.Option2 | SongConfig.SongState.Option3, song.GetState());
		song.AddMark(300, SongConfig.ChartKind.Dance);
		song.ReplaceMark(100, 400, SongConfig.ChartKind.NeedPrelude);
		song.Save();
		Assert.Equal(new[] { "6", "200 CalmDance", "300 Dance", "300", "400 NeedPrelude" }, File.ReadAllLines(path));

		// An unknown kind name makes the constructor throw FormatException.
		File.WriteAllText(path, "1\n5 Jump\n");
		Assert.Throws<FormatException>(() => new SongConfig("a"));
	}

	[Fact]
	public void MarksPanelKeepsValueOrderAndRaisesKindChangesOnlyForTheUser() {
		using (TrackPanel panel = new TrackPanel()) {
			panel.Comparer = Comparer.Default;
			panel.KindNames.AddRange(new[] { "A", "B", "C" });
			int changed = -1;
			panel.KindChanged += (sender, e) => changed = e.Index;
			foreach (int value in new[] { 300, 100, 200 }) {
				TrackPanel.TrackItem item = default(TrackPanel.TrackItem);
				item.Value = value;
				// The values are inserted out of order; the panel keeps them sorted with the
				// assigned Comparer.
				panel.InsertItem(item);
			}
			TrackPanel.TrackItem moved = panel.GetItem(0);
			moved.Value = 250;
			moved.Kind = 2;
			// Changing an item in code re-sorts it, so 100 moved to 250 lands between 200 and 300.
			// It raises no KindChanged, even with a new kind.
			panel.SetItem(0, moved);
			Assert.Equal(new object[] { 200, 250, 300 }, Enumerable.Range(0, 3).Select(index => panel.GetItem(index).Value));
			Assert.Equal(-1, changed);
			Assert.Equal(-1, panel.IndexOfValue(100));

			// A selection made through the row's ComboBox counts as a user change and reports the
			// row's index.
			panel.GetRow(2).Controls.OfType<System.Windows.Forms.ComboBox>().Single().SelectedIndex = 1;
			Assert.Equal(2, changed);
			Assert.Equal(1, panel.GetItem(2).Kind);

			panel.SelectItem(1);
			Assert.Equal(new[] { 1 }, panel.GetSelectedIndices());
			panel.DeselectItem(1);
			Assert.Empty(panel.GetSelectedIndices());
		}
	}

	[Fact]
	public void DetectorReportsTheStartOfASteadyToneOnceAndCloseClicksOnce() {
		int rate = Songs.Rate;
		// Four seconds of mono 16-bit samples: silence, then a 440 Hz tone from 1 s, whose start
		// is the first onset.
		byte[] data = new byte[rate * 4 * 2];
		for (int frame = rate; frame < rate * 4; frame++) {
			short value = (short)(6000 * Math.Sin(2 * Math.PI * 440 * frame / rate));
			// Two clicks 30 ms apart at 3 s.
			if (Math.Abs(frame - rate * 3) < 40 || Math.Abs(frame - rate * 3 - rate * 3 / 100) < 40) {
				// Both clicks lie within the detector's 100 ms gap, so only the first is reported,
				// near 3 s.
				value = 32000;
			}
			data[frame * 2] = (byte)value;
			data[frame * 2 + 1] = (byte)(value >> 8);
		}
		StreamFormat format = default(StreamFormat);
		format.Count = 1;
		format.Rate = rate;
		PeakDetector detector = new PeakDetector();
		detector.Initialize(new SampleReader(data, data.Length, 1), format);
		detector.Process();
		double[] times = detector.GetResult().GetValues();
		Assert.Equal(2, times.Length);
		Assert.InRange(times[0], 0.98, 1.02);
		Assert.InRange(times[1], 2.98, 3.02);
	}
}
