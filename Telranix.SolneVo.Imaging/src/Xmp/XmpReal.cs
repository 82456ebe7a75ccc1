using System;
using System.Globalization;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Wraps a double. Both parsing and output use the invariant culture, so a value such as "1.5"
    /// round-trips on any machine culture.
    /// </summary>
    public class XmpReal : IXmpObject
    {
        private double m_value;

        public XmpReal(double value)
        {
            m_value = value;
        }

        public XmpReal(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // If TryParse fails, m_value is set to 0, so unparseable text reads as 0 without
            // throwing.
            double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out m_value);
        }

        public override string ToString()
        {
            return (string)GetValue();
        }

        public object GetValue()
        {
            return m_value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
