/*
 * Prism pub-sub event with a bool payload and no members of its own.
 */
using Prism.Events;
 
namespace Zenvaria.ViewModels.Events
{
    public class CitiesRetrievedForAreaCodeEvent: PubSubEvent<bool>
    {
    }
}
