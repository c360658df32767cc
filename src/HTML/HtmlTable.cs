/*
 * Lays out one HTML table: it scans the table's parsed subtree to build a grid of HtmlCell slots,
 * then fixes a width in points for every column. TagDispatch counts rows and columns as tags are
 * met and copies spanning cells into the slots they cover. GetTableStruct then takes each column's
 * widest slot and shares any leftover width among columns that have none; when nothing is left to
 * share, it scales all columns. Cell percentages are taken of table_width when each cell is read,
 * so a table width set later does not change them.
 */
using System;
using System.Collections;
using System.Globalization;

namespace EvbeVex.HTML
{
	internal class HtmlTable
	{
		public int table_width;
		public double table_border;
		public double cell_spacing;
		public double cell_padding;
		public int rows;
		public int cols;
		public int current_row;
		public int current_col;
		public ArrayList widths;
		private ArrayList cells;

		/// <summary>
		/// Table width minus all column widths; it is negative when the columns overflow.
		/// </summary>
		private int table_free_width
		{
			get
			{
				int free_width = this.table_width;
				for( int i = 0; i < this.widths.Count; i++)
				{
					free_width -= (int)this.widths[i];
				}
				return free_width;
			}
		}

		public HtmlTable(int areawidth)
		{
			this.table_width = areawidth;
			this.table_border = 0;
			this.cell_padding = 0;
			this.cell_spacing = 0;
			this.rows = 0;
			this.cols = 0;
			this.current_row = -1;
			this.current_col = -1;
			this.widths = new ArrayList();
			this.cells = new ArrayList();
		}

        /// <summary>
        /// Ignores a value with no number and never widens the table: "80%" of a 500 area gives
        /// 400, but 600 on a 500 area is ignored.
        /// </summary>
        public void ReadWidth(string width_from_html, double areawidth)
        {
            string tstr = "";
            for (int i = 0; i < width_from_html.Length; i++)
            {
                if ((width_from_html[i] >= '0' && width_from_html[i] <= '9') || width_from_html[i] == '.')
                {
                    tstr += width_from_html[i];
                }
            }
            // A width with no number in it, such as "auto", leaves the table as wide as its area.
            double width_value;
            if (!Double.TryParse(tstr, NumberStyles.Float, CultureInfo.InvariantCulture, out width_value))
            {
                return;
            }
            int table_width = (int)width_value;
            if (width_from_html.IndexOf('%') != -1)
            {
                table_width = (int)(0.01 * areawidth * width_value);
            }
            if (table_width < this.table_width)
            {
                this.table_width = table_width;
            }
        }
        
		/// <summary>
		/// Grows the grid on demand, so a slot past the current end is created empty rather than
		/// failing.
		/// </summary>
		public HtmlCell Cells(int r, int c)
		{
			while( r > this.cells.Count - 1 )
			{
				this.cells.Add(new System.Collections.ArrayList() );
			}
			ArrayList ac = (ArrayList)this.cells[r];
			while( c > ac.Count - 1 )
			{
				ac.Add(new HtmlCell() );
			}
			return (HtmlCell)ac[c];
		}

		public void GetTableStruct(HtmlCustomNode startnode, HtmlTreeManager htmltree)
		{
			//scanning
			HtmlTreeScan htr = new HtmlTreeScan();
			htr.Start( startnode );

			while( htr.direction != eHtmlTreeScanDirection.Stop )
			{
				htr.Next();
				// Only nodes whose scan ancestry holds "table" at its first entry and nowhere
				// later are dispatched, which keeps the cells of a nested table out of this grid.
				// Upward moves are passed for any node, so closing names such as "/tr" are seen.
				if( htr.ancestry.InThePath("table") == 0 && htr.direction != eHtmlTreeScanDirection.Stop)
				{
					if( htr.direction == eHtmlTreeScanDirection.MoveToParent )
					{
						this.TagDispatch( htr.cursor, htmltree, htr.direction );
					}
					else if ( htr.cursor is HtmlTagNode )
					{
						this.TagDispatch( htr.cursor, htmltree, htr.direction );
					}
				}//if
			}//while
	
			// cols widths
			this.current_row = -1;
			this.current_col = -1;
			// Each column takes the widest of its slots, including copies made for spans.
			for( int r = 0; r < this.rows; r++)
			{
				for( int c = 0; c < this.cols; c++)
				{
					HtmlCell thiscell = this.Cells(r, c);
					if( c > this.widths.Count - 1 )
					{
						this.widths.Add(thiscell.width);
					}
					else
					{
						if( thiscell.width > (int)this.widths[c] )
						{
							this.widths[c] = thiscell.width;
						}
					}
				}
			}
			//counting free width
			int wc = 0;
			for( int i = 0; i < this.cols; i++)
			{
				if((int)this.widths[i] == 0)
				{
					wc++;
				}
			}

			int free_width = this.table_free_width;
			// A column with no width gets an equal share of the free width, or 10 when there is
			// none to share.
			int div_width = 10;
			if(free_width > 0 && wc > 0) div_width = free_width / wc;
			int widths_count = 0;
			for( int i = 0; i < this.cols; i++)
			{
				if((int)this.widths[i] == 0)
				{
					this.widths[i] = div_width;
				}
				widths_count += (int)this.widths[i];
			}
			//divide to cols
			if( free_width <= 0 || wc <= 0)
			{
				// When there is no free width, or no empty columns to take it, every column is
				// scaled by its share of free_width. Two columns of 100 in a 400 table grow to 200
				// each, and an overflow of 100 over a total of 410 cuts 200 to 151.
				for( int i = 0; i < this.cols; i++)
				{
					double width_factor = (double)free_width / widths_count * (int)this.widths[i];
					this.widths[i] = (int)((int)this.widths[i] + width_factor);
				}
			}
		}
		
