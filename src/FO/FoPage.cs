/*
 * Page size and margins in points, with each margin set in millimetres through Converter.mm2px.
 */
using System;

namespace EvbeVex.FO
{
	internal class FoPage
	{
		public static int height = 848;
		public static int width = 595;
		public static int margin_top = (int)Converter.mm2px(5);
		public static int margin_right = (int)Converter.mm2px(10);
		public static int margin_left = (int)Converter.mm2px(5);
		public static int margin_bottom = (int)Converter.mm2px(5);

		/// <summary>
		/// Static initializers run in textual order, so the margins are already set when this width
		/// is computed.
		/// </summary>
		public static int area_width = FoPage.GetPageAreaWidth();

		public static int GetPageAreaWidth()
		{
			return ( FoPage.width - FoPage.margin_left - FoPage.margin_right );
		}
	}
}
