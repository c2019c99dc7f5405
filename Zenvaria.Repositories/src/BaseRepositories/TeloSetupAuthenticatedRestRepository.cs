namespace Zenvaria.Repositories.BaseRepositories
{
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Interfaces.PlatformRepositories;
    using Interfaces.Repositories.BaseRepositories;
    using Interfaces.Repositories.AppModel;
    using Interfaces.Repositories;
    using Interfaces.Services;
    using GalriTo.DataStructures.Interfaces;
    using RestRepositories.BaseRepositories;
    using DataStructures.Models.Base;

    /// <summary>
    /// Telo Setup Authenticated Rest Repository.
    /// </summary>
    public class TeloSetupAuthenticatedRestRepository : TeloSetupRestRepository
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="TeloSetupAuthenticatedRestRepository"/> class.
        /// </summary>
        /// <param name="userDialogRepository">
        /// The user dialogs repository interface.
        /// </param>
        /// <param name="configService">
        /// The configuration service interface.
        /// </param>
        /// <param name="appModel">
        /// The application model.
        /// </param>
        /// <param name="authenticationService">
        /// The authentication service.
        /// </param>
        /// <param name="loggerService">
        /// The logger service interface.
        /// </param>
        /// <param name="cslRepository">
        /// The csl repository interface.
        /// </param>
        /// <param name="jsonDataFilterService">
        /// The json data filter service interface.
        /// </param>
        /// <param name="httpClientRepository">
        /// The http client repository interface.
        /// </param>
        /// <param name="zenvariaRestService">
        /// The zenvaria rest service interface.
        /// </param>
        protected TeloSetupAuthenticatedRestRepository(
            IUserDialogRepository userDialogRepository,
            IConfigService configService,
            IAppModel appModel,
            IAuthenticationService authenticationService,
            ILoggerService loggerService,
            ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService,
            IHttpClientRepository httpClientRepository,
            IZenvariaRestService zenvariaRestService
            )
        :
        base(
            userDialogRepository,
            configService,
            loggerService,
            cslRepository,
            jsonDataFilterService,
            httpClientRepository,
            zenvariaRestService
            )
        {
            AppModel = appModel;
            // This service is used by every request method here to add the token and to reset it.
            // It is not passed to the base class.
            AuthenticationService = authenticationService;
        }

        /// <summary>
        /// Gets the application model.
        /// </summary>
        /// <value>The application model.</value>
        protected IAppModel AppModel { get; }

        /// <summary>
        /// Gets the authentication service.
        /// </summary>
        /// <value>The authentication service.</value>
        IAuthenticationService AuthenticationService { get; }

        /// <summary>
        /// Custom call to the REST API server for the desired data,
        /// based on the supplied question.
        /// </summary>
        /// <param name="dataUri">The data uri to request.</param>
        /// <param name="baseUri">The base uri to request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="method">The type of method to use.</param>
        /// <param name="queryParams">The query parameters.</param>
        /// <param name="jsonObject">The JSON object.</param>
        /// <returns>The response from the server.</returns>
        protected override async Task<TResponseType>
        CustomRequestJsonData<TResponseType>(
            string dataUri, string baseUri,
            CancellationToken cancellationToken,
            HttpMethod method,
            Dictionary<string, object> queryParams = null,
            object jsonObject = null
        )
        {
            try
            {
                // A fresh dictionary is needed because the authentication service adds its entry
                // to this instance. The same instance is then passed to the request and to the
                // reset.
                if (queryParams == null)
                    queryParams = new Dictionary<string, object>();

                // Add the access token. if it exists, to the query
                // parameters for this data request.
                var fetchedNewToken = await AuthenticationService.
                    AddAccessTokenToParamsAsync(queryParams, cancellationToken);

                // Cancellation is checked after every await and gives default(TResponseType),
                // which is null for reference types, and not an exception. Callers must treat a
                // null result as either cancelled or empty.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                // The parameter dictionary passed here is the one the authentication service has
                // just changed. Building a fresh dictionary would drop the token. A null result
                // skips the unauthorized check and is returned unchanged.
                TResponseType result = await
                    base.CustomRequestJsonData<TResponseType>(
                        dataUri, baseUri, cancellationToken,
                        method, queryParams, jsonObject
                    );

                // Checking here stops a cancelled request from going on to the token reset and the
                // retry.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                // Check if access token was invalid, if so
                // refresh the app and try again.
                if
                (
                    result != null
                    && result.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized
                    && !fetchedNewToken
                )
                {
                    // Reset the stale access token and get a new one from
                    // the backend.
                    await
                        AuthenticationService.
                        ResetAccessTokenParamAsync(queryParams, cancellationToken);

                    // The reset may finish after cancellation. No new request is started in that
                    // case.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);

                    // The retry calls the base method rather than this override, once, with the
                    // parameters the reset has just given the new token. A further unauthorized
                    // answer is returned as it is, whether or not the reset got a token, and
                    // leads to no other reset or request.
                    result = await
                        base.CustomRequestJsonData<TResponseType>(
                            dataUri, baseUri, cancellationToken,
                            method, queryParams, jsonObject
                        );

                    // Even a completed retry gives default once cancellation is requested.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);
                }

                // This holds either the first answer or the retried one. After a retry, the first
                // answer is dropped.
                return result;
            }
            catch (System.Exception e)
            {
                // Any exception from the token calls or the request goes to the shared handler, so
                // this method does not rethrow. What comes back depends on that handler.
                return ZenvariaRestService.HandleException<TResponseType>(e);
            }
        }

        /// <summary>
        /// Get data from the Telo backend for a supplied data Url.
        /// </summary>
        /// <param name="dataUrl">The data URI for the request.</param>
        /// <param name="queryParams">The query parameters.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The response from the server.</returns>
        protected override async Task<TResponseType>
        GetData<TResponseType>(
            string dataUrl,
            CancellationToken cancellationToken,
            Dictionary<string, object> queryParams = null
        )
        {
            try
            {
                // The authentication service writes into this dictionary, so a caller that passed
                // null still gets a dictionary carrying the token.
                if (queryParams == null)
                    queryParams = new Dictionary<string, object>();

                // Add the access token. if it exists, to the query
                // parameters for this data request.
                var fetchedNewToken = await AuthenticationService.
                    AddAccessTokenToParamsAsync(queryParams, cancellationToken);

                // No request is sent if cancellation came in while the token was being added.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                TResponseType result =
                    await base.GetData<TResponseType>(dataUrl, cancellationToken, queryParams);

                // A cancelled request returns default before its status code is looked at.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                // Check if access token was invalid, if so
                // refresh the app and try again.
                if
                (
                    result != null
                    && result.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized
                    && !fetchedNewToken
                )
                {
                    // Reset the stale access token and get a new one from
                    // the backend.
                    await
                        AuthenticationService.
                        ResetAccessTokenParamAsync(queryParams, cancellationToken);

                    // No repeated request is sent if cancellation came in during the reset.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);

                    // The retry goes once through the base with the token the reset added, so a
                    // repeated unauthorized answer is returned and not retried again.
                    result = await
                        base.GetData<TResponseType>(dataUrl, cancellationToken, queryParams);

                    // Even a completed retry gives default once cancellation is requested.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);
                }

                // This holds either the first answer or the retried one. The first is dropped
                // after a retry.
                return result;
            }
            catch (System.Exception e)
            {
                // Every exception goes to the shared handler, and its return value becomes the
                // result.
                return ZenvariaRestService.HandleException<TResponseType>(e);
            }
        }

        /// <summary>
        /// Posts the data.
        /// </summary>
        /// <returns>The data.</returns>
        /// <param name="dataUri">Data URI.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="queryParams">Query parameters.</param>
        /// <param name="formData">Form data.</param>
        protected override async Task<TResponseType>
        PostData<TResponseType>(
            string dataUri,
            CancellationToken cancellationToken,
            Dictionary<string, object> queryParams = null,
            Dictionary<string, object> formData = null
        )
        {
            try
            {
                // The token is written into this dictionary, so null is replaced before the
                // authentication service sees it.
                if (queryParams == null)
                    queryParams = new Dictionary<string, object>();

                // Add the access token. if it exists, to the query
                // parameters for this data request.
                var fetchedNewToken = await AuthenticationService.
                    AddAccessTokenToParamsAsync(queryParams, cancellationToken);

                // No request is sent if cancellation came in while the token was being added.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                TResponseType result =
                    await base.PostData<TResponseType>(
                        dataUri, cancellationToken,
                        queryParams, formData
                    );

                // A cancelled request returns default before its status code is looked at.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                // Check if access token was invalid, if so
                // refresh the app and try again.
                if
                (
                    result != null
                    && result.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized
                    && !fetchedNewToken
                )
                {
                    // Reset the stale access token and get a new one from
                    // the backend.
                    await
                        AuthenticationService.
                        ResetAccessTokenParamAsync(queryParams, cancellationToken);

                    // No repeated request is sent if cancellation came in during the reset.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);

                    // The retry goes once through the base with the token the reset added, so a
                    // repeated unauthorized answer is returned and not retried again.
                    result = await
                        base.PostData<TResponseType>(
                            dataUri, cancellationToken,
                            queryParams, formData
                        );

                    // Even a completed retry gives default once cancellation is requested.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);
                }

                // This holds either the first answer or the retried one. The first is dropped
                // after a retry.
                return result;
            }
            catch (System.Exception e)
            {
                // Every exception goes to the shared handler, and its return value becomes the
                // result.
                return ZenvariaRestService.HandleException<TResponseType>(e);
            }
        }

        /// <summary>
        /// Posts the JSON data.
        /// </summary>
        /// <returns>The response from the server.</returns>
        /// <param name="dataUri">Data URI.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="queryParams">Query parameters.</param>
        /// <param name="jsonObject">JSON object.</param>
        protected override async Task<TResponseType>
        PostJsonData<TResponseType>(string dataUri, CancellationToken cancellationToken,
            Dictionary<string, object> queryParams = null, object jsonObject = null)
        {
            try
            {
                // The token is written into this dictionary, so a caller that passed null still
                // sends it.
                if (queryParams == null)
                    queryParams = new Dictionary<string, object>();

                // Add the access token. if it exists, to the query
                // parameters for this data request.
                var fetchedNewToken = await AuthenticationService.
                    AddAccessTokenToParamsAsync(queryParams, cancellationToken);

                // No request is sent if cancellation came in while the token was being added.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                TResponseType result =
                    await base.PostJsonData<TResponseType>(
                        dataUri, cancellationToken,
                        queryParams, jsonObject
                    );

                // A cancelled request returns default before its status code is looked at.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                // Check if access token was invalid, if so
                // refresh the app and try again.
                if
                (
                    result != null
                    && result.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized
                    && !fetchedNewToken
                )
                {
                    // Reset the stale access token and get a new one from
                    // the backend.
                    await
                        AuthenticationService.
                        ResetAccessTokenParamAsync(queryParams, cancellationToken);

                    // No repeated request is sent if cancellation came in during the reset.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);

                    // The retry goes once through the base with the token the reset added, so a
                    // repeated unauthorized answer is returned and not retried again.
                    result = await
                        base.PostJsonData<TResponseType>(
                            dataUri, cancellationToken,
                            queryParams, jsonObject
                        );

                    // Even a completed retry gives default once cancellation is requested.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);
                }

                // This holds either the first answer or the retried one. The first is dropped
                // after a retry.
                return result;
            }
            catch (System.Exception e)
            {
                // Every exception goes to the shared handler, and its return value becomes the
                // result.
                return ZenvariaRestService.HandleException<TResponseType>(e);
            }
        }

        /// <summary>
        /// Deletes the JSON data asynchronous.
        /// </summary>
        /// <returns>The response from the server.</returns>
        /// <param name="dataUri">Data URI.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="queryParams">Query parameters.</param>
        /// <param name="jsonObject">JSON object.</param>
        /// <typeparam name="TResponseType">The 1st type parameter.</typeparam>
        protected override async Task<TResponseType>
        DeleteJsonData<TResponseType>(string dataUri, CancellationToken cancellationToken,
            Dictionary<string, object> queryParams = null, object jsonObject = null)
        {
            try
            {
                // The token is written into this dictionary, so null is replaced before the
                // authentication service sees it.
                if (queryParams == null)
                    queryParams = new Dictionary<string, object>();

                // Add the access token. if it exists, to the query
                // parameters for this data request.
                var fetchedNewToken = await AuthenticationService.
                    AddAccessTokenToParamsAsync(queryParams, cancellationToken);

                // No request is sent if cancellation came in while the token was being added.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                TResponseType result =
                    await base.DeleteJsonData<TResponseType>(
                        dataUri, cancellationToken,
                        queryParams, jsonObject
                    );

                // A cancelled request returns default before its status code is looked at.
                if (cancellationToken.IsCancellationRequested)
                    return default(TResponseType);

                // Check if access token was invalid, if so
                // refresh the app and try again.
                if
                (
                    result != null
                    && result.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized
                    && !fetchedNewToken
                )
                {
                    // Reset the stale access token and get a new one from
                    // the backend.
                    await
                        AuthenticationService.
                        ResetAccessTokenParamAsync(queryParams, cancellationToken);

                    // No repeated request is sent if cancellation came in during the reset.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);

                    // The retry goes once through the base with the token the reset added, so a
                    // repeated unauthorized answer is returned and not retried again.
                    result = await
                        base.DeleteJsonData<TResponseType>(
                            dataUri, cancellationToken,
                            queryParams, jsonObject
                        );

                    // Even a completed retry gives default once cancellation is requested.
                    if (cancellationToken.IsCancellationRequested)
                        return default(TResponseType);
                }

                // This holds either the first answer or the retried one. The first is dropped
                // after a retry.
                return result;
            }
            catch (System.Exception e)
            {
                // Every exception goes to the shared handler, and its return value becomes the
                // result.
                return ZenvariaRestService.HandleException<TResponseType>(e);
            }
        }
    }
}
