using System.Drawing;

using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices
{
	/// <summary>
	/// Settings required for reading and processing captured images.
	/// </summary>
	public class BaseCaptureSetting : IConfigurable
	{
		private byte m_DOVA;
		private Rectangle m_Rectangle;

		/// <summary>
		/// Config tag for DOVA setting
		/// </summary>
		private const string DOVATag = "dova";

		/// <summary>
		/// Config tag for X value in capture rectangle.
		/// </summary>
		private const string XTag = "x";

		/// <summary>
		/// Config tag for Y value in capture rectangle.
		/// </summary>
		private const string YTag = "y";

		/// <summary>
		/// Config tag for Width value in capture rectangle.
		/// </summary>
		private const string WidthTag = "width";

		/// <summary>
		/// Config tag for Height value in capture rectangle.
		/// </summary>
		private const string HeightTag = "height";

		/// <summary>
		/// Default value for DOVA.
		/// </summary>
		private const byte DefaultDOVA = 255;

		/// <summary>
		/// Default value for X in capture rectangle.
		/// </summary>
		private const int DefaultX = 0;

		/// <summary>
		/// Default value for Y in capture rectangle.
		/// </summary>
		private const int DefaultY = 0;

		/// <summary>
		/// Default value for Width of capture rectangle.
		/// </summary>
		private const int DefaultWidth = 0;

		/// <summary>
		/// Default value for Height of capture rectangle.
		/// </summary>
		private const int DefaultHeight = 0;


		/// <summary>
		/// Rectangle to recangle out of the full captured image.
		/// </summary>
		public Rectangle Rectangle
		{
			// Rectangle is a value type, so callers get a copy and must assign a whole new
			// rectangle to change it.
			get{ return m_Rectangle; }
			set { m_Rectangle = value; }
		}

		/// <summary>
		/// DOVA (Digital Offset Voltage Adjust).
		/// </summary>
		public byte DOVA
		{
			get{ return m_DOVA; }
			set { m_DOVA = value; }
		}



        public BaseCaptureSetting()
		{
        }
		
		#region IConfigurable

		public void LoadConfigData(ConfigurationNode node)
		{
			m_DOVA = node.GetByte(DOVATag, DefaultDOVA);

			// The struct fields are set on m_Rectangle directly; through the Rectangle property
			// the getter returns a copy, so assigning a member would not compile.
			m_Rectangle.X = node.GetInt32(XTag, DefaultX);
			m_Rectangle.Y = node.GetInt32(YTag, DefaultY);
			// With no width or height tags the rectangle stays empty at 0 by 0.
			m_Rectangle.Width = node.GetInt32(WidthTag, DefaultWidth);
			m_Rectangle.Height = node.GetInt32(HeightTag, DefaultHeight);

			Log.Info("     Base capture settings:");

			Log.Info("          DOVA(Digital Offset Voltage Adjust) = {0}", m_DOVA);                
			Log.Info("          Capture rectangle = {0}", m_Rectangle);
		}

		public void SaveConfigData(ConfigurationNode node)
		{
			// Writes the same tags LoadConfigData reads, so a saved node reloads to the same
			// values.
			node.AddValue(DOVATag, m_DOVA);
			node.AddValue(XTag, m_Rectangle.X);
			node.AddValue(YTag, m_Rectangle.Y);
			node.AddValue(WidthTag, m_Rectangle.Width);
			node.AddValue(HeightTag, m_Rectangle.Height);
		}
		#endregion
	}
}
