/*
 * Enumeration whose only member, None, is zero; it has no Flags attribute.
 */
namespace App.Metadata;

internal enum DisplayFlags
{
    None
}
