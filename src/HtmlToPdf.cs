/*
 * Public entry point that turns HTML into a PDF file. The Convert methods differ only in where the
 * HTML comes from. HtmlReader builds the HTML tree, HtmlToFo turns it into an FO tree, and
 * FoWriter writes that to a .fo file beside the PDF. The file is then read back, deleted and
 * passed to NFop.CreatePDF, whose bytes become the PDF. Errors raised before the FO file exists
 * reach the caller unchanged, while every failure after it becomes one generic ArgumentException.
 */
using System;
using System.IO;
using org.apache.fop.apps;
using EvbeVex.HTML;
using EvbeVex.FO;

namespace EvbeVex
{
	public class HtmlToPdf
	{
		internal const string TrialText	= "Converted by PDF Duo .Net component TRIAL. Get the full featured version on www.EvbeVex.com";
		internal const string TrialLink	= "http://www.evbevex.com";
		/// <summary>
		/// Static, so one value is shared by every instance and thread; each Convert call sets it
		/// to "".
		/// </summary>
		internal static string serial;

		//Constructor
		public HtmlToPdf()
		{
		}


		public void ConvertFile(string HtmlFileName, string PdfFileName)
		{
			serial = "";

			//Read the HTML
			HtmlReader myhtmlreader = new HtmlReader();
			HtmlTreeManager htmltree = myhtmlreader.ReadHtmlFile(HtmlFileName);

			//Convert HTML to FO
			string FoFileName = Path.ChangeExtension(PdfFileName, ".fo");
			HtmlToFo myhtmltofo = new HtmlToFo();
			FoTreeManager fotree = myhtmltofo.BuildFoTree(htmltree);

			//Write the FO
			FoWriter myfowriter = new FoWriter();
			myfowriter.WriteFoFile(FoFileName, fotree);

			try
			{
				//Read the FO
				string FoString = null;
				using (StreamReader sr = File.OpenText(FoFileName))
				{
					FoString = sr.ReadToEnd();
				}

				//Clean up
				File.Delete(FoFileName);

				//Create PDF
				sbyte[] retval = NFop.CreatePDF(FoString, (FileUrl)null);
				if (retval == null)
				{
					// The catch below replaces this message with its own.
					throw new ArgumentException("No data will be written , output buffer is empty");
				}

				// An empty result writes no file and raises no error.
				if (retval.Length > 0)
				{
					//Write out the PDF
					byte[] buffer = new byte[retval.Length];
					// BlockCopy copies raw bytes, so each sbyte is reinterpreted as a byte: -1
					// becomes 255.
					Buffer.BlockCopy(retval, 0, buffer, 0, buffer.Length);
					// FileMode.Create replaces any existing file of that name.
					using (FileStream FsPdfOut = new FileStream(PdfFileName, FileMode.Create, FileAccess.Write))
					{
						BinaryWriter bw = new BinaryWriter(FsPdfOut);
						bw.Write(buffer);
						bw.Close();
					}
				}
			}
			catch
			{
				throw new ArgumentException("Can't create output file. Conversion error.");
			}
		}






		/// <summary>
		/// Same steps as ConvertFile, reading the HTML from a web address.
		/// </summary>
		public void ConvertUrl(string HtmlUrlAddress, string PdfFileName)
		{
			serial = "";

			//Read the HTML
			HtmlReader myhtmlreader = new HtmlReader();
			HtmlTreeManager htmltree = myhtmlreader.ReadUrlAddress(HtmlUrlAddress);

			//Convert HTML to FO
			string FoFileName = Path.ChangeExtension(PdfFileName, ".fo");
			HtmlToFo myhtmltofo = new HtmlToFo();
			FoTreeManager fotree = myhtmltofo.BuildFoTree(htmltree);

			//Write the FO
			FoWriter myfowriter = new FoWriter();
			myfowriter.WriteFoFile(FoFileName, fotree);

			try
			{
				//Read the FO
				string FoString = null;
				using (StreamReader sr = File.OpenText(FoFileName))
				{
					FoString = sr.ReadToEnd();
				}

				//Clean up
				File.Delete(FoFileName);

				//Create PDF
				sbyte[] retval = NFop.CreatePDF(FoString, (FileUrl)null);
				if (retval == null)
				{
					throw new ArgumentException("No data will be written , output buffer is empty");
				}

				if (retval.Length > 0)
				{
					//Write out the PDF
					byte[] buffer = new byte[retval.Length];
					Buffer.BlockCopy(retval, 0, buffer, 0, buffer.Length);
					using (FileStream FsPdfOut = new FileStream(PdfFileName, FileMode.Create, FileAccess.Write))
					{
						BinaryWriter bw = new BinaryWriter(FsPdfOut);
						bw.Write(buffer);
						bw.Close();
					}
				}
			}
			catch
			{
				throw new ArgumentException("Can't create output file. Conversion error.");
			}
		}



