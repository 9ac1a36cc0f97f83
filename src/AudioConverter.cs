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
		uint dataSize = (uint)((endFrame - startFrame) * frameSize);
		using (FileStream output = File.Create(path)) {
			BinaryWriter writer = new BinaryWriter(output);
			writer.Write("RIFF".ToCharArray());
			writer.Write(36 + dataSize);
			writer.Write("WAVEfmt ".ToCharArray());
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)source.Channels);
			writer.Write(source.SampleRate);
			writer.Write(source.SampleRate * frameSize);
			writer.Write((short)frameSize);
			writer.Write((short)16);
			writer.Write("data".ToCharArray());
			writer.Write(dataSize);
			writer.Flush();
			source.CopyData(output, startFrame * frameSize, dataSize);
		}
	}

	public void Dispose() {
		source.Dispose();
	}
}
