/*
 * Base for repositories that read JSON over HTTP into model objects. Each GetAsync call builds a
 * new client with Basic authorization and a JSON Accept header. It then downloads the URL as a
 * string and deserializes it on a pool thread.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace PubgCompanion.Core.Repositories
{
	public abstract class BaseWebRepository
	{
		#region Methods

		private HttpClient CreateHttpClient()
		{
			var httpClient = new HttpClient
			{
				DefaultRequestHeaders =
				{
					Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"pubg:TODO_PASSWORD")))
				}
			};

			httpClient.DefaultRequestHeaders
					  .Accept
					  .Add(new MediaTypeWithQualityHeaderValue("application/json"));

			return httpClient;
		}

		protected async Task<T> GetAsync<T>(string url) where T : new()
		{
			var httpClient = CreateHttpClient();

			try
			{
				var response = await httpClient.GetStringAsync(url);

				return await Task.Run(() => JsonConvert.DeserializeObject<T>(response));
			}
			catch
			{
				// Any failure, whether network or parsing, yields an empty new T instead of an
				// exception.
				return new T();
			}
		}

		#endregion
	}
}
