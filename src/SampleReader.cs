/*
 * Reads a byte array as interleaved 16-bit frames, handing out bytes in sequence up to a fixed
 * length.
 */
using System;

sealed class SampleReader : IDisposable {
	private readonly byte[] data;
	private readonly int length;
	private readonly int channels;
	private int position;

	public SampleReader(byte[] data, int length, int channels) {
		this.data = data;
		this.length = length;
		this.channels = channels;
	}

	public int GetFrameCount() {
		// Two bytes per sample: 10 bytes in stereo give 2 frames.
		return length / (channels * 2);
	}

	public int ReadBytes(byte[] buffer) {
		// Returns 0 once the whole length has been read.
		int count = Math.Min(buffer.Length, length - position);
		Array.Copy(data, position, buffer, 0, count);
		position += count;
		return count;
	}

	public void Dispose() {
	}
}
