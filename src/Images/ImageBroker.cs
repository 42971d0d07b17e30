/*
 * Drains delete requests for product images from two subscriber queue tables. For the web API
 * queue, each file is soft-deleted in the database and removed from the bucket. Each distinct item
 * number then gets a timestamp update and a full-load staging row, and queue rows are removed as
 * the loop goes. For the other queue, each file is deleted through the remote service, and its
 * queue row is removed only when that succeeds.
 */
using ValsaTor.Images.Handlers;
using CCUtilities.Helpers;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace ValsaTor.Images
{
	public class ImageBroker
	{
		private ImageHandlerDigitalOcean ImagesHandlerDigitalOcean { get; set; }
		private ImageHandlerBc ImagesHandlerBc { get; set; }
		private ImageHandlerPim ImagesHandlerPim { get; set; }

		public ImageBroker()
		{
			ImagesHandlerDigitalOcean = new ImageHandlerDigitalOcean();
			ImagesHandlerBc = new ImageHandlerBc();
			ImagesHandlerPim = new ImageHandlerPim();
		}

		public void ProcessDeletedImages()
		{
			ProcessDeletedImagesForWebApi();
			ProcessDeletedImagesForPim();
		}
		private void ProcessDeletedImagesForWebApi()
		{
			// Sorting by Itemnumber keeps each item's rows together, which the change detection in
			// the loop below relies on.
			var sql = @"SELECT DISTINCT tt.[SourceRowID]
                                          ,tt.[Itemnumber]
                                          ,pif.[Filename]
                           FROM [DatahubSubscriber_Webapi].[dbo].[TransactionTable] tt
                           JOIN [DatahubMaster].[masterdb].[ProductImageFiles] pif ON pif.[Datahub_RowId] = tt.[SourceRowID]
                           WHERE tt.[SourceTable] = 'ProductImages'
                           AND tt.[SubscriberAction] = 'DELETE'
                           ORDER BY tt.[Itemnumber]";

			var sqlForClean = @"DELETE FROM [DatahubSubscriber_Webapi].[dbo].[TransactionTable]
                                   WHERE [SourceRowID] = @sourceRowId
                                   AND [SourceTable] = 'ProductImages'";

			var dt = SqlHelper.GetDataTableMsSql(sql, ConnectionManager.GetDatahubConnection());

			// Holds the item number of the previous row, so the per-item updates run once per item
			// when the number changes. For rows A, A, B, item A is flushed when B arrives, and the
			// check after the loop flushes B.
			string currentItemnumber = "";

			foreach (System.Data.DataRow dr in dt.Rows)
			{
				var itemnumber = dr.Field<string>("Itemnumber");

				if (!string.IsNullOrEmpty(currentItemnumber))
				{
					if (currentItemnumber != itemnumber)
					{
						ImagesHandlerDigitalOcean.UpdateWebApiTimestamp(currentItemnumber);
						ImagesHandlerDigitalOcean.StageUpdateForMagento(currentItemnumber);
					}
				}

				ImagesHandlerDigitalOcean.SoftDeleteInDb(dr.Field<string>("Filename"));
				ImagesHandlerDigitalOcean.DeleteInCdn("w/" + dr.Field<string>("Filename"));

				List<SqlParameter> paramsForClean = new List<SqlParameter>();
				paramsForClean.Add(new SqlParameter("@sourceRowId", dr.Field<int>("SourceRowID")));
				// The queue row is removed right after its file is handled. If either delete above
				// throws, the loop stops before this point, leaving the row and the pending item
				// update for a later run.
				SqlHelper.ExecuteNonQueryMsSql(sqlForClean, ConnectionManager.GetDatahubConnection(), paramsForClean);

				currentItemnumber = itemnumber;
			}

			if (!string.IsNullOrEmpty(currentItemnumber))
			{
				ImagesHandlerDigitalOcean.UpdateWebApiTimestamp(currentItemnumber);
				ImagesHandlerDigitalOcean.StageUpdateForMagento(currentItemnumber);
			}
		}
		private void ProcessDeletedImagesForPim()
		{
			// This query is not sorted or grouped, so each row is handled on its own.
			var sql = @"SELECT tt.[SourceRowID]
                                 ,tt.[Itemnumber]
                                 ,pif.[Filename]
                           FROM [DatahubSubscriber_InRiver].[dbo].[TransactionTable] tt
                           JOIN [DatahubMaster].[masterdb].[ProductImageFiles] pif ON pif.[Datahub_RowId] = tt.[SourceRowID]
                           WHERE tt.[SourceTable] = 'ProductImages'
                           AND tt.[SubscriberAction] = 'DELETE'";

			var sqlForClean = @"DELETE FROM [DatahubSubscriber_InRiver].[dbo].[TransactionTable]
                                   WHERE [SourceRowID] = @sourceRowId
                                   AND [SourceTable] = 'ProductImages'";

			var dt = SqlHelper.GetDataTableMsSql(sql, ConnectionManager.GetDatahubConnection());

			foreach (System.Data.DataRow dr in dt.Rows)
			{
				var success = ImagesHandlerPim.DeleteImageInPim(dr.Field<string>("Filename"));

				// Failed deletes leave their queue row in place, so the next run retries them.
				if (success)
				{
					List<SqlParameter> paramsForClean = new List<SqlParameter>();
					paramsForClean.Add(new SqlParameter("@sourceRowId", dr.Field<int>("SourceRowID")));
					SqlHelper.ExecuteNonQueryMsSql(sqlForClean, ConnectionManager.GetDatahubConnection(), paramsForClean);
				}
			}
		}
	}
}
