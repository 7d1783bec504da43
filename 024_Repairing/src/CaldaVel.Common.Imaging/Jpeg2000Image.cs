using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace CaldaVel.Common.Imaging
{
	/// <summary>
	/// Wavelet transform of the JPEG 2000 encoder
	/// </summary>
	public enum WaveletTransformFilter
	{
		/// <summary>Reversible 5/3 integer wavelet</summary>
		Wt53 = 0,
		/// <summary>Irreversible 9/7 real wavelet</summary>
		Wt97 = 1
	}

	/// <summary>
	/// JPEG 2000 decoding and encoding, handed on to the OpenJPEG codec (libopenjp2)
	/// </summary>
	public sealed partial class Jpeg2000Image
	{
		/// <summary>
		/// Decodes a JP2 file or a raw J2K code stream into an 8-bit grey (one component) or 24-bit colour (three or more) bitmap
		/// </summary>
		private static FastBitmap DecodeStream(Stream stream)
		{
			// The whole input is buffered because the read, skip and seek callbacks move freely
			// within it, and the total length is handed to the library.
			byte[] data;
			using (MemoryStream mem = new MemoryStream())
			{
				stream.CopyTo(mem);
				data = mem.ToArray();
			}

			// A raw code stream starts with these four bytes. Anything else, including data
			// shorter than four bytes, is read as a JP2 file.
			bool codeStream = data.Length >= 4 && data[0] == 0xFF && data[1] == 0x4F && data[2] == 0xFF && data[3] == 0x51;
			IntPtr codec = OpenJpeg.opj_create_decompress(codeStream ? OpenJpeg.CODEC_J2K : OpenJpeg.CODEC_JP2);
			IntPtr parameters = Marshal.AllocHGlobal(OpenJpeg.ParametersSize);
			IntPtr image = IntPtr.Zero;
			GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
			long position = 0;

			// Copies at most count bytes from the current position. Once the data is used up it
			// returns all ones (-1 as a size), which OpenJPEG takes as end of stream.
			OpenJpeg.ReadFn read = (buffer, count, user) =>
			{
				long n = Math.Min((long)count, data.Length - position);
				if (n <= 0)
				{
					return new UIntPtr(ulong.MaxValue);
				}
				Marshal.Copy(data, (int)position, buffer, (int)n);
				position += n;
				return new UIntPtr((ulong)n);
			};
			OpenJpeg.SkipFn skip = (count, user) =>
			{
				// The target is clamped to [0, length], and the distance actually moved is
				// reported: length 100, position 90, skip 20 gives 10.
				long target = Math.Max(0, Math.Min(data.Length, position + count));
				long skipped = target - position;
				position = target;
				return skipped;
			};
			OpenJpeg.SeekFn seek = (offset, user) =>
			{
				// Offsets outside the data return 0, which means failure. An offset equal to the
				// length is allowed, and the next read then reports end of stream.
				if (offset < 0 || offset > data.Length)
				{
					return 0;
				}
				position = offset;
				return 1;
			};

			// A 64 KiB input stream (last argument 1); the callbacks are set on it before any
			// read.
			IntPtr opjStream = OpenJpeg.opj_stream_create(new UIntPtr(1 << 16), 1);
			try
			{
				OpenJpeg.opj_stream_set_read_function(opjStream, read);
				OpenJpeg.opj_stream_set_skip_function(opjStream, skip);
				OpenJpeg.opj_stream_set_seek_function(opjStream, seek);
				// Tells the library where the data ends.
				OpenJpeg.opj_stream_set_user_data_length(opjStream, (ulong)data.Length);

				OpenJpeg.opj_set_default_decoder_parameters(parameters);
				// The steps short-circuit, so each runs only after the previous one succeeded.
				// opj_read_header sets image, which is why the finally block checks it against
				// zero.
				if (OpenJpeg.opj_setup_decoder(codec, parameters) == 0
					|| OpenJpeg.opj_read_header(opjStream, codec, out image) == 0
					|| OpenJpeg.opj_decode(codec, opjStream, image) == 0
					|| OpenJpeg.opj_end_decompress(codec, opjStream) == 0)
				{
					throw new CaldaVelException("Cannot decode the JPEG 2000 image");
				}

				FastBitmap bitmap = ToFastBitmap(image);
				// The resolution is parsed from the file bytes, not from the decoded image. A raw
				// code stream has no header box, so SetResolution is skipped.
				SizeF resolution = ReadResolution(data);
				if (!resolution.IsEmpty)
				{
					bitmap.SetResolution(resolution.Width, resolution.Height);
				}
				return bitmap;
			}
			finally
			{
				if (image != IntPtr.Zero)
				{
					OpenJpeg.opj_image_destroy(image);
				}
				OpenJpeg.opj_stream_destroy(opjStream);
				OpenJpeg.opj_destroy_codec(codec);
				Marshal.FreeHGlobal(parameters);
				pinned.Free();
				// The native stream holds pointers to these delegates until it is destroyed above.
				// Without KeepAlive the collector could reclaim them while the library still calls
				// them.
				GC.KeepAlive(read);
				GC.KeepAlive(skip);
				GC.KeepAlive(seek);
			}
		}

		/// <summary>
		/// Encodes an 8-bit grey, 24-bit or 32-bit colour bitmap (alpha dropped) as a JP2 file, in one quality layer
		/// of the given compression ratio (0: no rate limit, which with the 5/3 wavelet is lossless)
		/// </summary>
		private static void EncodeStream(FastBitmap bitmap, Stream stream, EncoderOptions options)
		{
			int components;
			// The 8-bit format's bytes are stored as grey levels as they are, with no palette
			// lookup. The 32-bit formats read only the first three bytes of each pixel, which
			// drops alpha.
			switch (bitmap.PixelFormat)
			{
				case PixelFormat.Format8bppIndexed:
					components = 1;
					break;
				case PixelFormat.Format24bppRgb:
				case PixelFormat.Format32bppRgb:
				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format32bppPArgb:
					components = 3;
					break;
				default:
					throw new CaldaVelException("Unsupported pixel format {0} for JPEG 2000 encoding", bitmap.PixelFormat);
			}

			int w = bitmap.Width, h = bitmap.Height;
			OpenJpeg.ComponentParameters[] cparams = new OpenJpeg.ComponentParameters[components];
			for (int c = 0; c < components; c++)
			{
				cparams[c] = new OpenJpeg.ComponentParameters { dx = 1, dy = 1, w = (uint)w, h = (uint)h, prec = 8, bpp = 8 };
			}

			IntPtr image = OpenJpeg.opj_image_create((uint)components, cparams, components == 1 ? OpenJpeg.CLRSPC_GRAY : OpenJpeg.CLRSPC_SRGB);
			IntPtr codec = IntPtr.Zero, opjStream = IntPtr.Zero;
			IntPtr parameters = Marshal.AllocHGlobal(OpenJpeg.ParametersSize);
			MemoryStream output = new MemoryStream();

			OpenJpeg.WriteFn write = (buffer, count, user) =>
			{
				byte[] chunk = new byte[(long)count];
				Marshal.Copy(buffer, chunk, 0, chunk.Length);
				output.Write(chunk, 0, chunk.Length);
				// Always reports all count bytes as written; the MemoryStream grows as needed.
				return count;
			};
			OpenJpeg.SkipFn skip = (count, user) =>
			{
				// Seeking past the end is allowed on a MemoryStream, and a later write fills the
				// gap with zeros.
				output.Seek(count, SeekOrigin.Current);
				return count;
			};
			OpenJpeg.SeekFn seek = (offset, user) =>
			{
				output.Seek(offset, SeekOrigin.Begin);
				return 1;
			};

			try
			{
				// Sets the image area to the component size w x h at the origin and writes the
				// copy back into native memory.
				OpenJpeg.Image header = (OpenJpeg.Image)Marshal.PtrToStructure(image, typeof(OpenJpeg.Image));
				header.x0 = 0;
				header.y0 = 0;
				header.x1 = (uint)w;
				header.y1 = (uint)h;
				Marshal.StructureToPtr(header, image, false);

				// This is 1 for the 8-bit format and 3 or 4 for the colour formats, so x *
				// pixelBytes is a pixel's byte offset in its row.
				int pixelBytes = FastBitmap.PixelsToBytes(1, bitmap.PixelFormat);
				int[] plane = new int[w * h];
				for (int c = 0; c < components; c++)
				{
					int offset = components == 1 ? 0 : 2 - c; // memory order is B, G, R
					for (int y = 0; y < h; y++)
					{
						// Rows are stepped by stride, which can exceed w * pixelBytes because of
						// padding.
						IntPtr row = bitmap.Bits.Scan0 + y * bitmap.Bits.Stride;
						for (int x = 0; x < w; x++)
						{
							plane[y * w + x] = Marshal.ReadByte(row, x * pixelBytes + offset);
						}
					}
					// One w x h plane of ints goes into the component buffer that opj_image_create
					// allocated.
					Marshal.Copy(plane, 0, Component(header, c).data, plane.Length);
				}

				OpenJpeg.opj_set_default_encoder_parameters(parameters);
				// Levels are clamped so the smallest resolution keeps at least one pixel on the
				// shorter side. A 100 x 60 image allows 1 + floor(log2 60) = 6 resolutions, so 5
				// levels give 6 and 7 levels still give 6.
				int numResolutions = Math.Max(1, Math.Min(options.WaveletTransformLevels + 1, 1 + (int)Math.Floor(Math.Log(Math.Min(w, h), 2))));
				// With allocation by ratio, the single float in tcp_rates[0] is the ratio of the
				// one layer. A negative ratio is raised to 0, which means no rate limit.
				Marshal.WriteInt32(parameters, OpenJpeg.CpDistoAlloc, 1);
				Marshal.WriteInt32(parameters, OpenJpeg.TcpNumLayers, 1);
				byte[] rate = BitConverter.GetBytes((float)Math.Max(options.CompressionRatio, 0));
				Marshal.Copy(rate, 0, parameters + OpenJpeg.TcpRates, rate.Length);
				Marshal.WriteInt32(parameters, OpenJpeg.NumResolution, numResolutions);
				Marshal.WriteInt32(parameters, OpenJpeg.Irreversible, options.WaveletTransformFilter == WaveletTransformFilter.Wt97 ? 1 : 0);
				// The multi-component transform needs three components, so grey images never get
				// it. tcp_mct is a char field, hence one byte.
				Marshal.WriteByte(parameters, OpenJpeg.TcpMct, (byte)(options.UseMultiComponentTransform && components == 3 ? 1 : 0));

				codec = OpenJpeg.opj_create_compress(OpenJpeg.CODEC_JP2);
				// The last argument 0 makes this an output stream.
				opjStream = OpenJpeg.opj_stream_create(new UIntPtr(1 << 16), 0);
				OpenJpeg.opj_stream_set_write_function(opjStream, write);
				OpenJpeg.opj_stream_set_skip_function(opjStream, skip);
				OpenJpeg.opj_stream_set_seek_function(opjStream, seek);

				if (OpenJpeg.opj_setup_encoder(codec, parameters, image) == 0
					|| OpenJpeg.opj_start_compress(codec, image, opjStream) == 0
					|| OpenJpeg.opj_encode(codec, opjStream) == 0
					|| OpenJpeg.opj_end_compress(codec, opjStream) == 0)
				{
					throw new CaldaVelException("Cannot encode the JPEG 2000 image");
				}
			}
			finally
			{
				if (opjStream != IntPtr.Zero)
				{
					OpenJpeg.opj_stream_destroy(opjStream);
				}
				if (codec != IntPtr.Zero)
				{
					OpenJpeg.opj_destroy_codec(codec);
				}
				OpenJpeg.opj_image_destroy(image);
				Marshal.FreeHGlobal(parameters);
				GC.KeepAlive(write);
				GC.KeepAlive(skip);
				GC.KeepAlive(seek);
			}

			// The caller's stream is written only after a successful encode, so a failure leaves
			// it untouched.
			byte[] jp2 = WriteResolution(output.ToArray(), bitmap.HorizontalResolution, bitmap.VerticalResolution);
			stream.Write(jp2, 0, jp2.Length);
		}

		/// <summary>
		/// Finds a box of the given type among the boxes from start to end of a JP2 file; -1 when there is none
		/// </summary>
		private static int FindBox(byte[] data, int start, int end, string type)
		{
			// Walks box by box using each length. A length below 8 (0, 1, or 2^31 and above, which
			// reads as negative) would not advance, so the walk stops there. The type check runs
			// first, so such a last box can still be found.
			for (int at = start; at + 8 <= end; at += BoxLength(data, at))
			{
				// Box types are four ASCII characters, trailing spaces included, as in "res ".
				if (System.Text.Encoding.ASCII.GetString(data, at + 4, 4) == type)
				{
					return at;
				}
				if (BoxLength(data, at) < 8)
				{
					return -1; // length 0 (to the end of the file) or 1 (an eight-byte length): the code stream, the last box
				}
			}
			return -1;
		}

		private static int BoxLength(byte[] data, int at)
		{
			// Big-endian length that includes the 8-byte box header; 00 00 00 1A gives 26.
			return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
		}

		/// <summary>
		/// The capture (else the display) resolution of a JP2 file in dots per inch, from the resolution box in its header box;
		/// empty when it has none
		/// </summary>
		private static SizeF ReadResolution(byte[] data)
		{
			int header = FindBox(data, 0, data.Length, "jp2h");
			// The res box is searched only inside the header box's content, past its 8-byte
			// header. Every bound is capped at the data length, which covers truncated files.
			int res = header < 0 ? -1 : FindBox(data, header + 8, Math.Min(data.Length, header + BoxLength(data, header)), "res ");
			int end = res < 0 ? -1 : Math.Min(data.Length, res + BoxLength(data, res));
			int box = res < 0 ? -1 : FindBox(data, res + 8, end, "resc");
			// The capture resolution wins, and the display resolution is the fallback.
			box = box < 0 && res >= 0 ? FindBox(data, res + 8, end, "resd") : box;
			// Both box types hold 10 bytes after their 8-byte header, 18 in all.
			if (box < 0 || box + 18 > end)
			{
				return SizeF.Empty;
			}
			// VR_N, VR_D, HR_N, HR_D (16 bits), VR_E, HR_E (signed 8 bits): grid points per metre = N / D x 10^E
			Func<int, int, double> perMetre = (at, exponent) => ((data[at] << 8) | data[at + 1]) / (double)Math.Max(1, (data[at + 2] << 8) | data[at + 3]) * Math.Pow(10, (sbyte)data[exponent]);
			// Width takes the horizontal fields at +12 and +17, and height the vertical ones at +8
			// and +16.
			return new SizeF((float)(perMetre(box + 12, box + 17) * 0.0254), (float)(perMetre(box + 8, box + 16) * 0.0254));
		}

		/// <summary>
		/// Writes a resolution in dots per inch into a JP2 file, as the capture resolution box of a resolution box at the end of its header box
		/// </summary>
		private static byte[] WriteResolution(byte[] jp2, float horizontal, float vertical)
		{
			int header = FindBox(jp2, 0, jp2.Length, "jp2h");
			if (header < 0 || horizontal <= 0 || vertical <= 0)
			{
				return jp2;
			}
			// These 26 bytes are an 8-byte res header followed by an 18-byte resc box. The high
			// bytes of the lengths and denominators stay zero.
			byte[] res = new byte[26];
			byte[] names = System.Text.Encoding.ASCII.GetBytes("res resc");
			Array.Copy(names, 0, res, 4, 4);
			Array.Copy(names, 4, res, 12, 4);
			res[3] = 26;
			res[11] = 18;
			// Vertical comes first, matching the field order VR then HR.
			float[] dpi = { vertical, horizontal };
			for (int axis = 0; axis < 2; axis++)
			{
				// dots per inch / 0.0254 = (dots per inch x 50) / 127 x 10^2 grid points per metre
				double numerator = dpi[axis] * 50;
				int exponent = 2;
				// The numerator must fit 16 bits. 300 dpi gives 15000 with exponent 2, while 2000
				// dpi gives 100000, which becomes 10000 with exponent 3.
				while (numerator > ushort.MaxValue)
				{
					numerator /= 10;
					exponent++;
				}
				int n = (int)Math.Round(numerator);
				res[16 + axis * 4] = (byte)(n >> 8);
				res[17 + axis * 4] = (byte)n;
				res[19 + axis * 4] = 127;
				res[24 + axis] = (byte)exponent;
			}
			// The new box goes right after the header box's last byte, so it becomes its last
			// child. Later boxes move by 26 bytes, and only the header box length changes.
			int end = header + BoxLength(jp2, header);
			byte[] result = new byte[jp2.Length + res.Length];
			Array.Copy(jp2, result, end);
			Array.Copy(res, 0, result, end, res.Length);
			Array.Copy(jp2, end, result, end + res.Length, jp2.Length - end);
			int length = BoxLength(jp2, header) + res.Length;
			result[header] = (byte)(length >> 24);
			result[header + 1] = (byte)(length >> 16);
			result[header + 2] = (byte)(length >> 8);
			result[header + 3] = (byte)length;
			return result;
		}

		private static OpenJpeg.ImageComponent Component(OpenJpeg.Image image, int index)
		{
			// comps points to a native array. The struct read here is a copy, so only its data
			// pointer reaches native memory.
			IntPtr ptr = image.comps + index * Marshal.SizeOf(typeof(OpenJpeg.ImageComponent));
			return (OpenJpeg.ImageComponent)Marshal.PtrToStructure(ptr, typeof(OpenJpeg.ImageComponent));
		}

		private static FastBitmap ToFastBitmap(IntPtr imagePtr)
		{
			OpenJpeg.Image image = (OpenJpeg.Image)Marshal.PtrToStructure(imagePtr, typeof(OpenJpeg.Image));
			if (image.numcomps == 0)
			{
				throw new CaldaVelException("The JPEG 2000 image has no components");
			}

			// Two components give grey and the second is ignored; four or more keep the first
			// three.
			int components = image.numcomps >= 3 ? 3 : 1;
			OpenJpeg.ImageComponent first = Component(image, 0);
			int w = (int)first.w, h = (int)first.h;
			// Width and height come from the first component, and the image offsets x0, y0 are not
			// applied.
			FastBitmap bitmap = new FastBitmap(w, h, components == 1 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
			int[] plane = new int[w * h];
			for (int c = 0; c < components; c++)
			{
				OpenJpeg.ImageComponent comp = Component(image, c);
				if (comp.w != first.w || comp.h != first.h)
				{
					// The bitmap is never returned, so it is disposed here before throwing.
					bitmap.Dispose();
					throw new CaldaVelException("Subsampled JPEG 2000 components are not supported");
				}

				Marshal.Copy(comp.data, plane, 0, plane.Length);
				// Each sample is scaled to 8 bits. A signed sample is first lifted by 2^(prec-1),
				// then shifted: 12-bit 4095 gives 255, and signed 8-bit -128 gives 0. Results are
				// clamped to 0..255.
				int shift = (int)comp.prec - 8;
				int bias = comp.sgnd != 0 ? 1 << ((int)comp.prec - 1) : 0;
				// Components 0, 1, 2 go to bytes 2, 1, 0 of a B, G, R pixel. components doubles as
				// bytes per pixel (1 or 3).
				int offset = components == 1 ? 0 : 2 - c;
				for (int y = 0; y < h; y++)
				{
					IntPtr row = bitmap.Bits.Scan0 + y * bitmap.Bits.Stride;
					for (int x = 0; x < w; x++)
					{
						int v = plane[y * w + x] + bias;
						v = shift > 0 ? v >> shift : v << -shift;
						Marshal.WriteByte(row, x * components + offset, (byte)Math.Max(0, Math.Min(255, v)));
					}
				}
			}

			return bitmap;
		}

		/// <summary>
		/// P/Invoke declarations of the OpenJPEG 2.x library (Debian package libopenjp2-7)
		/// </summary>
		private static class OpenJpeg
		{
			private const string Dll = "libopenjp2.so.7";

			internal const int CODEC_J2K = 0;
			internal const int CODEC_JP2 = 2;
			internal const int CLRSPC_SRGB = 1;
			internal const int CLRSPC_GRAY = 2;

			// Offsets in opj_cparameters_t: two pointers (cp_matrice, cp_comment) come before all fields but the first eight ints
			private static readonly int PointerShift = 2 * IntPtr.Size - 8;
			/// <summary>
			/// The defaults are filled into this block before single fields are overwritten.
			/// </summary>
			internal const int ParametersSize = 32768;
			internal const int CpDistoAlloc = 20;
			internal static readonly int TcpNumLayers = 4788 + PointerShift;
			internal static readonly int TcpRates = 4792 + PointerShift;
			internal static readonly int NumResolution = 5592 + PointerShift;
			internal static readonly int Irreversible = 5608 + PointerShift;
			internal static readonly int TcpMct = 18690 + PointerShift;

			/// <summary>
			/// Field order and types must match the native struct, since one wrong field shifts
			/// every later one. IntPtr keeps pointer fields the right width on 32 and 64 bits.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			internal struct Image
			{
				public uint x0, y0, x1, y1, numcomps;
				public int color_space;
				public IntPtr comps;
				public IntPtr icc_profile_buf;
				public uint icc_profile_len;
			}

			[StructLayout(LayoutKind.Sequential)]
			internal struct ImageComponent
			{
				public uint dx, dy, w, h, x0, y0, prec, bpp, sgnd, resno_decoded, factor;
				public IntPtr data;
				public ushort alpha;
			}

			[StructLayout(LayoutKind.Sequential)]
			internal struct ComponentParameters
			{
				public uint dx, dy, w, h, x0, y0, prec, bpp, sgnd;
			}

			/// <summary>
			/// Read, write and skip return byte counts, with -1 (all ones) meaning end or failure.
			/// Seek returns 1 for success and 0 for failure.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			internal delegate UIntPtr ReadFn(IntPtr buffer, UIntPtr count, IntPtr user);
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			internal delegate UIntPtr WriteFn(IntPtr buffer, UIntPtr count, IntPtr user);
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			internal delegate long SkipFn(long count, IntPtr user);
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
			internal delegate int SeekFn(long offset, IntPtr user);

			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern IntPtr opj_create_decompress(int format);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern IntPtr opj_create_compress(int format);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_destroy_codec(IntPtr codec);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_set_default_decoder_parameters(IntPtr parameters);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_set_default_encoder_parameters(IntPtr parameters);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_setup_decoder(IntPtr codec, IntPtr parameters);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_setup_encoder(IntPtr codec, IntPtr parameters, IntPtr image);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_read_header(IntPtr stream, IntPtr codec, out IntPtr image);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_decode(IntPtr codec, IntPtr stream, IntPtr image);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_end_decompress(IntPtr codec, IntPtr stream);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_start_compress(IntPtr codec, IntPtr image, IntPtr stream);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_encode(IntPtr codec, IntPtr stream);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern int opj_end_compress(IntPtr codec, IntPtr stream);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern IntPtr opj_image_create(uint numcmpts, [In] ComponentParameters[] cmptparms, int clrspc);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_image_destroy(IntPtr image);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern IntPtr opj_stream_create(UIntPtr bufferSize, int isInput);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_stream_destroy(IntPtr stream);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_stream_set_read_function(IntPtr stream, ReadFn fn);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_stream_set_write_function(IntPtr stream, WriteFn fn);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_stream_set_skip_function(IntPtr stream, SkipFn fn);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_stream_set_seek_function(IntPtr stream, SeekFn fn);
			[DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
			internal static extern void opj_stream_set_user_data_length(IntPtr stream, ulong length);
		}
	}
}
