using System;
using System.IO;
using System.Text;

/// <summary>
/// An open 16-bit PCM WAV file: its format and where its sample data lies.
/// </summary>
sealed class AudioStream : IDisposable {
	private readonly FileStream file;
	private readonly long dataStart;

	public readonly int Channels;
	public readonly int SampleRate;
	/// <summary>Size of the sample data in bytes, whole frames only.</summary>
	public readonly long DataLength;

	/// <exception cref="FailureException">The file is not a 16-bit PCM WAV.</exception>
	public AudioStream(string path) {
		file = File.OpenRead(path);
		try {
			BinaryReader reader = new BinaryReader(file);
			if (ReadTag(reader) != "RIFF") {
				throw new FailureException();
			}
			reader.ReadUInt32();
			if (ReadTag(reader) != "WAVE") {
				throw new FailureException();
			}
			int formatTag = 0, bits = 0;
			// Chunks follow one another, each padded to an even size; fmt must come before data.
			while (true) {
				string id = ReadTag(reader);
				long size = reader.ReadUInt32();
				long body = file.Position;
				if (id == "fmt ") {
					formatTag = reader.ReadUInt16();
					Channels = reader.ReadUInt16();
					SampleRate = reader.ReadInt32();
					reader.ReadInt32();
					reader.ReadUInt16();
					bits = reader.ReadUInt16();
				} else if (id == "data") {
					if (formatTag != 1 || bits != 16 || Channels == 0 || SampleRate <= 0) {
						throw new FailureException();
					}
					dataStart = body;
					// Writers that stream may leave the size wrong, so never go past the file's end.
					DataLength = Math.Min(size, file.Length - body);
					DataLength -= DataLength % (Channels * 2);
					break;
				}
				file.Position = body + size + (size & 1);
			}
		} catch (EndOfStreamException) {
			file.Dispose();
			throw new FailureException();
		} catch {
			file.Dispose();
			throw;
		}
	}

	private static string ReadTag(BinaryReader reader) {
		byte[] tag = reader.ReadBytes(4);
		if (tag.Length < 4) {
			throw new EndOfStreamException();
		}
		return Encoding.ASCII.GetString(tag);
	}

	/// <summary>
	/// Gets the length in milliseconds.
	/// </summary>
	public long GetLength() {
		return DataLength / (Channels * 2) * 1000 / SampleRate;
	}

	/// <summary>
	/// Copies count bytes of sample data, starting offset bytes into it, to output.
	/// </summary>
	public void CopyData(Stream output, long offset, long count) {
		file.Position = dataStart + offset;
		byte[] buffer = new byte[65536];
		while (count > 0) {
			int read = file.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
			if (read == 0) {
				break;
			}
			output.Write(buffer, 0, read);
			count -= read;
		}
	}

	public void Dispose() {
		file.Dispose();
	}
}
