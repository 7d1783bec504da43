/*
 * Shared enumerations for color features, channels and hue positions, plus the IImageOp contract
 * for operations run over a bitmap region.
 */
using System.Drawing;

namespace CaldaVel.Common.Imaging
{
	public enum FeatureType : int
	{
		None = 0,
		Gray = 1,
		RGB = 2,
		HLS = 3,
	}

	public enum ChannelType : int
	{
		None = 0,
		Gray = 1,
		Red = 2,
		Green = 3,
		Blue = 4,
		Hue = 5,
		Lightness = 6,
		Saturation = 7,
	}

	/// <summary>
	/// Hues sit a sixth of 256 apart, rounded: 42.7 gives Yellow 43, then Green 85.
	/// </summary>
	public enum Hue : int
	{
		Red = 0,
		Yellow = 43,
		Green = 85,
		Cyan = 128,
		Blue = 171,
		Magenta = 214,
	}
}
namespace CaldaVel.Common.Imaging.ImageOp
{
	public interface IImageOp
	{
		Bitmap Bitmap {get; set;}
		Rectangle Roi {get; set;}
		void Execute();
		void Execute(Rectangle execRoi);
		void Begin();
		void End();
	}
}
