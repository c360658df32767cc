/*
 * Declares four HTML tree scan values: child, next, parent and stop.
 */
namespace EvbeVex.HTML
{
	internal enum eHtmlTreeScanDirection
	{
		MoveToChild,
		MoveToNext,
		MoveToParent,
		Stop
	}
}
