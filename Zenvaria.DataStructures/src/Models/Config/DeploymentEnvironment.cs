/*
 * Wraps an Environments enum value; Name is the enum's ToString result, recomputed on every read,
 * so it follows any later change to Environment.
 */
using Zenvaria.DataStructures.Enums;

namespace Zenvaria.DataStructures.Models.Config
{
    public class DeploymentEnvironment
    {
        public DeploymentEnvironment(Environments environment)
        {
            Environment = environment;
        }

        public Environments Environment { get; set; }

        public string Name
        {
            get
            {
                return Environment.ToString();
            }
        }
    }
}
