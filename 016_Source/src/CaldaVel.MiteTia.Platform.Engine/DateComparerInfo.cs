/*
 * Holds the three settings a DateComparer needs, read once from a setting collection under the
 * keys fieldID, operator and dateValue.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
	using System;
	using CaldaVel.MiteTia.DocumentLibrary;
	using CaldaVel.Common;

	internal sealed class DateComparerInfo
	{
		private DateTime m_DateValue;
		private Field m_Field;
		private CompareOperator m_Operator;

		public DateComparerInfo(ISettingCollection settings)
		{
			// With null settings, all three properties keep their type defaults.
			if (settings != null)
			{
				m_Field = settings.Get<Field>("fieldID");
				m_Operator = settings.Get<CompareOperator>("operator");
				m_DateValue = settings.Get<DateTime>("dateValue");
			}
		}

		public DateTime DateValue 
		{ 
			get
			{
				return m_DateValue;
			}
		}

		public Field Field 
		{ 
			get
			{
				return m_Field;
			}
		}

		public CompareOperator Operator 
		{ 
			get
			{
				return m_Operator;
			}
		}
	}
}
