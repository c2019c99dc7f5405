// Stand-in for Prism.Commands (not served): DelegateCommand, DelegateCommand<T> and ObservesCanExecute.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Unlike Prism's DelegateCommand classes, these have no public RaiseCanExecuteChanged and no
    /// constructor taking a canExecute method, so CanExecuteChanged fires only through
    /// ObservesCanExecute.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        Func<bool> _canExecute = () => true;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute();

        public abstract void Execute(object parameter);

        /// <summary>CanExecute becomes the expression's value, re-queried whenever its owner raises PropertyChanged for the property (or for all properties).</summary>
        protected void ObserveCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecute = canExecuteExpression.Compile();
            var member = canExecuteExpression.Body as MemberExpression
                ?? throw new ArgumentException("ObservesCanExecute takes a property, e.g. () => IsValid", nameof(canExecuteExpression));
            var owner = Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();
            if (owner is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member.Member.Name)
                        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                };
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        readonly Action _execute;

        public DelegateCommand(Action executeMethod) => _execute = executeMethod;

        public override void Execute(object parameter) => _execute();

        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            ObserveCanExecute(canExecuteExpression);
            return this;
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        readonly Action<T> _execute;

        public DelegateCommand(Action<T> executeMethod) => _execute = executeMethod;

        public override void Execute(object parameter) => _execute((T)parameter);

        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            ObserveCanExecute(canExecuteExpression);
            return this;
        }
    }
}
