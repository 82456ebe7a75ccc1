using Prism.Events;
using Telranix.SolneVo.UserManagment.Enum;

namespace Telranix.SolneVo.UserManagement.Event
{
    /// <summary>
    /// Published when the user's sign-in state changes; the remove-background editor rebinds on it.
    /// </summary>
    public class AuthorizationChangedEvent : PubSubEvent<AuthorizationChangedPayload>
    {
    }

    public class AuthorizationChangedPayload
    {
        public AuthorizationChangedValue Value { get; set; }
    }
}

namespace Telranix.SolneVo.UserManagment.Enum
{
    /// <summary>
    /// The kind of sign-in change an AuthorizationChangedEvent reports.
    /// </summary>
    public enum AuthorizationChangedValue
    {
        Start,
        ResetVisibility
    }
}
