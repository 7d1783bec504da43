using System;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// Defines the size of an ID-standard document.
	/// </summary>
	[Serializable]
	public class DocumentSize
	{
		/// <summary>
		/// Size is independent of SizeType; setting one never updates the other.
		/// </summary>
		private SizeM m_Size = SizeM.Empty;
		private StandardSize m_SizeType;

		/// <summary>
		/// Gets the size of a document in a specified unit of measure.
		/// </summary>
		/// <param name="size">The size type used to define the actual size of the document.</param>
		/// <returns>The actual document size converted to millimeters.</returns>
		public static System.Drawing.SizeF GetActualSize(StandardSize size)
		{
			// Any size type other than ID1, ID2 or ID3 returns 0 by 0.
			System.Drawing.SizeF actualSize = System.Drawing.SizeF.Empty;

			switch (size)
			{
				// Sizes are in millimetres with width as the longer side, e.g. ID1 is 85.6 wide by
				// 54 high.
				case StandardSize.ID1:
					actualSize.Height = 54;
					actualSize.Width = 85.6F;
					break;

				case StandardSize.ID2:
					actualSize.Height = 70;
					actualSize.Width = 99;
					break;

				case StandardSize.ID3:
					actualSize.Height = 88;
					actualSize.Width = 125;
					break;
			}
            
			return actualSize;
		}

		/// <summary>
		/// Gets or sets the size of the document.
		/// </summary>
		public SizeM Size
		{
			get { return this.m_Size; }
			set { this.m_Size = value; }
		}

		/// <summary>
		/// Gets or sets the type of the document size.
		/// </summary>
		public StandardSize SizeType
		{
			get { return this.m_SizeType; }
			set { this.m_SizeType = value; }
		}

		/// <inheritdoc />
		public override string ToString()
		{
			// Only the size type is printed, so sizes differing only in Size print the same.
			return this.m_SizeType.ToString();
		}
	}
}
