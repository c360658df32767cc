using System.IO;
using EvbeVex;

// Converts one HTML file to PDF: dotnet run --project example -- page.html page.pdf
class Program
{
	static void Main(string[] args)
	{
		new HtmlToPdf().ConvertFile(Path.GetFullPath(args[0]), args[1]);
	}
}
