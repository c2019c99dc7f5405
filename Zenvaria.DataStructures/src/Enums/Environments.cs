/*
 * Selectable server environments; Production is first, so default(Environments) and an unset field
 * both mean Production.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum Environments
    {
        Production,
        Sandbox,
        Cert,
        Alpha,
        Mera,
        Simon,
        Szeto,
        Chen,
        Wong,
        Frame,
        Peck,
        Maple,
        Knott,
        Briggs,
        Kelvin,
        Cp
    }
}
