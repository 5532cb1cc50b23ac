// Stand-in for UnityHTTP (HTTP.Request, HTTP.Response): real HTTP through HttpClient.
// Send performs the request synchronously, so isDone is already true when it returns.
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public string method;
		public string uri;
		public byte[] bytes;
		public bool isDone;
		public Exception exception;
		public Response response;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		public Request(string uri, WWWForm form)
		{
			method = "POST";
			this.uri = uri;
			bytes = form.data;
			foreach (var h in form.headers)
				headers[h.Key] = h.Value;
		}

		public void SetHeader(string name, string value)
		{
			headers[name] = value;
		}

		public void Send(Action<Request> callback = null)
		{
			try
			{
				var message = new HttpRequestMessage(new HttpMethod(method), uri);
				if (bytes != null)
					message.Content = new ByteArrayContent(bytes);
				foreach (var h in headers)
				{
					if (h.Key == "Content-Type")
					{
						if (message.Content == null)
							message.Content = new ByteArrayContent(new byte[0]);
						message.Content.Headers.Remove(h.Key);
						message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else
						message.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (HttpResponseMessage answer = client.Send(message))
				{
					response = new Response();
					response.status = (int)answer.StatusCode;
					response.Bytes = answer.Content.ReadAsByteArrayAsync().Result;
				}
			}
			catch (Exception e)
			{
				exception = e;
			}
			isDone = true;
			if (callback != null)
				callback(this);
		}
	}

	/// <summary>
	/// Keeps only the status code and body, with no response headers, unlike UnityHTTP's Response,
	/// which also lets callers read the headers.
	/// </summary>
	public class Response
	{
		public int status;
		public byte[] Bytes;

		public string Text
		{
			get { return System.Text.Encoding.UTF8.GetString(Bytes); }
		}
	}
}
