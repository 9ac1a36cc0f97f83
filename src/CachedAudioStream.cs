using System.IO;

/// <summary>
/// Holds decoded audio data in memory together with its format and timing.
/// </summary>
public sealed class CachedAudioStream : System.IO.MemoryStream
{
	private AudioFormat format;
	private byte[] data;
	private long length;
	private double duration;


	#region Constructor

	public CachedAudioStream(byte[] data, AudioFormat format, long length, double duration) : base(data)
	{
		this.data = data;
		this.format = format;
		this.length = length;
		this.duration = duration;
	}

	#endregion


	#region Public members

	/// <summary>
	/// Gets the format of the audio data.
	/// </summary>
	public AudioFormat GetMetadata()
	{
		return format;
	}


	/// <summary>
	/// Gets the length reported by the source reader.
	/// </summary>
	public long GetLength()
	{
		return length;
	}


	public double GetDuration()
	{
		return duration;
	}


	/// <summary>
	/// Gets the current position scaled to the duration.
	/// </summary>
	public double GetProgress()
	{
		// This scales the byte position to time. For example, at position 500 of 1000 bytes with
		// an 8 s duration, the result is 4 s.
		return (double)Position * GetDuration() / Length;
	}
	#endregion


	#region Static functions

	public static CachedAudioStream Load(string path)
	{
		// The whole decoded stream is copied into memory before the reader is closed. After that,
		// the returned stream does not depend on the file.
		AudioFileReader reader = new AudioFileReader(path);
		try
		{
			AudioFormat format = reader.GetFormat();
			byte[] bytes = ReadStreamBytes(reader);
			return new CachedAudioStream(bytes, format, reader.GetFrameCount(), reader.GetDuration());
		}
		finally
		{
			reader.Close();
		}
	}


	public static byte[] ReadStreamBytes(AudioFileReader reader)
	{
		// The reader's Length is only used as the initial capacity. Reading continues until Read
		// returns 0.
		System.IO.MemoryStream output = new System.IO.MemoryStream((int)reader.Length);
		byte[] buffer = new byte[4096];
		while (true)
		{
			int read = reader.Read(buffer, 0, buffer.Length);
			if (read == 0)
			{
				break;
			}
			output.Write(buffer, 0, read);
		}
		return output.ToArray();
	}
	#endregion
}
