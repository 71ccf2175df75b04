/*
 * Builds GET URLs and form-encoded POST bodies from flat name/value argument lists, and reads one
 * query parameter from a URL, returning an empty string rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Web;

namespace Utilities.Http
{
    public static class HttpHelper
    {
        public static string BuildGetRequest(string baseUrl, bool removePort, bool urlEncodeParameters, params string[] parameters)
        {
            UriBuilder builder = new UriBuilder(baseUrl);
            NameValueCollection query = HttpUtility.ParseQueryString(builder.Query);

            if (parameters.Length % 2 == 0)
            {
                // The indexer overwrites, so a name that is repeated or already in the base URL
                // keeps its last value.
                for (int i = 0; i < parameters.Length - 1; i += 2)
                    query[parameters[i]] = parameters[i + 1];
            }

            string queryString = string.Empty;

            if (urlEncodeParameters)
                builder.Query = query.ToString();
            else if (query.Count > 0)
            {
                // The builder's own query is already in the collection, so it is cleared here and
                // every parameter is written once, in the appended string.
                builder.Query = string.Empty;
                // Names and values are written unescaped; only the urlEncodeParameters path
                // encodes them, through the collection's ToString.
                foreach (string key in query)
                    queryString += "&" + key + "=" + query[key];

                queryString = "?" + queryString.TrimStart('&');
            }

            // The component set leaves out Port, so only the port is dropped from the URL.
            if (removePort)
                return builder.Uri.GetComponents(UriComponents.Scheme | UriComponents.UserInfo | UriComponents.Host | UriComponents.Path |
                    UriComponents.Query | UriComponents.Fragment, UriFormat.UriEscaped) + queryString;
            else
                return builder.Uri.GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped) + queryString;
        }

        public static FormUrlEncodedContent BuildPostContent(params string[] parameters)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();

            if (parameters.Length % 2 == 0)
            {
                // Add throws ArgumentException on a repeated name, and an odd count yields empty
                // content.
                for (int i = 0; i < parameters.Length - 1; i += 2)
                    fields.Add(parameters[i], parameters[i + 1]);
            }

            return new FormUrlEncodedContent(fields);
        }

        public static string GetUrlParameter(string url, string parameter)
        {
            try
            {
                // An unparsable or relative URL throws and a missing name gives null; both come
                // back as an empty string.
                return HttpUtility.ParseQueryString(new Uri(url).Query).Get(parameter) ?? String.Empty;
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}
