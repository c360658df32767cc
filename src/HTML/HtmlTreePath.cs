/*
 * Stack of the currently open tag nodes, outermost first, kept by HtmlTreeManager. InThePath gives
 * the index of the innermost node with a given name, compared case-insensitively, or -1 when there
 * is none.
 */
using System;
using System.Collections;

namespace EvbeVex.HTML
{
	internal class HtmlTreePath
	{

		public ArrayList Path;
		
		public HtmlTreePath()
		{
			this.Path = new ArrayList();
		}

		public void AddToEnd(HtmlTagNode lastparent)
		{
			Path.Add(lastparent);
		}

		public void DeleteFromEnd()
		{
			if( this.Path.Count > 0 )
			{
				this.Path.RemoveAt(this.Path.Count - 1);
			}
		}

		public int InThePath(string seekingname)
		{
			for( int i = this.Path.Count - 1; i >= 0; i--)
			{
				if( String.Compare(seekingname, ((HtmlTagNode)this.Path[i]).name, true) == 0 )
				{
					return i;
				}
			}
			return -1;
		}
	}
}
