/*
 * Builds the activation request in a single object initializer, mapping the app model's locale and
 * the activation info's customer, device and address data directly onto the request. The
 * customer's name and email go into the address block. The country code is derived from the
 * partner id.
 */
using Zenvaria.DataStructures.Models.Activation;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.AppModel;

namespace Zenvaria.Utilities.Factories
{
    /// <summary>
    /// Builds the activation body from what the activation screens stored in the app model.
    /// </summary>
    public static class CustomerActivationRequestFactory
    {
        public static CustomerActivationRequest Create(IAppModel appModel)
        {
            // No null checks are made: a null ActivationInfo, Customer, DeviceInfo or Address
            // throws while the request is being built.
            var info = appModel.ActivationInfo;
            // EmailSubscribe is sent as the text "true" or "false". Country uses the
            // OssCountryCode from DeviceCountry, so a partner id ending in "_CA" gives Canada's
            // code and any other gives the US code.
            return new CustomerActivationRequest
            {
                Locale = appModel.UserLocale,
                Customer = new ActivationCustomer
                {
                    ActivateCode = info.DeviceCode,
                    CustomerType = info.DeviceInfo.CustomerType,
                    CustomerPrimaryKey = info.CustomerPrimaryKey,
                    EmailSubscribe = info.Customer.GetNews ? "true" : "false",
                    PartnerId = info.DeviceInfo.PartnerId,
                    Password = info.Customer.Password,
                    PhoneNumber = info.Customer.PhoneNumber,
                    PurchaserPrimaryKey = info.DeviceInfo.PurchaserPrimaryKey,
                    ReservationId = info.ReservationId,
                    ZenvariaPhoneNumber = info.ZenvariaPhoneNumber,
                    Address = new ActivationAddress
                    {
                        Email = info.Customer.Email,
                        FirstName = info.Customer.FirstName,
                        LastName = info.Customer.LastName,
                        City = info.Address.City,
                        StateOrProvince = info.Address.StateOrProvince,
                        PostalCode = info.Address.PostalCode,
                        Zip4 = info.Address.Zip4,
                        StreetAddress = info.Address.StreetAddress,
                        StreetAddress2 = info.Address.StreetAddress2,
                        Country = info.DeviceInfo.DeviceCountry().OssCountryCode
                    }
                }
            };
        }
    }
}
