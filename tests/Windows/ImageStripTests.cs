using System.ComponentModel;
using System.Drawing;
using CaldaVel.Common.Windows;
using Xunit;

namespace MiteTia.Tests.Windows
{
	/// <summary>
	/// 028: the thumbnail strip bound to a list of data objects.
	/// </summary>
	public class ImageStripTests
	{
		/// <summary>
		/// Public with public properties, since the strip reads Image and Name by their names.
		/// </summary>
		public class Page
		{
			public Bitmap Image { get; set; }
			public string Name { get; set; }
		}

		[Fact]
		public void DataBinding_FollowsTheList()
		{
			BindingList<Page> pages = new BindingList<Page>
			{
				new Page { Image = new Bitmap(4, 4), Name = "front" },
				new Page { Image = null, Name = "no image" },
				new Page { Image = new Bitmap(4, 4), Name = "back" },
			};
			using ImageStrip strip = new ImageStrip();
			strip.SetDataBinding(pages, null, "Image", "Name");

			// Rows without a bitmap make no item.
			Assert.Equal(2, strip.BitmapItems.Count);
			Assert.Equal("front", strip.BitmapItems[0].Text);
			// Tag holds the row object; item 1 is row 2 because the row without a bitmap makes no
			// item.
			Assert.Same(pages[2], strip.BitmapItems[1].Tag);

			// BindingList raises ListChanged, so the strip follows the new row without being bound
			// again.
			pages.Add(new Page { Image = new Bitmap(4, 4), Name = "ultraviolet" });
			Assert.Equal(3, strip.BitmapItems.Count);
			Assert.Equal("ultraviolet", strip.BitmapItems[2].Text);
		}

		[Fact]
		public void DataBinding_RemovesTheItemOfTheDeletedRow()
		{
			BindingList<Page> pages = new BindingList<Page>
			{
				new Page { Image = new Bitmap(4, 4), Name = "front" },
				new Page { Image = null, Name = "no image" },
				new Page { Image = new Bitmap(4, 4), Name = "back" },
			};
			using ImageStrip strip = new ImageStrip();
			strip.SetDataBinding(pages, null, "Image", "Name");

			// Row 1 has no item, so two items stay and "back" keeps index 1.
			pages.RemoveAt(1);
			Assert.Equal(2, strip.BitmapItems.Count);
			Assert.Equal("back", strip.BitmapItems[1].Text);
		}
	}
}
