/*
 * A plain list of envelopes with no added members.
 */
using System.Collections.Generic;

namespace System.Windows.Media
{
    public class EnvelopeCollection : List<Envelope>
    {
        public EnvelopeCollection()
        {
        }
    }
}
