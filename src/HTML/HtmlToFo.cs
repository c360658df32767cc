/*
 * Converts a parsed HTML tree into an XSL-FO tree by walking it once and turning each element's
 * open and close events into FO nodes. BuildFoTree drives the walk with HtmlTreeScan and passes
 * every node, with a direction, to TagDispatch. TagDispatch's switch keys on the lowercased tag
 * name, with a leading slash for a close event. Open cases add FO nodes to the shared fotree and
 * then apply CSS gathered from earlier link tags; close cases end the matching FO node by name.
 * Nested lists and tables are tracked on two stacks, and table cells narrow the static
 * FoPage.area_width, which a closing table restores.
 */
using System;
using System.Collections;
using System.IO;
using EvbeVex.FO;
using System.Globalization;

namespace EvbeVex.HTML
{
	internal class HtmlToFo
	{
		/// <summary>
		/// The FO tree being built. It is replaced at the start of every BuildFoTree call, and
		/// every case of TagDispatch appends to it.
		/// </summary>
		FoTreeManager fotree;
		/// <summary>
		/// Styles read from linked .css files. It is recreated on each BuildFoTree call, so one
		/// document's stylesheets never reach the next, and it is filled only when a link tag is
		/// dispatched.
		/// </summary>
		HtmlCssStyles CssStyles;

		/// <summary>
		/// Stack of HtmlList entries, with the innermost list last. ol and ul push, their close
		/// events pop, and li reads the top entry for its label type and counter. BuildFoTree does
		/// not clear it, so it stays correct only while open and close events stay balanced.
		/// </summary>
		ArrayList Lists;
		/// <summary>
		/// Stack of HtmlTable entries, with the innermost table last. tr, td and th act on the top
		/// entry, and the close of a table pops it and restores FoPage.area_width from the entry
		/// below.
		/// </summary>
		ArrayList Tables;
		public HtmlToFo() 
		{
			Lists =  new ArrayList();
			Tables =  new ArrayList();			
		}

		/// <summary>
		/// Resets the tree and the styles, then walks the HTML tree from its root until the scanner
		/// reports Stop, turning each step into TagDispatch calls. It returns the finished FO tree.
		/// </summary>
		public FoTreeManager BuildFoTree(HtmlTreeManager htmltree)
		{
			fotree = new FoTreeManager();
			CssStyles = new HtmlCssStyles();

			HtmlTreeScan scanner = new HtmlTreeScan();
			scanner.Start(htmltree.root);
			while (scanner.direction!=eHtmlTreeScanDirection.Stop) 
			{
				scanner.Next();
				// Next can itself end the walk, so the direction is checked again before
				// dispatching.
				if (scanner.direction!=eHtmlTreeScanDirection.Stop) 
				{
					// A move back to the parent is the close event for the node under the cursor,
					// whatever its kind.
					if (scanner.direction == eHtmlTreeScanDirection.MoveToParent)
					{
						TagDispatch(scanner.cursor, htmltree, scanner.direction);
					}
					else if (scanner.cursor is HtmlTagNode)
					{
						TagDispatch(scanner.cursor, htmltree, scanner.direction);
						// A tag with no children gets its close event right after its open event,
						// so an empty p or span still closes the FO node its open added. For br,
						// img and hr the open case closes its own node, and close names such as
						// "/br" match no case.
						if (((HtmlTagNode) scanner.cursor).Childs.Count == 0)
						{
							TagDispatch(scanner.cursor, htmltree, eHtmlTreeScanDirection.MoveToParent);
						}
					}
					else
					{
						// Text and other non-tag nodes are passed with the scanner's direction;
						// TagDispatch adds text nodes without looking at it.
						TagDispatch(scanner.cursor, htmltree, scanner.direction);
					}
				}
			}
			return fotree;			
		}

