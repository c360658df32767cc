/*
 * Declares four FO tree scan values: child, next, parent and stop.
 */
namespace EvbeVex.FO
{
    internal enum eFoTreeScanDirection
    {
        MoveToChild,
        MoveToNext,
        MoveToParent,
        Stop
    }
}
