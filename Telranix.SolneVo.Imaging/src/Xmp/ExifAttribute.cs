/*
 * Defines an attribute that holds one string identifier, set by name where it is applied.
 */
using System;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// With no AttributeUsage declared, it can go on any target, once per element.
    /// </summary>
    public class ExifAttribute : Attribute
    {
        private string propertyId;

        public string PropertyId
        {
            get
            {
                return propertyId;
            }
            set
            {
                propertyId = value;
            }
        }
    }
}
