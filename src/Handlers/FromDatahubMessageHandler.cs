/*
 * Reads item requirement headers through ApportItemRequirementsMapper and turns each one into an
 * XML string with XmlSerializer; the strings stay local to the loop. A DBFacade is created in the
 * constructor and kept in a field.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms.ToApport.T47;
using ValsaTor.Wms_v2.Mappers;
using CCUtilities.Models;
using Microsoft.ApplicationInsights;
using Serilog;
using System.Xml.Serialization;
using CCUtilities.Helpers;
using System.Data.SqlClient;
using CCUtilities.Models.Database;
using System.IO;
using Serilog.Core;

namespace ValsaTor.Handlers
{
    public class FromDatahubMessageHandler
    {
        DBFacade dbFacade;
        public FromDatahubMessageHandler()
        {
            dbFacade = new DBFacade(false);
        }
        /// <summary>
        /// Builds the T47 telegrams from the forecast rows; they are not sent.
        /// </summary>
        public async Task DoForecastSync()
        {
            var data = ApportItemRequirementsMapper.ToApportFromDb();
            ApportRequestWrapper helper = new ApportRequestWrapper(true);
            foreach (ItemRequirementsHeader i in data)
            {
                var xmlString = SerializeToXml<ItemRequirementsHeader>(i);
            }
        }

        private static string SerializeToXml<T>(T obj)
        {
            // The text is read before the using block disposes the writer. Because StringWriter
            // reports UTF-16, the XML declaration says utf-16.
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(stringWriter, obj);
                return stringWriter.ToString();
            }
        }
    }
}
