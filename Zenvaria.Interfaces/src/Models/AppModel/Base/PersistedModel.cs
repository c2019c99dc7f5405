/*
 * Persists a model's properties as settings through ISettingRepository, each key a dotted path of
 * model and property names. Subclass accessors call the typed GetValueOrDefault/AddOrUpdateValue
 * pairs, and CallerMemberName supplies the property name. GetChildModel creates nested models
 * lazily, wrapping each in a PersistedChildModel that remembers parent and property, so the
 * child's keys extend the parent's path. ResetModel walks declared properties, recursing into
 * children and removing the remaining keys.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.AppModel;

namespace Zenvaria.Interfaces.Models.AppModel.Base
{
    public class PersistedModel : IPersistedModel
    {
        /// <summary>
        /// Weak back-link to the wrapper that created this model; empty for a root model, which
        /// then prefixes keys with its own runtime type name.
        /// </summary>
        private readonly WeakReference<PersistedChildModel> _containerReference = new WeakReference<PersistedChildModel>(null);
        /// <summary>
        /// Wrappers keyed by property name; held strongly here, so each child lives as long as its
        /// parent.
        /// </summary>
        private readonly Dictionary<string, PersistedChildModel> _persistedProperties = new Dictionary<string, PersistedChildModel>();

        private ISettingRepository SettingRepository { get; }

        /// <summary>
        /// Each child built by GetChildModel gets this same repository, so a whole tree uses one
        /// store.
        /// </summary>
        public PersistedModel(ISettingRepository settingRepository)
        {
            SettingRepository = settingRepository;
        }

        /// <summary>
        /// Visits only properties declared directly on the runtime type, not inherited ones,
        /// calling each getter; a PersistedModel value is reset recursively, any other property has
        /// its key removed, e.g. N.Root.UserState.Name for property Name of child UserState under
        /// root N.Root. Remove gets no fileName argument.
        /// </summary>
        public void ResetModel()
        {
            foreach (var declaredPropertyInfo in GetType().GetTypeInfo().DeclaredProperties)
            {
                var subModel = declaredPropertyInfo.GetValue(this) as PersistedModel;
                if (subModel != null)
                {
                    subModel.ResetModel();
                    continue;
                }

                SettingRepository.Remove(PersistedName + "." + declaredPropertyInfo.Name);
            }
        }

        /// <summary>
        /// Calls Clear with no fileName and no key filter, so it is not limited to this model's
        /// keys.
        /// </summary>
        public void ResetAllModels()
        {
            SettingRepository.Clear();
        }

        /// <summary>
        /// Builds the child on the first call for a property name and returns the cached instance
        /// afterwards. If that name was first used with a different type parameter, the as-cast
        /// yields null and null is returned.
        /// </summary>
        protected TPersistedModel GetChildModel<TPersistedModel>([CallerMemberName]string propertyName = "")
            where TPersistedModel : PersistedModel
        {
            if (!_persistedProperties.ContainsKey(propertyName))
            {
                _persistedProperties[propertyName] =
                    new PersistedChildModel<TPersistedModel>(SettingRepository, this, propertyName);
            }

            return (_persistedProperties[propertyName] as PersistedChildModel<TPersistedModel>)?.ChildModel as TPersistedModel;
        }

        /// <summary>
        /// Key is PersistedName plus the calling property's name, e.g. property Enabled on root
        /// N.Root reads N.Root.Enabled; fileName passes through unchanged. The overloads below
        /// repeat this for each ISettingRepository value type.
        /// </summary>
        protected decimal GetValueOrDefault(decimal defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        /// <summary>
        /// Returns the repository's bool result; every AddOrUpdateValue overload is virtual, so a
        /// subclass can override the write step.
        /// </summary>
        protected virtual bool AddOrUpdateValue(decimal value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected bool GetValueOrDefault(bool defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        protected virtual bool AddOrUpdateValue(bool value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected long GetValueOrDefault(long defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        protected virtual bool AddOrUpdateValue(long value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected string GetValueOrDefault(string defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        protected virtual bool AddOrUpdateValue(string value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected int GetValueOrDefault(int defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        protected virtual bool AddOrUpdateValue(int value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected float GetValueOrDefault(float defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        protected virtual bool AddOrUpdateValue(float value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected DateTime GetValueOrDefault(DateTime defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);

        }

        protected virtual bool AddOrUpdateValue(DateTime value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected Guid GetValueOrDefault(Guid defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        protected virtual bool AddOrUpdateValue(Guid value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        protected double GetValueOrDefault(double defaultValue, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.GetValueOrDefault(persistedPropertyName, defaultValue, fileName);
        }

        protected virtual bool AddOrUpdateValue(double value, string fileName = null, [CallerMemberName]string propertyName = "")
        {
            var persistedPropertyName = GetPersistedPropertyName(PersistedName, propertyName);
            return SettingRepository.AddOrUpdateValue(persistedPropertyName, value, fileName);
        }

        /// <summary>
        /// Null for a root model or once the wrapper has been collected; IgnoreDataMember keeps it
        /// out of data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        private PersistedChildModel Container
        {
            get
            {
                PersistedChildModel container = null;

                PersistedChildModel weakReferenceTarget;
                if(_containerReference.TryGetTarget(out weakReferenceTarget))
                {
                    container = weakReferenceTarget;
                }

                return container;
            }
            set { _containerReference.SetTarget(value); }
        }

        /// <summary>
        /// Child models take the wrapper's dotted path; root models fall back to
        /// GetType().FullName, so renaming or moving a root type changes all its keys.
        /// </summary>
        [IgnoreDataMember]
        private string PersistedName => Container?.PersistedName ?? GetType().FullName;

        /// <summary>
        /// E.g. ("N.Root", "Enabled") gives "N.Root.Enabled".
        /// </summary>
        private static string GetPersistedPropertyName(string modelName, string propertyName)
        {
            return $"{modelName}.{propertyName}";
        }

        /// <summary>
        /// Holds the parent weakly, so this wrapper does not keep the parent alive.
        /// </summary>
        private class PersistedChildModel
        {
            [IgnoreDataMember]
            public string PersistedName
            {
                // Recurses through the parent's PersistedName, adding one segment per level:
                // N.Root, UserState, Info gives N.Root.UserState.Info. Throws if the parent has
                // been collected.
                get
                {
                    PersistedModel container;
                    if (Container.TryGetTarget(out container))
                    {
                        return container.PersistedName + "." + ChildModelName;
                    }
                    throw new ArgumentNullException("PersistedChildModel Container property invalid");
                }
            }

            public PersistedModel ChildModel { get; protected set; }
            protected string ChildModelName { private get; set; }
            protected WeakReference<PersistedModel> Container { get; set; }
        }

        private class PersistedChildModel<TPersistedModelType> : PersistedChildModel
            where TPersistedModelType : PersistedModel
        {

            public PersistedChildModel(ISettingRepository settingRepository, PersistedModel container, string childModelName)
            {
                Container = new WeakReference<PersistedModel>(container);
                // The repository is the only constructor argument, so TPersistedModelType needs a
                // public constructor taking ISettingRepository or creation throws.
                ChildModel = (TPersistedModelType)Activator.CreateInstance(typeof (TPersistedModelType), settingRepository);
                // Until this runs the child has no container, so anything its constructor
                // persisted used its own type name as prefix.
                ChildModel.Container = this;
                ChildModelName = childModelName;
            }
        }
    }
}
