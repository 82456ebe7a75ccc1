/*
 * Prism event whose payload bundles a dialog severity with an optional title and message. Either
 * string may be null, so subscribers must handle its absence.
 */
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Core.AggregationEvents
{
    public class InformationDialogRequestedEvent : PubSubEvent<InformationDialogRequestedPayload>
    {
    }

    public class InformationDialogRequestedPayload
    {
        public ContentDialogSeverity Severity { get; set; }
        public string? Title { get; set; }
        public string? Message { get; set; }
    }
}
