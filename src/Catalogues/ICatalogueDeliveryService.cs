/*
 * Names the two catalogue archives and declares how to check for a file in one and send it
 * asynchronously with SendToNShiftAsync, both keyed by archive, client short name, test flag and
 * filename.
 */
using Microsoft.Extensions.Logging;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ValsaTor.Catalogues
{
    public enum CatalogueArchive { Catalogue, ECatalogue }

    public interface ICatalogueDeliveryService
    {
        bool ArchiveFileExists(CatalogueArchive archive, string clientStateShortName, bool testMode, string filename);

        Task SendToNShiftAsync(CatalogueArchive archive, string clientStateShortName, bool testMode, string filename, CancellationToken cancellationToken = default);
    }
}