		/// <summary>
		/// Maps one open or close event onto fotree and onto the list and table stacks; the return
		/// value is always 0. Nodes that are neither tags nor text add nothing.
		/// </summary>
		internal int TagDispatch(HtmlCustomNode htmlnode, HtmlTreeManager htmltree, eHtmlTreeScanDirection direction)
		{
			if (htmlnode is HtmlTagNode)
			{
				string name = "";

				// A close event is marked by a leading slash, so a closing <P> becomes "/p" and
				// picks the close case. Tags with no case here add nothing, but their children are
				// still dispatched.
				if (direction == eHtmlTreeScanDirection.MoveToParent)
				{
					name = "/";
				}

				name = name + htmlnode.name.ToLower();

				switch (name) 
				{
					case "html" :
						// The XML declaration is added as a plain text node ahead of fo:root, so
						// it is the first thing in the tree.
						fotree.Add(new FoTextNode("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"));
						FoTagNode root = new FoTagNode("fo:root");
						root.AddAttribute("xmlns:fo", "http://www.w3.org/1999/XSL/Format");
						fotree.Add(root);

						FoTagNode fo_master = new FoTagNode("fo:layout-master-set");
						fotree.Add(fo_master);

						// The master name "A" must match the master-reference set by the body
						// case. Page size and margins come from FoPage, written in pixels.
						FoTagNode page_master = new FoTagNode("fo:simple-page-master");
						page_master.AddAttribute("master-name","A");
						page_master.AddAttribute("page-height", FoPage.height.ToString() + "px");
						page_master.AddAttribute("page-width", FoPage.width.ToString() + "px");
						page_master.AddAttribute("margin-top", FoPage.margin_top.ToString() + "px");
						page_master.AddAttribute("margin-right", FoPage.margin_right.ToString() + "px");
						page_master.AddAttribute("margin-left", FoPage.margin_left.ToString() + "px");
						page_master.AddAttribute("margin-bottom", FoPage.margin_bottom.ToString() + "px");
						fotree.Add(page_master);

						FoTagNode body_region = new FoTagNode("fo:region-body");
						body_region.AddAttribute("margin-top", "0cm");
						body_region.AddAttribute("margin-bottom", "0cm");
						body_region.AddAttribute("margin-left", "0cm");
						body_region.AddAttribute("margin-right", "0cm");
						fotree.Add(body_region);

						// No separate close is issued for the simple-page-master or the
						// region-body; this one close ends the whole layout-master-set part.
						fotree.CloseNode("/fo:layout-master-set");
						break;
					case "/html":
						fotree.CloseNode("/fo:root");
						break;
					case "link":
						// Each href is resolved against the document's source location, so a
						// relative "style.css" is looked up beside the document. Only links whose
						// resolved path ends in .css are read, and their rules go into CssStyles.
						// Styles are applied as each element opens, so a stylesheet affects only
						// elements dispatched after this link.
						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "href") 
							{
								Uri uri = new Uri(new Uri(htmltree.htmlsource),attrib.value);
								if (Path.GetExtension(uri.ToString()).ToLower() == ".css") 
								{
									// The reader gets only the path part of the resolved URI, not
									// the full URI.
									HtmlCssReader reader = new HtmlCssReader(uri.AbsolutePath);
									reader.CollectStyles(CssStyles);
								}
							}
						}
						break;
					case "body":
						// Opens the page-sequence, its flow into the body region and a default
						// 12pt block, and leaves all three open for the page content.
						FoTagNode page_sequence = new FoTagNode("fo:page-sequence");
						page_sequence.AddAttribute("master-reference", "A");
						fotree.Add(page_sequence);

						FoTagNode flow = new FoTagNode("fo:flow");
						flow.AddAttribute("flow-name", "xsl-region-body");
						fotree.Add(flow);

						FoTagNode block = new FoTagNode("fo:block");
						block.AddAttribute("font-size", "12.0pt");
						block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(block);

						// Tag-level styles are dispatched before class-level ones, both after the
						// FO node with its defaults is already in the tree; every styled case
						// below follows this same order.
						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/body":
						// Only the page-sequence is closed by name; the flow and block that the
						// body case opened inside it get no close of their own.
						fotree.CloseNode("/fo:page-sequence");
						break;
					case "p":
					case "div":
						// p and div both become a plain block with no default attributes, so only
						// CSS styles set its look.
						FoTagNode p_block = new FoTagNode("fo:block");
						fotree.Add(p_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/p":
					case "/div":
						fotree.CloseNode("/fo:block");
						break;
					case "span":
						FoTagNode span_block = new FoTagNode("fo:inline");
						fotree.Add(span_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/span":
						fotree.CloseNode("/fo:inline");
						break;
					case "br":
						FoTagNode br_block = new FoTagNode("fo:block");
						fotree.Add(br_block);
						fotree.CloseNode("/fo:block");
						break;
					// A horizontal rule is a block holding a full-width rule leader, with 6pt of
					// space above and below.
					case "hr":
						FoTagNode hr_block = new FoTagNode("fo:block");
						hr_block.AddAttribute("space-before", "6pt");
						hr_block.AddAttribute("space-after", "6pt");
						fotree.Add(hr_block);

						FoTagNode hr_leader = new FoTagNode("fo:leader");
						hr_leader.AddAttribute("leader-pattern","rule");
						hr_leader.AddAttribute("leader-length","100%");
						hr_leader.AddAttribute("rule-thickness","0.5px");
						fotree.Add(hr_leader);

						fotree.CloseNode("/fo:block");
						break;
					case "b":
					case "strong":
						FoTagNode bold_inline = new FoTagNode("fo:inline");
						bold_inline.AddAttribute("font-weight", "bold");
						fotree.Add(bold_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/b":
					case "/strong":
						fotree.CloseNode("/fo:inline");
						break;
					case "i":
					case "em":
					case "cite":
						FoTagNode italic_inline = new FoTagNode("fo:inline");
						italic_inline.AddAttribute("font-style", "italic");
						fotree.Add(italic_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/i":
					case "/em":
					case "/cite":
						fotree.CloseNode("/fo:inline");
						break;
					case "u":
						FoTagNode under_inline = new FoTagNode("fo:inline");
						under_inline.AddAttribute("text-decoration", "underline");
						fotree.Add(under_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/u":
						fotree.CloseNode("/fo:inline");
						break;
					case "s":
					case "strike":
						FoTagNode strike_inline = new FoTagNode("fo:inline");
						strike_inline.AddAttribute("text-decoration", "line-through");
						fotree.Add(strike_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/s":
					case "/strike":
						fotree.CloseNode("/fo:inline");
						break;
					case "big":
						FoTagNode big_inline = new FoTagNode("fo:inline");
						big_inline.AddAttribute("font-size", "120%");
						fotree.Add(big_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/big":
						fotree.CloseNode("/fo:inline");
						break;
					case "small":
						FoTagNode small_inline = new FoTagNode("fo:inline");
						small_inline.AddAttribute("font-size", "80%");
						fotree.Add(small_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/small":
						fotree.CloseNode("/fo:inline");
						break;
					case "address":
						FoTagNode address_block = new FoTagNode("fo:block");
						address_block.AddAttribute("font-size", "12.0pt");
						address_block.AddAttribute("font-family", "Times Roman, serif");
						address_block.AddAttribute("font-style", "italic");
						fotree.Add(address_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/address":
						fotree.CloseNode("/fo:block");
						break;
					case "blockquote":
						FoTagNode blockquote_block = new FoTagNode("fo:block");
						blockquote_block.AddAttribute("font-size", "12.0pt");
						blockquote_block.AddAttribute("font-family", "Times Roman, serif");
						blockquote_block.AddAttribute("start-indent", "1.5cm");
						blockquote_block.AddAttribute("end-indent", "1.5cm");
						fotree.Add(blockquote_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/blockquote":
						fotree.CloseNode("/fo:block");
						break;
					case "center":
						FoTagNode center_block = new FoTagNode("fo:block");
						center_block.AddAttribute("text-align", "center");
						fotree.Add(center_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/center":
						fotree.CloseNode("/fo:block");
						break;
					case "code":
					case "tt":
						FoTagNode code_inline = new FoTagNode("fo:inline");
						code_inline.AddAttribute("font-family", "monospace");
						fotree.Add(code_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/code":
					case "/tt":
						fotree.CloseNode("/fo:inline");
						break;
					case "kbd":
						FoTagNode kbd_inline = new FoTagNode("fo:inline");
						kbd_inline.AddAttribute("font-family", "monospace");
						kbd_inline.AddAttribute("font-size", "110%");
						fotree.Add(kbd_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/kbd":
						fotree.CloseNode("/fo:inline");
						break;
					case "nobr":
						FoTagNode nobr_inline = new FoTagNode("fo:inline");
						nobr_inline.AddAttribute("wrap-option", "no-wrap");
						fotree.Add(nobr_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/nobr":
						fotree.CloseNode("/fo:inline");
						break;
					// pre keeps line feeds and spaces as written and turns off wrapping, so long
					// lines run on instead of breaking.
					case "pre":
						FoTagNode pre_block = new FoTagNode("fo:block");
						pre_block.AddAttribute("linefeed-treatment", "preserve");
						pre_block.AddAttribute("white-space-collapse", "false");
						pre_block.AddAttribute("font-family", "monospace");
						pre_block.AddAttribute("wrap-option", "no-wrap");
						fotree.Add(pre_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/pre":
						fotree.CloseNode("/fo:block");
						break;
					case "samp":
						FoTagNode samp_inline = new FoTagNode("fo:inline");
						samp_inline.AddAttribute("font-family", "monospace");
						samp_inline.AddAttribute("font-size", "80%");
						fotree.Add(samp_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/samp":
						fotree.CloseNode("/fo:inline");
						break;
					case "var":
						FoTagNode var_inline = new FoTagNode("fo:inline");
						var_inline.AddAttribute("font-family", "monospace");
						var_inline.AddAttribute("font-style",  "italic");
						fotree.Add(var_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/var":
						fotree.CloseNode("/fo:inline");
						break;
					case "sub":
						FoTagNode sub_inline = new FoTagNode("fo:inline");
						sub_inline.AddAttribute("vertical-align", "sub");
						sub_inline.AddAttribute("font-size", "75%");
						fotree.Add(sub_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/sub":
						fotree.CloseNode("/fo:inline");
						break;
					case "sup":
						FoTagNode sup_inline = new FoTagNode("fo:inline");
						sup_inline.AddAttribute("vertical-align", "super");
						sup_inline.AddAttribute("font-size", "75%");
						fotree.Add(sup_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/sup":
						fotree.CloseNode("/fo:inline");
						break;
					// Every attribute is read before the graphic is added. src is resolved against
					// the document source like a stylesheet link. width and height get "px"
					// appended and are set both as the area size and as the content size, so
					// width="120" gives width and content-width of "120px".
					case "img":
						FoTagNode img = new FoTagNode("fo:external-graphic");
						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "src") 
							{
								Uri uri = new Uri(new Uri(htmltree.htmlsource),attrib.value);
								// A resolved URI whose text contains "blank" or "empty", in any
								// letter case, gets no src at all, and the graphic is added
								// without a source.
								if ((uri.ToString().ToLower().IndexOf("blank")<0)&& (uri.ToString().ToLower().IndexOf("empty")<0)) 
								{
									img.AddAttribute("src", uri.ToString());
								}
							}
							else if (attrib.name.ToLower() == "width") 
							{
								img.AddAttribute("width", attrib.value + "px");
								img.AddAttribute("content-width", attrib.value + "px");
							}
							else if (attrib.name.ToLower() == "height") 
							{
								img.AddAttribute("height", attrib.value + "px");
								img.AddAttribute("content-height", attrib.value + "px");
							}
						}
						fotree.Add(img);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						// The graphic is closed right after its styles are applied, so it never
						// holds children.
						fotree.CloseNode("/fo:external-graphic");
						break;
					// A link with a name attribute becomes an inline that carries that value as
					// its id, the target of internal links. One inline is added for each name
					// attribute found.
					case "a":
						// a name=
						bool is_destination = false;
						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "name")
							{
								is_destination = true;
								FoTagNode a_destination = new FoTagNode("fo:inline");
								a_destination.AddAttribute("id", attrib.value);
								fotree.Add(a_destination);
							}
						}

						
						// a href=
						if (!is_destination)
						{
							// Only a tag with no name attribute becomes a blue basic-link. An href
							// starting with '#' targets the id without the '#', so "#top" gives
							// internal-destination "top". Any other value, the empty string
							// included, goes to external-destination unchanged.
							FoTagNode a_link = new FoTagNode("fo:basic-link");
							a_link.AddAttribute("color", "#0066FF");
							for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
							{
								AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
								if (attrib.name.ToLower() == "href")
								{
									if (attrib.value.Length > 0 && attrib.value[0] == '#')
									{
										a_link.AddAttribute("internal-destination", attrib.value.Substring(1));
									}
									else
									{
										a_link.AddAttribute("external-destination", attrib.value);
									}
								}
							}
							fotree.Add(a_link);
						}
						

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/a":
						// The close event carries the same node, so its attributes are tested
						// again to tell which FO node the open case added: any name attribute
						// means an inline, none means a basic-link. The loop stops at the first
						// name attribute it finds.
						bool is_link = true;
						for (int i=0; (i<((HtmlTagNode) htmlnode).Attributes.Count)&&(is_link!=false);i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "name")
							{
								is_link = false;
							}
						}
						if (is_link)
						{
							fotree.CloseNode("/fo:basic-link");
						}
						else
						{
							fotree.CloseNode("/fo:inline");
						}
						break;
					case "font":
						FoTagNode font_inline = new FoTagNode("fo:inline");
						// face, size and color are copied unchanged, with no unit or scale
						// conversion, so size="3" gives font-size "3".
						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "face")
							{
								font_inline.AddAttribute("font-family", attrib.value);
							}
							else if (attrib.name.ToLower() == "size")
							{
								font_inline.AddAttribute("font-size", attrib.value);
							}							
							else if (attrib.name.ToLower() == "color")
							{
								font_inline.AddAttribute("color", attrib.value);
							}
						}
						fotree.Add(font_inline);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/font":
						fotree.CloseNode("/fo:inline");
						break;
					// The six heading levels differ only in space-after and font-size, with
					// font-size falling from 20px for h1 to 6px for h6.
					case "h1":
						FoTagNode h1_block = new FoTagNode("fo:block");
						h1_block.AddAttribute("space-after", "20px");
						h1_block.AddAttribute("font-size", "20px");
						h1_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(h1_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/h1":
						fotree.CloseNode("/fo:block");
						break;
					case "h2":
						FoTagNode h2_block = new FoTagNode("fo:block");
						h2_block.AddAttribute("space-after", "18px");
						h2_block.AddAttribute("font-size", "16px");
						h2_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(h2_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/h2":
						fotree.CloseNode("/fo:block");
						break;
					case "h3":
						FoTagNode h3_block = new FoTagNode("fo:block");
						h3_block.AddAttribute("space-after", "14px");
						h3_block.AddAttribute("font-size", "14px");
						h3_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(h3_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/h3":
						fotree.CloseNode("/fo:block");
						break;
					case "h4":
						FoTagNode h4_block = new FoTagNode("fo:block");
						h4_block.AddAttribute("space-after", "12px");
						h4_block.AddAttribute("font-size", "10px");
						h4_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(h4_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/h4":
						fotree.CloseNode("/fo:block");
						break;
					case "h5":
						FoTagNode h5_block = new FoTagNode("fo:block");
						h5_block.AddAttribute("space-after", "12px");
						h5_block.AddAttribute("font-size", "8px");
						h5_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(h5_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/h5":
						fotree.CloseNode("/fo:block");
						break;
					case "h6":
						FoTagNode h6_block = new FoTagNode("fo:block");
						h6_block.AddAttribute("space-after", "12px");
						h6_block.AddAttribute("font-size", "6px");
						h6_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(h6_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/h6":
						fotree.CloseNode("/fo:block");
						break;
					case "dl":
						FoTagNode dl_block = new FoTagNode("fo:block");
						fotree.Add(dl_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/dl":
						fotree.CloseNode("/fo:block");
						break;
					case "dt":
						FoTagNode dt_block = new FoTagNode("fo:block");
						dt_block.AddAttribute("font-size", "12px");
						dt_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(dt_block);
						
						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/dt":
						fotree.CloseNode("/fo:block");
						break;
					case "dd":
						// A description gets a 1.5cm start indent, while the term block before it
						// gets none.
						FoTagNode dd_block = new FoTagNode("fo:block");
						dd_block.AddAttribute("font-size", "12px");
						dd_block.AddAttribute("font-family", "Times Roman, serif");
						dd_block.AddAttribute("start-indent", "1.5cm");
						fotree.Add(dd_block);

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/dd":
						fotree.CloseNode("/fo:block");
						break;
					case "ol":
						FoTagNode ol_block = new FoTagNode("fo:list-block");
						fotree.Add(ol_block);

						// The new list goes on top of the stack with HtmlList's default type. A
						// type attribute replaces that with its first character, so type="I" gives
						// 'I' and type="a" gives 'a'. For any character that li has no case for,
						// the character itself is printed as the label.
						Lists.Add(new HtmlList());
						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "type")
							{
								((HtmlList) Lists[Lists.Count-1]).list_type = attrib.value[0];
							}
						}

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/ol":
						// Pops the list pushed by the matching ol before closing its list-block.
						Lists.RemoveAt(Lists.Count-1);
						fotree.CloseNode("/fo:list-block");
						break;
					case "ul":
						FoTagNode ul_block = new FoTagNode("fo:list-block");
						fotree.Add(ul_block);

						// Unordered lists start with a bullet character. The type values bullet,
						// circle and square pick the label character, matched in any letter case,
						// and any other value keeps the bullet.
						Lists.Add(new HtmlList( '•' ));
						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "type")
							{
								if (attrib.value.ToLower() == "bullet")
								{
									((HtmlList) Lists[Lists.Count-1]).list_type = '•';
								}
								if (attrib.value.ToLower() == "circle")
								{
									((HtmlList) Lists[Lists.Count-1]).list_type = '°';
								}
								if (attrib.value.ToLower() == "square")
								{
									((HtmlList) Lists[Lists.Count-1]).list_type = '■';
								}
							}
						}

						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/ul":
						Lists.RemoveAt(Lists.Count-1);
						fotree.CloseNode("/fo:list-block");
						break;
					case "li":
						// Builds a list item from a label holding the marker and a body whose
						// block stays open for the item's content. It reads the innermost list on
						// the stack, so it depends on an enclosing ol or ul having been dispatched
						// first.
						FoTagNode li_item = new FoTagNode("fo:list-item");
						fotree.Add(li_item);
						
						FoTagNode li_label = new FoTagNode("fo:list-item-label");
						// The label indent shrinks by 0.2cm for each extra digit of the counter,
						// because the loop divides by ten until the value is below ten. Counter 7
						// keeps 0.6, 42 gives 0.4 and 315 gives 0.2; from 1000 up the value falls
						// to zero or below and is clamped to 0.
						double class_size = 0.6;
						double cur_li = ((HtmlList) Lists[Lists.Count-1]).list_counter;
						while (cur_li >= 10)
						{
							cur_li *= 0.1;
							class_size -= 0.2;
						}
						
						if (class_size<0) { class_size = 0; }

						// The "#.0" pattern with the invariant culture drops the leading zero and
						// always uses '.', so 0.6 is written ".6cm" and 0 is written ".0cm".
						li_label.AddAttribute("start-indent", class_size.ToString("#.0", new CultureInfo("")) + "cm");

						fotree.Add(li_label);

						FoTagNode li_block = new FoTagNode("fo:block");
						li_block.AddAttribute("font-size", "12.0pt");
						li_block.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(li_block);

						// The label text depends on the list type. '1' writes the counter and a
						// dot, such as "3."; 'i' and 'a' pass the counter to Converter.ToRome and
						// Converter.ToABC, and 'I' and 'A' upper-case that result. Any other type
						// writes its own character with no dot. Each branch advances the counter
						// with AddItem only after its label is written.
						switch( ((HtmlList) Lists[Lists.Count-1]).list_type ) 
						{
							case '1':
							{
								// numbers
								fotree.Add(new FoTextNode(((HtmlList) Lists[Lists.Count-1]).list_counter + "."));
								((HtmlList) Lists[Lists.Count-1]).AddItem();
							} break;
							case 'i':
							{
								int div = ((HtmlList) Lists[Lists.Count-1]).list_counter;
								fotree.Add(new FoTextNode(Converter.ToRome(div) + "."));
								((HtmlList) Lists[Lists.Count-1]).AddItem();
							} break;
							case 'I':
							{
								int div = ((HtmlList) Lists[Lists.Count-1]).list_counter;
								fotree.Add(new FoTextNode(Converter.ToRome(div).ToUpper() + "."));
								((HtmlList) Lists[Lists.Count-1]).AddItem();
							} break;
							case 'a':
							{
								int div = ((HtmlList) Lists[Lists.Count-1]).list_counter;
								fotree.Add(new FoTextNode(Converter.ToABC(div) + "."));
								((HtmlList) Lists[Lists.Count-1]).AddItem();
							} break;
							case 'A':
							{
								int div = ((HtmlList) Lists[Lists.Count-1]).list_counter;
								fotree.Add(new FoTextNode(Converter.ToABC(div).ToUpper() + "."));
								((HtmlList) Lists[Lists.Count-1]).AddItem();
							} break;
							default:
							{
								// character
								string div = ((HtmlList) Lists[Lists.Count-1]).list_type.ToString();
								fotree.Add(new FoTextNode(div));
								((HtmlList) Lists[Lists.Count-1]).AddItem();
							} break;
						}
						// The label's block and then the label itself are closed before the body
						// opens, so the body sits beside the label within the list item.
						fotree.CloseNode("/fo:block");
						
						fotree.CloseNode("/fo:list-item-label");

						FoTagNode li_body = new FoTagNode("fo:list-item-body");
						// The body starts 1.1cm in, past the label area.
						li_body.AddAttribute("start-indent", "1.1cm");
						fotree.Add(li_body);

						FoTagNode li_block2 = new FoTagNode("fo:block");
						li_block2.AddAttribute("font-size", "12.0pt");
						li_block2.AddAttribute("font-family", "Times Roman, serif");
						fotree.Add(li_block2);

						// Style dispatch for li runs after the body block is added, not right
						// after the list-item.
						CssStyles.StyleDispatchForTag((HtmlTagNode) htmlnode, fotree);
						CssStyles.StyleDispatchForClass((HtmlTagNode) htmlnode, fotree);
						break;
					case "/li":
						// Only the list-item is closed by name; the body and block inside it get
						// no separate close.
						fotree.CloseNode("/fo:list-item");
						break;
					case "table":
						// Fixed layout makes the table take its column widths from the
						// table-column entries written below, not from the cell content.
						FoTagNode table = new FoTagNode("fo:table");
						table.AddAttribute("table-layout","fixed");

						fotree.Add(table);					

						// The new HtmlTable is given the current FoPage.area_width. Inside a table
						// cell that is the cell's narrowed width, so a nested table starts from
						// its cell's width.
						HtmlTable currenttable = new HtmlTable(FoPage.area_width);
						Tables.Add(currenttable);

						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "width")
							{
								currenttable.ReadWidth(attrib.value, FoPage.area_width);
							}
							if (attrib.name.ToLower() == "border")
							{
								// border="visible" gives 0.5, and any other value is read as a
								// number and halved. So border="2" gives 1 and a cell border-width
								// of "1.0px", and border="1" gives ".5px".
								if (attrib.value.ToLower() == "visible")
								{
									currenttable.table_border = 0.5;
								}
								else
								{
									currenttable.table_border = Convert.ToDouble(attrib.value)/2;
								}
							}
							if (attrib.name.ToLower() == "bgcolor")
							{
								table.AddAttribute("background-color",attrib.value);
							}
							// cellpadding is copied unchanged onto all four padding sides of the
							// table itself, not of its cells.
							if (attrib.name.ToLower() == "cellpadding")
							{
								table.AddAttribute("padding-before",attrib.value);
								table.AddAttribute("padding-after",attrib.value);
								table.AddAttribute("padding-start",attrib.value);
								table.AddAttribute("padding-end",attrib.value);
							}
						}


						// GetTableStruct fills widths from the table's node and the tree, so it
						// must run before the column loop below reads them.
						currenttable.GetTableStruct((HtmlTagNode) htmlnode, htmltree);

						
						// Writes one fo:table-column per entry in widths, each closed at once. The
						// value is cast to int and written with two decimals, so 150 becomes
						// "150.00px".
						for(int i = 0; i < currenttable.widths.Count; i++)
						{
							FoTagNode tablecol = new FoTagNode("fo:table-column");
							tablecol.AddAttribute("column-width", ((int) currenttable.widths[i]).ToString("#.00", new CultureInfo("")) + "px");
							fotree.Add(tablecol);
							fotree.CloseNode("/fo:table-column");
						}

						// The table-body stays open for the rows and is ended by the close of the
						// table.
						FoTagNode tbody = new FoTagNode("fo:table-body");
						fotree.Add(tbody);
						
						break;
					case "/table":
						// Closes the table, then pops its HtmlTable. It resets FoPage.area_width
						// to the enclosing table's table_width, or to GetPageAreaWidth when no
						// table is left.
						fotree.CloseNode("/fo:table");

						if (Tables.Count>0) { Tables.RemoveAt(Tables.Count-1); }
						if ((Tables.Count>0)) 
						{ 
							FoPage.area_width  = ((HtmlTable) Tables[Tables.Count-1]).table_width;
						}
						else
						{
							FoPage.area_width = FoPage.GetPageAreaWidth();
						}

						break;
					case "tr":
						// A new row advances current_row on the innermost table and resets
						// current_col to -1, so the row's first cell increments it to column 0.
						FoTagNode tr = new FoTagNode("fo:table-row");
						fotree.Add(tr);

						
						((HtmlTable) Tables[Tables.Count-1]).current_row++;
						((HtmlTable) Tables[Tables.Count-1]).current_col=-1;
						break;
					case "/tr":
						fotree.CloseNode("/fo:table-row");
						break;
					case "td":
					case "th":

						// Every cell gets 1px padding and a solid black border whose width is the
						// innermost table's table_border, written with the invariant culture.
						FoTagNode td = new FoTagNode("fo:table-cell");
						td.AddAttribute("padding-start","1px");
						td.AddAttribute("padding-end","1px");
						td.AddAttribute("padding-before","1px");
						td.AddAttribute("padding-after","1px");
						td.AddAttribute("border-style","solid");
						td.AddAttribute("border-color","black");
						td.AddAttribute("border-width",((HtmlTable) Tables[Tables.Count-1]).table_border.ToString("#.0",new CultureInfo(""))+"px");

						// colspan, rowspan and bgcolor are copied unchanged onto the cell.
						for (int i=0; i<((HtmlTagNode) htmlnode).Attributes.Count; i++)
						{
							AttributeClass attrib = (AttributeClass) ((HtmlTagNode) htmlnode).Attributes[i];
							if (attrib.name.ToLower() == "colspan")
							{
								td.AddAttribute("number-columns-spanned",attrib.value);
							}
							if (attrib.name.ToLower() == "rowspan")
							{
								td.AddAttribute("number-rows-spanned",attrib.value);
							}
							if (attrib.name.ToLower() == "bgcolor")
							{
								td.AddAttribute("background-color",attrib.value);
							}
						
						}

						fotree.Add(td);

						FoTagNode td_block = new FoTagNode("fo:block");
						fotree.Add(td_block);

						HtmlTable currenttable2 = (HtmlTable) Tables[Tables.Count-1];

						
						// подкорректируем ширину области для правильного автовычисления
						// размеров переносимого текста в таблице
						currenttable2.current_col++;
						// The cell's column width, less 3 for padding and 1 for borders, becomes
						// the working width: a column of 200 leaves 196. Closing a cell does not
						// undo this, so the narrowed width lasts until the next cell or the close
						// of the table.
						FoPage.area_width = (int) currenttable2.widths[currenttable2.current_col];

						// внутренние отступы
						FoPage.area_width -= 3;
						// внешние границы
						FoPage.area_width -= 1;
						
						break;
					case "/td":
					case "/th":
						// Closing the cell also ends the block opened inside it, which gets no
						// separate close.
						fotree.CloseNode("/fo:table-cell");
						break;
					default :
						break;
				}
			}
			else if (htmlnode is HtmlTextNode)
			{
				// Text is added as an FO text node whose content is the node's name, whatever the
				// direction.
				fotree.Add(new FoTextNode(htmlnode.name));
			}
			return 0;
		}
	}
}
