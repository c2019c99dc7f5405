/*
 * Declares ResetModel, the one reset operation shared by persisted models.
 */
namespace Zenvaria.Interfaces.Repositories.AppModel
{
    public interface IPersistedModel
    {
        void ResetModel();
    }
}
