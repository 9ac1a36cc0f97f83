/*
 * Declares the four C-convention callback delegates and the struct grouping them, which
 * OvOpenCallbacks and OggVorbisFile carry so the library can read, seek, close and ask the
 * position through managed code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate int SeekCallback(IntPtr dataSource, long offset, SeekWhence origin);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate uint ReadCallback(IntPtr buffer, uint size, uint count, IntPtr dataSource);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate int CloseCallback(IntPtr dataSource);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate int TellCallback(IntPtr dataSource);

internal struct IoCallbacks
{
	#region Public fields

	/// <summary>
	/// Order must stay read, seek, close, tell, because sequential marshaling lays the delegates
	/// out as function pointers in exactly this order.
	/// </summary>
	internal ReadCallback Read;
	internal SeekCallback Seek;
	internal CloseCallback Close;
	internal TellCallback Tell;
	#endregion
}

/// <summary>
/// The origin of a SeekCallback offset, with the values of SEEK_SET, SEEK_CUR and SEEK_END.
/// </summary>
internal enum SeekWhence {
	Begin = 0,
	Current = 1,
	End = 2
}
