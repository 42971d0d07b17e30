using ValsaTor.EffectConnect.Handlers;
using Helper = ValsaTor.EffectConnect.Helpers;

namespace ValsaTor.EffectConnect
{
    public class EffectConnectBroker
    {
        /// <summary>
        /// GetAwaiter alone does not wait, so this returns while the work may still be running and
        /// any exceptions go unobserved.
        /// </summary>
        public void RetrieveCategories()
        {
            EffectConnectCategoryHandler handler = new EffectConnectCategoryHandler();
            handler.RetrieveCategories().GetAwaiter();
        }

        public void CreateUpdateCategories()
        {
            EffectConnectCategoryHandler handler = new EffectConnectCategoryHandler();
            handler.CreateUpdateCategories().GetAwaiter();
        }

        public void DeleteCategories()
        {
            EffectConnectCategoryHandler handler = new EffectConnectCategoryHandler();
            handler.DeleteCategories().GetAwaiter();
        }

        public void RetrieveProducts()
        {
            EffectConnectProductHandler handler = new EffectConnectProductHandler();
            handler.RetrieveProducts().GetAwaiter();
        }

        public void CreateUpdateProducts()
        {
            EffectConnectProductHandler handler = new EffectConnectProductHandler();
            handler.CreateUpdateProducts().GetAwaiter();
        }

        public void DeleteProducts()
        {
            EffectConnectProductHandler handler = new EffectConnectProductHandler();
            handler.DeleteProducts().GetAwaiter();
        }

        /// <summary>
        /// Unlike the other methods, this one blocks until the inventory update finishes and
        /// rethrows its exceptions.
        /// </summary>
        public void UpdateInventory()
        {
            EffectConnectInventoryHandler handler = new EffectConnectInventoryHandler();
            handler.UpdateInventory().GetAwaiter().GetResult();
        }
    }
}