		public int TagDispatch(HtmlCustomNode htmlnode, HtmlTreeManager htmltree, eHtmlTreeScanDirection direction)
		{
			if( htmlnode is HtmlTagNode)
			{
				string node_tagname = "";
				// A move back to the parent means the tag is being left, so it is matched by its
				// closing name, such as "/tr".
				if( direction == eHtmlTreeScanDirection.MoveToParent )
				{
					node_tagname = "/";
				}
				node_tagname += htmlnode.name.ToLower();
				switch( node_tagname ) 
				{
					case "/td":
						break;
					case "tr":
						this.current_col = -1;
						this.current_row ++;
						this.rows ++;
						break;
					case "/tr":
						if( this.current_col > this.cols - 1)
						{
							this.cols = this.current_col + 1;
						}
						break;
					case "td":
					case "th":
						this.current_col ++;
						// Before placing the cell, skips the slots still held by a rowspan from
						// the row above, filling each with a copy whose rowspan is one less. A
						// rowspan of 3 in row 0 leaves copies with 2 in row 1 and 1 in row 2.
						if( this.current_row > 0 )
						{
							HtmlCell celltop = this.Cells(this.current_row - 1, this.current_col);
							while( celltop.rowspan > 1)
							{
								HtmlCell thiscell2 = this.Cells(this.current_row, this.current_col);
								thiscell2.CellCopy(celltop);
								thiscell2.rowspan--;
								this.current_col++;
								celltop = this.Cells(this.current_row - 1, this.current_col);
							}
						}

						HtmlCell thiscell = this.Cells(this.current_row, this.current_col);
						for( int i = 0; i < ((HtmlTagNode)htmlnode).Attributes.Count; i++ )
						{
							AttributeClass attr_td = (AttributeClass)((HtmlTagNode)htmlnode).Attributes[i];
							if( String.Compare( attr_td.name, "width", true) == 0 )
							{
								thiscell.ReadWidth( attr_td.value, this.table_width );
							}
							// A span that is not a whole number leaves the cell spanning one row or column.
							int span;
							if( String.Compare( attr_td.name, "rowspan", true) == 0 && Int32.TryParse( attr_td.value, out span ) )
							{
								thiscell.rowspan = Math.Min( span, 65534 );
							}
							if( String.Compare( attr_td.name, "colspan", true) == 0 && Int32.TryParse( attr_td.value, out span ) )
							{
								thiscell.colspan = Math.Min( span, 1000 );
							}
						}
						// The width is split across the covered slots, and current_col moves past
						// them so the next cell lands after the span. A width of 300 with colspan
						// 3 gives 100 per slot. Each copy keeps the rowspan, so the rows below
						// skip every covered column.
						if( thiscell.colspan > 1 )
						{
							int colspan = thiscell.colspan;
							thiscell.cell_width = thiscell.cell_width_html / colspan;
							while( colspan > 1 )
							{
								HtmlCell thiscell2 = this.Cells(this.current_row, this.current_col + 1);
								thiscell2.CellCopy(thiscell);
								thiscell2.colspan = 1;
								this.current_col++;
								colspan--;
							}
						}
						break;
				}//switch
			}
			
			return 0;
		}//TagDispatch
	}
}
