/*
 * Keeps parsed CSS rules as StyleRecord entries and turns matching ones into FO inline nodes.
 * StyleDispatchForTag looks a rule up by the HTML node's name, and StyleDispatchForClass by each
 * class attribute value. Both pass the selector to StyleDispatch, which adds fo:inline nodes for
 * supported properties to the FoTreeManager.
 */
using System;
using System.Collections;

namespace EvbeVex.HTML
{
	internal class HtmlCssStyles
	{
		/// <summary>
		/// Entries are cast to StyleRecord when searched, so only StyleRecord objects belong here.
		/// </summary>
		public ArrayList styles;

		public HtmlCssStyles()
		{
			styles=new ArrayList();
		}

		/// <summary>
		/// Linear search with an exact, case-sensitive comparison on selector. The first match
		/// wins; null means the list is empty or nothing matched.
		/// </summary>
		public StyleRecord StyleSearch(string style_name)
		{
			if(styles.Count>0)
			{
				for(int n=0;n<styles.Count;n++)
				{
					if(((StyleRecord)(styles[n])).selector==style_name)
					{
						return (StyleRecord)(styles[n]);
					}
				}
			}

			return null;
		}

		public void StyleDispatch(string style_name, FO.FoTreeManager fotree)
		{
			StyleRecord found=StyleSearch(style_name);
			if(found!=null)
			{
				// property_names and property_values are parallel lists, read with the same index
				// n.
				int no_of_property=found.property_names.Count;
				for(int n=0;n<no_of_property;n++)
				{
					// Names are lowercased but values pass through unchanged. Each of the seven
					// recognised properties adds its own single-attribute fo:inline, so font-size
					// plus color gives two nodes in rule order; other properties are skipped.
					switch(found.property_names[n].ToString().ToLower())
					{
						case "font-family":
							FO.FoTagNode font_f=new FO.FoTagNode("fo:inline");
							font_f.AddAttribute("font-family",found.property_values[n].ToString());
							fotree.Add(font_f);
							break;

						case "font-size":
							FO.FoTagNode font_s=new FO.FoTagNode("fo:inline");
							font_s.AddAttribute("font-size",found.property_values[n].ToString());
							fotree.Add(font_s);
							break;

						case "color":
							FO.FoTagNode font_c=new FO.FoTagNode("fo:inline");
							font_c.AddAttribute("color",found.property_values[n].ToString());
							fotree.Add(font_c);
							break;

						case "font-weight":
							FO.FoTagNode font_w=new FO.FoTagNode("fo:inline");
							font_w.AddAttribute("font-weight",found.property_values[n].ToString());
							fotree.Add(font_w);
							break;

						case "font-style":
							FO.FoTagNode font_style=new FO.FoTagNode("fo:inline");
							font_style.AddAttribute("font-style",found.property_values[n].ToString());
							fotree.Add(font_style);
							break;

						case "text-decoration":
							FO.FoTagNode underline=new FO.FoTagNode("fo:inline");
							underline.AddAttribute("text-decoration",found.property_values[n].ToString());
							fotree.Add(underline);
							break;

						case "text-transform":
							FO.FoTagNode capital=new FO.FoTagNode("fo:inline");
							capital.AddAttribute("text-transform",found.property_values[n].ToString());
							fotree.Add(capital);
							break;
					}

				}
			}
			
		}

		public void StyleDispatchForTag(HtmlCustomNode htmlnode, FO.FoTreeManager fotree)
		{
			StyleDispatch(htmlnode.name,fotree);
		}

		public void StyleDispatchForClass(HtmlCustomNode htmlnode, FO.FoTreeManager fotree)
		{
			// htmlnode must be an HtmlTagNode, or the as-cast gives null and reading Attributes
			// throws. The class value is used whole, so class="a b" looks for a selector "a b".
			int no_of_attributes=(htmlnode as HtmlTagNode).Attributes.Count;
			for(int n=0;n<no_of_attributes;n++)
			{
				AttributeClass attribute_unit=(AttributeClass)((htmlnode as HtmlTagNode).Attributes[n]);
				if(attribute_unit.name.ToLower()=="class")
				{
					StyleDispatch(attribute_unit.value,fotree);
				}
			}
		}
	}
}
