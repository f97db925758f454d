using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using SimpleJSON;

/// <summary>
/// One call to the game's server. GET sends the fields as the query string, POST as form fields.
/// isSuccess means the HTTP call succeeded and the answer's "code" is 200; responseText is the body.
/// </summary>
public class APIRequest
{
    public delegate void Callback(APIRequest apiRequest, bool isSuccess, string responseText);

    /// <summary>
    /// The server's address; the host sets it.
    /// </summary>
    public static string BaseUrl = "http://127.0.0.1:5000/";

    private string baseUrl;

    /// <summary>
    /// A non-empty url is another base address.
    /// </summary>
    public static APIRequest Create(string url = "")
    {
        APIRequest apiRequest = new APIRequest();
        apiRequest.baseUrl = string.IsNullOrEmpty(url) ? BaseUrl : url;
        return apiRequest;
    }

    public void Send(HTTPMethods method, string path, Dictionary<string, string> fields, Callback callback, object userData = null)
    {
        string url = baseUrl + path;
        if (method == HTTPMethods.Get)
        {
            url += "?" + string.Join("&", fields.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? "")));
        }
        HTTPRequest request = new HTTPRequest(new Uri(url), method, (HTTPRequest req, HTTPResponse resp) =>
        {
            string responseText = resp == null ? null : resp.DataAsText;
            bool isSuccess = false;
            try
            {
                isSuccess = resp.IsSuccess && JSON.Parse(responseText)["code"] == 200;
            }
            catch (Exception)
            {
            }
            callback(this, isSuccess, responseText);
        });
        if (method == HTTPMethods.Post)
        {
            foreach (var pair in fields)
            {
                request.AddField(pair.Key, pair.Value);
            }
        }
        request.Send();
    }
}
