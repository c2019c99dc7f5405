/*
 * Has no members, so an instance serializes as an empty JSON object.
 */
namespace Zenvaria.DataStructures.Models.PushService
{
    public class SendPushPayload
    {
    }
}
