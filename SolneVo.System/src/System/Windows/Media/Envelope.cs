/*
 * Evaluates a piecewise curve stored as a time-sorted list of EnvelopeKey objects, plus optional
 * child envelopes that are evaluated at the same time. AddKeyFrame keeps the list ordered by Time,
 * so the binary search in TryGetKeyframe and the linear scans elsewhere can rely on that order.
 * Eval first lets ApplyPreBehavior and ApplyPostBehavior handle times before the first key or
 * after the last key. They either produce a value directly or remap time and set an offset.
 * Interpolate then finds the segment and blends it by the shape of the segment's end key, using
 * tangents from Outgoing and Incoming.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Windows.Media
{
    public class Envelope : ICloneable
    {
        /// <summary>
        /// Sorted by ascending Time with no two keys at nearly the same time; every lookup and
        /// segment search depends on that order, which AddKeyFrame maintains.
        /// </summary>
        private List<EnvelopeKey> keyFrames;
        /// <summary>
        /// Eval appends each child's results after this envelope's own value, so the returned list
        /// flattens the tree depth first.
        /// </summary>
        private List<Envelope> envelopes;
        /// <summary>
        /// The pre behavior governs times before the first key and the post behavior governs times
        /// after the last key; both default to Constant, which holds the nearest end value.
        /// </summary>
        private EnvelopeBehavior preBehavior;
        private EnvelopeBehavior postBehavior;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<EnvelopeKey> KeyFrames => this.keyFrames;

        public List<Envelope> Envelopes => this.envelopes;

        [DefaultValue(EnvelopeBehavior.Constant)]
        public EnvelopeBehavior PreBehavior
        {
            get => this.preBehavior;
            set => this.preBehavior = value;
        }

        [DefaultValue(EnvelopeBehavior.Constant)]
        public EnvelopeBehavior PostBehavior
        {
            get => this.postBehavior;
            set => this.postBehavior = value;
        }

        /// <summary>
        /// Throws on an empty list, while StartTime, EndTime, StartValue and EndValue check the
        /// count themselves and fall back to 0.0.
        /// </summary>
        public EnvelopeKey FirstKeyFrame
        {
            get
            {
                if (this.keyFrames.Count == 0)
                    throw new KeyNotFoundException("There is no keyframe in this envelope.");
                return this.keyFrames[0];
            }
        }

        public EnvelopeKey LastKeyFrame
        {
            get
            {
                if (this.keyFrames.Count == 0)
                    throw new KeyNotFoundException("There is no keyframe in this envelope.");
                return this.keyFrames[this.keyFrames.Count - 1];
            }
        }

        public double StartTime => this.keyFrames.Count > 0 ? this.FirstKeyFrame.Time : 0.0;

        public double EndTime => this.keyFrames.Count > 0 ? this.LastKeyFrame.Time : 0.0;

        public double StartValue => this.keyFrames.Count > 0 ? this.FirstKeyFrame.Value : 0.0;

        public double EndValue => this.keyFrames.Count > 0 ? this.LastKeyFrame.Value : 0.0;

        public Envelope()
        {
            this.keyFrames = new List<EnvelopeKey>();
            this.envelopes = new List<Envelope>();
            this.preBehavior = EnvelopeBehavior.Constant;
            this.postBehavior = EnvelopeBehavior.Constant;
        }

        /// <summary>
        /// Binary search over the sorted keys that matches a key whose Time is within a fixed
        /// 0.0001 of the request, rather than using DoubleExtensions.IsClose as the other lookups
        /// do. Example: with keys at 0, 1 and 2, time 1.00005 hits the middle key at once, while
        /// time 1.5 ends with low above high and returns false with keyf null.
        /// </summary>
        public bool TryGetKeyframe(double time, out EnvelopeKey keyf)
        {
            int low = 0;
            int high = this.KeyFrames.Count - 1;
            while (high >= low)
            {
                int middle = (low + high) / 2;
                if (Math.Abs(time - this.KeyFrames[middle].Time) < 0.0001)
                {
                    keyf = this.KeyFrames[middle];
                    return true;
                }
                if (time < this.KeyFrames[middle].Time)
                    high = middle - 1;
                else
                    low = middle + 1;
            }
            keyf = null;
            return false;
        }

        public void AddKeyFrame(EnvelopeKey keyFrame) => this.AddKeyFrame(keyFrame, false);

        /// <summary>
        /// Scans to the first key that is not earlier than time and removes it only when its time
        /// is close; a time with no matching key leaves the list unchanged.
        /// </summary>
        public void RemoveAt(double time)
        {
            int index;
            for (index = 0; index < this.keyFrames.Count && DoubleExtensions.LessThan(this.keyFrames[index].Time, time); ++index)
            {
            }
            if (index >= this.keyFrames.Count || !DoubleExtensions.IsClose(this.keyFrames[index].Time, time))
                return;
            this.keyFrames.RemoveAt(index);
        }

        /// <summary>
        /// Uses the same scan as RemoveAt and reports a match without changing the list.
        /// </summary>
        public bool HasKeyAt(double time)
        {
            int index;
            for (index = 0; index < this.keyFrames.Count && DoubleExtensions.LessThan(this.keyFrames[index].Time, time); ++index)
            {
            }
            return index < this.keyFrames.Count && DoubleExtensions.IsClose(this.keyFrames[index].Time, time);
        }

        /// <summary>
        /// Finds the first index whose Time is not less than the new key's. It then appends at the
        /// end, replaces a key at nearly the same time, or inserts before the later key, which
        /// keeps the list sorted and free of duplicate times. Example: with keys at 0 and 2, adding
        /// a key at 1 stops at index 1 and inserts there.
        /// </summary>
        public void AddKeyFrame(EnvelopeKey keyFrame, bool timeValueOnly)
        {
            int index;
            for (index = 0; index < this.keyFrames.Count && DoubleExtensions.LessThan(this.keyFrames[index].Time, keyFrame.Time); ++index)
            {
            }
            if (index == this.keyFrames.Count)
                this.keyFrames.Add(keyFrame);
            else if (DoubleExtensions.IsClose(this.keyFrames[index].Time, keyFrame.Time))
            {
                // With timeValueOnly the existing key object stays in the list and only takes the
                // new Time and Value, so its shape and tangent parameters survive; otherwise the
                // passed object replaces it entirely.
                if (timeValueOnly)
                {
                    this.keyFrames[index].Time = keyFrame.Time;
                    this.keyFrames[index].Value = keyFrame.Value;
                }
                else
                    this.keyFrames[index] = keyFrame;
            }
            else
                this.keyFrames.Insert(index, keyFrame);
        }

        /// <summary>
        /// Goes through the time-and-value path, so when a key already exists at that time, the
        /// stored key keeps its shape and the returned object is not the one in the list.
        /// </summary>
        public EnvelopeKey AddKeyFrame(double value, double time)
        {
            EnvelopeKey keyFrame = new EnvelopeKey();
            keyFrame.Time = time;
            keyFrame.Value = value;
            this.AddKeyFrame(keyFrame, true);
            return keyFrame;
        }

        /// <summary>
        /// Evaluates one segment as a cubic Bezier in both time and value. The first handle comes
        /// from the start key's OutgoingTime and OutgoingValue when the start key is Bezier;
        /// otherwise it sits one third along in time, with a value taken from Outgoing. The second
        /// handle always comes from the end key's IncomingTime and IncomingValue.
        /// </summary>
        private double EvaluateBezier(int key0, int key1, double evalTime)
        {
            if (this.keyFrames.Count <= key0 || this.keyFrames.Count <= key1)
                throw new Exception("Ther is no keyframe at " + key0.ToString() + " or " + key1.ToString() + ".");
            EnvelopeKey start = this.keyFrames[key0];
            EnvelopeKey end = this.keyFrames[key1];
            double t1 = 0.0;
            double t2 = 1.0;
            double controlTime;
            if (start.Shape == EnvelopeShape.Bezier)
                controlTime = start.Time + start.OutgoingTime;
            else
                controlTime = start.Time + (end.Time - start.Time) / 3.0;
            // MathHelper.Bezier2Time receives the four control times and the evaluation time, with
            // t1 and t2 starting at 0 and 1 and passed by reference; its result is the curve
            // parameter that MathHelper.Bezier then applies to the four control values.
            double u = MathHelper.Bezier2Time(start.Time, controlTime, end.Time + end.IncomingTime, end.Time, evalTime, ref t1, ref t2);
            double controlValue;
            if (start.Shape == EnvelopeShape.Bezier)
                controlValue = start.Value + start.OutgoingValue;
            else
                controlValue = start.Value + this.Outgoing(key0, key1) / 3.0;
            return MathHelper.Bezier(start.Value, controlValue, end.IncomingValue + end.Value, end.Value, u);
        }

        /// <summary>
        /// Returns the tangent leaving key0 toward key1, as a rise over the whole segment, chosen
        /// by key0's shape. For keys after the first, the result is scaled by this segment's
        /// duration divided by the span from the previous key to key1, so unequal key spacing does
        /// not distort the slope.
        /// </summary>
        public double Outgoing(int key0, int key1)
        {
            if (this.keyFrames.Count <= key0 || this.keyFrames.Count <= key1)
                throw new Exception("Ther is no keyframe at " + key0.ToString() + " or " + key1.ToString() + ".");
            EnvelopeKey current = this.keyFrames[key0];
            EnvelopeKey next = this.keyFrames[key1];
            double tangent = 0.0;
            switch (current.Shape)
            {
                case EnvelopeShape.Linear:
                {
                    double delta = next.Value - current.Value;
                    // Example with keys (time 0, value 0), (1, 2) and (3, 6) and key0 = 1: delta
                    // is 4, the ratio is 2/3 and the summed rise is 2 + 4 = 6, giving a tangent of
                    // 4. The first key has no predecessor and uses the plain delta.
                    if (key0 == 0)
                    {
                        tangent = delta;
                        break;
                    }
                    tangent = (next.Time - current.Time) / (next.Time - this.keyFrames[key0 - 1].Time) * (current.Value - this.keyFrames[key0 - 1].Value + delta);
                    break;
                }
                case EnvelopeShape.HermiteSpline:
                case EnvelopeShape.BezierSpline:
                    tangent = current.OutgoingTangent;
                    if (key0 == 0)
                        break;
                    tangent *= (next.Time - current.Time) / (next.Time - this.keyFrames[key0 - 1].Time);
                    break;
                case EnvelopeShape.Bezier:
                    // Converts the handle slope OutgoingValue / OutgoingTime into a rise over the
                    // whole segment; for example, value 2, time 0.5 and a segment of 4 give 16. A
                    // handle time under 1E-05 multiplies by 100000 instead of dividing by a
                    // near-zero number.
                    tangent = current.OutgoingValue * (next.Time - current.Time);
                    if (Math.Abs(current.OutgoingTime) > 1E-05)
                    {
                        tangent /= current.OutgoingTime;
                        break;
                    }
                    tangent *= 100000.0;
                    break;
                case EnvelopeShape.Stepped:
                    tangent = 0.0;
                    break;
                case EnvelopeShape.TCBSpline:
                {
                    double delta = next.Value - current.Value;
                    // Tension, continuity and bias weight the previous and next deltas separately;
                    // with all three at zero both factors are 1 and the result matches the Linear
                    // case.
                    double incomingFactor = (1.0 - current.Tension) * (1.0 + current.Continuity) * (1.0 + current.Bias);
                    double outgoingFactor = (1.0 - current.Tension) * (1.0 - current.Continuity) * (1.0 - current.Bias);
                    if (key0 == 0)
                    {
                        tangent = outgoingFactor * delta;
                        break;
                    }
                    tangent = (next.Time - current.Time) / (next.Time - this.keyFrames[key0 - 1].Time) * (incomingFactor * (current.Value - this.keyFrames[key0 - 1].Value) + outgoingFactor * delta);
                    break;
                }
            }
            return tangent;
        }

        /// <summary>
        /// Mirror of Outgoing for the tangent arriving at key1 from key0, chosen by key1's shape.
        /// It looks ahead to key1 + 1 instead of back, and the last key uses its plain delta
        /// because it has no successor.
        /// </summary>
        public double Incoming(int key0, int key1)
        {
            if (this.keyFrames.Count <= key0 || this.keyFrames.Count <= key1)
                throw new Exception("Ther is no keyframe at " + key0.ToString() + " or " + key1.ToString() + ".");
            EnvelopeKey previous = this.keyFrames[key0];
            EnvelopeKey current = this.keyFrames[key1];
            double tangent = 0.0;
            switch (current.Shape)
            {
                case EnvelopeShape.Linear:
                {
                    double delta = current.Value - previous.Value;
                    if (key1 == this.keyFrames.Count - 1)
                    {
                        tangent = delta;
                        break;
                    }
                    tangent = (current.Time - previous.Time) / (this.keyFrames[key1 + 1].Time - previous.Time) * (this.keyFrames[key1 + 1].Value - current.Value + delta);
                    break;
                }
                case EnvelopeShape.HermiteSpline:
                case EnvelopeShape.BezierSpline:
                    tangent = current.IncomingTangent;
                    if (key1 == this.keyFrames.Count - 1)
                        break;
                    tangent *= (current.Time - previous.Time) / (this.keyFrames[key1 + 1].Time - previous.Time);
                    break;
                case EnvelopeShape.Bezier:
                    // Same scaling as the outgoing Bezier handle, using the end key's IncomingTime
                    // and IncomingValue.
                    tangent = current.IncomingValue * (current.Time - previous.Time);
                    if (Math.Abs(current.IncomingTime) > 1E-05)
                    {
                        tangent /= current.IncomingTime;
                        break;
                    }
                    tangent *= 100000.0;
                    break;
                case EnvelopeShape.Stepped:
                    tangent = 0.0;
                    break;
                case EnvelopeShape.TCBSpline:
                {
                    double delta = current.Value - previous.Value;
                    double incomingFactor = (1.0 - current.Tension) * (1.0 + current.Continuity) * (1.0 + current.Bias);
                    double outgoingFactor = (1.0 - current.Tension) * (1.0 - current.Continuity) * (1.0 - current.Bias);
                    if (key1 == this.keyFrames.Count - 1)
                    {
                        tangent = incomingFactor * delta;
                        break;
                    }
                    tangent = (current.Time - previous.Time) / (this.keyFrames[key1 + 1].Time - previous.Time) * (outgoingFactor * (this.keyFrames[key1 + 1].Value - current.Value) + incomingFactor * delta);
                    break;
                }
            }
            return tangent;
        }

        /// <summary>
        /// Handles times before the first key. Reset leaves res at 0 and Constant adds StartValue;
        /// in both cases time stays outside the key range, so Interpolate then adds nothing.
        /// Repeat, Oscillate and OffsetRepeat replace time with a value from MathHelper.Range over
        /// the key span so that Interpolate evaluates it. Linear extrapolates directly.
        /// </summary>
        private void ApplyPreBehavior(ref double res, ref double time, ref double offset)
        {
            if (time >= this.StartTime)
                return;
            int cycles;
            switch (this.PreBehavior)
            {
                case EnvelopeBehavior.Reset:
                    break;
                case EnvelopeBehavior.Constant:
                    res += this.StartValue;
                    break;
                case EnvelopeBehavior.Repeat:
                    time = MathHelper.Range(time, this.StartTime, this.EndTime);
                    break;
                case EnvelopeBehavior.Oscillate:
                    time = MathHelper.Range(time, this.StartTime, this.EndTime, out cycles);
                    // On odd cycle counts the time is mirrored across the span; for a span from 0
                    // to 10, a mapped time of 3 becomes 7.
                    if (cycles % 2 == 0)
                        break;
                    time = this.EndTime - (time - this.StartTime);
                    break;
                case EnvelopeBehavior.OffsetRepeat:
                    time = MathHelper.Range(time, this.StartTime, this.EndTime, out cycles);
                    // Each cycle shifts the curve by the total rise of one pass; with StartValue
                    // 2, EndValue 5 and 2 cycles the offset is 6, which Interpolate adds to its
                    // result.
                    offset = cycles * (this.EndValue - this.StartValue);
                    break;
                case EnvelopeBehavior.Linear:
                    // Extends the first segment's tangent as a straight line. With keys (time 0,
                    // value 0) and (2, 4) and a Linear first key, Outgoing gives 4 and the slope
                    // is 2, so time -1 yields -2.
                    double slope = this.Outgoing(0, 1) / (this.keyFrames[1].Time - this.StartTime);
                    res += slope * (time - this.StartTime) + this.StartValue;
                    break;
            }
        }

        /// <summary>
        /// Makes the same choices as ApplyPreBehavior for times after the last key, using EndValue
        /// and the tangent arriving at the last key. It runs after the pre step, which either
        /// leaves time below the start or moves it inside the span, so it only acts on times that
        /// are still past the end.
        /// </summary>
        private void ApplyPostBehavior(ref double res, ref double time, ref double offset)
        {
            if (time <= this.EndTime)
                return;
            int cycles;
            switch (this.PostBehavior)
            {
                case EnvelopeBehavior.Reset:
                    break;
                case EnvelopeBehavior.Constant:
                    res += this.EndValue;
                    break;
                case EnvelopeBehavior.Repeat:
                    time = MathHelper.Range(time, this.StartTime, this.EndTime);
                    break;
                case EnvelopeBehavior.Oscillate:
                    time = MathHelper.Range(time, this.StartTime, this.EndTime, out cycles);
                    if (cycles % 2 == 0)
                        break;
                    time = this.EndTime - (time - this.StartTime);
                    break;
                case EnvelopeBehavior.OffsetRepeat:
                    time = MathHelper.Range(time, this.StartTime, this.EndTime, out cycles);
                    offset = cycles * (this.EndValue - this.StartValue);
                    break;
                case EnvelopeBehavior.Linear:
                    // The slope is the tangent arriving at the last key divided by the last
                    // segment's duration, extended from EndValue.
                    double slope = this.Incoming(this.keyFrames.Count - 2, this.keyFrames.Count - 1) / (this.EndTime - this.keyFrames[this.keyFrames.Count - 2].Time);
                    res += slope * (time - this.EndTime) + this.EndValue;
                    break;
            }
        }

        /// <summary>
        /// Returns without touching res when t is outside the key span, which lets the
        /// extrapolating behaviors keep their value. Otherwise it finds the segment containing t
        /// and blends it according to the end key's shape; an exact hit on either key returns that
        /// key's value plus offset.
        /// </summary>
        private void Interpolate(ref double res, double t, double offset)
        {
            if (t < this.StartTime || t > this.EndTime)
                return;
            int index0;
            // Stops at the first index0 where t is no longer past the next key, so index0 and
            // index0 + 1 bracket t.
            for (index0 = 0; index0 < this.keyFrames.Count && t > this.keyFrames[index0 + 1].Time; ++index0)
            {
            }
            int index1 = index0 + 1;
            if (this.keyFrames.Count <= index0 || this.keyFrames.Count <= index1)
                throw new Exception("There is no keyframe at " + index0.ToString() + " or " + index1.ToString() + ".");
            EnvelopeKey start = this.keyFrames[index0];
            EnvelopeKey end = this.keyFrames[index1];
            if (t == start.Time)
            {
                res = start.Value + offset;
            }
            else
            {
                if (t == end.Time)
                {
                    res = end.Value + offset;
                    return;
                }
                // Whenever this switch is reached res is still 0, because the behaviors only
                // change res in cases that leave t outside the span; the Bezier path assigns res
                // and the other shapes add to it.
                switch (end.Shape)
                {
                    case EnvelopeShape.Bezier:
                        res = this.EvaluateBezier(index0, index1, t) + offset;
                        break;
                    case EnvelopeShape.Linear:
                        double t1 = (t - start.Time) / (end.Time - start.Time);
                        res += MathHelper.Lerp(start.Value, end.Value, t1) + offset;
                        break;
                    case EnvelopeShape.Stepped:
                        // Stepped holds the start key's value for the whole segment.
                        res += start.Value + offset;
                        break;
                    case EnvelopeShape.TCBSpline:
                    case EnvelopeShape.HermiteSpline:
                    case EnvelopeShape.BezierSpline:
                        double incoming = this.Incoming(index0, index1);
                        double outgoing = this.Outgoing(index0, index1);
                        double scalar = (t - start.Time) / (end.Time - start.Time);
                        double h1;
                        double h2;
                        double h3;
                        double h4;
                        // Hermite basis weights for the normalized position in the segment: h1 and
                        // h2 weight the two key values, and h3 and h4 weight the outgoing and
                        // incoming tangents, which are already scaled to the full segment.
                        MathHelper.Hermite(scalar, out h1, out h2, out h3, out h4);
                        res += h1 * start.Value + h2 * end.Value + h3 * outgoing + h4 * incoming + offset;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns this envelope's value followed by the values of every child envelope, depth
        /// first. With no keys the envelope's own value is NaN, and a single key gives its value at
        /// any time. Children receive time after this envelope's pre and post behavior may have
        /// remapped it.
        /// </summary>
        public List<double> Eval(double time)
        {
            List<double> values = new List<double>();
            double res = double.NaN;
            if (this.keyFrames.Count > 0)
            {
                res = 0.0;
                double offset = 0.0;
                if (this.keyFrames.Count == 1)
                {
                    res += this.keyFrames[0].Value;
                }
                else
                {
                    if (this.keyFrames.Count > 1)
                    {
                        this.ApplyPreBehavior(ref res, ref time, ref offset);
                        this.ApplyPostBehavior(ref res, ref time, ref offset);
                        this.Interpolate(ref res, time, offset);
                    }
                }
            }
            values.Add(res);
            foreach (Envelope envelope in this.envelopes)
                values.AddRange(envelope.Eval(time));
            return values;
        }

        /// <summary>
        /// Takes only this envelope's own value, although the children are still evaluated.
        /// </summary>
        public double Evaluate(double time) => this.Eval(time)[0];

        /// <summary>
        /// The copy gets a new list holding the same EnvelopeKey objects, so editing a key's Time
        /// or Value affects both envelopes; the copy's child list starts empty.
        /// </summary>
        public object Clone() => new Envelope()
        {
            keyFrames = new List<EnvelopeKey>(this.keyFrames),
            preBehavior = this.preBehavior,
            postBehavior = this.postBehavior
        };
    }
}
