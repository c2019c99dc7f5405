/*
 * Request body shapes for activating a customer, serialized with Newtonsoft.Json under snake_case
 * keys set by JsonProperty. ActivationCustomer nests one ActivationAddress under the "address"
 * key. Renaming a C# property leaves the wire key alone, while editing a JsonProperty string
 * changes what is sent or read.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenvaria.DataStructures.Models.Activation
{
    public class ActivationCustomer
    {
        public ActivationCustomer()
        {
            // Starts with an empty list, so an unset offer serializes as an empty array rather
            // than null, and Add can be called without a null check.
            SpecialOffer = new List<string>();
        }

        [JsonProperty("activate_code")]
        public string ActivateCode { get; set; }
        [JsonProperty("address")]
        public ActivationAddress Address { get; set; }
        [JsonProperty("cust_type")]
        public string CustomerType { get; set; }
        [JsonProperty("customer_pk")]
        public string CustomerPrimaryKey { get; set; }
        [JsonProperty("email_subscribe")]
        public string EmailSubscribe { get; set; }
        [JsonProperty("partner_id")]
        public string PartnerId { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
        [JsonProperty("purchaser_pk")]
        public string PurchaserPrimaryKey { get; set; }
        [JsonProperty("reservation_id")]
        public string ReservationId { get; set; }
        /// <summary>
        /// The wire key differs from the property name: this value is sent as spn_number.
        /// </summary>
        [JsonProperty("spn_number")]
        public string ZenvariaPhoneNumber { get; set; }
        [JsonProperty("special_offer")]
        public List<string> SpecialOffer { get; set; }
        /// <summary>
        /// The empty-string default makes an unset value serialize as "" instead of null;
        /// AccountNumber below does the same.
        /// </summary>
        [JsonProperty("telephone")]
        public string Telephone { get; set; } = "";
        [JsonProperty("account_number")]
        public string AccountNumber { get; set; } = "";
    }

    public class ActivationAddress
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string StateOrProvince { get; set; }

        [JsonProperty("zip")]
        public string PostalCode { get; set; }

        [JsonProperty("zip4")]
        public string Zip4 { get; set; }

        [JsonProperty("address_line1")]
        public string StreetAddress { get; set; }

        [JsonProperty("address_line2")]
        public string StreetAddress2 { get; set; }

        /// <summary>
        /// Defaults to "1" when not set, and that value is sent as it is.
        /// </summary>
        [JsonProperty("country")]
        public string Country { get; set; } = "1";

        [JsonProperty("urbanization")]
        public string Urbanization { get; set; } = string.Empty;
    }
}
