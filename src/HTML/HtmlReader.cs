using System;
using System.IO;

namespace EvbeVex.HTML
{
    /// <summary>
    /// Summary description for HtmlReader.
    /// </summary>
    internal class HtmlReader
    {
        /// <summary>
        /// Rebuilt on every read; the reader keeps only the source it read last.
        /// </summary>
        HtmlClass htmlClass;
		
		HtmlParser	htmlparser;

        /// <summary>
        /// Costructor
        /// </summary>
        public HtmlReader()
        {
			htmlparser	= new HtmlParser();
        }


        /// <summary>
        /// Read an HTML file
        /// </summary>
        /// <param name="HtmlFileName">Full path name of the HTML file to read</param>
        /// <returns>HTML Tree with HTML elements</returns>
        public HtmlTreeManager ReadHtmlFile(string HtmlFileName)
        {
			htmlClass		= new HtmlClass();
			htmlClass.OpenFile(HtmlFileName);

			// The parser moves the source's position forward through the ref argument while it
			// builds the tree.
			HtmlTreeManager htmltree = htmlparser.BuildHtmlTree(htmlClass,ref htmlClass.htmlpos);
            // The source path is stored with the tree: relative links, pictures and style sheets
            // are resolved against it.
            htmltree.htmlsource     = htmlClass.htmlFileName;
            return htmltree;
        }


        /// <summary>
        /// Read an HTML file
        /// </summary>
        /// <param name="HtmlUrlAddress">Url address of the HTML file to read</param>
        /// <returns>HTML Tree with HTML elements</returns>
        public HtmlTreeManager ReadUrlAddress(string HtmlUrlAddress)
        {
			htmlClass		= new HtmlClass();
			htmlClass.OpenUrl(HtmlUrlAddress);

			HtmlTreeManager htmltree = htmlparser.BuildHtmlTree(htmlClass,ref htmlClass.htmlpos);
            htmltree.htmlsource     = htmlClass.htmlUrlAddress;
            return htmltree;
        }


        /// <summary>
        /// Read an HTML Stream file
        /// </summary>
        /// <param name="HtmlStream">HTML Stream of the HTML file to read</param>
        /// <returns>HTML Tree with HTML elements</returns>
        public HtmlTreeManager ReadHtmlStream(Stream HtmlStream)
        {
			htmlClass		= new HtmlClass();
			htmlClass.OpenStream(HtmlStream);

			HtmlTreeManager htmltree = htmlparser.BuildHtmlTree(htmlClass,ref htmlClass.htmlpos);
            // Stream and string input have no location of their own, so the current working
            // directory is used instead. It ends with a separator, so relative references are
            // resolved inside it and not against its parent.
            htmltree.htmlsource     = System.Environment.CurrentDirectory + Path.DirectorySeparatorChar;
            return htmltree;
        }


        /// <summary>
        /// Read an HTML String file
        /// </summary>
        /// <param name="HtmlString">HTML String</param>
        /// <returns>HTML Tree with HTML elements</returns>
        public HtmlTreeManager ReadHtmlString(string HtmlString)
        {
			htmlClass		= new HtmlClass();
			htmlClass.OpenString(HtmlString);

			HtmlTreeManager htmltree = htmlparser.BuildHtmlTree(htmlClass,ref htmlClass.htmlpos);
            htmltree.htmlsource     = System.Environment.CurrentDirectory + Path.DirectorySeparatorChar;
            return htmltree;
        }
    }
}
