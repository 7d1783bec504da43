/*
 * Checks a configured date rule against one document field. DateComparerInfo supplies the field,
 * the operator and the reference date. Execute reads the field's DateTime value and stores the
 * outcome in m_Result, which Result then exposes. The return value only says whether a comparison
 * ran, so Result should be read only after a true return.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
	using System;
	using CaldaVel.MiteTia.DocumentLibrary;
	using CaldaVel.Common;

	internal class DateComparer
	{
		private Boolean m_Result;

        public DateComparer()
        {
        }

        public Boolean Execute(DateComparerInfo info, IDocument document)
		{
			// Resolves the library document for the current side and passes it to the full
			// overload.
			Document LibraryDocument = document.GetLibraryDocument(document.CurrentSide);

			return Execute(info, document, LibraryDocument);
		}

		public Boolean Execute(DateComparerInfo info, IDocument document, Document libraryDocument)
		{
			DocumentField docField = document.GetField(info.Field);
			// A missing field returns false and leaves Result holding whatever an earlier call on
			// this instance stored.
			if (docField == null)
			{
				return false;
			}

			Log.Debug("DateComparer:  Performing date comparison on field '{0}'", docField.LibraryField.Name);
			// A null or non-DateTime value also returns false without touching m_Result.
			if (docField.Value != null && (docField.Value is DateTime))
			{
				DateTime fieldDateValue = (DateTime)docField.Value;

				switch (info.Operator)
				{
				case CompareOperator.Equal:
					// DateTime operators compare ticks, including time of day, so 2020-01-01 12:00
					// is not Equal to 2020-01-01 00:00.
					m_Result = (fieldDateValue == info.DateValue);
					break;
				case CompareOperator.GreaterThan:
					m_Result = (fieldDateValue > info.DateValue);
					break;
				case CompareOperator.GreaterThanOrEqual:
					m_Result = (fieldDateValue >= info.DateValue);
					break;
				case CompareOperator.LessThan:
					m_Result = (fieldDateValue < info.DateValue);
					break;
				case CompareOperator.LessThanOrEqual:
					m_Result = (fieldDateValue <= info.DateValue);
					break;
				case CompareOperator.NotEqual:
					m_Result = (fieldDateValue != info.DateValue);
					break;
				default:
					// Any operator outside these six throws rather than returning false.
					throw new CaldaVelException("DateComparer: Unsupported comparison type");
				}
				Log.Debug("DateComparer:  Compared field value to '{0:yyyy-MM-dd}', result={1}({2})", info.DateValue, info.Operator, m_Result);
			}
			else
			{
				Log.Debug("DateComparer:  Field value not available or invalid type");
				return false;
			}
			// True means a comparison was performed, not that it passed.
			return true; 
		}

		public Boolean Result
        {
            get
            {
				return m_Result;
			}
		}
	}
}
