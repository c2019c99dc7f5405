/*
 * Holds two web API prefix strings as plain configuration values.
 */
namespace Zenvaria.DataStructures.Models.Config
{
    public class ApiPrefix
    {
        public string WebApiPrefix { get; set; }
        public string NewerWebApiPrefix { get; set; }
    }
}
