/*
 * Two ways to choose an assortment; the explicit values 0 and 1 fix each member's integer.
 */
namespace ValsaTor.Catalogues.Definitions;

public enum AssortmentSelectionMode
{
    SelectedCatalogueCodes = 0,
    AllB2G = 1
}
