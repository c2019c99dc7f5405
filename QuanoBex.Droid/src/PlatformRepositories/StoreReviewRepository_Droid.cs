using Xamarin.Essentials;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Droid.PlatformRepositories
{
    /// <summary>
    /// Opens the app's Play Store page, where the user can write the review.
    /// </summary>
    public class StoreReviewRepository_Droid : IStoreReviewRepository
    {
        public void OpenStoreReviewPage(string appId)
        {
            Launcher.OpenAsync("market://details?id=" + appId);
        }

        public void RequestReview()
        {
            OpenStoreReviewPage(AppInfo.PackageName);
        }
    }
}
