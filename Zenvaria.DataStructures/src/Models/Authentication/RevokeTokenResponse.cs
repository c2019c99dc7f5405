/*
 * Adds no fields; success and message come from the web API base.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Authentication
{
    public class RevokeTokenResponse : ZenvariaWebApiRestResponse
    {
    }
}
