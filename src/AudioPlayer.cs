using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Threading;

/// <summary>
/// Plays part of a 16-bit interleaved PCM buffer through SoundPlayer. The end is timed here,
/// because SoundPlayer does not report it.
/// </summary>
sealed class AudioPlayer : IDisposable {
	private readonly SoundPlayer soundPlayer;
	private readonly int duration;
	private readonly Stopwatch stopwatch = new Stopwatch();
	private Timer endTimer;
	private bool disposed;

	public event EventHandler PlaybackEnded;

	public AudioPlayer(byte[] samples, int channels, int sampleRate, int startMs, int endMs) {
		int frameSize = channels * 2;
		int frameCount = samples.Length / frameSize;
		int startFrame = Math.Min((int)((long)startMs * sampleRate / 1000), frameCount);
		int endFrame = endMs == 0 ? frameCount : Math.Min((int)((long)endMs * sampleRate / 1000), frameCount);
		int dataLength = Math.Max(endFrame - startFrame, 0) * frameSize;
		duration = (int)((long)dataLength / frameSize * 1000 / sampleRate);

		MemoryStream stream = new MemoryStream(44 + dataLength);
		BinaryWriter writer = new BinaryWriter(stream);
		AudioConverter.WriteHeader(writer, channels, sampleRate, dataLength);
		writer.Write(samples, startFrame * frameSize, dataLength);
		writer.Flush();
		stream.Position = 0;
		soundPlayer = new SoundPlayer(stream);
	}

	public void Play() {
		soundPlayer.Play();
		stopwatch.Start();
		endTimer = new Timer(endTimer_Elapsed, null, duration, Timeout.Infinite);
	}

	public int GetPosition() {
		return (int)Math.Min(stopwatch.ElapsedMilliseconds, duration);
	}

	private void endTimer_Elapsed(object state) {
		// Raised under the lock so that Dispose cannot slip in between the check and the event.
		lock (this) {
			if (!disposed && PlaybackEnded != null) {
				PlaybackEnded(this, EventArgs.Empty);
			}
		}
	}

	public void Dispose() {
		lock (this) {
			disposed = true;
		}
		if (endTimer != null) {
			endTimer.Dispose();
		}
		soundPlayer.Stop();
		soundPlayer.Dispose();
	}
}
