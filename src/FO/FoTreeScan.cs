/*
 * Walks an FO tree depth first from a start node, one step per Next call, using the child lists
 * and next/parent links set by FoTreeManager. Call Start first. Each call returns the move it
 * made, and a return of Stop ends the walk.
 */
namespace EvbeVex.FO
{
	/// <summary>
	/// Summary description for FoTreeScan.
	/// </summary>
	internal class FoTreeScan
	{
		private int		startlevel;
		
		public FoCustomNode		cursor;
		public eFoTreeScanDirection	direction;
		

		public FoTreeScan()
		{
			startlevel	= 0;
			direction	= eFoTreeScanDirection.MoveToChild;
		}


		public void Start(FoCustomNode startnode)
		{
			startlevel	= startnode.level;
			cursor		= startnode;
			direction		= eFoTreeScanDirection.MoveToChild;
		}


		public eFoTreeScanDirection Next()
		{
			// After a move back to a parent, its children are not entered again.
			if  (cursor is FoTagNode && direction != eFoTreeScanDirection.MoveToParent && ((FoTagNode)cursor).Childs.Count>0)
			{
  				cursor = (FoCustomNode)(((FoTagNode)cursor).Childs[0]);
				direction = eFoTreeScanDirection.MoveToChild;
				return direction;
			}

			if  (cursor.next!=null)
			{
				cursor = cursor.next;
				direction = eFoTreeScanDirection.MoveToNext;
				return direction;
			}

			// Climbing continues only while the cursor is deeper than the start node's children. A
			// child of the start node with no next sibling ends the walk, leaving the cursor on
			// its parent.
			if  (cursor.level > startlevel+1)
			{
				cursor = cursor.parent;
				direction = eFoTreeScanDirection.MoveToParent;
				return direction;
			}

			cursor = cursor.parent;
			direction = eFoTreeScanDirection.Stop;
			return  direction;
		}


	}
}
