/*
 * Builds an HtmlTreeManager tree from an HtmlClass character buffer, supplying missing structure
 * as it goes. BuildHtmlTree walks the characters from htmlpos. A '<' hands the tag returned by
 * html.TagRead to TagDispatch. Other characters gather in a pending text buffer, with whitespace
 * collapsed and entities rewritten as numeric references; the buffer becomes a text node just
 * before the next '<' or at the end. TagDispatch adds or closes nodes by tag name, first
 * dispatching synthetic parent tags when the ancestry path lacks them. The no_wrap field links the
 * two: pre and /pre set and clear it, and BuildHtmlTree reads it to keep whitespace as written.
 */
using System;

namespace EvbeVex.HTML
{
	internal class HtmlParser
	{
		/// <summary>
		/// Only the pre and /pre cases change this. It is a plain bool rather than a depth count,
		/// and it carries over between BuildHtmlTree calls on the same instance.
		/// </summary>
		bool no_wrap;

		public HtmlParser()
		{
			no_wrap=false;
		}

		/// <summary>
		/// Runs from the caller's htmlpos until html.htmlLength, so htmlpos, passed by ref, is at
		/// or past the end on return. A new tree is built on each call.
		/// </summary>
		public HtmlTreeManager BuildHtmlTree(HtmlClass html, ref int htmlpos)
		{
			char[] htmlChars = html.htmlChars;
			HtmlTreeManager htmltree=new HtmlTreeManager();
			// Pending text since the last flush. The tag branch never touches it, and
			// whitespace-only text is not flushed before a '<', so such whitespace stays here and
			// prefixes the next text that is flushed.
			string substring="";

			for(;htmlpos<html.htmlLength;htmlpos++)
			{
				// The tag read here is routed through TagDispatch so missing parents are
				// supplied.
				if(htmlChars[htmlpos]=='<')
				{
					//this is a tag. read it
					HtmlTagNode tag=html.TagRead();
					TagDispatch(tag,html,htmltree);
				}
				else
				{
					// if there's new line character (CRLF) at the start of the text, remove it
					bool strstart=true;	

					char ch=htmlChars[htmlpos];
					// Outside pre, a CR or LF becomes a space when real text is pending, so
					// "a\r\nb" gives "a b" (the LF's space then collapses). It is dropped when
					// only whitespace is pending. Inside pre it is kept and appended by the
					// fallback.
					if(ch=='\n' || ch=='\r') // CRLF
					{
						if(!no_wrap)
						{
							if(substring.Trim().Length>0)
							{
								ch=' ';
							}
							else
							{
								strstart=false;
							}
						}
					}
					
					// Outside pre, a space is added only when the pending text does not already
					// end in one, collapsing runs. When nothing is pending this block is skipped
					// and strstart stays true, so one leading space is still kept by the fallback
					// append.
					if(ch==' ')   // blank space.
					{
						if(substring.Length>0)
						{
							if(!no_wrap)
							{
								if(substring[substring.Length-1]!=' ')
								{
									substring+=ch;
								}
							}
							else
							{
								substring+=ch;
							}
							strstart=false;
						}
					}

					// Letters, digits and '#' after a '&' up to the next ';' form the entity
					// name, which is emitted as a numeric reference. htmlpos then skips the name
					// and the ';', e.g. "&amp;" advances 4 more. When any other character or the
					// end of the buffer comes before a ';', the '&' is plain text.
					if(ch=='&') // & symbol
					{
						bool done=true;
						string sym="";
						for(int n=htmlpos+1;n<htmlChars.Length && done!=false;n++)
						{
							if(htmlChars[n]==';')
							{
								done=false;
							}
							else if(Char.IsLetterOrDigit(htmlChars[n]) || htmlChars[n]=='#')
							{
								sym+=htmlChars[n];
							}
							else
							{
								break;
							}
						}

						if(done)
						{
							// No ';' closed the name, so only the '&' is emitted, as its numeric
							// reference. htmlpos is not advanced, so the following characters are
							// read again as ordinary text.
							substring += "&#38;";
						}
						else
						{
							// The name goes through Symbols.SymbolToInt, so "&amp;" is written as
							// "&#", that number and ";".
							substring += "&#"+Symbols.SymbolToInt(sym).ToString()+";";
							htmlpos=htmlpos+sym.Length+1;
						}
						strstart=false;
						
					}

					// Ordinary characters land here, as do CR and LF kept inside pre.
					if(strstart)  // character
					{
						substring+=ch;
					}



					bool addstring=false;
					// The lookahead uses htmlpos after any entity skip, so "x&amp;<b>" flushes
					// once the ';' is consumed. Non-blank text flushes before a '<' or at the last
					// character; whitespace-only text at the very end is discarded with the local
					// buffer.
					if(htmlpos+1<html.htmlLength)
					{
						if(htmlChars[htmlpos+1]=='<' && substring.Trim()!="")
						{
							addstring=true;
						}
					}
					else if(substring.Trim()!="")//the last character
					{
						addstring=true;
					}

					if(addstring)
					{
						// Text whose ancestry includes title (a positive InThePath result) is
						// added in place. Otherwise a negative result for body means no body is
						// open, so one is dispatched first, which may also add html and close
						// head.
						if(htmltree.ancestry.InThePath("title")>0)
						{
							htmltree.AddNode(new HtmlTextNode(substring));
						}
						else if(htmltree.ancestry.InThePath("body")<0)
						{
							TagDispatch(new HtmlTagNode("body"),html,htmltree);
							htmltree.AddNode(new HtmlTextNode(substring));
						}
						else
						{
							htmltree.AddNode(new HtmlTextNode(substring));
						}
						substring="";
					}
				}
			}

			return htmltree;
		}

