/*
 * Represents one animation key: a time, a value, a shape and five parameters whose meaning depends
 * on the shape. The same array slots are read under two sets of names, so spline keys and Bezier
 * keys store their data in overlapping places. Keys are ordered by time alone but compared for
 * equality on every field.
 */
using System;
using System.Globalization;

namespace System.Windows.Media
{
    public class EnvelopeKey : IEquatable<EnvelopeKey>, IComparable<EnvelopeKey>
    {
        private double time;
        private double value;
        private EnvelopeShape shape;
        /// <summary>
        /// Holds five slots unless a caller supplies its own array. Slot map: Tension or
        /// IncomingTime at 0, Continuity or IncomingValue at 1, Bias or OutgoingTime at 2,
        /// IncomingTangent or OutgoingValue at 3, and OutgoingTangent at 4.
        /// </summary>
        private double[] parameters;

        public double Time
        {
            get => this.time;
            set => this.time = value;
        }

        public double Value
        {
            get => this.value;
            set => this.value = value;
        }

        public EnvelopeShape Shape
        {
            get => this.shape;
            set => this.shape = value;
        }

        public double Tension
        {
            get => this.parameters[0];
            set => this.parameters[0] = value;
        }

        public double Continuity
        {
            get => this.parameters[1];
            set => this.parameters[1] = value;
        }

        public double Bias
        {
            get => this.parameters[2];
            set => this.parameters[2] = value;
        }

        public double IncomingTangent
        {
            get => this.parameters[3];
            set => this.parameters[3] = value;
        }

        public double OutgoingTangent
        {
            get => this.parameters[4];
            set => this.parameters[4] = value;
        }

        /// <summary>
        /// The Bezier names reuse slots 0 to 3, so setting IncomingTime overwrites Tension and
        /// setting OutgoingValue overwrites IncomingTangent.
        /// </summary>
        public double IncomingTime
        {
            get => this.parameters[0];
            set => this.parameters[0] = value;
        }

        public double IncomingValue
        {
            get => this.parameters[1];
            set => this.parameters[1] = value;
        }

        public double OutgoingTime
        {
            get => this.parameters[2];
            set => this.parameters[2] = value;
        }

        public double OutgoingValue
        {
            get => this.parameters[3];
            set => this.parameters[3] = value;
        }

        public double[] Parameters => this.parameters;

        public EnvelopeKey()
        {
            this.parameters = new double[5];
        }

        public EnvelopeKey(double value, double time)
        {
            this.parameters = new double[5];
            this.time = time;
            this.value = value;
        }

        public EnvelopeKey(double value, double time, EnvelopeShape shape)
        {
            this.parameters = new double[5];
            this.time = time;
            this.value = value;
            this.shape = shape;
        }

        /// <summary>
        /// The supplied array replaces the freshly allocated one and is stored as is, so the key
        /// and the caller share it; its length is not checked, while the accessors read up to index
        /// 4.
        /// </summary>
        public EnvelopeKey(double value, double time, EnvelopeShape shape, double[] parameters)
        {
            this.parameters = new double[5];
            this.time = time;
            this.value = value;
            this.shape = shape;
            this.parameters = parameters;
        }

        /// <summary>
        /// Compares the five parameter slots element by element rather than by array reference, so
        /// two keys with separate but equal arrays are equal.
        /// </summary>
        public bool Equals(EnvelopeKey other) => other != null && other.time == this.time && other.value == this.value && other.shape == this.shape && other.parameters[0] == this.parameters[0] && other.parameters[1] == this.parameters[1] && other.parameters[2] == this.parameters[2] && other.parameters[3] == this.parameters[3] && other.parameters[4] == this.parameters[4];

        /// <summary>
        /// Orders by time only; keys with equal times compare as 0 whatever their values or shapes.
        /// </summary>
        public int CompareTo(EnvelopeKey other)
        {
            if (this.time == other.time)
                return 0;
            return this.time >= other.time ? 1 : -1;
        }

        public override string ToString() => this.ConvertToString(null, null);

        /// <summary>
        /// Joins time, value and shape with the separator from TokenizerHelper2, formatting each
        /// with the given format and provider.
        /// </summary>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            char nListSeparator = TokenizerHelper2.GetNumericListSeparator(provider);
            return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}", nListSeparator, this.time, this.value, this.shape);
        }

        /// <summary>
        /// Uses a comma unless the culture's decimal separator starts with one, in which case it
        /// uses a semicolon; for example, a provider whose decimal separator is "," yields ';', so
        /// list items stay distinguishable from decimals.
        /// </summary>
        internal static char GetNumericListSeparator(IFormatProvider provider)
        {
            char ch = ',';
            NumberFormatInfo instance = NumberFormatInfo.GetInstance(provider);
            if (instance.NumberDecimalSeparator.Length > 0 && ch == instance.NumberDecimalSeparator[0])
                ch = ';';
            return ch;
        }
    }
}
