/*
 * Declares the native rsdll.dll entry points and the structures passed to them, using cdecl and
 * ANSI strings. Engine opens the engine with a document file, processes one BIM into an ORESULT
 * array and closes it again.
 */
using System;
using System.Runtime.InteropServices;

namespace CaldaVel.Common.Imaging.OCR.RSOcr
{
	public abstract class Import
	{
		/// <summary>
		/// Engine compares the results of open and process against RS_ERROR.
		/// </summary>
		public const Int16 RS_OK = 1;
		public const Int16 RS_ERROR = 0;
		

        [DllImport("rsdll.dll", CharSet = CharSet.Ansi,
			 CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 RS_ocr_open(string docfile);
        [DllImport("rsdll.dll", CharSet = CharSet.Ansi, 
		 CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 RS_ocr_close();
        [DllImport("rsdll.dll", CharSet = CharSet.Ansi,
		 CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 RS_ocr_process(ref BIM bim,
			[In, Out] ORESULT[] ores);
        [DllImport("rsdll.dll", CharSet = CharSet.Ansi,
		 CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 RS_bim_neg(ref BIM bim);
		
		protected Import() {} // ensure this class never gets instantiated

		/// <summary>
		/// A 1-bit image: bpline is bytes per row rounded up from cols, nbytes is rows times
		/// bpline, and pix points to unmanaged pixel memory.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=8)]
		public struct BIM
		{
			[MarshalAs(UnmanagedType.I2)] public Int16 rows;
			[MarshalAs(UnmanagedType.I2)] public Int16 cols;
			public IntPtr pix;		/* was unsigned char * */
			[MarshalAs(UnmanagedType.I2)] public Int16 bpline;
			[MarshalAs(UnmanagedType.U2)] public UInt16 nbytes;
		}

		/// <summary>
		/// Two candidate readings per character, each with code, position, confidence and an s
		/// field; Engine stops at the first entry whose c1 is zero.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=8)]
		public struct ORESULT
		{
			public Byte c1;
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 x1;
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 y1;
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 q1;		/* confidence value: -32768:32767 */
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 s1;
			public Byte c2;
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 x2;
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 y2;
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 q2;		/* confidence value: -32768:32767	  */
			[MarshalAs(UnmanagedType.I2)] 
			public Int16 s2;
		}
		
	}
}
