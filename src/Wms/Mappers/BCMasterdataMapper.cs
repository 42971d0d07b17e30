/*
 * Builds a BC item from an Apport master-data header. The item holds the material number and one
 * detail per incoming detail, each with its unit of measure, an optional base quantity and its EAN
 * codes. For the metrics log, a missing type defaults to "1".
 */
using ValsaTor.Wms.Models.Apport;
using ValsaTor.Wms.Models.BC;
using System;
using System.Collections.Generic;
using ValsaTor.Wms.Models.ApportMasterdata;
using Detail = ValsaTor.Wms.Models.BC.Detail;

namespace ValsaTor.Wms.Mappers
{
    public class BCMasterdataMapper
    {
        public BCApportItem OutDocuments { get; set; }

        public Header InDocument { get; set; }

        /// <summary>
        /// This constructor is private, so outside code must supply a header.
        /// </summary>
        BCMasterdataMapper()
        {

        }
        public BCMasterdataMapper(Header indoc)
        {
            this.InDocument = indoc;
        }

        public BCApportItem DoMapping()
        {
            var material = InDocument.Material;

            WmsMetricsLogger.LogMapping(InDocument.Type?? "1", "BCMasterdataMapper", "FROM");

            var bcitem = new BCApportItem();
            bcitem.details = new List<Detail>();
            bcitem.material = material;

            // Detail must not be null, or the loop throws; an empty list gives an item with no
            // details.
            foreach (var detail in InDocument.Detail)
            {

                var newdetail = new Detail();

                newdetail.uom = detail.Uom;
                // A missing base quantity leaves baseQty at its default. A present one must
                // convert to an int, or Convert.ToInt32 throws.
                if (detail.Baseqty != null)
                {
                    newdetail.baseQty = Convert.ToInt32(detail.Baseqty);
                }
                
                
                newdetail.detailInformation = new List<DetailInformation>();

                // Missing EAN information gives an empty list rather than null.
                if (detail.Detailinformation != null)
                {
                    foreach (var detailInformation in detail.Detailinformation)
                    {
                        var ean = detailInformation.Ean;
                        

                        newdetail.detailInformation.Add(new DetailInformation
                        {
                            ean = ean
                        });
                    }
                }
                

                bcitem.details.Add(newdetail);
            }

            return bcitem;
        }
    }
}
