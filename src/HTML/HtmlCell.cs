/*
 * Width, height and span data for one slot of a table grid; ReadWidth parses an HTML width, and
 * CellCopy lets HtmlTable fill the slots that a spanning cell covers.
 */
using System;
using System.Globalization;

namespace EvbeVex.HTML
{
	internal class HtmlCell
	{
		public int cell_width_html;
		public int cell_width;
		public int cell_height_html;
		public int cell_height;
		
		public int colspan;
		public int rowspan;

		/// <summary>
		/// The layout width cell_width wins when it is positive; otherwise the width read from HTML
		/// is used.
		/// </summary>
		public int width
		{
			get
			{
				if( this.cell_width > 0 )
				{
					return this.cell_width;
				}
				else
				{
					return this.cell_width_html;
				}
			}
		}

        public HtmlCell()
		{
			this.cell_width_html = 0;
			this.cell_width = 0;
			this.cell_height_html = 0;
			this.cell_height = 0;
			this.colspan = 1;
			this.rowspan = 1;
		}

		/// <summary>
		/// Keeps only digits and dots, so "12.5px" gives 12 and "50%" of a 400-wide table gives
		/// 200. Text such as "1.2.3" fails to parse and gives 0.
		/// </summary>
		public void ReadWidth(string width_from_html, double tablewidth)
		{
			string tstr = "";
			for( int i = 0; i < width_from_html.Length; i++ )
			{
				if( (width_from_html[i] >= '0' && width_from_html[i] <= '9') || width_from_html[i] == '.' )
				{
					tstr += width_from_html[i];
				}
			}
			// A width with no number in it, such as "auto", gives 0: the cell takes a share of the
			// free width.
			double width_value;
			Double.TryParse( tstr, NumberStyles.Float, CultureInfo.InvariantCulture, out width_value );
			this.cell_width_html = (int)width_value;
			
			if( width_from_html.IndexOf('%') != -1)
			{
				this.cell_width_html = (int)( 0.01 * tablewidth * width_value);
			}
			// Replaces any earlier layout width, such as one divided by colspan.
			this.cell_width = this.cell_width_html;
			
		}

		public void CellCopy(HtmlCell fromcell)
		{
			cell_width_html = fromcell.cell_width_html;
			cell_width = fromcell.cell_width;
			cell_height_html = fromcell.cell_height_html;
			cell_height = fromcell.cell_height;
			colspan = fromcell.colspan;
			rowspan = fromcell.rowspan;
		}
	}
}
