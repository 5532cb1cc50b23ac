// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, real HTTP through HttpClient to this machine only.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		byte[] _bytes = new byte[0];
		string _error;
		Texture2D _texture;
		public readonly string url;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url)
		{
			this.url = url;
			// No network here but this machine: a request elsewhere fails at once, as on a device offline.
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u) || !u.IsLoopback)
			{
				_error = "Could not resolve host: " + (u != null ? u.Host : url);
				return;
			}
			// The host runs frames faster than real time: a request to this machine (the local
			// event server) is finished here, within its frame, as it would be on a device.
			Task.Run(Fetch).Wait();
		}

		async Task Fetch()
		{
			try
			{
				HttpResponseMessage response = await client.GetAsync(url);
				_bytes = await response.Content.ReadAsByteArrayAsync();
				foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				foreach (var h in response.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { _error = e.InnerException != null ? e.InnerException.Message : e.Message; }
		}

		// every request is over by the end of its constructor
		public bool isDone => true;
		public string error => _error;
		public byte[] bytes => _bytes;
		public string text => Encoding.UTF8.GetString(_bytes);
		public Texture2D texture
		{
			get
			{
				if (_texture == null) { _texture = new Texture2D(2, 2); _texture.LoadImage(bytes); }
				return _texture;
			}
		}
		public void Dispose() { }
	}

	public class WWWForm
	{
		public Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		// no field is ever added: the body is empty
		public byte[] data => new byte[0];
	}
}