		/// <summary>
		/// Routes one tag by its lowercased name. Opening tags first make sure their required
		/// ancestor is on the path by recursively dispatching a synthetic tag, so one call can open
		/// several levels. Closing tags pass their own name, '/' included, to CloseNode. A name
		/// matching no case adds nothing.
		/// </summary>
		public int TagDispatch(HtmlTagNode htmlnode,HtmlClass html, HtmlTreeManager htmltree)
		{
			switch(htmlnode.name.ToLower())
			{
				case "html":
					// html is added only when none is on the path, so a repeated or synthetic html
					// never nests a second one.
					if(htmltree.ancestry.InThePath("html")<0)
					{
						htmltree.AddNode(htmlnode);
					}
					break;
				case "/html":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "head":
					if(htmltree.ancestry.InThePath("html")<0)
					{
						TagDispatch(new HtmlTagNode("html"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/head":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "title":
					// This forms a chain: a bare title opens head, and head in turn opens html.
					if(htmltree.ancestry.InThePath("head")<0)
					{
						TagDispatch(new HtmlTagNode("head"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/title":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "meta":
					if(htmltree.ancestry.InThePath("head")<0)
					{
						TagDispatch(new HtmlTagNode("head"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					// meta, link, br, hr and img have no end tag, so each is closed right after
					// being added, using the '/'-prefixed name the closing cases use. This keeps
					// following nodes from becoming its children.
					htmltree.CloseNode("/"+htmlnode.name);
					break;

				case "link":
					if(htmltree.ancestry.InThePath("head")<0)
					{
						TagDispatch(new HtmlTagNode("head"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					htmltree.CloseNode("/"+htmlnode.name);
					break;

				case "body":
					if(htmltree.ancestry.InThePath("html")<0)
					{
						TagDispatch(new HtmlTagNode("html"),html,htmltree);
					}
					// An open head is closed through the /head case before body is added, so body
					// follows head instead of nesting inside it.
					if(htmltree.ancestry.InThePath("head")>=0)
					{
						TagDispatch(new HtmlTagNode("/head"),html,htmltree);
					}

					htmltree.AddNode(htmlnode);
					// When HtmlToPdf.serial is non-null but blank, a link wrapping a font element
					// with a fixed text node becomes the body's first content. Closing /font and
					// then /a returns the path to body, so the page's own content follows the
					// notice.
					if(HtmlToPdf.serial!= null && HtmlToPdf.serial.Trim()==string.Empty)
					{
						// the trial version, add additional message
						HtmlTagNode docu=new HtmlTagNode("a");
						docu.AddAttribute("href","http://www.vendor.example");
						htmltree.AddNode(docu);

						HtmlTagNode font=new HtmlTagNode("font");
						font.AddAttribute("size","10pt");
						font.AddAttribute("color","#0066FF");
						htmltree.AddNode(font);
						htmltree.AddNode(new HtmlTextNode("Converted by PDF Duo .Net component TRIAL. Get the full featured version on www.vendor.example"));
						htmltree.CloseNode("/font");

						htmltree.CloseNode("/a");
					}
					break;

				case "/body":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "p":
				case "div":
				case "span":
					// Most opening tags below supply a missing body the same way. With an empty
					// tree, "p" produces html, then body, then p.
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/p":
				case "/div":
				case "/span":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "br":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					htmltree.CloseNode("/"+htmlnode.name);
					break;
				case "hr":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					htmltree.CloseNode("/"+htmlnode.name);
					break;

				case "b":
				case "strong":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode); break;

				case "/b":
				case "/strong":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "i":
				case "em":
				case "cite":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/i":
				case "/em":
				case "/cite":
					// Unlike the other closing cases, /i, /em and /cite also open a body first
					// when none is on the path.
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.CloseNode(htmlnode.name);
					break;
				
				case "u":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;
				case "/u":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "s":
				case "strike":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/s":
				case "/strike":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "big":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/big":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "small":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/small":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "address":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/address":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "blockquote":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/blockquote":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "center":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/center":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "code":
				case "tt":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/code":
				case "/tt":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "kbd":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/kbd":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "nobr":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/nobr":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "pre":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					// Text after this keeps its newlines and repeated spaces in BuildHtmlTree
					// until /pre resets the flag.
					no_wrap=true;
					break;

				case "/pre":
					htmltree.CloseNode(htmlnode.name);
					no_wrap=false;
					break;

				case "samp":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/samp":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "var":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/var":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "sub":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/sub":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "sup":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/sup":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "img":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					htmltree.CloseNode("/"+htmlnode.name);
					break;

				case "a":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/a":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "font":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/font":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "h1":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/h1":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "h2":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/h2":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "h3":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/h3":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "h4":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/h4":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "h5":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/h5":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "h6":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/h6":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "dl":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/dl":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "dt":
					// dt and dd outside a list get a synthetic dl, which itself supplies a body
					// when needed.
					if(htmltree.ancestry.InThePath("dl")<0)
					{
						TagDispatch(new HtmlTagNode("dl"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/dt":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "dd":
					if(htmltree.ancestry.InThePath("dl")<0)
					{
						TagDispatch(new HtmlTagNode("dl"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/dd":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "ul":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/ul":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "ol":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/ol":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "li":
					// An li with neither ol nor ul on the path is placed in a synthetic ul.
					if(htmltree.ancestry.InThePath("ol")<0 && htmltree.ancestry.InThePath("ul")<0)
					{
						TagDispatch(new HtmlTagNode("ul"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/li":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "table":
					if(htmltree.ancestry.InThePath("body")<0)
					{
						TagDispatch(new HtmlTagNode("body"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/table":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "tr":
					// A tr with no table on the path gets a synthetic table.
					if(htmltree.ancestry.InThePath("table")<0)
					{
						TagDispatch(new HtmlTagNode("table"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/tr":
					htmltree.CloseNode(htmlnode.name);
					break;

				case "td":
				case "th":
					// A cell outside a row of its own table gets an implied tr, which in turn may
					// open an implied table.
					if(htmltree.ancestry.InThePath("tr")<0 || htmltree.ancestry.InThePath("tr")<htmltree.ancestry.InThePath("table"))
					{
						// With nothing open, "td" cascades: tr opens table, table opens body, and
						// body opens html. The cell is then added under tr.
						TagDispatch(new HtmlTagNode("tr"),html,htmltree);
					}
					htmltree.AddNode(htmlnode);
					break;

				case "/td":
				case "/th":
					htmltree.CloseNode(htmlnode.name);
					break;

			}
			// Every case falls through to here, so the result is always 0.
			return 0;
		}


	}
}
