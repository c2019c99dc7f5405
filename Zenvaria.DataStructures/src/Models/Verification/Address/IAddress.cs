/*
 * Contract for six address parts, all strings that can be read and written, with Zip4 kept apart
 * from the postal code.
 */
namespace Zenvaria.DataStructures.Models.Verification.Address
{
    public interface IAddress
    {
        string City { get; set; }
        string StateOrProvince { get; set; }
        string PostalCode { get; set; }
        string Zip4 { get; set; }
        string StreetAddress { get; set; }
        string StreetAddress2 { get; set; }
    }
}
