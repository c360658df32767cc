/*
 * Builds an FO tree around a moving marker, the tag node that decides where the next node goes.
 * Add calls AddChild while the marker is open and AddAfter once it is closed, and CloseNode closes
 * tags while walking up toward the root. GetNewId gives each placed node the next id, and tag
 * nodes become the new marker. The root keeps id 0, which is where CloseNode stops.
 */
namespace EvbeVex.FO
{
	/// <summary>
	/// Summary description for FoTreeManager.
	/// </summary>
	internal class FoTreeManager
	{
		public int			id_max;
		public FoTagNode	root;
		public FoTagNode	marker;

		public FoTreeManager()
		{
			// The root has an empty name, level 0 and id 0. Ids handed out start at 1, so an id of
			// 0 marks the root.
			root	= new FoTagNode("");
			marker	= root;
			id_max	= 0;
		}


		public int GetNewId()
		{
			id_max++;
			return id_max;
		}


		public void AddAfter(FoCustomNode fonode)
		{
			fonode.id		= GetNewId();
			fonode.level	= marker.level;

			// Requires the marker to have a parent tag node; the new node is added as the last
			// child of that parent.
			System.Collections.ArrayList childs =  ((FoTagNode)marker.parent).Childs;
			childs.Add(fonode);

			fonode.parent			= marker.parent;
			fonode.previous			= marker;
			marker.next				= fonode;

			// After a text sibling the marker moves up to the shared parent, so the next Add is
			// decided by that parent's closed flag.
			if (fonode is FoTextNode)
			{
				marker				= (FoTagNode)fonode.parent;
			}
			else
			{
				marker				= (FoTagNode)fonode;
			}
		}


		public void AddBefore(FoCustomNode fonode)
		{
			fonode.id		= GetNewId();
			fonode.level	= marker.level; 

			System.Collections.ArrayList childs =  ((FoTagNode)marker.parent).Childs;
			// Inserts right before the marker, after the marker's earlier siblings.
			int index = childs.IndexOf(marker);
			// An index of 0 means the marker is the first child, so the new node gets no previous
			// sibling.
			if (index>0)
			{
				((FoCustomNode)childs[index-1]).next	= fonode;
				fonode.previous	= (FoCustomNode)(childs[index-1]);
			}
			childs.Insert(index,fonode);

			fonode.parent			= marker.parent;
			fonode.next				= marker;
			marker.previous			= fonode;
		
			if (!(fonode is FoTextNode))
			{
				marker				= (FoTagNode)fonode;
			}
		}


		public void AddChild(FoCustomNode fonode)
		{
			fonode.id		= GetNewId();
			fonode.level	= marker.level+1;

			System.Collections.ArrayList childs =  marker.Childs;
			// Linking to the current last child keeps the next/previous chain that the tree
			// scanners walk.
			if (childs.Count>0)
			{
				((FoCustomNode)childs[childs.Count-1]).next		= fonode;
				fonode.previous	= (FoCustomNode)(childs[childs.Count-1]);
			}

			childs.Add(fonode);

			fonode.parent			= marker;
		
			if (!(fonode is FoTextNode))
			{
				marker				= (FoTagNode)fonode;
			}
		}


		public void Add(FoCustomNode fonode)
		{
			if (marker.closed)
			{
				AddAfter(fonode);
			}
			else
			{
				AddChild(fonode);
			}
		}


		/// <summary>
		/// Expects the end-tag name with one leading character, such as "/block", which is dropped.
		/// Open tags are closed one by one going up until one whose name matches, ignoring case,
		/// has been closed; the marker stays on that tag, so the next Add goes after it. Example:
		/// with block &gt; inline open, "/block" closes inline, moves up, closes block and stops.
		/// If no name matches, the walk ends at the root, which is left open.
		/// </summary>
		public void CloseNode(string tagname)
		{
			tagname = tagname.Remove(0,1);
			bool	end_node_close = false;

			while (marker.id!=0 && !end_node_close)
			{
				if (marker.closed)
				{
					marker = (FoTagNode)marker.parent;
				}
				else
				{
					marker.Close();
	
					if (marker.name.ToLower()!=tagname.ToLower())
					{
						marker = (FoTagNode)marker.parent;
					}
					else
					{
						end_node_close = true;
					}
				}
			}

        }

	}
}
