namespace Zenvaria.DataStructures.Models.Base
{
    /// <summary>
    /// Values of a partner web API response's Status.
    /// </summary>
    public static class StatusPartner
    {
        /// <summary>
        /// The device is known (already activated).
        /// </summary>
        public const int Unauthorized = 401;
        public const int Unavailable = 503;
    }
}
