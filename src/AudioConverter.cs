using System;
using System.IO;

/// <summary>
/// Writes a trimmed copy of a 16-bit PCM WAV file as a new WAV file.
/// </summary>
sealed class AudioConverter : IDisposable {
	private readonly int trimStart;
	private readonly int trimEnd;
	private readonly AudioStream source;

	/// <param name="trimStart">Start in milliseconds.</param>
	/// <param name="trimEnd">End in milliseconds, or 0 for the end of the source.</param>
	public AudioConverter(int trimStart, int trimEnd, string sourcePath) {
		this.trimStart = trimStart;
		this.trimEnd = trimEnd;
		source = new AudioStream(sourcePath);
	}

	public void Convert(string path) {
		int frameSize = source.Channels * 2;
		long frameCount = source.DataLength / frameSize;
		long endFrame = trimEnd == 0 ? frameCount : Math.Min((long)trimEnd * source.SampleRate / 1000, frameCount);
		long startFrame = Math.Min((long)trimStart * source.SampleRate / 1000, endFrame);
		int dataSize = (int)((endFrame - startFrame) * frameSize);
		using (FileStream output = File.Create(path)) {
			WriteHeader(new BinaryWriter(output), source.Channels, source.SampleRate, dataSize);
			source.CopyData(output, startFrame * frameSize, dataSize);
		}
	}

	/// <summary>
	/// Writes the 44-byte header of a 16-bit PCM WAV whose sample data follows it.
	/// </summary>
	internal static void WriteHeader(BinaryWriter writer, int channels, int sampleRate, int dataLength) {
		writer.Write("RIFF".ToCharArray());
		writer.Write(36 + dataLength);
		writer.Write("WAVEfmt ".ToCharArray());
		writer.Write(16);
		writer.Write((short)1);
		writer.Write((short)channels);
		writer.Write(sampleRate);
		writer.Write(sampleRate * channels * 2);
		writer.Write((short)(channels * 2));
		writer.Write((short)16);
		writer.Write("data".ToCharArray());
		writer.Write(dataLength);
		writer.Flush();
	}

	public void Dispose() {
		source.Dispose();
	}
}
