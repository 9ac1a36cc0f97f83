using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests share Launcher.DataFolder and the Windows Forms thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Makes a data folder with songs in it, and reaches the form's parts as the program joins them.
/// </summary>
static class Songs {
	public const int Rate = 44100;

	/// <summary>Points the program at a new, empty data folder.</summary>
	public static string NewDataFolder() {
		Launcher.DataFolder = Path.Combine(Path.GetTempPath(), "MusicTool " + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Launcher.DataFolder);
		return Launcher.DataFolder;
	}

	/// <summary>Writes a 16-bit WAV of quiet noise with a short tone burst at each click.</summary>
	public static void WriteWav(string path, int milliseconds, int channels, params int[] clicks) {
		Random random = new Random(1);
		short[] samples = new short[(long)milliseconds * Rate / 1000];
		for (int i = 0; i < samples.Length; i++) {
			samples[i] = (short)random.Next(-60, 61);
		}
		foreach (int click in clicks) {
			int start = (int)((long)click * Rate / 1000);
			for (int i = 0; i < Rate / 100 && start + i < samples.Length; i++) {
				samples[start + i] = (short)(20000 * Math.Sin(2 * Math.PI * 1000 * i / Rate) * Math.Exp(-i / 100d));
			}
		}
		using (BinaryWriter writer = new BinaryWriter(File.Create(path))) {
			AudioConverter.WriteHeader(writer, channels, Rate, samples.Length * channels * 2);
			foreach (short sample in samples) {
				for (int channel = 0; channel < channels; channel++) {
					writer.Write(sample);
				}
			}
		}
	}

	/// <summary>Runs a vorbis-tools program and waits for it.</summary>
	public static void Run(string program, string arguments) {
		ProcessStartInfo startInfo = new ProcessStartInfo(program, arguments);
		startInfo.UseShellExecute = false;
		using (Process process = Process.Start(startInfo)) {
			process.WaitForExit();
			if (process.ExitCode != 0) {
				throw new InvalidOperationException(program + " failed");
			}
		}
	}

	/// <summary>Encodes a song into the data folder with the program's own encoder arguments.</summary>
	public static void AddSong(string name, string marks, int milliseconds, params int[] clicks) {
		string wav = Path.GetTempFileName();
		WriteWav(wav, milliseconds, 2, clicks);
		Run("oggenc", string.Format(StringResolver.Resolve(1448548060), Path.Combine(Launcher.DataFolder, name + ".ogg"), wav));
		File.Delete(wav);
		File.WriteAllText(Path.Combine(Launcher.DataFolder, name + ".marks"), marks);
	}

	public static T Get<T>(object target, string field) {
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	public static object Call(object target, string method, params object[] arguments) {
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
	}

	/// <summary>Presses the left button at x and releases it at releaseX, as a user would.</summary>
	public static void Drag(Control control, int x, int releaseX) {
		MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
		MethodInfo move = typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic);
		MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
		down.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 10, 0) });
		move.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 0, releaseX, 10, 0) });
		up.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, releaseX, 10, 0) });
	}
}
