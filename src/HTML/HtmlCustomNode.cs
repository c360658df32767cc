/*
 * Base node of the parsed HTML tree, linked to its parent and siblings and given its id and level
 * by HtmlTreeManager. A text node keeps its text in name and is closed at once.
 */
namespace EvbeVex.HTML
{
	internal class HtmlCustomNode
	{
		public HtmlCustomNode parent;
		public HtmlCustomNode previous;
		public HtmlCustomNode next;
		public string name;
		public int id;
		public int level;
		public bool closed;

		public HtmlCustomNode()
		{
			name = "";
			id = 0;
			level = 0;
			closed = false;
		}

		public void AddToTree(HtmlTreeManager htmltree)
		{
			htmltree.AddNode(this);
		}

		public void Close()
		{
			closed = true;
		}
	}

	internal class HtmlTextNode : HtmlCustomNode
	{
		public HtmlTextNode(string newtext)
		{
			this.name = newtext;
			this.Close();
		}
	}
}
