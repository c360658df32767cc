/*
 * Attribute pairs, and the element node of the parsed HTML tree, which holds its children and its
 * attributes in the order they were read.
 */
using System.Collections;

namespace EvbeVex.HTML
{
	internal class AttributeClass
	{
		public string name;
		public string value;
		public AttributeClass(string Name, string Value)
		{
			name = Name;
			value = Value;
		}
	}
	
	
	internal class HtmlTagNode : HtmlCustomNode
	{
		public bool ContainText;
		public ArrayList Childs;
		public ArrayList Attributes;

		public HtmlTagNode(string newname)
		{
			this.name = newname;
			this.ContainText = false;
			this.Childs = new ArrayList();
			this.Attributes = new ArrayList();
		}
		/// <summary>
		/// Repeated names are kept, not merged, so a tag with two width attributes lists both.
		/// </summary>
		public void AddAttribute(string attr_name, string attr_value)
		{
			Attributes.Add( new AttributeClass(attr_name, attr_value) );
		}
	}
}
