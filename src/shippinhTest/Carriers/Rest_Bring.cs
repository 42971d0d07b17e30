/*
 * Looks up carrier pickup or service points from three web services and maps each reply into the
 * shared CarrierServicePointLocations model. Each public lookup builds its name/value pairs, calls
 * its own class's private Get, records a request summary in InDoc and the raw body in OutDoc, then
 * deserializes the body and appends one CarrierServicePointLocation per result. Bring and Postnord
 * replies are read as JSON with Json.NET and GLS replies as XML with XmlSerializer. Bring sends
 * its identification in the header list, while GLS and Postnord put everything in the param list
 * and leave headers empty. The caller owns the status object: it is filled in place and returned,
 * and its list is never cleared, so reusing one object across lookups accumulates results.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using shippinhTest.Models;

namespace shippinhTest.Carriers
{
    //-------------------------------------Bring-----------------------------------------------------//
    internal class Bring
    {
        /// <summary>
        /// Base address for every Bring request, set in the constructor; Get gives it to the
        /// HttpClient as BaseAddress and passes the relative endpoint separately.
        /// </summary>
        private string url = "";
        /// <summary>
        /// Passed to the REST helper as the media type on every call; the Bring endpoints below
        /// also end in .json.
        /// </summary>
        private string mediaType = "json";
        /// <summary>
        /// auth, username and company are sent as the three X-MyBring-API-Key, X-MyBring-API-Uid
        /// and X-Bring-Client-URL headers; they are only set in the constructor, so every Bring
        /// instance uses the same values.
        /// </summary>
        private string auth = "";
        private string username = "";
        private string company = "";

        public Bring()
        {
            username = "api-user@webshop.example";
            auth = "<BRING_API_KEY>";
            company = "https://www.webshop.example";
            url = "https://api.bring.com/";
        }


        /// <summary>
        /// Finds Bring pickup points for a country and postal code; with country NO and postal code
        /// 0150 the request goes to pickuppoint/api/pickuppoint/NO/postalCode/0150.json under url.
        /// The param list stays empty because all identification travels in the headers.
        /// </summary>
        public CarrierServicePointLocations ServicePointsByPostalCode(string country,string postalCode, CarrierServicePointLocations status )
        {
            var headers = new List<string[]>();
            var param = new List<string[]>();
            string[] head1 = { "X-MyBring-API-Uid", username };
            string[] head2 = { "X-MyBring-API-Key", auth };
            string[] head3 = { "X-Bring-Client-URL", company };
            headers.Add(head1);
            headers.Add(head2);
            headers.Add(head3);

            var endpoint = $"pickuppoint/api/pickuppoint/{country}/postalCode/{postalCode}.json";
            var doc = Get(endpoint, headers, mediaType, param);

            // OutDoc is filled before parsing, so a caller holding status still has the raw body
            // if the deserialization below throws.
            status.OutDoc = doc;
            // InDoc holds only the relative endpoint; the three headers, including the key, are
            // not recorded.
            status.InDoc = endpoint;
            using (TextReader reader = new StringReader(doc))
            {
                // The body must be a JSON object with a pickupPoint array, because the loop reads
                // its Length directly; an empty body or a reply without that array ends in an
                // exception rather than an empty list.
                Models.Carriers.Bring.BringPickuppoint BringPickuppoint = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.Carriers.Bring.BringPickuppoint>(reader.ReadToEnd());
                for (int i = 0; i < BringPickuppoint.pickupPoint.Length; i++)
                {
                    Models.CarrierServicePointLocation s = new Models.CarrierServicePointLocation();
                    // Only name, id and the postal address fields are copied; visiting address,
                    // coordinates and opening hours from the reply are not carried over.
                    s.ServicePointName = BringPickuppoint.pickupPoint[i].name;
                    s.ServicepointID = BringPickuppoint.pickupPoint[i].id;
                    s.Country = BringPickuppoint.pickupPoint[i].countryCode;
                    s.PostalCode = BringPickuppoint.pickupPoint[i].postalCode;
                    s.City = BringPickuppoint.pickupPoint[i].city;
                    s.Address = BringPickuppoint.pickupPoint[i].address;
                    status.servicePointLocations.Add(s);
                }
            }
            return status;
        }

        /// <summary>
        /// Same headers and mapping as the postal code lookup, addressed by pickup point id
        /// instead, e.g. pickuppoint/api/pickuppoint/DK/id/1234.json; the reply has the same
        /// pickupPoint array shape, so even one point goes through the loop.
        /// </summary>
        public CarrierServicePointLocations ServicePointsById(string country, string id, CarrierServicePointLocations status)
        {
            var headers = new List<string[]>();
            var param = new List<string[]>();
            string[] head1 = { "X-MyBring-API-Uid", username };
            string[] head2 = { "X-MyBring-API-Key", auth };
            string[] head3 = { "X-Bring-Client-URL", company };
            headers.Add(head1);
            headers.Add(head2);
            headers.Add(head3);

            var endpoint = $"pickuppoint/api/pickuppoint/{country}/id/{id}.json";
            var doc = Get(endpoint, headers, mediaType, param);

            status.OutDoc = doc;
            status.InDoc = endpoint;
            using (TextReader reader = new StringReader(doc))
            {
                Models.Carriers.Bring.BringPickuppoint BringPickuppoint = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.Carriers.Bring.BringPickuppoint>(reader.ReadToEnd());
                for (int i = 0; i < BringPickuppoint.pickupPoint.Length; i++)
                {
                    Models.CarrierServicePointLocation s = new Models.CarrierServicePointLocation();
                    s.ServicePointName = BringPickuppoint.pickupPoint[i].name;
                    s.ServicepointID = BringPickuppoint.pickupPoint[i].id;
                    s.Country = BringPickuppoint.pickupPoint[i].countryCode;
                    s.PostalCode = BringPickuppoint.pickupPoint[i].postalCode;
                    s.City = BringPickuppoint.pickupPoint[i].city;
                    s.Address = BringPickuppoint.pickupPoint[i].address;
                    status.servicePointLocations.Add(s);
                }
            }
            return status;
        }
        //=======================================================
        // REST
        //=======================================================
        private string Get(string endpoint, List<string[]> headers, string mediaType, List<string[]> param)
        {
            // A new HttpClient is created on every call, with url as its BaseAddress so the helper
            // receives a relative endpoint.
            HttpClient client = new HttpClient() { BaseAddress = new Uri(url) };

            var doc = ValsaTor.Helpers.Restful.RestGET(client, endpoint, headers, mediaType, param);

            // The helper's result is turned into the string that the lookups record in OutDoc and
            // then parse.
            var s = Convert.ToString(doc);
            return s;
        }
    }

    public class GLS
    {
        /// <summary>
        /// Base address of the GLS web services; GLS requests carry no credentials, only request
        /// pairs.
        /// </summary>
        private string url = "";
        private string mediaType = "json";

        public GLS()
        {
            url = "https://www.gls.dk/webservices_v4/";
        }

        /// <summary>
        /// Asks GLS for parcel shops near an address. Country, zip code, street and Amount go in
        /// the param list and headers stay empty; numberOfServicePoints is a string defaulting to
        /// "10" and is sent unchanged as Amount.
        /// </summary>
        public CarrierServicePointLocations ServicePointsByAddress(string country, string postalCode,string street, CarrierServicePointLocations status, string numberOfServicePoints = "10")
        {
            var headers = new List<string[]>();
            var param = new List<string[]>();
            string[] head1 = { "countryIso3166A2", country };
            string[] head2 = { "zipcode", postalCode };
            string[] head3 = { "street", street };
            string[] head4 = { "Amount", numberOfServicePoints };
            param.Add(head1);
            param.Add(head2);
            param.Add(head3);
            param.Add(head4);

            var endpoint = $"wsShopFinder.asmx/GetParcelShopDropPoint";
            var doc = Get(endpoint, headers, mediaType, param);

            status.OutDoc = doc;
            // InDoc records the endpoint plus only the first pair, e.g.
            // wsShopFinder.asmx/GetParcelShopDropPoint_countryIso3166A2=DK; zipcode, street and
            // Amount are left out.
            status.InDoc = endpoint+"_"+head1[0]+"="+head1[1];
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Models.Carriers.GLS.ParcelShopSearchResult));
            using (StringReader reader = new StringReader(doc))
            {
                Models.Carriers.GLS.ParcelShopSearchResult ParcelShopSearchResult = (Models.Carriers.GLS.ParcelShopSearchResult)serializer.Deserialize(reader);
                // parcelshops must be present in the reply; the loop reads its Length, so a reply
                // without that element throws instead of yielding no shops.
                for (int i=0; i < ParcelShopSearchResult.parcelshops.Length; i++)
                {
                    Models.CarrierServicePointLocation s = new Models.CarrierServicePointLocation();
                    s.ServicePointName = ParcelShopSearchResult.parcelshops[i].CompanyName;
                    // Number is numeric in the model and is turned back into text for the
                    // carrier-neutral ID.
                    s.ServicepointID = ParcelShopSearchResult.parcelshops[i].Number.ToString();
                    s.Country = ParcelShopSearchResult.parcelshops[i].CountryCodeISO3166A2;
                    // ZipCode is a ushort, so leading zeros are lost on the way through: a zip
                    // sent as 0800 comes back here as "800".
                    s.PostalCode = ParcelShopSearchResult.parcelshops[i].ZipCode.ToString();
                    s.City = ParcelShopSearchResult.parcelshops[i].CityName;
                    // Streetname2 is not copied, so only the first street line reaches Address.
                    s.Address = ParcelShopSearchResult.parcelshops[i].Streetname;
                    status.servicePointLocations.Add(s);
                }
            }
            return status;
        }

        /// <summary>
        /// Fetches one GLS parcel shop by its number. The reply is a single PakkeshopData root
        /// rather than a list, so when parsing succeeds exactly one location is appended.
        /// </summary>
        public CarrierServicePointLocations ServicePointsById(string id, CarrierServicePointLocations status)
        {
            var headers = new List<string[]>();
            var param = new List<string[]>();
            string[] head1 = { "ParcelShopNumber", id };
            param.Add(head1);

            var endpoint = $"wsShopFinder.asmx/GetOneParcelShop";
            var doc = Get(endpoint, headers, mediaType, param);

            status.OutDoc = doc;
            // InDoc becomes e.g. wsShopFinder.asmx/GetOneParcelShop_ParcelShopNumber=95001, since
            // the shop number is the only pair.
            status.InDoc = endpoint + "_" + head1[0] + "=" + head1[1];
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Models.Carriers.GLS.PakkeshopData));
            using (StringReader reader = new StringReader(doc))
            {
                Models.Carriers.GLS.PakkeshopData PakkeshopData= (Models.Carriers.GLS.PakkeshopData)serializer.Deserialize(reader);
                Models.CarrierServicePointLocation s = new Models.CarrierServicePointLocation();
                s.ServicePointName = PakkeshopData.CompanyName;
                s.ServicepointID = PakkeshopData.Number.ToString();
                s.Country = PakkeshopData.CountryCodeISO3166A2;
                s.PostalCode = PakkeshopData.ZipCode.ToString();
                s.City = PakkeshopData.CityName;
                s.Address = PakkeshopData.Streetname;
                status.servicePointLocations.Add(s);
            }
            return status;
        }

        //=======================================================
        // REST
        //=======================================================
        private string Get(string endpoint, List<string[]> headers, string mediaType, List<string[]> param)
        {
            // Same per-call client as the other carriers, based on the GLS url.
            HttpClient client = new HttpClient() { BaseAddress = new Uri(url) };

            var doc = ValsaTor.Helpers.Restful.RestGET(client, endpoint, headers, mediaType, param);

            var s = Convert.ToString(doc);
            return s;
        }
    }

    public class Postnord
    {
        private string url = "";

        private string mediaType = "json";
        /// <summary>
        /// Postnord key, sent as the apikey pair on every request and written as *** in InDoc.
        /// </summary>
        private string auth = "";

        public Postnord()
        {
            auth = "<POSTNORD_API_KEY>";
            url = "https://api2.postnord.com/rest/";
        }


        /// <summary>
        /// Finds the Postnord service points nearest an address. All eight pairs, key included, go
        /// in param and headers stay empty; country fills both countryCode and agreementCountry,
        /// and numberOfServicePoints defaults to "10".
        /// </summary>
        public CarrierServicePointLocations ServicePointsByAddress(string country,string city, string postalCode, string street, CarrierServicePointLocations status, string numberOfServicePoints = "10")
        {
              var headers = new List<string[]>();
            var param = new List<string[]>();
            string[] head1 = { "apikey", auth };
            string[] head2 = { "returnType", "json" };
            string[] head3 = { "countryCode", country };
            string[] head4 = { "agreementCountry", country };
            string[] head5 = { "city", city };
            string[] head6 = { "postalCode", postalCode };
            string[] head7 = { "streetName", street };
            string[] head8 = { "numberOfServicePoints", numberOfServicePoints };
            param.Add(head1);
            param.Add(head2);
            param.Add(head3);
            param.Add(head4);
            param.Add(head5);
            param.Add(head6);
            param.Add(head7);
            param.Add(head8);

            var endpoint = $"businesslocation/v5/servicepoints/nearest/byaddress";
            var doc = Get(endpoint, headers, mediaType, param);

            status.OutDoc = doc;
            // Only the key name is kept, with *** in place of its value, giving
            // businesslocation/v5/servicepoints/nearest/byaddress_apikey=***; the address pairs
            // are not recorded.
            status.InDoc = endpoint + "_" + head1[0] + "=***";
            using (TextReader reader = new StringReader(doc))
            {
                Models.PostnordServicePoints Postnord = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.PostnordServicePoints>(reader.ReadToEnd());
                // The reply must contain servicePointInformationResponse with a servicePoints
                // array; if either is missing, reading Length throws.
                for (int i = 0; i < Postnord.servicePointInformationResponse.servicePoints.Length; i++)
                {
                    Models.CarrierServicePointLocation s = new Models.CarrierServicePointLocation();
                    s.ServicePointName = Postnord.servicePointInformationResponse.servicePoints[i].name;
                    s.ServicepointID = Postnord.servicePointInformationResponse.servicePoints[i].servicePointId;
                    // Country, postal code, city and street are taken from deliveryAddress, not
                    // from visitingAddress.
                    s.Country = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.countryCode;
                    s.PostalCode = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.postalCode;
                    s.City = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.city;
                    // Address joins street name and number with one space: Storgatan and 12 give
                    // "Storgatan 12"; a missing number leaves a trailing space, "Storgatan ".
                    s.Address = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.streetName+" "+Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.streetNumber;
                    status.servicePointLocations.Add(s);
                }
            }
            return status;
        }

        /// <summary>
        /// Looks up Postnord service points by id. The id is sent as the ids pair, and the reply
        /// has the same shape as the nearest-by-address search, so the same mapping and the same
        /// preconditions apply.
        /// </summary>
        public CarrierServicePointLocations ServicePointsById(string country, string id, CarrierServicePointLocations status)
        {
            var headers = new List<string[]>();
            var param = new List<string[]>();
            string[] head1 = { "apikey", auth };
            string[] head2 = { "returnType", "json" };
            string[] head3 = { "countryCode", country };
            string[] head4 = { "ids", id };
            param.Add(head1);
            param.Add(head2);
            param.Add(head3);
            param.Add(head4);

            var endpoint = $"businesslocation/v5/servicepoints/ids";
            var doc = Get(endpoint, headers, mediaType, param);

            status.OutDoc = doc;
            // InDoc masks the key the same way, e.g.
            // businesslocation/v5/servicepoints/ids_apikey=***.
            status.InDoc = endpoint + "_" + head1[0] + "=***";
            using (TextReader reader = new StringReader(doc))
            {
                Models.PostnordServicePoints Postnord = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.PostnordServicePoints>(reader.ReadToEnd());
                for (int i = 0; i < Postnord.servicePointInformationResponse.servicePoints.Length; i++)
                {
                    Models.CarrierServicePointLocation s = new Models.CarrierServicePointLocation();
                    s.ServicePointName = Postnord.servicePointInformationResponse.servicePoints[i].name;
                    s.ServicepointID = Postnord.servicePointInformationResponse.servicePoints[i].servicePointId;
                    s.Country = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.countryCode;
                    s.PostalCode = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.postalCode;
                    s.City = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.city;
                    s.Address = Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.streetName + " " + Postnord.servicePointInformationResponse.servicePoints[i].deliveryAddress.streetNumber;
                    status.servicePointLocations.Add(s);
                }
            }
            return status;
        }
        //=======================================================
        // REST
        //=======================================================
        private string Get(string endpoint, List<string[]> headers, string mediaType, List<string[]> param)
        {
            // Same per-call client as the other carriers, based on the Postnord url.
            HttpClient client = new HttpClient() { BaseAddress = new Uri(url) };

            var doc = ValsaTor.Helpers.Restful.RestGET(client, endpoint, headers, mediaType, param);

            var s = Convert.ToString(doc);
            return s;
        }
    }
}
