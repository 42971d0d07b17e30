/*
 * Carries out the web-side effects of an image deletion. It flags the image row inactive, touches
 * the product timestamp and queues the item in magentofullloaditems through SQL on the web API
 * connection, and it removes the file from an object bucket. Each method works independently, so
 * the caller sets the order.
 */
using CCUtilities.Helpers;
using CCUtilities.Models.Helpers;
using Npgsql;
using System.Collections.Generic;

namespace ValsaTor.Images.Handlers
{
	public class ImageHandlerDigitalOcean
	{
		private Photo.BucketHelper BucketHelper { get; set; }
		public ImageHandlerDigitalOcean()
		{
			// Bucket name and region are fixed constants, not read from configuration.
			BucketHelper = new Photo.BucketHelper(CCUtilities.Models.Helpers.BucketHelper.DigitalOceanBucketName.CcBcFilesDev, CCUtilities.Models.Helpers.BucketHelper.DigitalOceanBucketRegion.AMS3);
		}

		public void SoftDeleteInDb(string filename)
		{
			// Updates every row with this filename, including none; rows are kept but marked
			// inactive.
			var sql = @"UPDATE productimages
                           SET active = 0, timestamp = CURRENT_TIMESTAMP
                           WHERE filename = @filename";

			List<NpgsqlParameter> sqlParameters = new List<NpgsqlParameter>();
			sqlParameters.Add(new NpgsqlParameter("@filename", filename));
			SqlHelper.ExecuteNonQueryNpgSql(sql, ConnectionManager.GetWebapiConnection(), sqlParameters);
		}

		public void DeleteInCdn(string filename)
		{
			// Blocks on the asynchronous delete, so any exception it raises surfaces in the
			// caller's thread.
			BucketHelper.DeleteObject(filename).GetAwaiter().GetResult();
		}

		public void StageUpdateForMagento(string itemnumber)
		{
			// Each call inserts a new row for the item.
			var sql = @"INSERT INTO magentofullloaditems
                            ( itemnumber )
                            VALUES
                            ( @itemnumber )";

			List<NpgsqlParameter> sqlParameters = new List<NpgsqlParameter>();
			sqlParameters.Add(new NpgsqlParameter("@itemnumber", itemnumber));
			SqlHelper.ExecuteNonQueryNpgSql(sql, ConnectionManager.GetWebapiConnection(), sqlParameters);
		}

		public void UpdateWebApiTimestamp(string itemnumber)
		{
			var sql = @"UPDATE productstructure
                           SET mdtimestamp = CURRENT_TIMESTAMP
                           WHERE itemnumber = @itemnumber";

			List<NpgsqlParameter> sqlParameters = new List<NpgsqlParameter>();
			sqlParameters.Add(new NpgsqlParameter("@itemnumber", itemnumber));
			SqlHelper.ExecuteNonQueryNpgSql(sql, ConnectionManager.GetWebapiConnection(), sqlParameters);
		}
	}
}
