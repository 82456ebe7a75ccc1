/*
 * Flag set whose only defined member is None, with value zero.
 */
using System;

namespace App.Metadata;

[Flags]
internal enum AccessFlags
{
    None
}
