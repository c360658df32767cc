/*
 * Walks an HTML tree depth first from a start node, one step per Next call, and keeps ancestry,
 * the path of tag nodes above the cursor. A step down pushes the node being left onto ancestry,
 * and a step up or a Stop pops one entry.
 */
namespace EvbeVex.HTML
{
	/// <summary>
	/// Summary description for HtmlTreeScan.
	/// </summary>
	internal class HtmlTreeScan
	{
		private int		startlevel;
		
		public HtmlCustomNode		cursor;
		public eHtmlTreeScanDirection	direction;
		public HtmlTreePath			ancestry;

		public HtmlTreeScan()
		{
			startlevel	= 0;
			direction	= eHtmlTreeScanDirection.MoveToChild;
			ancestry	= new HtmlTreePath();
		}


		public void Start(HtmlCustomNode startnode)
		{
			startlevel	= startnode.level;
			cursor		= startnode;
			direction		= eHtmlTreeScanDirection.MoveToChild;
		}


		public eHtmlTreeScanDirection Next()
		{
			if  (cursor is HtmlTagNode && direction != eHtmlTreeScanDirection.MoveToParent && ((HtmlTagNode)cursor).Childs.Count>0)
			{
				ancestry.AddToEnd((HtmlTagNode)cursor);
  				cursor = (HtmlCustomNode)(((HtmlTagNode)cursor).Childs[0]);
				direction = eHtmlTreeScanDirection.MoveToChild;
				return direction;
			}

			if  (cursor.next!=null)
			{
				cursor = cursor.next;
				direction = eHtmlTreeScanDirection.MoveToNext;
				return direction;
			}

			if  (cursor.level > startlevel+1)
			{
				cursor = cursor.parent;
				direction = eHtmlTreeScanDirection.MoveToParent;
				// The popped entry is the node the cursor has just returned to, so ancestry again
				// holds only the tags above the cursor.
				ancestry.DeleteFromEnd();
				return direction;
			}

			cursor = cursor.parent;
			direction = eHtmlTreeScanDirection.Stop;
			ancestry.DeleteFromEnd();
			return  direction;
		}


	}
}
