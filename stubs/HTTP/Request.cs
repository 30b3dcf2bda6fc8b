// Stand-in for the HTTP client library (HTTP.Request, as ServerRequest.cs calls it): a
// replacement that sends the request with System.Net.Http.HttpClient.
// Send(true) runs the transfer on a worker thread and returns at once; the caller polls isDone
// once per frame on the main thread and then reads response or exception. No callback is made,
// so nothing of the game runs off the main thread. response and exception are written before
// isDone is set (a volatile write), so a reader that sees isDone also sees them.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
		private volatile bool _isDone;

		/// Seconds before the transfer is abandoned with a TimeoutException.
		private const int Timeout = 100;

		private readonly string _method;
		private readonly Uri _uri;
		public byte[] bytes;
		public Response response;
		public Exception exception;

		public Request(string method, string uri)
		{
			_method = method;
			_uri = new Uri(uri);
		}

		public bool isDone { get { return _isDone; } }

		public void AddHeader(string name, string value)
		{
			_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// Starts the transfer; with runAsync false the call waits until the transfer has finished.
		public void Send(bool runAsync = true)
		{
			_isDone = false;
			response = null;
			exception = null;
			Task task = Task.Run(new Func<Task>(Transfer));
			if (!runAsync)
				task.Wait();
		}

		private async Task Transfer()
		{
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(_method), _uri))
				{
					if (bytes != null)
						message.Content = new ByteArrayContent(bytes);
					foreach (KeyValuePair<string, string> h in _headers)
					{
						if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
							message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(Timeout)))
					using (HttpResponseMessage reply = await Client.SendAsync(message, cts.Token).ConfigureAwait(false))
					{
						byte[] body = await reply.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
						response = new Response((int)reply.StatusCode, body);
					}
				}
			}
			catch (OperationCanceledException)
			{
				exception = new TimeoutException("Request timed out after " + Timeout + " s: " + _uri);
			}
			catch (Exception e)
			{
				exception = e;
			}
			finally
			{
				_isDone = true;
			}
		}
	}
}
