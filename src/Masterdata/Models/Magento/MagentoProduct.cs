/*
 * Declares a product type that has no properties or methods.
 */
namespace ValsaTor.Masterdata.Models.Magento
{
   public class MagentoProduct
    {
    }
}
