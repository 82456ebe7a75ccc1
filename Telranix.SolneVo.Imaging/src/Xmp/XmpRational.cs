/*
 * Wraps a Rational. Its packed-integer constructors take the numerator from the low 32 bits and
 * the denominator from the high 32 bits.
 */
using System;

namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XmpRational : IXmpObject
    {
        private Rational m_value;

        public XmpRational(Rational value)
        {
            m_value = value;
        }

        public XmpRational(ulong value)
        {
            // For example, 0x0000000300000001 gives numerator 1 and denominator 3. A zero
            // denominator becomes 1, and halves above int.MaxValue turn negative in the int cast.
            int firstWord = (int)(value >> 32);
            int secondWord = (int)(value & uint.MaxValue);
            m_value = new Rational(secondWord, firstWord == 0 ? 1 : firstWord);
        }

		public XmpRational(long value)
        {
            // Uses the same layout as the ulong constructor. A negative long also makes the
            // denominator negative.
            int den = (int)(value >> 32);
            int numerator = (int)(value & uint.MaxValue);
            m_value = new Rational(numerator, den == 0 ? 1 : den);
        }

        public XmpRational(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            m_value = Rational.Parse(value.Trim());
        }

        public XmpRational(int num, int den)
        {
            this.m_value = new Rational(num, den);
        }

        public override string ToString()
        {
            return (string)GetValue();
        }

        public Rational Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public object GetValue()
        {
            return m_value.ToString();
        }
    }
}
