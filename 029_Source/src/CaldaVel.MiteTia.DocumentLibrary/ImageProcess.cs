/*
 * Links an image region to a processor with a priority. The row has no id of its own, so the
 * region id and processor id pair identifies it. The processor comes from ProcessorManager on
 * first access and is then kept. Export adds an ImageProcess element that Processor.Export fills.
 */
#pragma warning disable CS1591

using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	public sealed class ImageProcess : IEquatable<ImageProcess> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Processor _processor;

		static ImageProcess() {
			_columns = new List<string>();
			_columns.AddRange(new string[] { "region_id", "processor_id", "priority" });
		}

		private ImageProcess(object[] data) {
			if (data == null) {
				throw new ArgumentNullException();
			}
			if (_columns.Count != data.Length) {
				throw new ArgumentException();
			}
			_data = data;
		}

		/// <summary>
		/// Priority takes no part in equality; only the region and processor ids are compared.
		/// </summary>
		public bool Equals(ImageProcess other) { return(other != null) && RegionId == other.RegionId && ProcessorId == other.ProcessorId; }
		public static bool operator==(ImageProcess obj1, ImageProcess obj2) {
			if ((object)obj1 == (object)obj2) { return true; }
			if (null == (object)obj1 || null == (object)obj2) { return false; }
			return obj1.Equals(obj2);
		}
		public static bool operator!=(ImageProcess obj1, ImageProcess obj2) { return !(obj1 == obj2); }
		public override bool Equals(object obj) { return(obj != null) && (obj is ImageProcess) && RegionId == ((ImageProcess)obj).RegionId && ProcessorId == ((ImageProcess)obj).ProcessorId; }
		/// <summary>
		/// For example, region 2 with processor 9 hashes "ImageProcess;RegionId=2;ProcessorId=9",
		/// so Equal instances hash alike.
		/// </summary>
		public override int GetHashCode() { return string.Format("ImageProcess;RegionId={0};ProcessorId={1}", RegionId, ProcessorId).GetHashCode(); }

		/// <summary>
		/// Stored as a byte, so values run from 0 to 255.
		/// </summary>
		public byte Priority { get { return((byte)_data[_columns.IndexOf("priority")]); } }

		public Processor Processor {
			get {
				lock (this) {
					// Fetched once under the instance lock, so concurrent readers share one load.
					// A null result is fetched again on the next access.
					if (_processor == null) {
						_processor = ProcessorManager.GetProcessorById(ProcessorId);
					}
					return _processor;
				}
			}
		}

		internal void Export(XElement element) {
			XElement item = new XElement("ImageProcess");
			element.Add(item);
			// Reading Processor may trigger the lookup above before anything is written into item.
			Processor.Export(item);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal int ProcessorId { get { return((int)_data[_columns.IndexOf("processor_id")]); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal int RegionId { get { return((int)_data[_columns.IndexOf("region_id")]); } }

	}
}

#pragma warning restore CS1591
