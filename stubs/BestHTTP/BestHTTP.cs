// Small working replacement for BestHTTP: Send() makes the real request with System.Net.Http
// (blocking) and the callback runs in the engine's next frame, from the Update of a hidden
// MonoBehaviour, as BestHTTP calls back on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }
    public enum HTTPRequestStates { Initial, Finished, Error }
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Encoding.UTF8.GetString(Data);

        public Texture2D DataAsTexture2D
        {
            get
            {
                var texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                texture.LoadImage(Data);
                return texture;
            }
        }
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient();
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public Uri Uri { get; }
        public object Tag { get; set; }
        public bool DisableCache { get; set; }
        public HTTPRequestStates State { get; private set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));

        public HTTPRequest Send()
        {
            HTTPResponse response = null;
            try
            {
                var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
                if (method == HTTPMethods.Post) message.Content = new FormUrlEncodedContent(fields);
                var answer = client.Send(message);
                response = new HTTPResponse { StatusCode = (int)answer.StatusCode, Data = answer.Content.ReadAsByteArrayAsync().Result };
                State = HTTPRequestStates.Finished;
            }
            catch (Exception e)
            {
                Debug.LogWarning("HTTP " + Uri + ": " + e.Message);
                State = HTTPRequestStates.Error;
            }
            Callbacks.Add(() => callback(this, response));
            return this;
        }
    }

    /// <summary>The hidden MonoBehaviour that runs the finished requests' callbacks, one frame later.</summary>
    class Callbacks : MonoBehaviour
    {
        static Callbacks instance;
        readonly List<(int frame, Action call)> queue = new List<(int, Action)>();

        internal static void Add(Action call)
        {
            if (instance == null) instance = new GameObject("[BestHTTP]").AddComponent<Callbacks>();
            instance.queue.Add((PlayerLoop.frameCount, call));
        }

        void Update()
        {
            foreach (var item in queue.ToArray())
                if (item.frame < PlayerLoop.frameCount)
                {
                    queue.Remove(item);
                    PlayerLoop.Guard(item.call);
                }
        }
    }
}
