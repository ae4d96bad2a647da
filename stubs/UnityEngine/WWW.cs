// Stand-in for the engine's WWW: a real HTTP GET on a background task; a coroutine yielding it resumes
// once it is done.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient s_client = new HttpClient();
		internal readonly Task m_task;
		volatile bool m_done;
		string m_text = "";
		string m_error;

		public WWW(string url)
		{
			m_task = Task.Run(async () => {
				try {
					using (HttpResponseMessage response = await s_client.GetAsync(url)) {
						m_text = await response.Content.ReadAsStringAsync();
						if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				} catch (Exception e) {
					m_error = e.Message;
				}
				m_done = true;
			});
		}

		public string text { get { return m_done ? m_text : ""; } }
		public string error { get { return m_done ? m_error : null; } }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
