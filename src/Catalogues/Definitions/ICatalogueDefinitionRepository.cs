namespace ValsaTor.Catalogues.Definitions;

/// <summary>
/// Versions are kept per client state and customer number. GetActiveAsync may return null when no
/// version is in effect on the date.
/// </summary>
public interface ICatalogueDefinitionRepository
{
    /// <summary>
    /// Persists a definition version.
    /// </summary>
    Task<long> SaveAsync(CatalogueDefinition definition, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the saved versions for a client and customer.
    /// </summary>
    Task<IReadOnlyList<CatalogueDefinition>> GetHistoryAsync(
        string clientState,
        string customerNumber,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the version in effect for the supplied date.
    /// </summary>
    Task<CatalogueDefinition?> GetActiveAsync(
        string clientState,
        string customerNumber,
        DateOnly effectiveDate,
        CancellationToken cancellationToken = default);
}
