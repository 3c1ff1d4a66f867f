using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UiComponentLib
{
	public static class UIUtilityRoutines
	{
		public static class CursorHelper
		{
			/// <summary>
			/// A drag cursor showing the element as drawn, scaled by scale, with its hot spot at
			/// (hotX, hotY) in element coordinates. The image is stored as PNG in a one-entry .cur
			/// stream.
			/// </summary>
			public static Cursor CreateCursor(UIElement element, double hotX, double hotY, double scale)
			{
				int width = Math.Max(1, (int)(element.RenderSize.Width * scale));
				int height = Math.Max(1, (int)(element.RenderSize.Height * scale));
				var visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
					dc.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, width, height));
				var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
				bitmap.Render(visual);

				var png = new MemoryStream();
				var encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bitmap));
				encoder.Save(png);

				// Header (reserved, type 2 = cursor, one image), then the entry: size (0 = 256),
				// colours, reserved, hot spot, data length and data offset (6 + 16).
				var cur = new MemoryStream();
				var writer = new BinaryWriter(cur);
				writer.Write((short)0);
				writer.Write((short)2);
				writer.Write((short)1);
				writer.Write((byte)width);
				writer.Write((byte)height);
				writer.Write((short)0);
				writer.Write((short)(hotX * scale));
				writer.Write((short)(hotY * scale));
				writer.Write((int)png.Length);
				writer.Write(22);
				writer.Write(png.ToArray());
				cur.Position = 0;
				return new Cursor(cur);
			}
		}
	}
}
