// Stand-in for Prism.Behaviors (not served): EventToCommandBehavior runs a command when an event of its host fires.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        /// <summary>Turns the event args into the command's parameter.</summary>
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

        VisualElement _host;
        EventInfo _event;
        Delegate _handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            // Bindings on the behavior resolve against its host's binding context.
            _host = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnHostBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnHostBindingContextChanged;
            BindingContext = null;
            _host = null;
            base.OnDetachingFrom(bindable);
        }

        void OnHostBindingContextChanged(object sender, EventArgs e) => BindingContext = _host.BindingContext;

        void OnEvent(object sender, EventArgs e)
        {
            var command = Command;
            if (command == null)
                return;
            // The converter always receives null as its parameter, unlike Prism, whose behavior
            // passes EventArgsConverterParameter; this stub also has no CommandParameter, so the
            // parameter always comes from the event args.
            var parameter = EventArgsConverter != null
                ? EventArgsConverter.Convert(e, typeof(object), null, CultureInfo.CurrentUICulture)
                : e;
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
