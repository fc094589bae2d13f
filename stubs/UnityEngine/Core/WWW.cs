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
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;
		string m_Text;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			m_Url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Hashtable headers)
		{
			byte[] result = null;
			string error = null;
			try
			{
				Uri uri;
				if (!Uri.TryCreate(m_Url, UriKind.Absolute, out uri))
				{
					error = "Invalid URL: " + m_Url;
				}
				else if (uri.IsFile)
				{
					result = await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token);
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
						using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
						{
							result = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
							if (!response.IsSuccessStatusCode)
							{
								error = (int)response.StatusCode + " " + response.ReasonPhrase;
							}
						}
					}
				}
				else
				{
					error = "Unsupported URL: " + m_Url;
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
			m_Bytes = result;
			m_Error = error;
			m_Done = true;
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
			get { return m_Url; }
		}

		public bool isDone
		{
			get { return m_Done; }
		}

		// Null unless the download failed.
		public string error
		{
			get { return m_Done ? m_Error : null; }
		}

		// The downloaded bytes as text (UTF-8 unless a byte order mark says otherwise); empty until done.
		public string text
		{
			get
			{
				if (!m_Done || m_Bytes == null)
				{
					return "";
				}
				if (m_Text == null)
				{
					using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
					{
						m_Text = reader.ReadToEnd();
					}
				}
				return m_Text;
			}
		}

		// Stops the download if it still runs.
		public void Dispose()
		{
			if (!m_Done)
			{
				m_Cancel.Cancel();
			}
		}
	}
}
