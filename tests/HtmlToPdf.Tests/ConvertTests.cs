/*
 * Runs each public entry point of HtmlToPdf (file, URL, stream and string) end to end, writing a
 * PDF into a fresh temporary folder and reading its words and image count back with PdfPig, then
 * checks the ArgumentException each one throws when it has nothing to convert. The URL test serves
 * pages from a local HttpListener on a background task. Notice gets the expected opening text by
 * parsing a tiny page with HtmlReader, so the string test compares against what the parser inserts
 * rather than a fixed literal. Parallel runs are off for the assembly, and these tests and
 * FoRuleTests both write the static HtmlToPdf.serial.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EvbeVex;
using EvbeVex.HTML;
using UglyToad.PdfPig;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HtmlToPdf.Tests
{
	public class ConvertTests
	{
		// A 1x1 red PNG.
		internal static readonly byte[] Png = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

		/// <summary>
		/// Each call gives a new empty folder under the system temp path; nothing here deletes it
		/// afterwards.
		/// </summary>
		internal static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Counts the images on every page into images, and joins every word on every page with
		/// single spaces, so a phrase the PDF splits into separate words, such as "Sales rose
		/// again.", can still be found as one string.
		/// </summary>
		static string PdfText(string pdf, out int images)
		{
			using (PdfDocument document = PdfDocument.Open(pdf))
			{
				images = document.GetPages().Sum(page => page.GetImages().Count());
				return string.Join(" ", document.GetPages().SelectMany(page => page.GetWords()).Select(word => word.Text));
			}
		}

		// The notice is the first text that the parser puts into a body.
		static string Notice()
		{
			// Resets the static serial before parsing, as Fo in FoRuleTests does; being static,
			// the value carries over to every later conversion in the same process.
			EvbeVex.HtmlToPdf.serial = "";
			HtmlCustomNode node = new HtmlReader().ReadHtmlString("<p>x</p>").root;
			// Follows the first child down from the root until it reaches a node that is not a
			// tag, and takes that node's name as the notice text.
			while (node is HtmlTagNode)
			{
				node = (HtmlCustomNode)((HtmlTagNode)node).Childs[0];
			}
			// Splitting on spaces and rejoining with one space collapses runs of spaces the same
			// way PdfText joins words, so StartsWith can compare the two.
			return string.Join(" ", node.name.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void ConvertFile_WritesTextAndPictureAndRejectsMissingFile()
		{
			string folder = NewFolder();
			File.WriteAllBytes(Path.Combine(folder, "pic.png"), Png);
			File.WriteAllText(Path.Combine(folder, "style.css"), "h1 { color: #ff0000; }");
			string html = Path.Combine(folder, "page.html");
			File.WriteAllText(html, "<html><head><link rel=\"stylesheet\" href=\"style.css\"></head>"
				+ "<body><h1>Quarterly report</h1><p>Sales <b>rose</b> again.</p><img src=\"pic.png\" width=\"20\" height=\"20\"></body></html>");
			string pdf = Path.Combine(folder, "page.pdf");

			new EvbeVex.HtmlToPdf().ConvertFile(html, pdf);

			int images;
			string text = PdfText(pdf, out images);
			Assert.Contains("Quarterly report", text);
			Assert.Contains("Sales rose again.", text);
			// Exactly one image, the img from pic.png; the stylesheet link adds none.
			Assert.Equal(1, images);

			// Only the fixed prefix of the message is checked, so the rest of it may vary.
			ArgumentException error = Assert.Throws<ArgumentException>(
				() => new EvbeVex.HtmlToPdf().ConvertFile(Path.Combine(folder, "none.html"), pdf));
			Assert.StartsWith("Can't open the file. ", error.Message);
		}

		[Fact]
		public void ConvertUrl_WritesServedPageAndRejectsNotFound()
		{
			// Port 0 lets the OS choose a free port; it is read and then released so the
			// HttpListener can bind to it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string address = "http://127.0.0.1:" + port + "/";

			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add(address);
				listener.Start();
				// GetContext throws once the listener is closed at the end of the using block, and
				// the catch turns that into the loop's exit.
				Task.Run(() =>
				{
					while (listener.IsListening)
					{
						HttpListenerContext context;
						try { context = listener.GetContext(); } catch { return; }
						if (context.Request.Url.AbsolutePath == "/page.html")
						{
							byte[] body = Encoding.UTF8.GetBytes("<html><body><h2>Served page</h2><ul><li>alpha</li><li>beta</li></ul></body></html>");
							context.Response.OutputStream.Write(body, 0, body.Length);
						}
						else
						{
							// Every other path gets a 404 with an empty body, which ConvertUrl
							// must reject with the message asserted below.
							context.Response.StatusCode = 404;
						}
						context.Response.Close();
					}
				});

				string pdf = Path.Combine(NewFolder(), "url.pdf");
				new EvbeVex.HtmlToPdf().ConvertUrl(address + "page.html", pdf);
				int images;
				string text = PdfText(pdf, out images);
				Assert.Contains("Served page", text);
				Assert.Contains("alpha", text);
				Assert.Contains("beta", text);

				ArgumentException error = Assert.Throws<ArgumentException>(
					() => new EvbeVex.HtmlToPdf().ConvertUrl(address + "missing.html", pdf));
				Assert.Equal("No data will be written. Please check the url address again.", error.Message);
			}
		}

		[Fact]
		public void ConvertStream_WritesTextAndRejectsEmptyStream()
		{
			string pdf = Path.Combine(NewFolder(), "stream.pdf");
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes("<h3>From a stream</h3><p>Second <i>line</i></p>")))
			{
				new EvbeVex.HtmlToPdf().ConvertStream(stream, pdf);
			}
			int images;
			string text = PdfText(pdf, out images);
			Assert.Contains("From a stream", text);
			Assert.Contains("Second line", text);

			ArgumentException error = Assert.Throws<ArgumentException>(
				() => new EvbeVex.HtmlToPdf().ConvertStream(new MemoryStream(), pdf));
			Assert.Equal("No data will be written. Stream has no data.", error.Message);
		}

		[Fact]
		public void ConvertString_StartsWithTrialNoticeAndRejectsEmptyString()
		{
			string pdf = Path.Combine(NewFolder(), "string.pdf");
			new EvbeVex.HtmlToPdf().ConvertString("<h1>Report</h1><p>Hello <u>there</u></p>", pdf);

			int images;
			string text = PdfText(pdf, out images);
			string notice = Notice();
			Assert.Contains("TRIAL", notice);
			// The PDF's text must begin with the notice, so the notice comes before the page's own
			// h1.
			Assert.StartsWith(notice, text);
			Assert.Contains("Report", text);
			Assert.Contains("Hello there", text);

			ArgumentException error = Assert.Throws<ArgumentException>(
				() => new EvbeVex.HtmlToPdf().ConvertString("", pdf));
			Assert.Equal("No data will be written. String is empty.", error.Message);
		}
	}
}
