/*
 * Two native-sized integers held side by side as one value.
 */
namespace App.Metadata;

internal struct HandlePair
{
    public nint First;

    public nint Second;
}
