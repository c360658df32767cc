/*
 * Static helpers that turn a positive integer into lowercase Roman numerals or into a letter
 * sequence like spreadsheet columns, and convert lengths between millimetres and points at 72 per
 * inch.
 */
using System;

namespace EvbeVex
{

	internal class Converter
	{
		public Converter()
		{
		}

		/// <summary>
		/// Greedy: it appends the largest symbol not above what remains, so 14 takes "x" and then
		/// "iv". Zero or less gives "".
		/// </summary>
		public static string ToRome(int n)
		{
			string Rome = "";
			string[] RomeChar  = {
									 "i", "iv", "v", "ix",
									 "x", "xl", "l", "xc", 
									 "c", "cd", "d", "cm", "m" 
								 };
			// convert values to ROME char
			int[] RomeValues = { 1, 4, 5, 9, 10, 40, 50, 90, 100, 400, 500, 900, 1000 };
			int RomeCounter = RomeValues.Length - 1;
			while (n > 0)
			{
				while (RomeValues[RomeCounter] > n)
				{
					RomeCounter--;
				}
				Rome = Rome + RomeChar[RomeCounter];
				n = n - RomeValues[RomeCounter];
			}
			return Rome;
		}


		public static string ToABC(int n)
		{
			if (n <= 0)
			{
				return "";
			}
			string result = "";
			string[] LetterValues = { "a", "b", "c", "d", "e", "f", "g", "h", 
										 "i", "j", "k", "l", "m", "n", "o", "p", 
										 "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };
			while (n > 26)
			{
				int k = n / 26;
				n = n % 26;
				// A remainder of 0 borrows one group so that the last letter is "z": 52 gives k 1
				// and "az", while 27 gives "aa".
				if (n == 0)
				{
					n = 26;
					k--;
				}
				result = result + ToABC(k);
			}
			return result + LetterValues[n - 1];
		}

		public static double px2mm(double px)
		{
			return (px * 2.54 * 10 / 72);
		}


		public static double mm2px(double mm)
		{
			return (mm * 72 / 25.4);
		}
	}
}
