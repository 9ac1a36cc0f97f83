using System;

/// <summary>
/// Finds onsets in 16-bit audio: short windows whose RMS jumps well above the recent level and
/// stands above a floor set by the loudest window.
/// </summary>
sealed class PeakDetector {
	private const double WindowSeconds = 0.002;
	// Number of preceding windows averaged as the recent level (40 ms).
	private const int HistoryWindows = 20;
	// Minimum gap between events, in windows (100 ms).
	private const int GapWindows = 50;
	// A window must exceed the recent level by this factor...
	private const double RiseRatio = 4;
	// ...and reach this fraction of the loudest window's RMS.
	private const double FloorRatio = 0.1;

	private SampleReader reader;
	private StreamFormat format;
	private ItemList result;

	public void Initialize(SampleReader reader, StreamFormat format) {
		this.reader = reader;
		this.format = format;
		result = new ItemList();
	}

	public void Process() {
		int channels = format.Count;
		int windowFrames = Math.Max(1, (int)(format.Rate * WindowSeconds));
		int windowCount = reader.GetFrameCount() / windowFrames;
		if (windowCount == 0) {
			return;
		}
		byte[] buffer = new byte[windowFrames * channels * 2];
		double[] mono = new double[windowFrames];
		double[] levels = new double[windowCount];
		for (int window = 0; window < windowCount; window++) {
			reader.ReadBytes(buffer);
			for (int frame = 0; frame < windowFrames; frame++) {
				int sum = 0;
				for (int channel = 0; channel < channels; channel++) {
					int offset = (frame * channels + channel) * 2;
					sum += (short)(buffer[offset] | buffer[offset + 1] << 8);
				}
				mono[frame] = sum / (channels * 32768d);
			}
			levels[window] = ArrayStatistics.Rms(mono);
		}

		double floor = ArrayStatistics.Maximum(levels) * FloorRatio;
		int lastEvent = -GapWindows;
		// Window 0 has no recent level to rise above, so the scan starts at 1.
		for (int window = 1; window < windowCount; window++) {
			int first = Math.Max(0, window - HistoryWindows);
			double recent = 0;
			for (int index = first; index < window; index++) {
				recent += levels[index];
			}
			recent /= window - first;
			if (window - lastEvent >= GapWindows && levels[window] >= floor
				&& levels[window] > recent * RiseRatio) {
				result.AddItem(new NoteEvent(window * windowFrames / (double)format.Rate, 0, 0, 0,
					window, levels[window], 0, 0));
				lastEvent = window;
			}
		}
	}

	/// <summary>Returns the detected events in time order.</summary>
	public ItemList GetResult() {
		return result;
	}
}
