/*
 * Record describing one error tied to an order and a box; ErrorID is a Guid, so an unset instance
 * holds Guid.Empty, not null.
 */
using System;

namespace ValsaTor.Lasernet.Models.Labels
{
    public class LasernetConsignmentErrorDocument
    {
        public string Ordernumber { get; set; }
        public string BoxID { get; set; }
        public Guid ErrorID { get; set; }
        public string ErrorSource { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDetails { get; set; }
    }
}
