/*
 * Loads a style sheet file into a character array and passes it to HtmlCssParser to fill an
 * HtmlCssStyles collection. OpenFile must run first, either directly or through the file-name
 * constructor. CollectStyles then parses whatever text was loaded.
 */
using System;
using System.IO;

namespace EvbeVex.HTML
{
	/// <summary>
	/// Summary description for HtmlCssReader.
	/// </summary>
	internal class HtmlCssReader
	{
        public String cssFileName;

        public int cssLength;
        public char[] cssChars;
		
		HtmlCssParser cssparser;

		public HtmlCssReader()
		{
			cssparser = new HtmlCssParser();
		}


		public HtmlCssReader(string CssFileName)
		{
			cssparser = new HtmlCssParser();
			OpenFile(CssFileName);
		}


		/// <summary>
		/// A missing file leaves cssChars null and gives no error; CollectStyles then adds nothing.
		/// </summary>
		public void OpenFile(string CssFileName)
		{
			// Reset first, so an open of a missing file leaves no earlier text for CollectStyles
			// to parse.
			cssLength = 0;
			cssChars   = null;


			if (File.Exists(CssFileName))
			{
				// cssFileName changes only when the file exists.
				cssFileName = CssFileName;

				FileInfo finfo = new FileInfo(CssFileName);
				StreamReader info = finfo.OpenText();
        
				string cssString = info.ReadToEnd();
				info.Close();

				cssLength = cssString.Length;
				cssChars   = new char[cssLength];
				for (int i=0; i<cssLength; i++)
				{
					cssChars[i] = cssString[i];
				}
			}
		}



		public void CollectStyles(HtmlCssStyles CssStyles)
		{
			if  (cssChars != null) 
			{
				cssparser.CssGetStyles(cssChars,CssStyles);
			}
		}


	}
}
