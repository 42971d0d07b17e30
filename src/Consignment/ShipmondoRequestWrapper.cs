/*
 * Sends shipment, draft, reprint and label requests to the Shipmondo REST API through an HTTP
 * wrapper whose base URL comes from the secret store, and reads back the carrier setup report.
 * Each call blocks on the async request and serialises its payload with Json.NET. The shipment,
 * draft, reprint and label calls treat any status other than 200 as failure and throw a
 * ConsignmentErrorException that carries the response body.
 */
using ValsaTor.Consignment.Models.Shipmondo;
using ValsaTor.Exceptions;
using ValsaTor.Lasernet.Models.Labels;
using LanriNia.Wrappers;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;


namespace ValsaTor.Consignment
{
    public class ShipmondoRequestWrapper
	{
        private HttpRequestWrapper RequestWrapper { get; set; }

        public ShipmondoRequestWrapper()
		{
            // The base URL is read from the secret store once per instance.
            RequestWrapper = new HttpRequestWrapper(VaultConnector.SecretsConnector.GetSecretValue("Shipmondo-BaseUrl"));
		}

        /// <summary>
        /// Anything that fails inside the try is rethrown as a ConsignmentErrorException whose
        /// details hold the original message: a non-200 status, a transport error or a
        /// deserialisation error. For a non-200 status, that message is the response body.
        /// </summary>
        public Shipment CreateShipment(Shipment shipment)
        {
            try
            {
                string url = "shipments";

                RestResponse response = RequestWrapper.Post(url, JsonConvert.SerializeObject(shipment)).GetAwaiter().GetResult();

                // Only 200 counts as success; other 2xx codes are treated as errors too.
                if (response.StatusCode != HttpStatusCode.OK)
                {

                    throw new Exception(response.Content);
                }
                var deserialiseSetting = new JsonSerializerSettings()
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                return JsonConvert.DeserializeObject<Shipment>(response.Content, deserialiseSetting);
            }
            catch (Exception ex)
            {

                throw new ConsignmentErrorException(
                        new LasernetConsignmentErrorDocument
                        {
                            ErrorID = Guid.NewGuid(),
                            ErrorSource = "ShipmondoRW CreateShipment",
                            ErrorMessage = "Error occured when submitting shipment, see details for more information",
                            ErrorDetails = ex.Message
                        }
                    );
            }
        }

        /// <summary>
        /// Unlike CreateShipment, transport and deserialisation errors are not wrapped and reach
        /// the caller unchanged. Only a non-200 status becomes a ConsignmentErrorException.
        /// </summary>
        public Shipment CreateDraftShipment(Shipment shipment)
        {
            string url = "draft_shipments";

            RestResponse response = RequestWrapper.Post(url, JsonConvert.SerializeObject(shipment)).GetAwaiter().GetResult();

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new ConsignmentErrorException(
                        new LasernetConsignmentErrorDocument
                        {
                            ErrorID = Guid.NewGuid(),
                            ErrorSource = "ShipmondoRW CreateDraftShipment",
                            ErrorMessage = "Error occured when submitting draft shipment, see JSON for more information",
                            ErrorDetails = response.Content
                        }
                    );
            }

            return JsonConvert.DeserializeObject<Shipment>(response.Content);
        }

        /// <summary>
        /// Returns true or throws; it never returns false.
        /// </summary>
        public bool ReprintShipment(ShipmondoPrintJob printJob)
        {
            string url = "print_jobs";

            RestResponse response = RequestWrapper.Post(url, JsonConvert.SerializeObject(printJob)).GetAwaiter().GetResult();

            if (response.StatusCode != HttpStatusCode.OK)
            {

                throw new ConsignmentErrorException(
                        new LasernetConsignmentErrorDocument
                        {
                            ErrorID = Guid.NewGuid(),
                            ErrorSource = "ShipmondoRW ReprintShipment",
                            ErrorMessage = "Error occured when submitting data for print job, see JSON for more information",
                            ErrorDetails = response.Content
                        }
                    );
            }

            return true;
        }


        /// <summary>
        /// Requests the labels as A4 PDF. The body is a JSON list, and only the first entry's
        /// base64 content is decoded, so an empty list throws.
        /// </summary>
        public byte[] RetrieveLabel(int shipmentId)
        {
            string url = $"shipments/{shipmentId}/labels?label_format=a4_pdf";

            RestResponse response = RequestWrapper.Get(url).GetAwaiter().GetResult();

            if (response.StatusCode != HttpStatusCode.OK)
            {

                throw new ConsignmentErrorException(
                        new LasernetConsignmentErrorDocument
                        {
                            ErrorID = Guid.NewGuid(),
                            ErrorSource = "ShipmondoRW RetrieveLabel",
                            ErrorMessage = "Error occured when trying to retrieve label as PDF, see JSON for more information",
                            ErrorDetails = response.Content
                        }
                    );
            }

            List<RetrieveLabelResponse> responses = JsonConvert.DeserializeObject<List<RetrieveLabelResponse>>(response.Content);

            return Convert.FromBase64String(responses[0].base64);
        }

        /// <summary>
        /// Returns false with a null array unless the status is exactly "COMPLETED". In that case
        /// the report is fetched from the URL in the status with a separate RestClient that has no
        /// base URL, so that URL must be absolute, and its JSON is parsed into the array.
        /// </summary>
        public bool TryGetCarrierSetupReport(out ShipmondoCarrierSetupInformation[] carrierSetup)
        {
            string url = "setups/carriers";

            ShipmondoCarrierSetupStatus status = RequestWrapper.Get<ShipmondoCarrierSetupStatus>(url).GetAwaiter().GetResult();

            if(status.Status == "COMPLETED")
            {
                RestClient client = new RestClient();
                RestRequest request = new RestRequest(status.Url, Method.Get);

                var json = client.Get(request).Content;
                carrierSetup = JsonConvert.DeserializeObject<ShipmondoCarrierSetupInformation[]>(json);

                return true;
            }

            carrierSetup = null;
            return false;
        }
    }

}
