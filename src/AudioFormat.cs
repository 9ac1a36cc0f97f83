/// <summary>
/// The channel count of decoded 16-bit PCM.
/// </summary>
public class AudioFormat {
	private readonly int channels;

	public AudioFormat(int channels) {
		this.channels = channels;
	}

	public int GetChannels() {
		return channels;
	}
}

/// <summary>
/// An AudioFormat that also knows its sample rate.
/// </summary>
public sealed class AudioHeader : AudioFormat {
	private readonly int sampleRate;

	public AudioHeader(int channels, int sampleRate) : base(channels) {
		this.sampleRate = sampleRate;
	}

	public int GetSampleRate() {
		return sampleRate;
	}
}
