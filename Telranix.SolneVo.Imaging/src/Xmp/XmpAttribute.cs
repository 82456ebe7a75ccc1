/*
 * Marks schema properties whose XMP property id differs from the C# name. Read uses PropertyId to
 * match an incoming id, and Save and SavePng use it as the output name. The constructor defaults
 * Category to Inherit.
 */
using System;

namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XmpAttribute : Attribute
    {
        private string m_namespace;
        private XmpCategory m_category;
        private string m_propertyId;

        public XmpAttribute()
        {
            this.Category = XmpCategory.Inherit;
        }
        public string Namespace
        {
            get { return m_namespace;}
            set { m_namespace = value; }
        }

        public XmpCategory Category
        {
            get { return m_category; }
            set { m_category = value; }
        }

        public string PropertyId
        {
            get { return m_propertyId; }
            set { m_propertyId = value; }
        }
    }
}
