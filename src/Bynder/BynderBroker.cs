/*
 * Exposes three sync entry points. Each creates a new handler and awaits that handler's sync. The
 * broker keeps no state of its own, so the calls can run in any order.
 */
using ValsaTor.Bynder.Models;

namespace ValsaTor.Bynder;

public class BynderBroker
{

    public BynderBroker()
    {

    }

    public async Task SyncMetaProperties()
    {
        var handler = new Handlers.BynderMetaPropertyHandler();
        await handler.SyncMetaProperties();
    }


    public async Task SyncAssets()
    {
        var handler = new Handlers.BynderAssetHandler();
        await handler.SyncAssets();
    }

    public async Task SyncCollections()
    {
        var handler = new Handlers.BynderCollectionHandler();
        await handler.SyncCollections();
    }
}
