namespace ValsaTor.BC.FactoryClasses
{
    /// <summary>
    /// Base of the ERP factories.
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// Reads the company id out of a resource URL, e.g. "api/v2.0/companies(abc)/items(1)"
        /// gives "abc".
        /// </summary>
        public string GetBCCompanyIDFromResourceUrl(string resourceUrl)
        {
            int start = resourceUrl.IndexOf("companies(", StringComparison.OrdinalIgnoreCase) + "companies(".Length;
            return resourceUrl.Substring(start, resourceUrl.IndexOf(')', start) - start);
        }
    }
}
