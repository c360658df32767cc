/*
 * Declares three values, in order: selector, property name and property value.
 */
namespace EvbeVex.HTML
{
    internal enum ReadNow
    {
        selector,
        property_name,
        property_value
    }
}
