/*
 * Loads HTML text into a char array from a file, a web address, a stream or a string, then reads
 * tags from it one at a time. The Open methods fill htmlChars and htmlLength, and TagRead scans
 * them from htmlpos, a cursor kept between calls. TagRead steps past the character at htmlpos,
 * expected to be a '<', and leaves the cursor on the closing '>' or at the end of the text. It
 * returns the tag name and attributes as an HtmlTagNode. Errors in checking or loading surface as
 * ArgumentException.
 */
using System;
using System.IO;
using System.Net;


namespace EvbeVex.HTML
{
	internal class HtmlClass
	{
		public string htmlFileName;
		public string htmlUrlAddress;
		public int htmlLength;
		/// <summary>
		/// Index of the current character in htmlChars; TagRead moves it forward.
		/// </summary>
		public int htmlpos;
		public char[] htmlChars;
		
		public HtmlClass()
		{
			this.htmlFileName = "";
			this.htmlUrlAddress = "";
			this.htmlLength = 0;
			this.htmlpos = 0;
			this.htmlChars = null;
		}

		/// <summary>
		/// Throws ArgumentException for a null or blank path, or for one that names no existing
		/// file.
		/// </summary>
		public static void CheckFile(string path)
		{
			if( path == null)
			{
                throw new ArgumentException("File name is not specified.");
			}

			if( path.Trim() == string.Empty)
			{
                throw new ArgumentException("File name is not specified.");
			}

			if( File.Exists(path) == false )
			{
                string errtxt = "Can't open the file. File \"" + path + "\" doesn't exist. Please check the path again.";
                throw new ArgumentException(errtxt);
			}
		}

		public void OpenFile(string HtmlFileName)
		{
			CheckFile(HtmlFileName);

			FileInfo fi = new FileInfo(HtmlFileName);
			StreamReader sr = fi.OpenText();
			string txt_in_file = sr.ReadToEnd();
			sr.Close();

			this.htmlFileName = HtmlFileName;
			this.htmlLength = txt_in_file.Length;
			// An empty file is refused, though htmlFileName has already been set by this point.
			if( this.htmlLength < 1) 
			{
				throw new ArgumentException("No data will be written. Please check the file path again.");
			}

			this.htmlChars = new char[ this.htmlLength ];
			for( int i = 0; i < this.htmlLength; i++)
			{	
				this.htmlChars[i] = txt_in_file[i];
			}
		}

		public static void CheckUrl(string address)
		{
			if( address == null)
			{
                throw new ArgumentException("Web address is not specified.");
			}

			if( address.Trim() == string.Empty)
			{
                throw new ArgumentException("Web address is not specified.");
			}
		}

		public void OpenUrl(string HtmlUrlAddress) 
		{
			CheckUrl(HtmlUrlAddress);

			string txt_in_file = "";
			try
			{
				//Create a request to the above mentioned URL. 
				HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(HtmlUrlAddress); 
 
				//Get the response. 
				WebResponse myResp = myReq.GetResponse(); 
 
				//Read the response into a Stream object. 
				StreamReader sr = new StreamReader(myResp.GetResponseStream()); 
				txt_in_file = sr.ReadToEnd(); 
				sr.Close(); 

            }
            catch
            { 
				// Any failure in creating the request, getting the response or reading it becomes
				// this exception, and the original error is dropped.
				throw new ArgumentException("No data will be written. Please check the url address again.");
			} 
		
			this.htmlUrlAddress = HtmlUrlAddress;
			// Unlike the other Open methods, this one accepts an empty response body, which gives
			// an empty array.
			this.htmlLength = txt_in_file.Length;
			this.htmlChars = new char[ this.htmlLength ];
			for( int i = 0; i < this.htmlLength; i++)
			{	
				this.htmlChars[i] = txt_in_file[i];
			}
		}


		public void OpenStream(Stream HtmlStream)
		{
			string txt_in_file = "";
			try
			{
				StreamReader sr = new StreamReader(HtmlStream);
				txt_in_file = sr.ReadToEnd();
				// Closing the reader also closes the caller's stream.
				sr.Close();
			}
			catch
			{
                throw new ArgumentException("No data will be written. Can't read data from stream.");
			}

			this.htmlLength = txt_in_file.Length;
			if( this.htmlLength < 1) 
			{
				throw new ArgumentException("No data will be written. Stream has no data.");
			}

			this.htmlChars = new char[ this.htmlLength ];
			for( int i = 0; i < this.htmlLength; i++)
			{	
				this.htmlChars[i] = txt_in_file[i];
			}
		}

