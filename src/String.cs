/*
 * Resolves numeric ids to strings stored in an embedded resource and caches each result. The first
 * miss opens the resource and reads its header; each id then yields a stream offset where an
 * optional key, a length and encrypted bytes sit, and StreamCipher turns those bytes back into
 * text. Once 101 strings are cached the reader is released, and later calls only consult the
 * cache.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;


static class StringResolver
{
	#region Controller fields and methods.

	/// <summary>
	/// Holds the strings that have already been read.
	/// </summary>
	static readonly Dictionary<int, string> cache = new Dictionary<int, string>(101);

	static System.IO.BinaryReader reader;


	static byte[] sharedKey;

	static short keyLength;


	static bool hexMode;


	static byte[] publicKeyToken;

	static bool completed;


	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string Resolve(int id)
	{
		string cached;
		// After completion the lock is skipped, and an id not in the cache returns null.
		if (completed)
		{
			cache.TryGetValue(id, out cached);
			return cached;
		}
		string result;
		lock (cache)
		{
			if (cache.TryGetValue(id, out result))
			{
				return result;
			}
			if (reader == null)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				hexMode = false;
				reader = new System.IO.BinaryReader(assembly.GetManifestResourceStream("\u200B\u2008\u200A\u2007\u2001\u2004\u2006\u2006\u2005\u2000\u2004\u2008\u2007"));
				short header = (short)(reader.ReadInt16() ^ 20717);
				// A zero header means keys are stored per entry, with keyLength -1 making each
				// entry carry its own key size; otherwise one shared key of header bytes serves
				// every entry.
				if (header == 0)
				{
					keyLength = (short)(reader.ReadInt16() ^ 13548);
				}
				else
				{
					sharedKey = reader.ReadBytes(header);
				}
				publicKeyToken = assembly.GetName().GetPublicKeyToken();
				if ((publicKeyToken != null) && (publicKeyToken.Length == 0))
				{
					publicKeyToken = null;
				}
			}
			int offset = id ^ 1448546987;
			reader.BaseStream.Position = offset;
			byte[] key;
			if (sharedKey != null)
			{
				key = sharedKey;
			}
			else
			{
				short size;
				if (keyLength == -1)
				{
					size = (short)(reader.ReadInt16() ^ 8978 ^ offset);
				}
				else
				{
					size = keyLength;
				}
				key = (size == 0) ? null : reader.ReadBytes(size);
			}
			int length = reader.ReadInt32() ^ offset ^ 1768097762;
			// The top bit of the length flags text stored one byte per character and is cleared
			// before the length is used.
			bool narrow = (length & int.MinValue) != 0;
			if (narrow)
			{
				length &= int.MaxValue;
			}
			byte[] buffer = StreamCipher.Decrypt(key, reader.ReadBytes(length));
			if ((publicKeyToken != null) != hexMode)
			{
				for (int i = 0; i < length; i++)
				{
					// Cycles through the eight token bytes, each rotated left by three bits: 0x81
					// becomes 0x0C.
					byte mask = publicKeyToken[i & 7];
					mask = (byte)((mask << 3) | (mask >> 5));
					buffer[i] = (byte)(buffer[i] ^ mask);
				}
			}
			if (narrow && !hexMode)
			{
				char[] chars = new char[length];
				for (int j = 0; j < length; j++)
				{
					chars[j] = (char)buffer[j];
				}
				result = new string(chars);
			}
			else
			{
				result = System.Text.Encoding.Unicode.GetString(buffer, 0, buffer.Length);
			}
			if (hexMode)
			{
				result = ((id + length) ^ 936568).ToString("X");
			}
			// Interning makes equal results share one instance.
			result = string.Intern(result);
			cache.Add(id, result);
			// 101 also matches the cache's initial capacity; reaching it closes the reader and
			// switches later calls to lock-free reads.
			if (cache.Count == 101)
			{
				reader.Close();
				reader = null;
				publicKeyToken = null;
				sharedKey = null;
				completed = true;
			}
			return result;
		}
	}
	#endregion
}


static class StreamCipher
{
	/// <summary>
	/// Works in place and returns the same array; the key needs at least three bytes. Each linear
	/// congruential step gives 16 bits, whose low byte masks an even index and whose high byte
	/// masks the next odd one, and every output byte also mixes in the previous input byte.
	/// </summary>
	public static byte[] Decrypt(byte[] key, byte[] data)
	{
		byte seed = key[1];
		int length = data.Length;
		byte previous = (byte)((length + 11) ^ (seed + 7));
		uint state = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
		ushort mask = 0;
		for (int i = 0; i < length; i++)
		{
			if ((i & 1) == 0)
			{
				state = state * 214013u + 2531011u;
				mask = (ushort)(state >> 16);
			}
			byte low = (byte)mask;
			mask >>= 8;
			byte current = data[i];
			data[i] = (byte)(current ^ seed ^ (previous + 3) ^ low);
			previous = current;
		}
		return data;
	}
}
