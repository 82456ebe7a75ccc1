/*
 * Two-value size choice: Small is 0 and Large is 1.
 */
namespace App.Metadata;

internal enum ItemSize
{
    Small,
    Large
}
