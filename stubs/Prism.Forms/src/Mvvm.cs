// Stand-in for Prism.Mvvm (not served): BindableBase and the ViewModelLocator.AutowireViewModel attached property.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Ioc;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A null name tells bindings that every property changed.</summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class ViewModelLocator
    {
        static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        /// <summary>Set to true on a view: its BindingContext becomes the view model registered for the view's type, built by the container.</summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false, propertyChanged: OnAutowireChanged);

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        internal static void Register(Type view, Type viewModel) => ViewModels[view] = viewModel;

        /// <summary>Sets the view's BindingContext from its registered view model type; false when none is registered.</summary>
        internal static bool Autowire(BindableObject view)
        {
            if (!ViewModels.TryGetValue(view.GetType(), out var viewModelType))
                return false;
            view.BindingContext = ContainerLocator.Current.Resolve(viewModelType);
            return true;
        }

        static void OnAutowireChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
                Autowire(bindable);
        }
    }
}
