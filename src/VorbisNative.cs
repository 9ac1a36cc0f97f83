/*
 * Binds the vorbisfile decoding functions by their ov_ entry names with the C calling convention.
 * Each takes the OggVorbisFile state object, which [In, Out] carries into the call and back out,
 * so changes the library makes appear in the managed fields afterwards. A stream is opened with
 * OvFopen or OvOpenCallbacks, queried, sought and read with the others, and released with OvClear.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

/// <summary>
/// Contains the entry points of the vorbisfile library.
/// </summary>
static class VorbisNative
{
	#region P/Invoke declarations

	/// <summary>
	/// SuppressUnmanagedCodeSecurity skips the runtime's per-call permission check for these entry
	/// points.
	/// </summary>
	[DllImport("vorbisfile.dll", EntryPoint = "ov_clear", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern int OvClear([In, Out] OggVorbisFile file);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_seekable", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern int OvSeekable([In, Out] OggVorbisFile file);

	/// <summary>
	/// The library hands dataSource back to each callback as its IntPtr argument; initial and
	/// initialBytes can supply bytes already read, and callbacks goes by value as the four function
	/// pointers.
	/// </summary>
	[DllImport("vorbisfile.dll", EntryPoint = "ov_open_callbacks", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern int OvOpenCallbacks(byte[] dataSource, [In, Out] OggVorbisFile file, IntPtr initial, int initialBytes, IoCallbacks callbacks);

	/// <summary>
	/// The path marshals with the DllImport default character set, which is ANSI.
	/// </summary>
	[DllImport("vorbisfile.dll", EntryPoint = "ov_fopen", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern int OvFopen([In] string path, [In, Out] OggVorbisFile file);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_info", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern IntPtr OvInfo([In, Out] OggVorbisFile file, int link);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_comment", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern IntPtr OvComment([In, Out] OggVorbisFile file, int link);

	/// <summary>
	/// In the library a link of -1 asks for the total of the whole stream rather than of one link.
	/// </summary>
	[DllImport("vorbisfile.dll", EntryPoint = "ov_pcm_total", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern long OvPcmTotal([In, Out] OggVorbisFile file, int link);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_raw_total", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern long OvRawTotal([In, Out] OggVorbisFile file, int link);

	/// <summary>
	/// The _lap seeks crosslap the audio at the new position with what was decoded before it.
	/// </summary>
	[DllImport("vorbisfile.dll", EntryPoint = "ov_pcm_seek_page_lap", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern int OvPcmSeekPageLap([In, Out] OggVorbisFile file, long position);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_time_seek_page_lap", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern int OvTimeSeekPageLap([In, Out] OggVorbisFile file, double seconds);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_pcm_tell", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern long OvPcmTell([In, Out] OggVorbisFile file);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_time_tell", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern double OvTimeTell([In, Out] OggVorbisFile file);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_time_total", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern double OvTimeTotal([In, Out] OggVorbisFile file, int link);

	[DllImport("vorbisfile.dll", EntryPoint = "ov_crosslap", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern int OvCrosslap([In, Out] OggVorbisFile oldFile, [In, Out] OggVorbisFile newFile);

	/// <summary>
	/// The caller passes a pinned buffer; length is its size in bytes, bigEndian, wordSize and
	/// signed choose the sample format, and the result is the number of bytes written, 0 at end of
	/// stream or negative on error.
	/// </summary>
	[DllImport("vorbisfile.dll", EntryPoint = "ov_read", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int OvRead([In, Out] OggVorbisFile file, byte* buffer, int length, int bigEndian, int wordSize, int signed, IntPtr bitstream);
	#endregion
}
