// Stand-in for the Unity engine: forms and web requests, sent as real HTTP POSTs through HttpClient
// (so the usual http_proxy setting applies). Send() finishes the request before it returns.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class AsyncOperation {
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField( string fieldName, string value ) {
			fields.Add( new KeyValuePair<string, string>( fieldName, value ) );
		}

		public void AddField( string fieldName, int value ) {
			AddField( fieldName, value.ToString() );
		}
	}
}

namespace UnityEngine.Networking {
	public class DownloadHandler {
		public string text = string.Empty;
	}

	public class UnityWebRequest : IDisposable {
		string url;
		WWWForm form;
		public bool isNetworkError;
		public bool isHttpError;
		public string error;
		public DownloadHandler downloadHandler = new DownloadHandler();

		public static UnityWebRequest Post( string url, WWWForm form ) {
			return new UnityWebRequest { url = url, form = form };
		}

		public AsyncOperation Send() {
			try {
				// A client a request, so it takes the proxy setting as it is now
				using ( HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds( 10 ) } )
				using ( HttpResponseMessage response = client.PostAsync( url, new FormUrlEncodedContent( form.fields ) ).GetAwaiter().GetResult() ) {
					downloadHandler.text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					isHttpError = !response.IsSuccessStatusCode;
					error = isHttpError ? string.Format( "HTTP/1.1 {0} {1}", (int)response.StatusCode, response.ReasonPhrase ) : null;
				}
			}
			catch ( Exception e ) when ( e is HttpRequestException || e is TaskCanceledException ) {
				isNetworkError = true;
				error = e.Message;
			}
			return new AsyncOperation();
		}

		public void Dispose() {
		}
	}
}
