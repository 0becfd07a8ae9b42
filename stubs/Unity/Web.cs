// Stand-in for Unity's JsonUtility, WWWForm and UnityWebRequest, handed on to System.Text.Json and HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Task task;
        internal override bool Done => task.IsCompleted;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unlike Unity's enum, this one has no DataProcessingError value, so no request handled
        /// here can end with that result.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }
        static readonly HttpClient client = new HttpClient();
        readonly HttpRequestMessage request;
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        /// <summary>The setting GAME_API, when set, takes the place of the URL's scheme, host and port.</summary>
        UnityWebRequest(string url, WWWForm form)
        {
            var api = Environment.GetEnvironmentVariable("GAME_API");
            var uri = new Uri(url);
            request = new HttpRequestMessage(HttpMethod.Post, string.IsNullOrEmpty(api) ? uri : new Uri(new Uri(api), uri.PathAndQuery))
            {
                Content = new FormUrlEncodedContent(form.fields)
            };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);
        /// <summary>
        /// Unlike Unity, a failed add is silently dropped here rather than rejected.
        /// HttpRequestHeaders refuses content headers such as Content-Type, so setting one this way
        /// never reaches the request.
        /// </summary>
        public void SetRequestHeader(string name, string value) => request.Headers.TryAddWithoutValidation(name, value);

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                using var response = await client.SendAsync(request);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        public void Dispose() => request.Dispose();
    }
}
