/*
 * Checks the XSL-FO text made from HTML by matching fragments of the written .fo file, using
 * Contains and regular expressions. Fo resets the static serial, parses either a string or a file,
 * builds the FO tree, writes it into a fresh temp folder and reads it back, so each test sees
 * exactly what FoWriter produced. The tests cover parser recovery, linked CSS, list labels, table
 * widths, links and images, and the body's opening notice. Several table assertions read FoPage's
 * static page area width instead of hard-coding it, so they hold for any page size.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvbeVex.FO;
using EvbeVex.HTML;
using Xunit;

namespace HtmlToPdf.Tests
{
	// The FO text that HtmlReader, HtmlToFo and FoWriter make, as HtmlToPdf joins them.
	public class FoRuleTests
	{
		/// <summary>
		/// When file is given, html is ignored and the file is read instead, so a linked style.css
		/// beside it can be found.
		/// </summary>
		static string Fo(string html, string file = null)
		{
			EvbeVex.HtmlToPdf.serial = "";
			HtmlReader reader = new HtmlReader();
			HtmlTreeManager htmltree = file == null ? reader.ReadHtmlString(html) : reader.ReadHtmlFile(file);
			FoTreeManager fotree = new HtmlToFo().BuildFoTree(htmltree);
			string fo = Path.Combine(ConvertTests.NewFolder(), "page.fo");
			new FoWriter().WriteFoFile(fo, fotree);
			return File.ReadAllText(fo);
		}

		static string Items(int count)
		{
			return string.Concat(Enumerable.Repeat("<li>item</li>", count));
		}

		/// <summary>
		/// Values come out in the order they appear in the FO text, which is the order the table
		/// assertions compare.
		/// </summary>
		static string[] ColumnWidths(string fo)
		{
			return Regex.Matches(fo, "column-width=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void Parser_SuppliesParentsKeepsPreReadsAttributesAndReferences()
		{
			string fo = Fo("Bare <br>after<img src=\"x.png\">tail\n  spaced   out\n<pre>a  b\n  c</pre>"
				+ "<font face=\"Courier New\" color='#00aa00'>f</font>&lt;&amp;&copy;&#65;&#x42;&nosuchname;");

			// Bare text with no html or body still lands inside a page sequence and flow, so the
			// parser supplies the missing parents.
			Assert.Contains("<fo:page-sequence master-reference=\"A\"><fo:flow flow-name=\"xsl-region-body\">", fo);
			Assert.Contains("Bare <fo:block />after", fo);
			// Outside pre, the newline and runs of spaces collapse to single spaces, giving "tail
			// spaced out".
			Assert.Contains("x.png\" />tail spaced out <fo:block", fo);
			// Inside pre, the double spaces and the newline are kept.
			Assert.Contains(">a  b\n  c</fo:block>", fo);
			Assert.Contains("<fo:inline font-family=\"Courier New\" color=\"#00aa00\">f</fo:inline>", fo);
			// Every reference is written back as a decimal character reference; the unknown name
			// becomes &#63;, the code of '?' that Symbols.SymbolToInt returns.
			Assert.Contains("&#60;&#38;&#169;&#65;&#66;&#63;", fo);

			// A bare '&' is text; a close tag with nothing open of its name closes nothing; an
			// empty or missing value, a line break in a tag and the other quote inside a value
			// leave the other attributes alone; characters keep their code; a tag may end the input.
			fo = Fo("<p>Fish & chips, AT&T</p></p><img alt=\"\" src=\"a.png\"><font\nface=\"Ann's\" nowrap color=\"red\">x</font>"
				+ "<p>Привет</p><p>end <b");
			Assert.Contains("<fo:block>Fish &#38; chips, AT&#38;T</fo:block><fo:external-graphic src=", fo);
			Assert.Contains("a.png\" />", fo);
			Assert.Contains("<fo:inline font-family=\"Ann's\" color=\"red\">x</fo:inline>", fo);
			// The tag cut off at the end still yields an empty bold inline inside the last
			// paragraph.
			Assert.Contains("<fo:block>Привет</fo:block><fo:block>end <fo:inline font-weight=\"bold\" /></fo:block>", fo);
			// A single fo:root, despite the stray close tag and the truncated input.
			Assert.Single(Regex.Matches(fo, "<fo:root"));
		}

		[Fact]
		public void Css_LinkedRulesReachTagsClassesAndEverySelector()
		{
			string folder = ConvertTests.NewFolder();
			File.WriteAllText(Path.Combine(folder, "style.css"),
				"h1 { color: #ff0000; }\n.note { font-weight: bold }\nh2, h3 {\n font-style: italic;\n}");
			string html = Path.Combine(folder, "page.html");
			File.WriteAllText(html, "<html><head><link rel=\"stylesheet\" href=\"style.css\"></head>"
				+ "<body><h1>One</h1><p class=\"note\">Two</p><h2>Three</h2><h3>Four</h3></body></html>");

			string fo = Fo(null, html);

			// Each matching rule becomes an fo:inline carrying the property around the element's
			// text; "h2, h3" shows that a comma list applies to both selectors and that a rule
			// spread over several lines is still read.
			Assert.Contains("<fo:inline color=\"#ff0000\">One</fo:inline>", fo);
			Assert.Contains("<fo:inline font-weight=\"bold\">Two</fo:inline>", fo);
			Assert.Contains("<fo:inline font-style=\"italic\">Three</fo:inline>", fo);
			Assert.Contains("<fo:inline font-style=\"italic\">Four</fo:inline>", fo);
		}

		[Fact]
		public void Lists_LabelEachTypeAndNarrowTheIndentPastNine()
		{
			string fo = Fo("<ol>" + Items(10) + "</ol><ol type=\"I\">" + Items(4) + "</ol><ol type=\"i\">" + Items(9)
				+ "</ol><ol type=\"A\">" + Items(28) + "</ol><ol type=\"a\">" + Items(27) + "</ol><ul>" + Items(1) + "</ul>");

			// Letters run past Z: type A gives Z for item 26 and AB for item 28, and type a gives
			// aa for item 27.
			foreach (string label in new[] { "1.", "10.", "IV.", "ix.", "Z.", "AB.", "aa.", "•" })
			{
				Assert.Contains("serif\">" + label + "</fo:block>", fo);
			}
			// The label's container has start-indent .6cm for 9. but .4cm for 10.
			Assert.Matches("start-indent=\"\\.6cm\"><fo:block [^>]*>9\\.<", fo);
			Assert.Matches("start-indent=\"\\.4cm\"><fo:block [^>]*>10\\.<", fo);
		}

		[Fact]
		public void Tables_WidthsSpansBorderAndAreaWidthAfterNestedTable()
		{
			string fo = Fo("<table border=\"3\" width=\"300\"><tr><td width=\"100\">a</td><td width=\"50%\">b</td><td>c</td></tr>"
				+ "<tr><td colspan=\"2\">d</td><td rowspan=\"2\">e</td></tr></table>");
			// Table width 300: the first cell takes a fixed 100, the second 50% of 300 = 150, and
			// the third cell, having no width, gets the rest, 300 - 100 - 150 = 50.
			Assert.Equal(new[] { "100.00px", "150.00px", "50.00px" }, ColumnWidths(fo));
			// The table's border="3" shows up on the cells as 1.5px, half its value.
			Assert.Contains("border-width=\"1.5px\" number-columns-spanned=\"2\"", fo);
			Assert.Contains("number-rows-spanned=\"2\"", fo);

			fo = Fo("<table width=\"400\"><tr><td width=\"200\"><table><tr><td>x</td></tr></table></td></tr></table>"
				+ "<table><tr><td>y</td></tr></table>");
			// The nested table gets 396px, four less than the 400px outer table rather than its
			// 200px cell; the table after it gets the full page area width.
			Assert.Equal(new[] { "400.00px", "396.00px", FoPage.GetPageAreaWidth() + ".00px" }, ColumnWidths(fo));
			// After the nested table closes, area_width is back at the page area width, which the
			// third width above relies on.
			Assert.Equal(FoPage.GetPageAreaWidth(), FoPage.area_width);

			// Header cells are cells; widths without a number and spans that are not whole numbers
			// are left out, decimals count; a cell in a nested table gets a row of its own.
			fo = Fo("<table width=\"auto\"><tr><th width=\"auto\">h</th><th width=\"25.5%\" colspan=\"two\">k</th></tr></table>"
				+ "<table><tr><td>out<table><td>in</td></table></td></tr></table>");
			// For an area of 600: share = (int)(0.01 * 600 * 25.5) = 153, so the "auto" th gets
			// 600 - 153 = 447. The non-numeric colspan is dropped, and the second table's nested
			// table gets area - 4.
			int area = FoPage.GetPageAreaWidth();
			int share = (int)(0.01 * area * 25.5);
			Assert.Equal(new[] { (area - share) + ".00px", share + ".00px", area + ".00px", (area - 4) + ".00px" }, ColumnWidths(fo));
			Assert.Contains("<fo:block>h</fo:block></fo:table-cell>", fo);
			// The nested td with no tr around it is wrapped in a row of its own.
			Assert.Matches("<fo:table-row><fo:table-cell [^>]*><fo:block>in</fo:block></fo:table-cell></fo:table-row>", fo);
		}

		[Fact]
		public void LinksAndPictures_NamesHrefsAndSources()
		{
			string fo = Fo("<a name=\"top\">Top</a><a href=\"#top\">up</a><a href=\"http://example.org/x\">out</a>"
				+ "<img src=\"blank.gif\"><img src=\"pic.png\"><a href=\"/find?a=1&b=2&amp;c=3\">find</a>");

			// name becomes an id, and an href beginning with '#' becomes an internal destination
			// without the '#'.
			Assert.Contains("<fo:inline id=\"top\">Top</fo:inline>", fo);
			Assert.Contains("internal-destination=\"top\">up</fo:basic-link>", fo);
			Assert.Contains("external-destination=\"http://example.org/x\">out</fo:basic-link>", fo);
			// blank.gif gives an external-graphic with no src; any other source becomes a file URI
			// under the current directory when the input is a string.
			Assert.Contains("<fo:external-graphic /><fo:external-graphic src=\""
				+ new Uri(Path.Combine(Environment.CurrentDirectory, "pic.png")) + "\" />", fo);
			// A bare '&' in the href is written as &#38;, while the existing &amp; is kept as
			// written.
			Assert.Contains("external-destination=\"/find?a=1&#38;b=2&amp;c=3\">find", fo);
		}

		[Fact]
		public void Body_StartsWithTrialNoticeAndCenterHasItsOwnBlock()
		{
			string fo = Fo("<html><body><center>Title</center><font color=\"#00aa00\">green</font></body></html>");

			// The flow's first block opens with a link around an inline whose text contains TRIAL,
			// ahead of the page's own content.
			Assert.Matches("<fo:flow [^>]*><fo:block [^>]*><fo:basic-link [^>]*><fo:inline [^>]*>[^<]*TRIAL[^<]*</fo:inline></fo:basic-link><fo:block text-align", fo);
			// center gets its own text-align block, and the body's content stays in the same outer
			// block as the notice, which closes just before the flow ends.
			Assert.Contains("<fo:block text-align=\"center\">Title</fo:block><fo:inline color=\"#00aa00\">green</fo:inline></fo:block></fo:flow>", fo);
		}
	}
}
