using System;
using static CaldaVel.Common.Log;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// A filter that looks at whether or not a particular event is part of a given log category.
	/// </summary>
	public class CheckListboxLogEventFilter
	{
		/// <summary>
		/// Set only by the constructor, so the category a filter shows never changes.
		/// </summary>
		private Category							m_LogFilterCategory;

		/// <summary>
		/// Creates a new object with the log category filter.
		/// </summary>
		/// <param name="logFilterCategory">The <see cref="Category"/> to filter</param>
		/// <remarks>
		/// === Debug === All diagnostic information.
		/// === Internal === All internal calls.
		/// === Info === Information about non-error problems encountered.
		/// === Warning === Warnings and information about recovered errors.
		/// === Error === Errors such as exceptions.
		/// </remarks>
		public CheckListboxLogEventFilter(Category logFilterCategory)
		{
			m_LogFilterCategory = logFilterCategory;
		}

		/// <summary>
		/// The category that is filtered.
		/// </summary>
		public Category LogCategoryFilter
		{
			get { return m_LogFilterCategory; }
		}

		/// <summary>
		/// Converts the object into text for display in the filter list
		/// </summary>
		/// <returns>Text version of the category</returns>
		public override string ToString()
		{
			// Only the Call* categories have display text. The constructor accepts any category,
			// but any other one throws here when the list renders the filter.
			switch (m_LogFilterCategory)
			{
				// Caller information
				case Category.CallDebug:
					return Resources.LogCategory_Debug;
				case Category.CallError:
					return Resources.LogCategory_Error;
				case Category.CallInfo:
					return Resources.LogCategory_Info;
				case Category.CallInternal:
					return Resources.LogCategory_Internal;
				case Category.CallWarning:
					return Resources.LogCategory_Warning;
				default:
					throw new NotSupportedException("Unsupported log category");
			}
		}
	}
}
