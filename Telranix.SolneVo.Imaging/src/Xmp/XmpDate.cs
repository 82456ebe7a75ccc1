/*
 * Wraps a DateTime. It parses loosely from text and always writes it back in the sortable "s"
 * format.
 */
using System;

namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XmpDate : IXmpObject
    {
        private DateTime m_value;

        public XmpDate(DateTime date)
        {
            this.m_value = date;
        }

        public XmpDate(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            try
            {
                value = value.Trim();
                // Standard parsing is tried first. Text it rejects, such as colon-separated date
                // parts, falls through to the token split below.
                this.m_value = DateTime.Parse(value);
            }
            catch (Exception)
            {
                 try
                {
                    // Splitting on both spaces and colons turns a "year:month:day
                    // hour:minute:second" value into six numeric tokens, passed in that order to
                    // the DateTime constructor. Any seventh or later token is ignored.
                    string[] tokens = value.Split(new char[] { ' ', ':' });
                    if (tokens.Length >= 6)
                    {
                        this.m_value = new DateTime(int.Parse(tokens[0]), int.Parse(tokens[1]), int.Parse(tokens[2]),
                                                    int.Parse(tokens[3]), int.Parse(tokens[4]), int.Parse(tokens[5]));
                    }
                    else
                    {
                        // Too few tokens, or a failure below, leaves DateTime's default value
                        // instead of throwing.
                        m_value = new DateTime();
                    }
                }
                 catch (Exception)
                {
                    m_value = new DateTime();
                }                
            }
        }

        public override string ToString()
        {
            return (string)GetValue();
        }

        public object GetValue()
        {
            // The "s" format has no time zone or fractional seconds, so those parts of a parsed
            // value are not written out.
            return m_value.ToString("s");
        }
    }
}
