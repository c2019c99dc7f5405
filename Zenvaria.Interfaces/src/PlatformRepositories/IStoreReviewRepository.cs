/*
 * Declares opening an app's store review page by ID and requesting a review.
 */
namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IStoreReviewRepository
    {
        void OpenStoreReviewPage(string appId);
        void RequestReview();
    }
}
