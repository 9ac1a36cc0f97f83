/*
 * Declares the plain structs embedded in OggVorbisFile; as C# structs they default to sequential
 * layout, so field order and sizes decide where the library finds each value.
 */
using System;
using System.Runtime.InteropServices;

internal struct PacketInfo
{
	internal IntPtr Context;
	internal int Rate;
	internal int Channels;
	internal int Bitrate;
	internal int Flags;
	internal int Granule;
	internal int Size;
}


internal struct VorbisInfo
{
	internal IntPtr Codec;
	internal int Channels;
	internal int SampleRate;
	internal int BitrateUpper;
	/// <summary>
	/// IntPtr fields take 4 bytes in a 32-bit process and 8 in a 64-bit one, shifting the offset of
	/// every later field.
	/// </summary>
	internal IntPtr BitrateNominal;
	internal IntPtr BitrateLower;
	internal int BitrateWindow;
	internal int Blocksize0;
	internal int Blocksize1;
	internal int Flags;

	/// <summary>
	/// ByValArray with SizeConst 282 marshals Vendor as 282 bytes inline rather than as a pointer.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 282)]
	internal byte[] Vendor;
	internal int Reserved1;
	internal int Reserved2;
	internal int Reserved3;
	internal int Reserved4;
	internal int Reserved5;
	internal long TotalSamples;
	internal long TotalBytes;
}


internal struct DspState
{
	internal int Storage;
	internal IntPtr Data;
	internal IntPtr Buffer;
	internal IntPtr Pending;
	internal int Width;
	internal int Height;
	internal int Depth;
	internal int Order;
	internal int Bits;
	internal int Count;
	internal int Index;
	internal int Phase;
	internal int Step;
	internal long Position;
	internal long Frames;
	internal long Samples;
	internal long Total;
	internal long Offset;
	internal long Limit;
	internal IntPtr Cookie;
}


internal struct ChannelMap
{
	internal int Rate;
	internal int Kind;
	internal IntPtr Table;
	internal IntPtr Map;
	internal int Count;
}


internal struct BlockState
{
	internal IntPtr Handle;
	/// <summary>
	/// Embedded by value, so all ChannelMap fields sit inline within BlockState.
	/// </summary>
	internal ChannelMap Setup;

	internal int Mode;
	internal int Order;
	internal int Width;
	internal int Height;
	internal int Depth;
	internal int Flags;
	internal long Granule;
	internal long Position;

	internal IntPtr Left;
	internal IntPtr Right;
	internal int Lead;
	internal int Tail;
	internal int Window;

	internal IntPtr Output;
	internal int Blocks;
	internal int Phase;
	internal int Step;
	internal int Count;
	internal IntPtr Cookie;
}
