// Stands in for Microsoft.Xaml.Behaviors triggers and actions (Microsoft.Xaml.Behaviors.Wpf):
// TriggerBase, TriggerCollection, TriggerAction, EventTrigger and InvokeCommandAction.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Runs its actions when it fires.</summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        // Held as a dependency property so the actions get this trigger as inheritance context
        // and their bindings find the associated object's DataContext.
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        private DependencyObject _associatedObject;

        internal TriggerBase()
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        protected DependencyObject AssociatedObject => _associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => _associatedObject;

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// A trigger already attached to one object is not refused here when attached to another,
        /// as it is in the library; instead the new object is stored first and Actions.Attach then
        /// throws, because the actions are still attached to the first object.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, _associatedObject))
                return;
            _associatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            Actions.Detach();
            _associatedObject = null;
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(TriggerAction), new FrameworkPropertyMetadata(true));

        private DependencyObject _associatedObject;

        internal TriggerAction()
        {
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected DependencyObject AssociatedObject => _associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => _associatedObject;

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
                Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// An action already attached to one object is simply moved to a new one here, and the
        /// object is not checked against T, whereas the library throws InvalidOperationException in
        /// both cases; a wrong type shows up here only as an InvalidCastException when the typed
        /// AssociatedObject is read.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, _associatedObject))
                return;
            _associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            _associatedObject = null;
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    /// <summary>Fires when the associated object (or SourceObject) raises the event named EventName.</summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new FrameworkPropertyMetadata("Loaded", OnSourceChanged));

        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTrigger), new FrameworkPropertyMetadata(null, OnSourceChanged));

        private object _source;
        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        protected override void OnAttached() => Hook();

        protected override void OnDetaching() => Unhook();

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            trigger.Unhook();
            trigger.Hook();
        }

        private void Hook()
        {
            _source = SourceObject ?? AssociatedObject;
            if (_source == null || string.IsNullOrEmpty(EventName))
                return;
            _event = _source.GetType().GetEvent(EventName);
            if (_event == null)
                throw new ArgumentException($"Cannot find an event named '{EventName}' on type '{_source.GetType().Name}'.");
            var method = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, method);
            _event.AddEventHandler(_source, _handler);
        }

        private void Unhook()
        {
            if (_event != null && _source != null && _handler != null)
                _event.RemoveEventHandler(_source, _handler);
            _event = null;
            _handler = null;
            _source = null;
        }

        private void OnEvent(object sender, EventArgs eventArgs) => InvokeActions(eventArgs);
    }

    /// <summary>Executes Command with CommandParameter (or the event args when PassEventArgsToCommand is set).</summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), null);

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// This is a plain property here, so it takes a literal XAML value but not a binding,
        /// whereas the library declares PassEventArgsToCommand as a dependency property.
        /// </summary>
        public bool PassEventArgsToCommand { get; set; }

        protected override void Invoke(object parameter)
        {
            if (AssociatedObject == null || Command == null)
                return;
            object commandParameter = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
            if (Command.CanExecute(commandParameter))
                Command.Execute(commandParameter);
        }
    }
}
