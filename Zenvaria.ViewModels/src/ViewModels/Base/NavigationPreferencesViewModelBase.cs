/*
 * Keeps a static table of navigation preferences. For each view model type, it maps override names
 * to AppPages destinations. The static SetNavigationPref and ClearNavigationPref write to the
 * table, and GetNavigationPref reads it, so any instance can look up a destination registered for
 * another type. The table is created on the first set and dropped as a whole by
 * ResetNavigationPreferences. Each method treats a null table as empty.
 */
using System;
using System.Collections.Generic;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels.Base
{
    public class NavigationPreferencesViewModelBase : NavigationViewModelBase
    {
        /// <summary>
        /// Used when no name is given, so each type can have one default destination alongside
        /// named ones.
        /// </summary>
        public const string DefaultOverrideName = "DefaultOverrideName";

        /// <summary>
        /// The outer key is the view model type and the inner key is the override name. Being
        /// static, the table is shared by every instance. It is null until the first set and after
        /// a reset.
        /// </summary>
        static Dictionary<Type, Dictionary<string, AppPages>> _navigationPreferencesMap;

        public NavigationPreferencesViewModelBase(IDeviceService deviceService,
                                                  INavigationService navigationService,
                                                  IPageDialogService pageDialogService,
                                                  ISharedLibraryService sharedLibraryService,
                                                  ILoggerService loggerService) : base(deviceService, navigationService, pageDialogService, sharedLibraryService, loggerService)
        {
        }

        public static void ResetNavigationPreferences()
        {
            _navigationPreferencesMap = null;
        }

        /// <summary>
        /// Setting the same type and name again overwrites the earlier page. For example,
        /// SetNavigationPref&lt;X&gt;(AppPages.UserGuide) stores UserGuide under X and
        /// DefaultOverrideName.
        /// </summary>
        public static void SetNavigationPref<VMType>(AppPages destinationPage, string overrideName = DefaultOverrideName) where VMType : NavigationPreferencesViewModelBase
        {
            if (_navigationPreferencesMap == null)
            {
                _navigationPreferencesMap = new Dictionary<Type, Dictionary<string, AppPages>>();
            }

            Dictionary<string, AppPages> overrideNameNavigationPreferences = null;
            var vmType = typeof(VMType);

            if (_navigationPreferencesMap.ContainsKey(vmType))
            {
                overrideNameNavigationPreferences = _navigationPreferencesMap[vmType];
            }
            else
            {
                overrideNameNavigationPreferences = new Dictionary<string, AppPages>();
                _navigationPreferencesMap[vmType] = overrideNameNavigationPreferences;
            }

            overrideNameNavigationPreferences[overrideName] = destinationPage;
        }

        /// <summary>
        /// VMType has no constraint here, unlike in SetNavigationPref. Removing a type's last name
        /// also removes its inner dictionary, so the table keeps no empty entries. A missing table,
        /// type or name makes the call a no-op.
        /// </summary>
        public static void ClearNavigationPref<VMType>(string overrideName = DefaultOverrideName)
        {
            if (_navigationPreferencesMap == null)
            {
                return;
            }
            var vmType = typeof(VMType);

            if (_navigationPreferencesMap.ContainsKey(vmType))
            {
                var overrideNameNavigationPreferences = _navigationPreferencesMap[vmType];

                if (overrideNameNavigationPreferences.ContainsKey(overrideName))
                {
                    overrideNameNavigationPreferences.Remove(overrideName);

                    if (overrideNameNavigationPreferences.Count == 0)
                    {
                        _navigationPreferencesMap.Remove(vmType);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the table, the type or the name is missing, which lets callers tell
        /// "no preference" apart from a stored page. It reads only the static table, never instance
        /// state.
        /// </summary>
        public AppPages? GetNavigationPref<VMType>(string overrideName = DefaultOverrideName)
        {
            if (_navigationPreferencesMap != null)
            {
                var vmType = typeof(VMType);

                if (_navigationPreferencesMap?.ContainsKey(vmType) == true)
                {
                    var overrideNameNavigationPreferences = _navigationPreferencesMap[vmType];

                    if (overrideNameNavigationPreferences.ContainsKey(overrideName))
                    {
                        return overrideNameNavigationPreferences[overrideName];
                    }
                }
            }

            return null;
        }
    }
}
