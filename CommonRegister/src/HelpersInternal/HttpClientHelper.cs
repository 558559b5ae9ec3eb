/*
 * Post and Get both funnel into Send, which builds the URL from ApiUrl, adds the JSON body and
 * headers, and blocks on the shared client. It maps the answer's code string onto EnumResultType.
 * The success callback runs only when that code is Success, before the result is returned. Any
 * thrown exception is logged and becomes NetworkError or UnkownException, so callers always
 * receive an int.
 */
using CommonRegister.Enums;
using CommonRegister.Helpers;
using CommonRegister.Models.HttpJsons;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CommonRegister.HelpersInternal
{
    /// <summary>
    /// Synchronous calls to the account API at ProductInfo.ApiUrl. Each answer is a ResponseJson
    /// whose code names the result; the result is returned as (int)EnumResultType.
    /// </summary>
    static class HttpClientHelper
    {
        /// <summary>
        /// One client serves all calls; a request running past 20 seconds is cancelled, surfacing
        /// as TaskCanceledException and so as NetworkError.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        internal static int Post<T>(string relPath, object body, Action<T> onSuccess, Dictionary<string, string> headers = null)
        {
            return Send(HttpMethod.Post, relPath, body, onSuccess, headers);
        }

        internal static int Get<T>(string relPath, Action<T> onSuccess, Dictionary<string, string> headers = null)
        {
            return Send(HttpMethod.Get, relPath, null, onSuccess, headers);
        }

        private static int Send<T>(HttpMethod method, string relPath, object body, Action<T> onSuccess, Dictionary<string, string> headers)
        {
            try
            {
                // TrimEnd keeps one slash when an ApiUrl ending in "/" is joined with a relPath
                // such as "/api/v1/oauth/token", so relPath must begin with "/". A null
                // ProductInfo throws here and ends as UnkownException.
                var request = new HttpRequestMessage(method, ResourceDictionaryHelper.ProductInfo.ApiUrl.TrimEnd('/') + relPath);
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // Header format checks are skipped; a header the request collection
                        // refuses, such as a content header, is silently left out.
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = Client.Send(request))
                using (var reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    var answer = JsonConvert.DeserializeObject<ResponseJson<T>>(reader.ReadToEnd());
                    // An empty or unparseable body, or a code naming no member, counts as
                    // UnkownException; the name match is case-sensitive.
                    if (answer == null || !Enum.TryParse(answer.code, out EnumResultType result))
                    {
                        return (int)EnumResultType.UnkownException;
                    }
                    if (result == EnumResultType.Success)
                    {
                        onSuccess(answer.data);
                    }
                    return (int)result;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                LogHelper.WriteErrorLog("HttpClientHelper - " + relPath + " Network Error, Error Info: " + ex);
                return (int)EnumResultType.NetworkError;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("HttpClientHelper - " + relPath + " Error, Error Info: " + ex);
                return (int)EnumResultType.UnkownException;
            }
        }
    }
}
