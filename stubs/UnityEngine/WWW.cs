// Stand-in for Unity's WWW: real HTTP through .NET's HttpClient, sent through the proxy in the http_proxy environment
// variable (the setting that points the game's server addresses at the server stand-in on this machine). The variable is
// read at each request: .NET's own default proxy reads it once, at the first use of any HttpClient.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { Proxy = new EnvProxy() }) { Timeout = TimeSpan.FromSeconds(30) };
		private Task m_Task;
		private string m_Text;
		private string m_Error;
		private Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				if (headers != null && headers.ContainsKey("Content-Type"))
				{
					req.Content.Headers.TryAddWithoutValidation("Content-Type", headers["Content-Type"]);
				}
			}
			m_Task = Send(req);
		}

		private async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await s_Client.SendAsync(req).ConfigureAwait(false))
				{
					m_Headers["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (var h in res.Headers) m_Headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					foreach (var h in res.Content.Headers) m_Headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					m_Text = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
				m_Text = "";
			}
		}

		// The frame waits a little for the network, so a reply on this machine comes within a frame or two
		public bool isDone
		{
			get
			{
				if (!m_Task.IsCompleted) m_Task.Wait(20);
				return m_Task.IsCompleted;
			}
		}

		public string text { get { return isDone ? m_Text : null; } }
		public string error { get { return isDone ? m_Error : null; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_Headers : new Dictionary<string, string>(); } }

		public void Dispose() { }

		// http_proxy as it is now ("http://127.0.0.1:8080" or "127.0.0.1:8080"); unset: direct
		private sealed class EnvProxy : IWebProxy
		{
			private static string Setting { get { return Environment.GetEnvironmentVariable("http_proxy"); } }
			public ICredentials Credentials { get; set; }
			public bool IsBypassed(Uri host) { return string.IsNullOrEmpty(Setting); }
			public Uri GetProxy(Uri destination) { return new Uri(Setting.Contains("://") ? Setting : "http://" + Setting); }
		}
	}
}
