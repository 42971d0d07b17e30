/*
 * Holds the chosen carrier and product with their flags, the required shipment and parcel fields,
 * and lists of required and optional services. Copy constructors on the settings class and on both
 * service classes let a caller clone a settings object. Editing the clone's lists or service
 * entries then leaves the source untouched.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmondoShipmentSettings
    {
        /// <summary>
        /// Starts both service lists empty but leaves RequiredFields and RequiredParcelFields null.
        /// </summary>
        public ShipmondoShipmentSettings()
        {
            RequiredServices = new List<ShipmondoShipmentSettingsRequiredService>();
            OptionalServices = new List<ShipmondoShipmentSettingsOptionalService>();
        }

        /// <summary>
        /// Copies strings and bools directly, the field lists into new List instances, and each
        /// service through its own copy constructor. Adding to a list on the copy, or setting
        /// Selected on a copied optional service, therefore does not affect settings. settings and
        /// all four of its lists must be non-null, because a null list throws in the List
        /// constructor or in the foreach. An object built with the parameterless constructor needs
        /// RequiredFields and RequiredParcelFields set before it can be copied.
        /// </summary>
        public ShipmondoShipmentSettings(ShipmondoShipmentSettings settings)
        {
            this.CarrierCode = settings.CarrierCode;
            this.CarrierName = settings.CarrierName;
            this.ProductCode = settings.ProductCode;
            this.ProductName = settings.ProductName;
            this.OwnAgreement = settings.OwnAgreement;
            this.CustomsRequired = settings.CustomsRequired;
            this.ServicePointRequired = settings.ServicePointRequired;
            this.RequiredFields = new List<string>(settings.RequiredFields);
            this.RequiredParcelFields = new List<string>(settings.RequiredParcelFields);
            this.RequiredServices = new List<ShipmondoShipmentSettingsRequiredService>();
            this.OptionalServices = new List<ShipmondoShipmentSettingsOptionalService>();

            foreach (var s in settings.RequiredServices)
            {
                this.RequiredServices.Add(new ShipmondoShipmentSettingsRequiredService(s));
            }

            foreach (var s in settings.OptionalServices)
            {
                this.OptionalServices.Add(new ShipmondoShipmentSettingsOptionalService(s));
            }
        }

        public string CarrierCode { get; set; }
        public string CarrierName { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public bool OwnAgreement { get; set; }
        public bool CustomsRequired { get; set; }
        public bool ServicePointRequired { get; set; }
        public List<string> RequiredFields { get; set; }
        public List<string> RequiredParcelFields { get; set; }
        public List<ShipmondoShipmentSettingsRequiredService> RequiredServices { get; set; }
        public List<ShipmondoShipmentSettingsOptionalService> OptionalServices { get; set; }
    }

    public class ShipmondoShipmentSettingsRequiredService
    {
        public ShipmondoShipmentSettingsRequiredService() { }

        public ShipmondoShipmentSettingsRequiredService(ShipmondoShipmentSettingsRequiredService requiredService)
        {
            this.ServiceCode = requiredService.ServiceCode;
            this.ServiceName = requiredService.ServiceName;
            // ToArray makes a new array, so replacing an entry in the copy's RequiredFields leaves
            // the source array unchanged. A null RequiredFields throws ArgumentNullException here.
            this.RequiredFields = requiredService.RequiredFields.ToArray();
        }

        public string ServiceCode { get; set; }
        public string ServiceName { get; set; }
        public string[] RequiredFields { get; set; }
    }

    public class ShipmondoShipmentSettingsOptionalService
    {
        public ShipmondoShipmentSettingsOptionalService() { }

        public ShipmondoShipmentSettingsOptionalService(ShipmondoShipmentSettingsOptionalService optionalService)
        {
            this.ServiceCode = optionalService.ServiceCode;
            this.ServiceName = optionalService.ServiceName;
            this.Selected = optionalService.Selected;
            this.RequiredFields = optionalService.RequiredFields.ToArray();
        }

        public string ServiceCode { get; set; }
        public string ServiceName { get; set; }
        /// <summary>
        /// Selected is copied along with the names and fields, and only optional services carry it.
        /// </summary>
        public bool Selected { get; set; }
        public string[] RequiredFields { get; set; }
    }
}
