/*
 * Converts an Apport loss/gain telegram (type 5) into item journal lines, one for each detail
 * line, with location codes mapped through BcHelper.MapReturnCode. The private helpers read or add
 * named attributes on middleware item models.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms;
using ValsaTor.Wms.Models.Middleware;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Attribute = ValsaTor.Wms.Models.Middleware.Attribute;


namespace ValsaTor.Wms_v2.Mappers
{
    public static class ApportLossGainPostingMapper
    {
        private const string DefaultWarehouseArea = "NK";
        private const int DocumentType = 5;
        private const string DocumentTypename = "LossGain";

        public static List<Wms.Models.BC.BCItemJournal> FromApport(ValsaTor.Wms.FromApport.T5.LossGainPostingsHeader header)
        {
            // A missing detail list gives null.
            if (header.Detail == null) return null;

            var ItemJournalLines = new List<ValsaTor.Wms.Models.BC.BCItemJournal>() { };
            foreach (var line in header.Detail)
            {
                var bcItemJournalLine = new ValsaTor.Wms.Models.BC.BCItemJournal();

                // Every line gets the header's Difftype converted to int, so all lines share the
                // same value.
                bcItemJournalLine.diffType = Convert.ToInt32(header.Difftype);
                bcItemJournalLine.itemNo = line.Material;
                bcItemJournalLine.info = line.Transactiontype;


                bcItemJournalLine.locationCode = BcHelper.MapReturnCode(line.WarehouseFrom);
                // newLocationCode is set only when WarehouseFrom and WarehouseTo differ; equal
                // warehouses leave it at its default.
                if (line.WarehouseFrom != line.WarehouseTo)
                {
                    bcItemJournalLine.newLocationCode = BcHelper.MapReturnCode(line.WarehouseTo);
                }
                // The posting date is today's local date as yyyy-MM-dd, not a date from the
                // telegram.
                bcItemJournalLine.postingDate = DateTime.Now.ToString("yyyy-MM-dd");
                bcItemJournalLine.quantity = Convert.ToDouble(line.Qtyconf);
                ItemJournalLines.Add(bcItemJournalLine);


            }
            return ItemJournalLines;
        }



        private static string GetItemnumber(ValsaTor.Wms.Models.Middleware.Items items)
        {
            return items.Item?.Itemnumber ?? "";
        }

        /// <summary>
        /// Takes the first attribute with an exact name match, truncated when maxLength is
        /// positive, or returns an empty string when there is none.
        /// </summary>
        private static string GetAttribute(ValsaTor.Wms.Models.Middleware.Items items, string attributeName, int maxLength = 0)
        {
            List<ValsaTor.Wms.Models.Middleware.Attribute>? attributes = items.Item?.Attributes?.Attribute;

            if (attributes == null)
            {
                return "";
            }

            var value = attributes.FirstOrDefault(x => x.AttributeName == attributeName)?.Attributevalue ?? "";
            if (maxLength > 0 && value.Length > maxLength)
            {
                value = value.Substring(0, maxLength);
            }
            return value;
        }

        /// <summary>
        /// Adds the attribute only when the value is not blank.
        /// </summary>
        private static void AddAttribute(List<Wms.Models.Middleware.Attribute> attributes, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                attributes.Add(new Wms.Models.Middleware.Attribute
                {
                    AttributeName = name,
                    Attributevalue = value
                });
            }
        }
    }
}
