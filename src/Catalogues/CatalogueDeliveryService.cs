/*
 * Locates generated catalogue files in an archive tree and copies them into a delivery output
 * folder. Archive paths are built from the base folder, then Test or Prod, then the client state
 * short name, then the file name. The CatalogueArchive value chooses the base folder. The three
 * folders default to app settings read once on first use of the type, and both constructors end up
 * rejecting a null or blank folder.
 */
namespace ValsaTor.Catalogues;

public sealed class CatalogueDeliveryService : ICatalogueDeliveryService
{
    /// <summary>
    /// Read once during type initialization; a missing setting makes the parameterless constructor
    /// throw, rather than a later send.
    /// </summary>
    private static readonly string DefaultCatalogueArchiveFolder = System.Configuration.ConfigurationManager.AppSettings["CatalogueArchiveFolder"];
    private static readonly string DefaultECatalogueArchiveFolder = System.Configuration.ConfigurationManager.AppSettings["InventoryCatalogueArchiveFolder"];
    private static readonly string DefaultNShiftOutputFolder = System.Configuration.ConfigurationManager.AppSettings["CatalogueDeliveryFolder"];

    private readonly string _catalogueArchiveFolder;
    private readonly string _eCatalogueArchiveFolder;
    private readonly string _nShiftOutputFolder;

    public CatalogueDeliveryService()
        : this(DefaultCatalogueArchiveFolder, DefaultECatalogueArchiveFolder, DefaultNShiftOutputFolder)
    {
    }

    public CatalogueDeliveryService(string catalogueArchiveFolder, string eCatalogueArchiveFolder, string nShiftOutputFolder)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(catalogueArchiveFolder);
        ArgumentException.ThrowIfNullOrWhiteSpace(eCatalogueArchiveFolder);
        ArgumentException.ThrowIfNullOrWhiteSpace(nShiftOutputFolder);

        _catalogueArchiveFolder = catalogueArchiveFolder;
        _eCatalogueArchiveFolder = eCatalogueArchiveFolder;
        _nShiftOutputFolder = nShiftOutputFolder;
    }

    /// <summary>
    /// Returns false instead of throwing on bad input. ArgumentNullException and
    /// ArgumentOutOfRangeException derive from ArgumentException, so a blank short name, an unknown
    /// archive or a file name with a directory all land in the catch.
    /// </summary>
    public bool ArchiveFileExists(
        CatalogueArchive archive,
        string clientStateShortName,
        bool testMode,
        string filename)
    {
        try
        {
            var sourcePath = GetArchiveFilePath(archive, clientStateShortName, testMode, filename);
            return File.Exists(sourcePath);
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    public Task SendToNShiftAsync(
        CatalogueArchive archive,
        string clientStateShortName,
        bool testMode,
        string filename,
        CancellationToken cancellationToken = default)
    {
        // Checked first, so a test catalogue is refused before any path is built.
        if (testMode)
        {
            throw new InvalidOperationException("Test catalogues cannot be sent to the production nShift folder.");
        }

        var archiveFile = GetArchiveFilePath(archive, clientStateShortName, testMode, filename);
        // The same validated name becomes the destination file name, placed directly under the
        // output folder.
        var destinationFile = Path.Combine(_nShiftOutputFolder, ValidateFilename(filename));

        if (!File.Exists(archiveFile))
        {
            throw new FileNotFoundException("The generated catalogue could not be found in the archive.", archiveFile);
        }

        cancellationToken.ThrowIfCancellationRequested();

        // Argument, missing-file and cancellation errors above are thrown synchronously because
        // the method is not async. The copy runs on the thread pool, and File.Copy without
        // overwrite fails if the destination already exists; that failure surfaces through the
        // returned task.
        return Task.Run(() => File.Copy(archiveFile, destinationFile), cancellationToken);
    }

    private string GetArchiveFilePath(
        CatalogueArchive archive,
        string clientStateShortName,
        bool testMode,
        string filename)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(clientStateShortName);

        var baseFolder = archive switch
        {
            CatalogueArchive.Catalogue => _catalogueArchiveFolder,
            CatalogueArchive.ECatalogue => _eCatalogueArchiveFolder,
            _ => throw new ArgumentOutOfRangeException(nameof(archive), archive, "Unknown catalogue archive.")
        };

        var testFolder = testMode ? "Test" : "Prod";
        return Path.Combine(baseFolder, testFolder, clientStateShortName, ValidateFilename(filename));
    }

    /// <summary>
    /// Accepts only a bare file name. Example: "cat.xml" passes unchanged, while for "sub/cat.xml"
    /// GetFileName returns "cat.xml", which differs, so it throws.
    /// </summary>
    private static string ValidateFilename(string filename)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filename);

        if (!string.Equals(filename, Path.GetFileName(filename), StringComparison.Ordinal))
        {
            throw new ArgumentException("The catalogue filename must not contain a directory path.", nameof(filename));
        }

        return filename;
    }
}
