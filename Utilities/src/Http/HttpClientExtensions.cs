/*
 * Adds a PatchAsync extension that wraps the given content in a PATCH request and sends it through
 * the client's SendAsync.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Utilities.Http
{
    public static class HttpClientExtensions
    {
        public static async Task<HttpResponseMessage> PatchAsync(this HttpClient client, string requestUri, HttpContent content)
        {
            var method = new HttpMethod("PATCH");
            var request = new HttpRequestMessage(method, requestUri)
            {
                Content = content
            };

            return await client.SendAsync(request);
        }
    }
}
