/*
 * Wraps an HTTP client that POSTs a caller-supplied XML telegram string to a fixed endpoint, with
 * the base URL read from application settings under a development or production key chosen once in
 * the constructor.
 */
using CCUtilities.Wrappers;
using RestSharp;
using System.Threading.Tasks;

namespace ValsaTor.Helpers
{
	public class ApportRequestWrapper
	{
		private HttpRequestWrapper Client { get; set; }
		private string Endpoint { get; set; } = "/ApportInterfaceIn";

		public ApportRequestWrapper(bool isDevelopment)
		{
			if (isDevelopment)
			{
				this.Client = new HttpRequestWrapper(System.Configuration.ConfigurationManager.AppSettings["Wms:Apport:Development:BaseUrl"]);
			}
			else
			{
				this.Client = new HttpRequestWrapper(System.Configuration.ConfigurationManager.AppSettings["Wms:Apport:Production:BaseUrl"]);
			}

			this.Client.AddDefaultHeader("Content-Type", "application/json");
		}

		public async Task<RestResponse> SendApportRequest(string xmlTelegram)
		{
			var request = new RestRequest(Endpoint, Method.Post);
			request.AddBody(xmlTelegram);

			// The response comes back unchecked, so callers must inspect its status themselves.
			var response = await this.Client.ExecuteRequest(request);
			return response;
		}

	}
}
