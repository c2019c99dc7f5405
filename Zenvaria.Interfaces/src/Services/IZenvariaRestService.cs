/*
 * Defines a generic HTTP client contract in which each request method is asynchronous and takes a
 * Uri and a CancellationToken. Each one returns a response type that implements
 * IZenvariaRestResponse and has a parameterless constructor. Request bodies are passed either as
 * form data dictionaries or as JSON objects. HandleException turns an exception into the same
 * response type synchronously.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Base;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// ZenvariaRestService interface for mobile
    /// DELETE / GET / POST / PUT with raw JSON data and form object data + error handling
    /// </summary>
    public interface IZenvariaRestService
    {
        Task<TResponseType> DeleteData<TResponseType>(Uri uri, CancellationToken cancellationToken)
            where TResponseType : IZenvariaRestResponse, new();

        Task<TResponseType> DeleteJsonData<TResponseType>(Uri uri, CancellationToken cancellationToken, object jsonObject = null)
            where TResponseType : IZenvariaRestResponse, new();

        /// <summary>
        /// This is the only request method whose HTTP verb the caller supplies; the others fix the
        /// verb by their name.
        /// </summary>
        Task<TResponseType> CustomRequestJsonData<TResponseType>(Uri uri, CancellationToken cancellationToken, HttpMethod method, object jsonObject = null) 
            where TResponseType : IZenvariaRestResponse, new();

        Task<TResponseType> GetData<TResponseType>(Uri uri, CancellationToken cancellationToken)
            where TResponseType : IZenvariaRestResponse, new();

        Task<TResponseType> PostData<TResponseType>(Uri uri, CancellationToken cancellationToken, Dictionary<string, object> formData = null)
            where TResponseType : IZenvariaRestResponse, new();

        Task<TResponseType> PostJsonData<TResponseType>(Uri uri, CancellationToken cancellationToken, object jsonObject = null)
            where TResponseType : IZenvariaRestResponse, new();

        /// <summary>
        /// The new() constraint lets an implementation create an empty response to carry the error.
        /// </summary>
        TResponseType HandleException<TResponseType>(Exception e) where TResponseType : IZenvariaRestResponse, new();

        Task<bool> ShowDebugMessageIfInvalidPropertiesAsync(List<string> invalidProperties, string title, string message = null);
    }
}
