/*
 * Wraps a boolean value. The text form is "True" or "False", and the string constructor accepts
 * either word in any letter case.
 */
using System;

namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XmpBool : IXmpObject
    {
        private bool m_value;

        public XmpBool(bool value)
        {
            m_value = value;
        }

        public XmpBool(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // bool.Parse throws FormatException for any other text. Read catches this and stops
            // its loop.
            m_value = bool.Parse(value.Trim());
        }

        public override string ToString()
        {
            return (string)GetValue();
        }

        public object GetValue()
        {
            return m_value ? "True" : "False";
        }
    }
}
