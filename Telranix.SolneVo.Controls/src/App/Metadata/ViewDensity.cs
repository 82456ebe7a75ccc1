/*
 * Two-state density: Compact is 0 and Expanded is 1.
 */
namespace App.Metadata;

internal enum ViewDensity
{
    Compact,
    Expanded
}
