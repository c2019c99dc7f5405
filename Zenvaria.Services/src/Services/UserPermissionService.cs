/*
 * Asks whether location permission is denied; if it is, the user is shown an alert, the repository
 * is told to check the permission again, and false is returned.
 */
using System;
using System.Threading.Tasks;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    public class UserPermissionService : IUserPermissionService
    {
        private IUserPermissionRepository UserPermissionRepository { get; }
        private IUserDialogRepository UserDialogRepository { get; }
        private IAppModel AppModel { get; }
        public UserPermissionService(IUserPermissionRepository userPermissionRepository, 
            IUserDialogRepository userDialogRepository, IAppModel appModel)
        {
            UserPermissionRepository = userPermissionRepository;
            UserDialogRepository = userDialogRepository;
            AppModel = appModel;
        }

        public async Task<bool> GetLocationPermissionAsync()
        {
            if(UserPermissionRepository.LocationPermissionDenied())
            {
                await UserDialogRepository.AlertAsync("QuanoBex app needs Location permissions to connect to Telo Air 2 device");
                // False is returned whatever this check does, so the caller only sees a new
                // permission state on a later call.
                UserPermissionRepository.CheckLocationPermission();
                return false;
            }
            return true;
        }
    }
}
