/*
 * Numbering style character, '1' by default, and the current item number, which starts at 1 and
 * grows with each AddItem.
 */
namespace EvbeVex.HTML
{
	internal class HtmlList
	{
		public char list_type;
		public int list_counter;

		public HtmlList()
		{
			list_type = '1';
			list_counter = 1;
		}

		public HtmlList(char type)
		{
			list_type = type;
			list_counter = 1;
		}

		public void AddItem()
		{
			list_counter++;
		}
	}
}
