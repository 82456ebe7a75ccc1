/*
 * Marker attribute that can be applied only to classes; it has no members and carries no data.
 */
using System;

namespace Telranix.SolneVo.DesignSurface.Tools;

[AttributeUsage(AttributeTargets.Class)]
public sealed class KeyPressHandlingAttribute : Attribute
{
}
