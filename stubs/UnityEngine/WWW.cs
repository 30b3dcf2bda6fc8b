// Stand-in for the Unity engine: UnityEngine.WWW. http and https addresses are fetched with
// System.Net.Http on a worker thread; file:// addresses (and plain file paths) are read from disk.
// isDone turns true when the request has finished, so a coroutine may yield the WWW.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient Client = new HttpClient();

		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		byte[] _bytes;
		string _error;
		AssetBundle _assetBundle;
		int _cacheVersion = -1;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			Uri uri;
			bool absolute = Uri.TryCreate(url, UriKind.Absolute, out uri);
			if (absolute && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				Task.Run(() => Fetch(uri));
			}
			else
			{
				ReadFile(absolute && uri.IsFile ? uri.LocalPath : url);
			}
		}

		void ReadFile(string path)
		{
			try
			{
				_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				_error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + path : e.Message;
			}
			_done = true;
		}

		async Task Fetch(Uri uri)
		{
			try
			{
				using (HttpResponseMessage response = await Client.GetAsync(uri, _cancel.Token).ConfigureAwait(false))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				_error = "Request aborted";
			}
			catch (Exception e)
			{
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			_done = true;
		}

		public bool isDone { get { if (_done) RecordInCache(); return _done; } }

		// A finished download through LoadFromCacheOrDownload is recorded in Caching (on the caller's
		// thread, the first time the result is looked at).
		void RecordInCache()
		{
			if (_cacheVersion < 0) return;
			if (_error == null) Caching.Store(url, _cacheVersion);
			_cacheVersion = -1;
		}

		public float progress { get { return _done ? 1f : 0f; } }

		// Null while the request runs and when it succeeded.
		public string error { get { return isDone ? _error : null; } }

		// The fetched data as a bundle; null while running, after an error or when there is no data.
		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || _error != null) return null;
				if (_assetBundle == null)
				{
					_assetBundle = AssetBundle.LoadFromMemory(_bytes);
					if (_assetBundle != null) _assetBundle.name = Path.GetFileName(url);
				}
				return _assetBundle;
			}
		}

		// Fetched like any address; once it has arrived, the url and version are cached.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url);
			www._cacheVersion = version;
			if (www._done) www.RecordInCache();
			return www;
		}

		// Form encoding: spaces become '+', other reserved characters %XX of their UTF-8 bytes.
		public static string EscapeURL(string s)
		{
			return s == null ? null : System.Net.WebUtility.UrlEncode(s);
		}

		public void Dispose()
		{
			if (!_done) _cancel.Cancel();
		}
	}
}
