/*
 * Defines the nodes of an FO tree. The base node carries parent and sibling links, a nesting
 * level, an id and a closed flag. Text nodes are closed as soon as they are built. Tag nodes add
 * lists of children and attributes. AddToTree hands a node to FoTreeManager.Add, which places it
 * relative to the manager's current marker.
 */
namespace EvbeVex.FO
{
	/// <summary>
	/// Summary description for FoCustomNode.
	/// </summary>
	internal class FoCustomNode
	{
		public FoCustomNode parent;
		public FoCustomNode previous;
		public FoCustomNode next;

		public string		name;
		public int			level;
		public int			id;
		/// <summary>
		/// Set by Close. While the manager's marker is closed, Add places the next node after it as
		/// a sibling instead of inside it.
		/// </summary>
		public bool			closed;


		public FoCustomNode()
		{
			name		= "";
			level		= 0;
			id			= 0;   
			closed		= false;
		}


		public void AddToTree(FoTreeManager fotree)
		{
			fotree.Add(this);
		}


		public void Close()
		{
			closed=true;
		}

	}



	internal class FoTextNode: FoCustomNode
	{
		public FoTextNode(string newtext)
		{
			name = newtext;

			// Text nodes are leaves, so they start out closed.
			Close();
		}
	}



    internal class AttributeClass
    {
        public string      name;
        public string      value;

        public AttributeClass(string Name, string Value)
        {
            name = Name;
            value = Value;
        }

	}




	internal class FoTagNode: FoCustomNode
	{
		public System.Collections.ArrayList Childs;
		public System.Collections.ArrayList Attributes;

		public FoTagNode(string newname)
		{
			name	= newname;
			Childs	= new System.Collections.ArrayList();
			Attributes = new System.Collections.ArrayList();

		}



		public void AddAttribute(string attr_name,string attr_value)
		{
			Attributes.Add(new AttributeClass(attr_name,attr_value));
		}

	}
}
