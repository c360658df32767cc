/*
 * Declares three values, in order: tag name, attribute name and attribute value.
 */
namespace EvbeVex.HTML
{
    internal enum eRead
    {
        tagname,
        attributename,
        attributevalue
    }
}
