/// <summary>
/// Holds the types that describe a song's waveform.
/// </summary>
public static class WaveformData {
	/// <summary>
	/// The lowest and highest sample of one frame, mapped onto 0 to 255 with 128 as silence.
	/// </summary>
	public struct PeakPair {
		public byte Min;
		public byte Max;
	}
}
