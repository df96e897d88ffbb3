// Stand-in for the embedded CEF browser asset, not the browser: it renders nothing, remembers the page
// it was sent to and the last reply, and lets the start play the page's part by sending a query.
using System;
using UnityEngine;

namespace SimpleWebBrowser
{
    public class WebBrowser : MonoBehaviour
    {
        public string url;
        public string lastResponse;
        public event Action<string> OnJSQuery;

        public void RespondToJSQuery(string response) => lastResponse = response;

        /// <summary>Stand-in: the page sends a query; returns the reply given to it, if any.</summary>
        public string Query(string query)
        {
            lastResponse = null;
            OnJSQuery?.Invoke(query);
            return lastResponse;
        }
    }

    public class WebBrowser2D : WebBrowser
    {
        public void ChangeWebsite(string url) => this.url = url;
    }
}
