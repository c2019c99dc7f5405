using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Push notification service    
    /// </summary>
    public interface IPushNotificationService
    {
        /// <summary>
        /// Process payload and perform on notification logic
        /// </summary>
        /// <param name="payload">Payload</param>
        /// <param name="lifecycleState">Lifecycle state at the time of receiving a push notification</param>
        /// <returns>Task</returns>
        Task ProcessPushNotificationPayload(Dictionary<string, object> payload,
            AppLifecycleStateEnum lifecycleState);

        /// <summary>
        /// Check if need push token to register
        /// </summary>
        /// <returns>Result</returns>
        bool HasToRegisterPushToken();

        /// <summary>
        /// Update Token Name on Cloud
        /// </summary>
        /// <param name="tokenName">New Token Name</param>
        /// <param name="oldTokenName">Old Token Name</param>
        /// <param name="overwrite">Forces rewrite</param>
        /// <returns>Result</returns>
        Task<bool> UpdateTokenNameAsync(string tokenName, string oldTokenName, bool overwrite = false);

        /// <summary>
        /// Update Token on Cloud
        /// </summary>
        /// <param name="token">New Token</param>
        /// <param name="overwrite">Force token update</param>
        /// <returns>Result</returns>
        Task<bool> UpdateTokenAsync(string token, bool overwrite = false);
        
        /// <summary>
        /// Process registration of push token on Service
        /// </summary>
        /// <returns>Result</returns>
        Task<bool> RegisterPushTokenAsync(bool overwrite = false);
        
        /// <summary>
        /// Check queue and process it
        /// </summary>
        /// <returns>Result</returns>
        Task<bool> CheckAndClearQueueAsync();
    }
}
