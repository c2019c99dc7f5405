/*
 * Turns relative data paths into absolute request URIs and hands each one, with its cancellation
 * token and any payload, to the matching method of ZenvariaRestService. Every request helper first
 * calls the overridable RestUriFromDataUri. It then resolves the result with System.Uri against
 * BaseHttpUrl, or against a caller-given base in CustomRequestJsonData. The prefixes and service
 * references are captured in the constructor, so subclasses change routing by overriding
 * RestUriFromDataUri or BaseHttpUrl.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Services;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.RestRepositories.BaseRepositories
{
    /// <summary>
    /// Shared plumbing for REST calls: builds a relative path, resolves it against a base URI and
    /// delegates the transfer to ZenvariaRestService.
    /// </summary>
    public class TeloSetupRestRepository
    {
        protected TeloSetupRestRepository(IUserDialogRepository userDialogRepository, IConfigService configService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService)
        {
            UserDialogRepository = userDialogRepository;
            ConfigService = configService;

            ZenvariaRestService = zenvariaRestService;

            // ConfigService must be assigned before these reads. The prefixes are copied once
            // here, so an existing instance does not pick up later changes to the config's
            // ApiPrefixes.
            ApiPrefix = ConfigService.ApiPrefixes.WebApiPrefix;
            NewerVersionApiPrefix = ConfigService.ApiPrefixes.NewerWebApiPrefix;
        }

        protected string ApiPrefix { get; set; }
        protected string NewerVersionApiPrefix { get; set; }

        /// <summary>
        /// A new Uri is built from configuration on every access. A relative or malformed
        /// WebApiBaseUri makes every helper that uses it throw UriFormatException before anything
        /// is sent.
        /// </summary>
        protected virtual Uri BaseHttpUrl { get { return new Uri(ConfigService.WebApiBaseUri); } }

        /// <summary>
        /// With null queryParams the path comes back untouched, with no ApiPrefix. An empty but
        /// non-null dictionary still gets the prefix and a trailing "?". For example, ApiPrefix
        /// "/api", dataUrl "/items" and one parameter give "/api/items?" followed by
        /// ToQueryString's text. ActivatedAccountDeviceRepository overrides this method to use
        /// NewerVersionApiPrefix instead.
        /// </summary>
        protected virtual string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null)
        {
            if (queryParams == null)
                return dataUrl;

            return (ApiPrefix + dataUrl + "?" + queryParams.ToQueryString(","));
        }

        protected virtual async Task<TResponseType> DeleteData<TResponseType>(string dataUrl, CancellationToken cancellationToken, Dictionary<string, object> queryParams = null) where TResponseType : IZenvariaRestResponse, new()
        {
            var restUri = RestUriFromDataUri(dataUrl, queryParams);

            // Resolution follows System.Uri rules. With a base path ending in "/svc/", "items"
            // resolves to ".../svc/items", but "/items" replaces the base path and lands at the
            // host root.
            var fullUri = new Uri(BaseHttpUrl, restUri);

            return await ZenvariaRestService.DeleteData<TResponseType>(fullUri, cancellationToken);
        }

        protected virtual async Task<TResponseType> DeleteJsonData<TResponseType>(string dataUri, CancellationToken cancellationToken, Dictionary<string, object> queryParams = null, object jsonObject = null) where TResponseType : IZenvariaRestResponse, new()
        {
            var restUri = RestUriFromDataUri(dataUri, queryParams);

            var fullUri = new Uri(BaseHttpUrl, restUri);

            return await ZenvariaRestService.DeleteJsonData<TResponseType>(fullUri, cancellationToken, jsonObject);
        }

        /// <summary>
        /// Resolves against the caller's baseUri instead of BaseHttpUrl and lets the caller choose
        /// the HttpMethod. A null baseUri throws ArgumentNullException, and a relative one throws
        /// UriFormatException.
        /// </summary>
        protected virtual async Task<TResponseType> CustomRequestJsonData<TResponseType>(string dataUri, string baseUri, CancellationToken cancellationToken, HttpMethod method, Dictionary<string, object> queryParams = null, object jsonObject = null) where TResponseType : IZenvariaRestResponse, new()
        {
            var restUri = RestUriFromDataUri(dataUri, queryParams);

            var fullUri = new Uri(new Uri(baseUri), restUri);

            return await ZenvariaRestService.CustomRequestJsonData<TResponseType>(fullUri, cancellationToken, method, jsonObject);
        }

        protected virtual async Task<TResponseType> GetData<TResponseType>(string dataUri, CancellationToken cancellationToken, Dictionary<string, object> queryParams = null) where TResponseType : IZenvariaRestResponse, new()
        {
            var restUri = RestUriFromDataUri(dataUri, queryParams);

            var fullUri = new Uri(BaseHttpUrl, restUri);

            return await ZenvariaRestService.GetData<TResponseType>(fullUri, cancellationToken);
        }

        /// <summary>
        /// formData goes to the service separately from queryParams, which only shape the URI.
        /// </summary>
        protected virtual async Task<TResponseType> PostData<TResponseType>(string dataUri, CancellationToken cancellationToken, Dictionary<string, object> queryParams = null, Dictionary<string, object> formData = null) where TResponseType : IZenvariaRestResponse, new()
        {
            var restUri = RestUriFromDataUri(dataUri, queryParams);

            var fullUri = new Uri(BaseHttpUrl, restUri);

            return await ZenvariaRestService.PostData<TResponseType>(fullUri, cancellationToken, formData);
        }

        protected virtual async Task<TResponseType> PostJsonData<TResponseType>(string dataUri, CancellationToken cancellationToken, Dictionary<string, object> queryParams = null, object jsonObject = null) where TResponseType : IZenvariaRestResponse, new()
        {
            var restUri = RestUriFromDataUri(dataUri, queryParams);

            var fullUri = new Uri(BaseHttpUrl, restUri);

            return await ZenvariaRestService.PostJsonData<TResponseType>(fullUri, cancellationToken, jsonObject);
        }

        /// <summary>
        /// Only null counts as invalid, so an empty string passes. The same list is changed and
        /// returned, so calls can be chained to collect every missing property name.
        /// </summary>
        protected List<string> AddPropertyIfInvalid(List<string> existingList, string property, string propertyName)
        {
            if (property == null)
            {
                existingList.Add(propertyName);
            }
            return existingList;
        }

        protected async Task<bool> ShowDebugMessageIfInvalidPropertiesAsync(List<string> invalidProperties, string title, string message = null)
        {
            return await ZenvariaRestService.ShowDebugMessageIfInvalidPropertiesAsync(invalidProperties, title, message);
        }

        protected IUserDialogRepository UserDialogRepository { get; }
        protected IConfigService ConfigService { get; }
        protected IZenvariaRestService ZenvariaRestService { get; }
    }
}
