/*
 * Adds change notification to PersistedModel. For each stored type (decimal, bool, long, string,
 * int, float, DateTime, Guid, double), the AddOrUpdateValue override reads the current value and
 * returns false when it equals the new one; otherwise it writes through the base, runs an optional
 * callback and raises PropertyChanged. SetProperty applies the same compare, assign and notify
 * steps to ordinary backing fields. Because propertyName comes from the calling member, a call
 * inside a property setter uses that property's name for the read, the write and the event.
 */
using System;
using System.ComponentModel;
using Zenvaria.Interfaces.PlatformRepositories;
using System.Runtime.CompilerServices;

namespace Zenvaria.Interfaces.Models.AppModel.Base
{
    public class PersistedBindableModel : 
        PersistedModel, 
        INotifyPropertyChanged
    {
        public PersistedBindableModel(ISettingRepository settingRepository)
            : base(settingRepository)
        {
        }

        /// <summary>
        /// Raised only after a value actually changed; equal writes return before reaching it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns true only when the field changed. The static Equals handles null on either side
        /// and compares value types by value, so an equal struct counts as unchanged.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            this.RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Unlike the overload above, onChanged runs after the field is assigned and before
        /// PropertyChanged, so dependent state is updated before listeners are told. A null
        /// callback is skipped.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            if (onChanged != null)
            {
                onChanged();
            }

            this.RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// With no argument, the caller's member name is used, so a call from a property setter
        /// names that property.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // The null-conditional invoke reads the event once, so a handler removed between the
            // check and the call cannot cause a null reference.
            this.PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// An unset key reads as decimal.Zero here, so writing 0 to it stores nothing, raises no
        /// event and returns false. Getters for these properties need the same zero default to read
        /// back what this comparison assumes.
        /// </summary>
        protected override bool AddOrUpdateValue(decimal value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(decimal.Zero, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// The callback runs only on a real change, after the base write and before
        /// PropertyChanged.
        /// </summary>
        protected virtual bool AddOrUpdateValue(decimal value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(decimal.Zero, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Unset reads as false, so assigning false to a key never written stores nothing and
        /// returns false.
        /// </summary>
        protected override bool AddOrUpdateValue(bool value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(false, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(bool value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(false, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Unset reads as 0L; for example, writing 0 to a fresh key is skipped, while writing 7
        /// stores it and notifies.
        /// </summary>
        protected override bool AddOrUpdateValue(long value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0L, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(long value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0L, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// string.Equals treats two nulls as equal but null and "" as different. Assigning "" to an
        /// unset key is therefore written and raises the event, while assigning null is skipped.
        /// </summary>
        protected override bool AddOrUpdateValue(string value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (string.Equals(GetValueOrDefault((string)null, fileName, propertyName), value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(string value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (string.Equals(GetValueOrDefault((string)null, fileName, propertyName), value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected override bool AddOrUpdateValue(int value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(int value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// float.Equals treats NaN as equal to NaN, and 0f equal to -0f, so either rewrite is
        /// skipped.
        /// </summary>
        protected override bool AddOrUpdateValue(float value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0f, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(float value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0f, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// DateTime.Equals compares ticks only, so a value that differs from the stored one just in
        /// Kind is treated as unchanged and not written. Unset reads as DateTime.MinValue.
        /// </summary>
        protected override bool AddOrUpdateValue(DateTime value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(new DateTime(), fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(DateTime value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(new DateTime(), fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Unset reads as Guid.Empty, so assigning Guid.Empty to a fresh key is skipped.
        /// </summary>
        protected override bool AddOrUpdateValue(Guid value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(new Guid(), fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(Guid value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(new Guid(), fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Same comparison rules as the float overload: NaN equals NaN, and positive and negative
        /// zero compare equal.
        /// </summary>
        protected override bool AddOrUpdateValue(double value, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0.0, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            RaisePropertyChanged(propertyName);

            return true;
        }

        protected virtual bool AddOrUpdateValue(double value, Action onChanged, string fileName = null, [CallerMemberName] string propertyName = "")
        {
            if (GetValueOrDefault(0.0, fileName, propertyName).Equals(value))
            {
                return false;
            }

            base.AddOrUpdateValue(value, fileName, propertyName);
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }
    }
}
