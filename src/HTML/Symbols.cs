using System;
using System.Net;

namespace EvbeVex.HTML
{
	internal class Symbols
	{
		/// <summary>
		/// Gives the Unicode code of a character reference, the text between '&amp;' and ';':
		/// a name such as "amp" or a number such as "#65" or "#x41". A name that is not known
		/// gives the code of '?'.
		/// </summary>
		public static int SymbolToInt(string sym)
		{
			string reference = "&" + sym + ";";
			string decoded = WebUtility.HtmlDecode(reference);
			if (decoded == reference)
			{
				return '?';
			}
			return Char.ConvertToUtf32(decoded, 0);
		}
	}
}
