/*
 * Static lookups that classify resource paths into BcMessageType values, translate return codes
 * and client states into short target codes, and pull an ID out of a companies resource path.
 */
using ValsaTor.BC.Models.Requests;
using ValsaTor.BC.Models.Responses;
using CCUtilities.Wrappers;
using RestSharp;
using System;
using System.Linq;

namespace ValsaTor.Helpers
{
	public class BcHelper
	{
		public BcHelper()
		{
		}

		/// <summary>
		/// Checks run in order on the lowercased path and the first substring match wins, so
		/// "/customers(1)/salesorders" is a Customer, not a SalesOrder. All three pimitem paths map
		/// to Item, unmatched paths give Unknown, and a null path throws.
		/// </summary>
		public static BcMessageType GetEnityTypeFromResource(string resource)
		{
			if (resource.ToLower().Contains("customers"))
			{
				return BcMessageType.Customer;
			}
			else if (resource.ToLower().Contains("items"))
			{
				return BcMessageType.Item;
			}
			else if (resource.ToLower().Contains("salesorder"))
			{
				return BcMessageType.SalesOrder;
			}
			else if (resource.ToLower().Contains("purchaseorder"))
			{
				return BcMessageType.PurchaseOrder;
			}
			else if (resource.ToLower().Contains("bcapportrequests"))
			{
				return BcMessageType.bcApportRequest;
			}
			else if (resource.ToLower().Contains("/postedsalesinvoice"))
			{
				return BcMessageType.PostedSalesInvoice;
			}
			else if (resource.ToLower().Contains("pimitemreferences"))
			{
				return BcMessageType.Item;
			}
			else if (resource.ToLower().Contains("pimitemcomments"))
			{
				return BcMessageType.Item;
			}
			else if (resource.ToLower().Contains("pimitemunitofmeasures"))
			{
				return BcMessageType.Item;
			}
			else if (resource.ToLower().Contains("/salesinvoices"))
			{
				return BcMessageType.Invoice;
			}
			return BcMessageType.Unknown;
		}

		/// <summary>
		/// Matching is exact and case-sensitive; any other code, null included, falls back to
		/// "CWH".
		/// </summary>
		public static string MapReturnCode(string apportCode)
		{
			switch (apportCode)
			{
				case "Missing":
					return "TO_MISSING";
				case "Broken":
					return "TO_BROKEN";
				case "Karantæne":
					return "QUARANTINE";
				default:
					return "CWH";
			}
		}

		/// <summary>
		/// Unlisted states, null included, map to an empty string.
		/// </summary>
		public static string MapClientstateToDataset(string clientState)
		{
			switch (clientState)
			{
				case "ProductionSESales-sesales":
					return "CC2";
				case "ProductionFIRetail-shopsales":
					return "SIN";
				case "ProductionFRSales-frsales":
					return "FRA";
				case "ProductionDESales-desales":
					return "TYS";
				case "ProductionFISales-fisales":
					return "FIN";
				case "ProductionNOSales-nosales":
					return "NOK";
				default:
					return "";
			}
		}

		/// <summary>
		/// Keeps the text from "/companies" on. Only when exactly two segments remain does it
		/// return the lowercased text inside the second segment's parentheses, so
		/// "/companies(a1)/customers(B2)" gives "b2". Any exception thrown along the way, such as a
		/// missing "/companies" making Substring start at -1, is swallowed and yields an empty
		/// string.
		/// </summary>
		public static string SafeExtractBcID(string resource)
		{
			try
			{
				resource = resource.ToLower();
				var companiesIndexat = resource.IndexOf("/companies");
				resource = resource.Substring(companiesIndexat, (resource.Length - companiesIndexat));
				var resourceSplitLength2 = resource.Split("/", StringSplitOptions.RemoveEmptyEntries);
				if (resourceSplitLength2.Length == 2)
				{
					var _companyID1Indexat = resourceSplitLength2[1].IndexOf("(") + 1;
					var _companyID2indexat = resourceSplitLength2[1].IndexOf(")", _companyID1Indexat);
					return resourceSplitLength2[1].Substring(_companyID1Indexat, (_companyID2indexat - _companyID1Indexat));
				}
			}
			catch (Exception)
			{
			}
			return "";
		}
	}
}
