/*
 * Wraps one classification row as an array of id, document id and processor id values, linking a
 * document to a processor. Document and Processor are fetched by id through their managers on
 * first use and then held on the instance. Export adds a Classification element whose content the
 * processor writes. Equality and hashing compare the id column only.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	public sealed class Classification : IEquatable<Classification>
	{
		static Classification()
		{
			_columns = new List<String>();
			_columns.AddRange(new[] { "id", "document_id", "processor_id" });
		}

		/// <summary>
		/// data must hold exactly three values, in _columns order.
		/// </summary>
		private Classification(Object[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException();
			}
			if (_columns.Count != data.Length)
			{
				throw new ArgumentException();
			}
			_data = data;
		}

		public bool Equals(Classification other)
		{
			return !Object.ReferenceEquals(other, null) && this.Id == other.Id;
		}

		public static Boolean operator ==(Classification obj1, Classification obj2)
		{
			if (Object.ReferenceEquals(obj1, obj2))
			{
				return true;
			}
			if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null))
			{
				return false;
			}
			return obj1.Equals(obj2);
		}

		public static Boolean operator !=(Classification obj1, Classification obj2)
		{
			return !(obj1 == obj2);
		}

		public override Boolean Equals(Object obj)
		{
			return !Object.ReferenceEquals(obj, null) && obj is Classification && this.Id == ((Classification)obj).Id;
		}

		public override Int32 GetHashCode()
		{
			return String.Format("Classification;Id={0}", this.Id).GetHashCode();
		}

		public Document Document
		{
			get
			{
				// The instance lock keeps two threads from both seeing null and fetching the same
				// document twice.
				lock (this)
				{
					if (_document == null)
					{
						_document = DocumentManager.GetDocumentById((Int32)_data[_columns.IndexOf("document_id")]);
					}
					return _document;
				}
			}
		}

		public Processor Processor
		{
			get
			{
				lock (this)
				{
					if (_processor == null)
					{
						_processor = ProcessorManager.GetProcessorById((Int32)_data[_columns.IndexOf("processor_id")]);
					}
					return _processor;
				}
			}
		}

		internal void Export(XElement element)
		{
			XElement classification = new XElement("Classification");
			element.Add(classification);
			// This triggers the lazy Processor lookup, so the first export of an instance may
			// query the processor by id.
			this.Processor.Export(classification);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Int32 Id
		{
			get
			{
				return (Int32)_data[_columns.IndexOf("id")];
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<String> _columns;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Object[] _data;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Document _document;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Processor _processor;
	}
}
