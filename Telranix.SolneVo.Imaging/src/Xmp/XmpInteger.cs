/*
 * Wraps an int written as plain decimal text in the current culture.
 */
using System;

namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XmpInteger : IXmpObject
    {
        private int m_value;

        public XmpInteger(int value)
        {
            m_value = value;
        }

        public XmpInteger(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // If TryParse fails, m_value is set to 0, so non-numeric or out-of-range text quietly
            // reads as 0.
            int.TryParse(value.Trim(), out m_value);
        }

        public override string ToString()
        {
            return (string)GetValue();
        }

        public object GetValue()
        {
            return m_value.ToString();
        }
    }
}
