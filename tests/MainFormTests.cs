/*
 * Drives MainForm through its private controls and fields, fetched by name through Songs helpers,
 * with a fresh data folder for each test. The tests cover which songs are listed and saving a
 * toggled option on close. They also cover adding and dragging marks on the waveform with a kind
 * chosen in the marks panel, and a played mark stopping by itself at the song's end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The jobs of the main window, run through the form as a user drives it (under Xvfb).
/// </summary>
public class MainFormTests {
	[Fact]
	public void ListsSongsWithAudioAndSavesAToggledOptionOnClose() {
		string folder = Songs.NewDataFolder();
		Songs.AddSong("a", "15\n", 2000);
		// A marks file with no audio, which the list must leave out.
		File.WriteAllText(Path.Combine(folder, "b.marks"), "15\n");
		using (MainForm form = new MainForm()) {
			form.Show();
			ListBox list = Songs.Get<ListBox>(form, "songListBox");
			Assert.Equal(new[] { "a" }, list.Items.Cast<object>().Select(item => item.ToString()));
			list.SelectedIndex = 0;
			Assert.Equal(AppResources.NoMarksMessage(), Songs.Get<string>(Songs.Get<WaveformView>(form, "waveformView"), "message"));
			CheckBox option2 = Songs.Get<CheckBox>(form, "option2CheckBox");
			Assert.True(option2.Checked);
			// Clearing this option lowers the saved first line from 15 to 13.
			Songs.Call(option2, "OnClick", EventArgs.Empty);
			form.Close();
		}
		Assert.Equal("13", File.ReadAllLines(Path.Combine(folder, "a.marks"))[0]);
	}

	[Fact]
	public void MarksAreAddedMovedAndTypedOnTheWaveformAndSavedOnClose() {
		string folder = Songs.NewDataFolder();
		Songs.AddSong("a", "15\n5000 Dance\n", 10000);
		int moved, added;
		using (MainForm form = new MainForm()) {
			form.Show();
			Songs.Get<ListBox>(form, "songListBox").SelectedIndex = 0;
			WaveformView wave = Songs.Get<WaveformView>(form, "waveformView");
			TrackPanel panel = Songs.Get<TrackPanel>(form, "trackPanel");
			// A drag that starts and ends at the same point is a click, adding a mark near 7500 of
			// the 10000 ms. The next drag moves the 5000 mark to near 2500, so the panel lists it
			// first.
			Songs.Drag(wave, wave.Width * 3 / 4, wave.Width * 3 / 4);
			Songs.Drag(wave, wave.Width / 2, wave.Width / 4);
			Assert.Equal(2, panel.Controls.Count);
			moved = (int)panel.GetItem(0).Value;
			added = (int)panel.GetItem(1).Value;
			Assert.InRange(moved, 2400, 2600);
			Assert.InRange(added, 7400, 7600);
			Assert.Equal(new[] { moved, added }, wave.GetMarks());
			panel.GetRow(1).Controls.OfType<ComboBox>().Single().SelectedIndex = 5;
			form.Close();
		}
		Assert.Equal(new[] { "15", moved + " Dance", added + " SuperDance" }, File.ReadAllLines(Path.Combine(folder, "a.marks")));
	}

	[Fact]
	public void PlayingTheLastMarkStopsByItselfAtTheEnd() {
		Songs.NewDataFolder();
		Songs.AddSong("a", "15\n1600 Stop\n", 2000);
		using (MainForm form = new MainForm()) {
			form.Show();
			Songs.Get<ListBox>(form, "songListBox").SelectedIndex = 0;
			Songs.Get<TrackPanel>(form, "trackPanel").GetRow(0).PlayButton.PerformClick();
			Assert.NotNull(Songs.Get<AudioPlayer>(form, "player"));
			Assert.NotNull(Songs.Get<int?>(Songs.Get<WaveformView>(form, "waveformView"), "cursorPosition"));
			// Waits up to 40 × 50 ms = 2 s, pumping messages so the form can react once the 400 ms
			// from the 1600 mark to the 2000 ms end have passed.
			for (int wait = 0; wait < 40 && Songs.Get<AudioPlayer>(form, "player") != null; wait++) {
				Thread.Sleep(50);
				Application.DoEvents();
			}
			Assert.Null(Songs.Get<AudioPlayer>(form, "player"));
			Assert.Null(Songs.Get<int?>(Songs.Get<WaveformView>(form, "waveformView"), "cursorPosition"));
		}
	}
}