		public void OpenString(string HtmlString)
		{
			this.htmlLength = HtmlString.Length;
			if( this.htmlLength < 1) 
			{
				throw new ArgumentException("No data will be written. String is empty.");
			}

			this.htmlChars = new char[ this.htmlLength ];
			for( int i = 0; i < this.htmlLength; i++)
			{	
				this.htmlChars[i] = HtmlString[i];
			}
		}


		public HtmlTagNode TagRead()
		{
			HtmlTagNode tag = new HtmlTagNode("");
			string attr_name = "";
			string attr_value = "";
			bool quote = false;
			char quote_char = '\"';
			eRead whatchar = eRead.tagname;
			//Read tag
			this.htmlpos ++;

			while(this.htmlpos < this.htmlLength && this.htmlChars[this.htmlpos] != '>' )
			{
				// Reads one word. It stops at whitespace, '=', '>', or a '/' right before '>' once
				// the name has begun, but nothing stops it inside quotes, so a quoted value may
				// hold spaces and '>'. A leading '/' is kept, so "</td>" yields the name "/td".
				while( this.htmlpos < this.htmlLength && (quote == true || (!Char.IsWhiteSpace(this.htmlChars[this.htmlpos]) && 
					this.htmlChars[this.htmlpos] != '=' && 
					this.htmlChars[this.htmlpos] != '>' && 
					(tag.name.Length == 0 || this.htmlChars[this.htmlpos] != '/' || this.htmlpos + 1 == this.htmlLength || this.htmlChars[this.htmlpos + 1] != '>'))) )
				{
					// Line breaks are dropped, even inside quoted values.
					if(this.htmlChars[this.htmlpos] != '\n' && this.htmlChars[this.htmlpos] != '\r')
					{
						switch( whatchar )
						{
							case eRead.tagname:
								tag.name += this.htmlChars[this.htmlpos];
								break;
							case eRead.attributename:
								attr_name += this.htmlChars[this.htmlpos];
								break;
							case eRead.attributevalue:
								// A value quoted with one kind of quote may hold the other kind.
								if( quote == false && (this.htmlChars[this.htmlpos] == '\"' || this.htmlChars[this.htmlpos] == '\''))
								{
									quote = true;
									quote_char = this.htmlChars[this.htmlpos];
								}
								else if( quote == true && this.htmlChars[this.htmlpos] == quote_char )
								{
									quote = false;
								}
								else
								{
									// A backslash takes the next character literally, so \" inside
									// a double-quoted value adds a quote instead of ending the
									// value.
									if( this.htmlChars[this.htmlpos] == '\\' && this.htmlpos + 1 < this.htmlLength )
									{
										this.htmlpos++;
									}
									attr_value += this.htmlChars[this.htmlpos];
								}
								break;
						}//switch
					}
					this.htmlpos++;
				}
				// An attribute is stored only when both its name and its value are non-empty.
				if( attr_value.Length > 0 && attr_name.Length > 0 )
				{
					tag.AddAttribute(attr_name, attr_value);
					attr_name = "";
					attr_value = "";
				}
				string spacers = "";

				// Skips the separators between words and keeps them, so the state switch below can
				// tell whether an '=' came. A '/' is also skipped here, which lets "<br/>" end
				// cleanly on its '>'.
				while( this.htmlpos < this.htmlLength && (Char.IsWhiteSpace(this.htmlChars[this.htmlpos]) || this.htmlChars[this.htmlpos]	== '=' || this.htmlChars[this.htmlpos] == '/') )
				{
					spacers += this.htmlChars[this.htmlpos];
					this.htmlpos++;
				}
                
				// The states run from tag name to attribute name, then to value after an '=', then
				// back to attribute name. For example, <td width="50%"> gives the name "td" and
				// the attribute width = 50%.
				switch( whatchar )
				{
					case eRead.tagname:
						whatchar = eRead.attributename;
						break;
					case eRead.attributename:
						// A name with no '=' after it has no value: the next word is another name.
						if( spacers.IndexOf('=') != -1 )
						{
							whatchar = eRead.attributevalue;
						}
						else
						{
							attr_name = "";
						}
						break;
					case eRead.attributevalue:
						// An empty value adds nothing, and its name must not run into the next one.
						whatchar = eRead.attributename;
						attr_name = "";
						break;
				}
			}//while

			return tag;
		}//Read tag


	}
}
