namespace Zenvaria.DataStructures.Models.DeviceInfo
{
    /// <summary>
    /// Sends telephone device details. Common member(s) found in Telo settings and internet connection info.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>
        /// Same names as the ActivationCustomer fields, but no JSON names are declared on this
        /// interface.
        /// </summary>
        string PartnerId { get; set; }
        string CustomerType { get; set; }
        string PurchaserPrimaryKey { get; set; }
        string Service { get; set; }
    }
}
