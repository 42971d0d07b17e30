/*
 * Synchronous entry points for the category, product and inventory operations. Each method builds
 * its own handler and waits on one asynchronous handler call, so callers that cannot await still
 * get a blocking call. The broker keeps no state of its own, and nothing here requires the methods
 * to run in any order.
 */
using ValsaTor.EffectConnect.Handlers;

namespace ValsaTor.EffectConnect
{
    public class EffectConnectBroker
    {
        /// <summary>
        /// Each method blocks until its handler's work finishes and rethrows its exceptions.
        /// </summary>
        public void RetrieveCategories()
        {
            // A fresh handler is built on every call, so no handler instance is shared between
            // calls.
            EffectConnectCategoryHandler handler = new EffectConnectCategoryHandler();
            // GetAwaiter().GetResult() rethrows the handler's original exception rather than
            // wrapping it in an AggregateException.
            handler.RetrieveCategories().GetAwaiter().GetResult();
        }

        public void CreateUpdateCategories()
        {
            EffectConnectCategoryHandler handler = new EffectConnectCategoryHandler();
            handler.CreateUpdateCategories().GetAwaiter().GetResult();
        }

        public void DeleteCategories()
        {
            EffectConnectCategoryHandler handler = new EffectConnectCategoryHandler();
            handler.DeleteCategories().GetAwaiter().GetResult();
        }

        public void RetrieveProducts()
        {
            EffectConnectProductHandler handler = new EffectConnectProductHandler();
            handler.RetrieveProducts().GetAwaiter().GetResult();
        }

        public void CreateUpdateProducts()
        {
            EffectConnectProductHandler handler = new EffectConnectProductHandler();
            handler.CreateUpdateProducts().GetAwaiter().GetResult();
        }

        public void DeleteProducts()
        {
            EffectConnectProductHandler handler = new EffectConnectProductHandler();
            handler.DeleteProducts().GetAwaiter().GetResult();
        }

        public void UpdateInventory()
        {
            EffectConnectInventoryHandler handler = new EffectConnectInventoryHandler();
            handler.UpdateInventory().GetAwaiter().GetResult();
        }
    }
}
