/*
 * Immutable descriptions of a saved catalogue: one definition per customer and date window,
 * holding a list of price-list and catalogue code selections. Required members must be set in an
 * object initializer. Optional strings default to empty instead of null.
 */
using System.Collections.Generic;

namespace ValsaTor.Catalogues.Definitions;

public sealed class CatalogueCodeSelection
{
    public required string PriceListCode { get; init; }
    public required string CatalogueCode { get; init; }
    public int ItemCount { get; init; }
    public string ProductAttributeText { get; init; } = string.Empty;
    public string ActionCodeText { get; init; } = string.Empty;
    public string PriceTypeText { get; init; } = string.Empty;
}

public sealed class CatalogueDefinition
{
    public long Id { get; init; }
    public required string ClientState { get; init; }
    public required string CustomerNumber { get; init; }
    /// <summary>
    /// DateOnly values with no time part. Nothing here checks the ending date against the starting
    /// date.
    /// </summary>
    public required DateOnly StartingDate { get; init; }
    public required DateOnly EndingDate { get; init; }
    public string DocumentId { get; init; } = string.Empty;
    public int DocumentNumber { get; init; }
    public string CatalogueName { get; init; } = string.Empty;
    public string ReceiverName { get; init; } = string.Empty;
    public string ReceiverGln { get; init; } = string.Empty;
    public string ReceiverVat { get; init; } = string.Empty;
    public string SenderFormat { get; init; } = string.Empty;
    public bool LineNumberIsItemNumber { get; init; }
    public bool TestMode { get; init; }
    public required AssortmentSelectionMode AssortmentSelectionMode { get; init; }
    /// <summary>
    /// Defaults to an empty list, so callers can enumerate it without a null check.
    /// </summary>
    public IReadOnlyList<CatalogueCodeSelection> CatalogueCodeSelections { get; init; } = [];
    public DateTime SavedAt { get; init; }
}