		/// <summary>
		/// Same steps as ConvertFile, reading the HTML from a stream.
		/// </summary>
		public void ConvertStream(Stream HtmlStream, string PdfFileName)
		{
			serial = "";

			//Read the HTML
			HtmlReader myhtmlreader = new HtmlReader();
			HtmlTreeManager htmltree = myhtmlreader.ReadHtmlStream(HtmlStream);

			//Convert HTML to FO
			string FoFileName = Path.ChangeExtension(PdfFileName, ".fo");
			HtmlToFo myhtmltofo = new HtmlToFo();
			FoTreeManager fotree = myhtmltofo.BuildFoTree(htmltree);

			//Write the FO
			FoWriter myfowriter = new FoWriter();
			myfowriter.WriteFoFile(FoFileName, fotree);

			try
			{
				//Read the FO
				string FoString = null;
				using (StreamReader sr = File.OpenText(FoFileName))
				{
					FoString = sr.ReadToEnd();
				}

				//Clean up
				File.Delete(FoFileName);

				//Create PDF
				sbyte[] retval = NFop.CreatePDF(FoString, (FileUrl)null);
				if (retval == null)
				{
					throw new ArgumentException("No data will be written , output buffer is empty");
				}

				if (retval.Length > 0)
				{
					//Write out the PDF
					byte[] buffer = new byte[retval.Length];
					Buffer.BlockCopy(retval, 0, buffer, 0, buffer.Length);
					using (FileStream FsPdfOut = new FileStream(PdfFileName, FileMode.Create, FileAccess.Write))
					{
						BinaryWriter bw = new BinaryWriter(FsPdfOut);
						bw.Write(buffer);
						bw.Close();
					}
				}
			}
			catch
			{
				throw new ArgumentException("Can't create output file. Conversion error.");
			}
		}

		/// <summary>
		/// Same steps as ConvertFile, with the HTML given as a string.
		/// </summary>
		public void ConvertString(string HtmlString, string PdfFileName)
		{
			serial = "";

			//Read the HTML
			HtmlReader myhtmlreader = new HtmlReader();
			HtmlTreeManager htmltree = myhtmlreader.ReadHtmlString(HtmlString);

			//Convert HTML to FO
			string FoFileName = Path.ChangeExtension(PdfFileName, ".fo");
			HtmlToFo myhtmltofo = new HtmlToFo();
			FoTreeManager fotree = myhtmltofo.BuildFoTree(htmltree);

			//Write the FO
			FoWriter myfowriter = new FoWriter();
			myfowriter.WriteFoFile(FoFileName, fotree);

			try
			{
				//Read the FO
				string FoString = null;
				using (StreamReader sr = File.OpenText(FoFileName))
				{
					FoString = sr.ReadToEnd();
				}

				//Clean up
				File.Delete(FoFileName);

				//Create PDF
				sbyte[] retval = NFop.CreatePDF(FoString, (FileUrl)null);
				if (retval == null)
				{
					throw new ArgumentException("No data will be written , output buffer is empty");
				}

				if (retval.Length > 0)
				{
					//Write out the PDF
					byte[] buffer = new byte[retval.Length];
					Buffer.BlockCopy(retval, 0, buffer, 0, buffer.Length);
					using (FileStream FsPdfOut = new FileStream(PdfFileName, FileMode.Create, FileAccess.Write))
					{
						BinaryWriter bw = new BinaryWriter(FsPdfOut);
						bw.Write(buffer);
						bw.Close();
					}
				}
			}
			catch
			{
				throw new ArgumentException("Can't create output file. Conversion error.");
			}
		}
	}
}
