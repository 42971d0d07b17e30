using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ValsaTor.Wms.Mappers;
using System.IO;


namespace ValsaTor.Wms
{
    /// <summary>
    /// Processes WMS telegram files received from Apport.
    /// </summary>
    /// <remarks>
    /// This class reads the files in the subfolders of the FromApport directory in creation order,
    /// maps their content and moves each file to a processed or error folder.
    /// </remarks>
    public  class WmsBrokerFromApport
    {
        string documentOut = @"\\wms-test.example\share\InboundFolder";
        public WmsBrokerFromApport()
        {
        }
        public async Task ProcessFilesAsync()
        {
            // Use folder below the application base directory
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var inboundFolder = Path.Combine(baseDir, "FromApport");

            if (!Directory.Exists(inboundFolder))
            {
                Directory.CreateDirectory(inboundFolder);
            }

            // Only subfolders of FromApport are scanned. Files placed directly in FromApport are
            // never picked up.
            var orderDirectories = Directory.GetDirectories(inboundFolder).ToList();

            foreach (var dir in orderDirectories)
            {
                // Oldest entries come first within each subfolder. There is no ordering across
                // subfolders beyond what GetDirectories returns.
                var files = new DirectoryInfo(dir).GetFiles()
                    .OrderBy(fi => fi.CreationTime)
                    .ToList();

                foreach (var file in files)
                {
                    ProcessFile(file.FullName);
                }
            }

            WmsMetricsLogger.FlushMetrics();
        }
        private void ProcessFile(string file)
        {
            try
            {
                // FileShare.None opens the file exclusively. If another process still has it open,
                // this throws and the file takes the error path.
                using var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None);
                using var streamReader = new StreamReader(fileStream, Encoding.UTF8);

                var fileContent = streamReader.ReadToEnd();
                var fileName = Path.GetFileNameWithoutExtension(file);

                Type docType = DetermineDocType(fileContent);

                // The file content is loaded, now map it to the target format
                _ = DoMapping(fileContent, docType);

                // The using declaration would only dispose at the end of the try block, which is
                // after the move. The handle has to be released first.
                fileStream.Close(); //Needed to release the file handle before moving it

                Helpers.FileHelper.MoveFileToFolder(file, "processed");
            }
            catch (Exception ex)
            {
                // Every exception, whether from opening, reading or mapping, sends the file to the
                // error folder along with the exception message.
                Helpers.FileHelper.MoveFileToFolder(file, "error", ex.Message);
            }


        }

        private Type DetermineDocType(string fileContent)
        {
            // The comparison is case-insensitive, but the content must begin exactly with this
            // text. A leading XML declaration or whitespace gives null.
            if (!string.IsNullOrEmpty(fileContent) && fileContent.ToLower().StartsWith("<header type=\"4\""))
            {
                return typeof(FromApport.T4.SalesOrderInformationHeader);
            }

            // With a null type, DoMapping returns a plain object without mapping, so the file is
            // still moved to processed.
            return null; // No model defined for this type

        }

        private object DoMapping(string fileContent, Type type)
        {
            object response = new object();
            if(type == typeof(FromApport.T4.SalesOrderInformationHeader))
            {
                var mapper = new ApportPurchaseOrderReceivedMapper(fileContent);
                 response = mapper.DoMapping();
            }

            return response;

        }

    }
}
