// Stand-in for the NFop library (a .NET port of Apache FOP), which no package registry here
// serves. It holds only what HtmlToPdf calls, and does the work by handing the FO text to
// Apache FOP itself: the `fop` command from Debian's fop package.
using System;
using System.Diagnostics;
using System.IO;

namespace org.apache.fop.apps
{
	public class FileUrl
	{
	}

	public class NFop
	{
		/// <summary>
		/// Renders the FO text to PDF with the fop command. Returns the PDF's bytes, or null when
		/// fop wrote no PDF.
		/// </summary>
		public static sbyte[] CreatePDF(string FoString, FileUrl BaseUrl)
		{
			string FoFileName = Path.GetTempFileName();
			string PdfFileName = Path.ChangeExtension(FoFileName, ".pdf");
			try
			{
				File.WriteAllText(FoFileName, FoString);

				ProcessStartInfo info = new ProcessStartInfo("fop");
				info.ArgumentList.Add("-fo");
				info.ArgumentList.Add(FoFileName);
				info.ArgumentList.Add("-pdf");
				info.ArgumentList.Add(PdfFileName);
				info.UseShellExecute = false;
				using (Process fop = Process.Start(info))
				{
					fop.WaitForExit();
				}

				if (!File.Exists(PdfFileName))
				{
					return null;
				}

				byte[] pdf = File.ReadAllBytes(PdfFileName);
				sbyte[] retval = new sbyte[pdf.Length];
				Buffer.BlockCopy(pdf, 0, retval, 0, pdf.Length);
				return retval;
			}
			finally
			{
				File.Delete(FoFileName);
				File.Delete(PdfFileName);
			}
		}
	}
}
