/*
 * Tests the Ogg decoding path and the WAV import path against the oggdec and oggenc command-line
 * tools. The first test compares CachedAudioStream's decoded bytes and format with oggdec's raw
 * output. It then checks that a damaged file fails without leaving a file descriptor open, and
 * that a non-Ogg file fails with the resource failure message. The second test writes a WAV with
 * clicks, trims and encodes it, and checks that mark detection finds the clicks within the trimmed
 * span.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Decoding songs and detecting the marks of an imported one.
/// </summary>
public class AudioTests {
	[Fact]
	public void DecodesAnOggAsOggdecDoes() {
		string folder = Songs.NewDataFolder();
		Songs.AddSong("a", "15\n", 3000, 1000);
		string ogg = Path.Combine(folder, "a.ogg");
		string raw = Path.Combine(folder, "a.raw");
		Songs.Run("oggdec", "-Q -R -o \"" + raw + "\" \"" + ogg + "\"");
		CachedAudioStream stream = CachedAudioStream.Load(ogg);
		Assert.Equal(File.ReadAllBytes(raw), stream.ToArray());
		Assert.Equal(2, stream.GetMetadata().GetChannels());
		Assert.Equal(Songs.Rate, ((AudioHeader)stream.GetMetadata()).GetSampleRate());
		Assert.Equal(3 * Songs.Rate, stream.GetLength());
		Assert.Equal(3.0, stream.GetDuration(), 3);

		byte[] bytes = File.ReadAllBytes(ogg);
		// Zeroing 64 bytes in the middle makes the load fail; the entries under /proc/self/fd are
		// counted before and after to show that the failed load closes the file.
		Array.Clear(bytes, bytes.Length / 2, 64);
		File.WriteAllBytes(ogg, bytes);
		int handles = Directory.GetFiles("/proc/self/fd").Length;
		Assert.Throws<FailureException>(() => CachedAudioStream.Load(ogg));
		Assert.Equal(handles, Directory.GetFiles("/proc/self/fd").Length);

		FailureException error = Assert.Throws<FailureException>(() => new AudioFileReader(Path.Combine(folder, "a.marks")));
		Assert.Equal(AppResources.FailureMessage(), error.Message);
	}

	[Fact]
	public void ImportTrimsEncodesAndDetectsTheClicks() {
		string folder = Songs.NewDataFolder();
		string wav = Path.Combine(folder, "source.wav");
		string trimmed = Path.Combine(folder, "trimmed.wav");
		string ogg = Path.Combine(folder, "song.ogg");
		int[] clicks = { 1000, 3000, 5500, 9000, 14250, 20000, 26500, 31000, 35000 };
		Songs.WriteWav(wav, 40000, 2, clicks);
		using (AudioStream stream = new AudioStream(wav)) {
			Assert.Equal(40000, stream.GetLength());
		}
		using (AudioConverter converter = new AudioConverter(2000, 32000, wav)) {
			converter.Convert(trimmed);
		}
		Songs.Run("oggenc", string.Format(StringResolver.Resolve(1448548060), ogg, trimmed));
		using (AudioFileReader reader = new AudioFileReader(ogg)) {
			Assert.Equal(30.0, reader.GetDuration(), 3);
		}
		List<int> marks = new List<int>();
		using (MainForm form = new MainForm()) {
			Songs.Call(form, "DetectMarks", marks, ogg);
		}
		// Clicks inside [2000, 32000) ms are shifted to the trimmed start, so 3000 becomes 1000
		// and 31000 becomes 29000, while 1000 and 35000 drop out.
		int[] expected = clicks.Where(click => click >= 2000 && click < 32000).Select(click => click - 2000).ToArray();
		Assert.Equal(expected.Length, marks.Count);
		for (int index = 0; index < expected.Length; index++) {
			Assert.InRange(marks[index], expected[index] - 20, expected[index] + 20);
		}

		File.WriteAllText(trimmed, "not a wave");
		Assert.Throws<FailureException>(() => new AudioStream(trimmed));
	}
}
