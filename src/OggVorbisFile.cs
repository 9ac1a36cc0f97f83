/*
 * Declares the state object that every VorbisNative call receives by reference; fields and nested
 * structs are laid out in declaration order, so adding, removing or reordering any field shifts
 * each later one the library reads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Managed mirror of the decoder state that is passed to the vorbisfile library.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
sealed class OggVorbisFile
{
	internal IntPtr Source;

	internal int Flags;

	internal long Offset;

	internal long Size;

	internal PacketInfo Packet;

	internal int Version;

	internal IntPtr Header;

	internal IntPtr Comments;

	internal IntPtr FirstPage;

	internal IntPtr LastPage;

	internal IntPtr Seek;

	internal IntPtr Crosslap;

	internal long PcmPosition;

	internal int CurrentLink;

	internal int LinkCount;

	internal int Seekable;

	internal double TimeTotal;

	internal double TimeOffset;

	internal VorbisInfo Info;

	internal DspState Dsp;

	internal BlockState Block;

	internal IoCallbacks Callbacks;
}
