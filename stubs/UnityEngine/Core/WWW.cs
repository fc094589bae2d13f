// Stand-in for the Unity engine's WWW: downloads a URL in the background (http/https through HttpClient, file:// from disk), a POST when given a body; a coroutine can wait for it.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Starts the fetch on a thread-pool task in the constructor, so the request runs at once.
	/// isDone, error and text only report results once that task has set _done. Dispose cancels a
	/// fetch that is still running, and the fetch then ends with the error "Aborted".
	/// </summary>
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient();

		readonly string _url;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		byte[] _bytes;
		string _error;
		string _text;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			_url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Hashtable headers)
		{
			byte[] result = null;
			string error = null;
			try
			{
				Uri uri;
				if (!Uri.TryCreate(_url, UriKind.Absolute, out uri))
				{
					error = "Invalid URL: " + _url;
				}
				else if (uri.IsFile)
				{
					result = await File.ReadAllBytesAsync(uri.LocalPath, _cancel.Token);
				}
				else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				{
					using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
					{
						if (postData != null)
						{
							request.Content = new ByteArrayContent(postData);
						}
						AddHeaders(request, headers);
						using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token))
						{
							result = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
							if (!response.IsSuccessStatusCode)
							{
								error = (int)response.StatusCode + " " + response.ReasonPhrase;
							}
						}
					}
				}
				else
				{
					error = "Unsupported URL: " + _url;
				}
			}
			catch (OperationCanceledException)
			{
				error = "Aborted";
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			_bytes = result;
			_error = error;
			_done = true;
		}

		static void AddHeaders(HttpRequestMessage request, Hashtable headers)
		{
			if (headers == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in headers)
			{
				string name = Convert.ToString(entry.Key);
				string value = Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
				if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
				{
					// the client sends the body's real length
					continue;
				}
				if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
				{
					MediaTypeHeaderValue type;
					if (MediaTypeHeaderValue.TryParse(value, out type))
					{
						request.Content.Headers.ContentType = type;
					}
					continue;
				}
				if (!request.Headers.TryAddWithoutValidation(name, value) && request.Content != null)
				{
					request.Content.Headers.TryAddWithoutValidation(name, value);
				}
			}
		}

		public string url
		{
			get { return _url; }
		}

		public bool isDone
		{
			get { return _done; }
		}

		// Null unless the download failed.
		public string error
		{
			get { return _done ? _error : null; }
		}

		// The downloaded bytes as text (UTF-8 unless a byte order mark says otherwise); empty until done.
		public string text
		{
			get
			{
				if (!_done || _bytes == null)
				{
					return "";
				}
				if (_text == null)
				{
					using (StreamReader reader = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true))
					{
						_text = reader.ReadToEnd();
					}
				}
				return _text;
			}
		}

		// Stops the download if it still runs.
		public void Dispose()
		{
			if (!_done)
			{
				_cancel.Cancel();
			}
		}
	}
}
