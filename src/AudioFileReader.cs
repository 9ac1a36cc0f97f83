using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Decodes one .ogg file through vorbisfile into 16-bit signed little-endian interleaved PCM.
/// </summary>
public sealed class AudioFileReader : Stream {
	private readonly OggVorbisFile file = new OggVorbisFile();
	private readonly AudioHeader format;

	public AudioFileReader(string path) {
		if (VorbisNative.OvFopen(path, file) != 0) {
			throw new FailureException();
		}
		// vorbis_info starts with int version, int channels, long rate.
		IntPtr info = VorbisNative.OvInfo(file, -1);
		format = new AudioHeader(Marshal.ReadInt32(info, 4), Marshal.ReadInt32(info, 8));
	}

	public AudioFormat GetFormat() {
		return format;
	}

	/// <summary>
	/// Gets the length in PCM frames.
	/// </summary>
	public long GetFrameCount() {
		return VorbisNative.OvPcmTotal(file, -1);
	}

	/// <summary>
	/// Gets the duration in seconds.
	/// </summary>
	public double GetDuration() {
		return VorbisNative.OvTimeTotal(file, -1);
	}

	public override bool CanRead {
		get { return true; }
	}

	public override bool CanSeek {
		get { return false; }
	}

	public override bool CanWrite {
		get { return false; }
	}

	public override long Length {
		get { return GetFrameCount() * format.GetChannels() * 2; }
	}

	public override long Position {
		get { throw new NotSupportedException(); }
		set { throw new NotSupportedException(); }
	}

	public override unsafe int Read(byte[] buffer, int offset, int count) {
		// ov_read may return fewer bytes than asked; it returns 0 at the end.
		int read;
		fixed (byte* pointer = buffer) {
			read = VorbisNative.OvRead(file, pointer + offset, count, 0, 2, 1, IntPtr.Zero);
		}
		if (read < 0) {
			throw new FailureException();
		}
		return read;
	}

	public override long Seek(long offset, SeekOrigin origin) {
		throw new NotSupportedException();
	}

	public override void SetLength(long value) {
		throw new NotSupportedException();
	}

	public override void Write(byte[] buffer, int offset, int count) {
		throw new NotSupportedException();
	}

	public override void Flush() {
	}

	protected override void Dispose(bool disposing) {
		VorbisNative.OvClear(file);
		base.Dispose(disposing);
	}
}
