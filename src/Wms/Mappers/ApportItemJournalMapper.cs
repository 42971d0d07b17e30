/*
 * Turns an Apport item journal message into BC item journal entries, one entry per Detail line.
 * The caller passes the parsed Header to the constructor and then calls DoMapping. Header-level
 * Difftype is copied onto every entry.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport.ApportItemJounal;
using ValsaTor.Wms.Models.BC;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Mappers
{
    public class ApportItemJournalMapper
    {
        public Header InDocument { get; set; }

		public ApportItemJournalMapper()
		{
		}

		public ApportItemJournalMapper(Header indoc)
        {
            InDocument = indoc;

		}


		public List<BCItemJournal> DoMapping()
		{
			// A message without details yields null rather than an empty list, so callers must
			// check for null.
			if (InDocument.Detail == null)
			{
				return null;
			}


			WmsMetricsLogger.LogMapping(InDocument.Type ?? "unknown", "ApportItemJournalMapper", "FROM");
			var itemJournals = new List<BCItemJournal>();
			foreach (Models.Apport.ApportItemJounal.Detail detail in InDocument.Detail)
			{
				var updateInventory = new BCItemJournal();
                // Convert.ToInt32 returns 0 for a null Difftype and throws FormatException for
                // non-numeric text.
                updateInventory.diffType = System.Convert.ToInt32(InDocument.Difftype);
				updateInventory.itemNo = detail.Material;
                updateInventory.info = detail.Transactiontype;
                updateInventory.locationCode = BcHelper.MapReturnCode(detail.Warehouse_from);
                // NewLocationCode is set only when the from and to warehouses differ; otherwise it
                // keeps its default.
                if (detail.Warehouse_from != detail.Warehouse_to)
                {
                    updateInventory.newLocationCode = BcHelper.MapReturnCode(detail.Warehouse_to);
                }
                updateInventory.postingDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                // The comma is replaced so a value such as "2,5" parses as 2.5 under the invariant
                // culture.
                updateInventory.quantity = System.Convert.ToDouble(detail.Qtyconf.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
				itemJournals.Add(updateInventory);
			}

			return itemJournals;
		}
	}
}
