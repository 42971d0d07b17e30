/*
 * Loads Lasernet translation sources, with their translation targets expanded, from a custom
 * Business Central endpoint, using the HQ client state when none is given.
 */
using ValsaTor.BC.Models.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Http;
using ValsaTor.Common;
using ValsaTor.Connections;
using ValsaTor.Helpers;

namespace ValsaTor.BC.FactoryClasses
{
	public class LasernetFactory
	{
		private readonly BcConnect conn;

		/// <summary>
		/// A null or empty client state falls back to StaticVariables.CurrentHqClientState.
		/// </summary>
		public LasernetFactory(string clientState)
		{
			if (string.IsNullOrEmpty(clientState))
			{
				clientState = StaticVariables.CurrentHqClientState;
			}
			conn = new BcConnect(clientState);
		}

		public PrilaLinTranslationSources RetrieveTranslations()
		{
			var url = $"/api/pritelin/lasernet/v1.0/companies({conn.GetCompanyGuid()})/translationSources?$expand=translationTargets";
			var translationSources = JsonConvert.DeserializeObject<PrilaLinTranslationSources>(conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>()).Content);
			// Throws instead of returning an empty result, so callers get either a non-empty set
			// or an exception.
			if (translationSources != null && translationSources.value.Length > 0) return translationSources;
			throw new Exception("Could not retrieve Lasernet translations");
		}
	}
}
