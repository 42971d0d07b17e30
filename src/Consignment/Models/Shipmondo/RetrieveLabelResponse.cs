/*
 * Holds a fetched label as base64 text together with its file format.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class RetrieveLabelResponse
    {
        public string base64 { get; set; }
        public string file_format { get; set; }
    }
}
