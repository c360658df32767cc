/*
 * Builds the HTML tree as nodes arrive in document order, with marker as the insertion point.
 * AddNode adds a child under an open marker or a sibling after a closed one. A new tag node
 * becomes the marker and is pushed on ancestry. CloseNode closes tags back up to the named one and
 * pops them. The root is a nameless tag with id 0, which bounds CloseNode's climb.
 */
using System;
using System.Collections;

namespace EvbeVex.HTML
{
	internal class HtmlTreeManager
	{
		public int id_max;
		public HtmlTagNode root;
		public HtmlTagNode marker;
		public string htmlsource;
		internal HtmlTreePath ancestry;

		
		public HtmlTreeManager()
		{
			this.root = new HtmlTagNode("");
			this.marker = this.root;
			this.id_max = 0;
			this.htmlsource = "";
			this.ancestry = new HtmlTreePath();
		}

		/// <summary>
		/// Ids start at 1, since the root keeps 0.
		/// </summary>
		public int GetNewId()
		{
			this.id_max++;
			return this.id_max;
		}
		
		public void AddAfter(HtmlCustomNode htmlnode)
		{
			htmlnode.id = this.GetNewId();
			htmlnode.level = marker.level;
			((HtmlTagNode)this.marker.parent).Childs.Add( htmlnode );
			htmlnode.parent  = this.marker.parent;
			htmlnode.previous = this.marker;
			this.marker.next = htmlnode;
			if( !(htmlnode is HtmlTextNode) )
			{
				this.marker = (HtmlTagNode)htmlnode;
			}
			else
			{
				// After a text node the marker moves to the open parent, so the next node becomes
				// that parent's child and follows the text.
				this.marker = (HtmlTagNode)htmlnode.parent;
			}
		}
		public void AddBefore(HtmlCustomNode htmlnode)
		{
			htmlnode.id = this.GetNewId();
			htmlnode.level = marker.level;
			// The new node goes right before the marker, after the marker's earlier siblings.
			ArrayList t = ((HtmlTagNode)this.marker.parent).Childs;
			int index = t.IndexOf( this.marker );
			if( index > 0 )
			{
				((HtmlCustomNode)t[ index - 1 ]).next = htmlnode;
				htmlnode.previous = (HtmlCustomNode)t[ index - 1 ];
			}
			t.Insert( index, htmlnode );
			htmlnode.parent = this.marker.parent;
			htmlnode.next = this.marker;
			this.marker.previous = htmlnode;
			if( !(htmlnode is HtmlTextNode) )
			{
				this.marker = (HtmlTagNode)htmlnode;
			}
		}
		
		public void AddChild(HtmlCustomNode htmlnode)
		{
			htmlnode.id = this.GetNewId();
			htmlnode.level = marker.level + 1;
			ArrayList t = this.marker.Childs;
			if( t.Count > 0)
			{
				((HtmlCustomNode)t[ t.Count - 1 ]).next = htmlnode;
			}
			t.Add( htmlnode );
			htmlnode.parent = this.marker;
			if( !(htmlnode is HtmlTextNode) )
			{
				this.marker = (HtmlTagNode)htmlnode;
			}
		}
		
		public void AddNode(HtmlCustomNode htmlnode)
		{
			if( this.marker.closed )
			{
				this.AddAfter( htmlnode );
			}
			else
			{
				this.AddChild( htmlnode );
			}

			if( htmlnode is HtmlTagNode )
			{
				this.ancestry.AddToEnd( this.marker );
			}
		}

		public void CloseNode(string tagname)
		{
			tagname = tagname.Remove(0, 1); //remove "/"
			// A close tag with no open tag of its name closes nothing.
			if( this.ancestry.InThePath(tagname) < 0 )
			{
				return;
			}
			bool Stop = false;
			// Each open node met on the way is closed and popped from ancestry, even one without
			// the name. With table, tr and td open, "</tr>" closes td and tr and leaves the marker
			// on tr, so the next node goes after it.
			while( this.marker.id != 0 && Stop != true )
			{
				if( this.marker.closed )
				{
					this.marker = (HtmlTagNode)this.marker.parent;
				}
				else
				{
					this.marker.Close();
					if( String.Compare( this.marker.name, tagname, true) != 0)
					{
						this.marker = (HtmlTagNode)this.marker.parent;
					}
					else
					{
						Stop = true;
					}
					this.ancestry.DeleteFromEnd();
				}
			}
		}
	}
}
