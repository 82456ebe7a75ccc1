using System.Windows.Media;
using Xunit;

namespace Program.Tests.Maths
{
    public class EnvelopeTests
    {
        [Fact]
        public void BezierKeyAfterLinearKeyStartsAlongTheOutgoingTangent()
        {
            // A straight Bezier handle into 3 at time 3 after a linear key 0 at time 0 keeps the
            // segment a straight line.
            Envelope envelope = new Envelope();
            envelope.AddKeyFrame(new EnvelopeKey(0.0, 0.0, EnvelopeShape.Linear));
            envelope.AddKeyFrame(new EnvelopeKey(3.0, 3.0, EnvelopeShape.Bezier) { IncomingTime = -1.0, IncomingValue = -1.0 });

            Assert.Equal(1.5, envelope.Evaluate(1.5), 10);
            Assert.Equal(0.75, envelope.Evaluate(0.75), 10);
        }
    }
}
