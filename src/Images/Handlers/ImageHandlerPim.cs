/*
 * Removes an image from a remote service. It first looks up the image's link and entity IDs in a
 * datahub mirror table, then issues REST deletes for both. The base URL and API key come from the
 * secrets connector when the handler is built.
 */
using CCUtilities.Helpers;
using CCUtilities.Wrappers;
using RestSharp;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace ValsaTor.Images.Handlers
{
	public class ImageHandlerPim
	{
		private HttpRequestWrapper HttpRequestWrapper { get; set; }
		public ImageHandlerPim()
		{
			this.HttpRequestWrapper = new HttpRequestWrapper(VaultConnector.SecretsConnector.GetSecretValue("InRiver-RestUrl"));
			this.HttpRequestWrapper.AddDefaultHeader("X-inRiver-APIKey", VaultConnector.SecretsConnector.GetSecretValue("InRiver-ApiKey"));
		}

		/// <summary>
		/// Deletes the link before the entity and stops at the first non-success status. If the
		/// link delete succeeds but the entity delete fails, the method returns false with the link
		/// already gone. It also returns false when no match is found.
		/// </summary>
		public bool DeleteImageInPim(string filename)
		{
			if (TryFindImageInPim(filename, out (int LinkId, int DestinationID) result))
			{
				// delete Link
				var deleteLinkRequest = new RestRequest($"links/{result.LinkId}", Method.Delete);
				var responseForLinkDelete = HttpRequestWrapper.ExecuteRequest(deleteLinkRequest).GetAwaiter().GetResult();
				if (!responseForLinkDelete.IsSuccessStatusCode)
				{
					return false;
				}

				// delete Entity
				var deleteEntityRequest = new RestRequest($"entities/{result.DestinationID}", Method.Delete);
				var responseForEntityDelete = HttpRequestWrapper.ExecuteRequest(deleteEntityRequest).GetAwaiter().GetResult();
				if (!responseForEntityDelete.IsSuccessStatusCode)
				{
					return false;
				}

				return true;
			}
			return false;
		}

		private bool TryFindImageInPim(string fileToFind, out (int LinkId, int DestinationID) result)
		{
			string entityType = "Resource";
			string linkType = "ItemResource";

			// The link type depends on the filename, compared case-insensitively: "v100a.png"
			// gives InspirationRessource, "v100.png" gives StepImage, and "12345.png" keeps
			// ItemResource.
			if (fileToFind.ToLower().StartsWith('v'))
			{
				if (fileToFind.ToLower().Contains('a') || fileToFind.ToLower().Contains('b'))
				{
					linkType = "InspirationRessource";
				}
				else
				{
					linkType = "StepImage";
				}
			}

			// The inner SELECT must yield at most one entity row, or SQL Server raises an error.
			// TOP (1) without ORDER BY picks an arbitrary link when several match.
			var sql = @"SELECT TOP (1) [LinkId]
                                         ,[DestinationID]
                           FROM [DatahubMaster].[pim].[Link]
                           WHERE DestinationId = (SELECT InRiverId
                                                  FROM [DatahubMaster].[pim].[Entity]
                                                  WHERE EntityName = @fileToDelete AND EntityType = @entityType AND Datahub_Deleted = 0)
                           AND LinkType = @linkType
                           AND Datahub_Deleted = 0";

			List<SqlParameter> sqlParameters = new List<SqlParameter>();
			sqlParameters.Add(new SqlParameter("@fileToDelete", fileToFind));
			sqlParameters.Add(new SqlParameter("@entityType", entityType));
			sqlParameters.Add(new SqlParameter("@linkType", linkType));
			var dt = SqlHelper.GetDataTableMsSql(sql, ConnectionManager.GetDatahubConnection(), sqlParameters);

			if (dt.Rows.Count > 0)
			{
				var dr = dt.Rows[0];
				// Field<int> throws if either column is NULL.
				result = (dr.Field<int>("LinkId"), dr.Field<int>("DestinationID"));
				return true;
			}
			else
			{
				result = (0, 0);
				return false;
			}
		}
	}
}
