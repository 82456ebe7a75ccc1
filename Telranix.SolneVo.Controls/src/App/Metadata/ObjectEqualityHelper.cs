/*
 * Compares two objects with object.Equals, and returns false instead of throwing when an Equals
 * override throws InvalidCastException.
 */
using System;

namespace App.Metadata
{
    internal class ObjectEqualityHelper
    {
        internal static bool EqualsEx(object o1, object o2)
        {
            bool result;
            try
            {
                result = object.Equals(o1, o2);
            }
            catch (InvalidCastException)
            {
                result = false;
            }
            return result;
        }
    }
}
