/*
 * Adds no fields; success and message come from the web API base.
 */
using Zenvaria.DataStructures.Models.Base;

namespace Zenvaria.DataStructures.Models.LteService
{
    public class LteRegisterDongleResponse : ZenvariaWebApiRestResponse { }
}
