/*
 * Integer layout fields and a native handle, kept in declared order for interop marshalling.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
sealed class NativeLayout {
	internal int Width;
	internal int Height;
	internal int Depth;
	internal int Stride;
	internal int Pitch;
	internal int Offset;
	internal int Length;
	internal IntPtr Handle;
}
