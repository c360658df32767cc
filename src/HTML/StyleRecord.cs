/*
 * One CSS rule: a selector and two lists in which the same index holds one property's name and
 * value. The third constructor also adds the record to the given HtmlCssStyles list.
 */
using System.Collections;

namespace EvbeVex.HTML
{
	internal class StyleRecord
	{
		public ArrayList property_names;
		public ArrayList property_values;
		public string selector;

		public StyleRecord()
		{
			selector = "";
			property_names = new ArrayList();
			property_values = new ArrayList();
		}
		
		public StyleRecord(string style_selector)
		{
			selector = style_selector;
			property_names = new ArrayList();
			property_values = new ArrayList();
		}
		public StyleRecord(string style_selector, HtmlCssStyles CssStyles)
		{
			selector = style_selector;
			property_names = new ArrayList();
			property_values = new ArrayList();
			CssStyles.styles.Add( this );
		}
		/// <summary>
		/// An earlier property of the same name is not replaced.
		/// </summary>
		public void NewProperty(string attr_name, string attr_value)
		{
			property_names.Add( attr_name );
			property_values.Add( attr_value );
		}
	}
}
