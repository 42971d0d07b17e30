// Stand-in for CCUtilities.Helpers.Photo.BucketHelper (company helper library; BucketHelper is nested in
// the class Photo): an S3 client for one file storage bucket. The service URL and keys come from the secrets
// "DigitalOcean-<region>-ServiceUrl", "DigitalOcean-Spaces-AccessKey" and "DigitalOcean-Spaces-SecretKey".
using Amazon.S3;
using VaultConnector;
using static CCUtilities.Models.Helpers.BucketHelper;

namespace CCUtilities.Helpers
{
    public static class Photo
    {
        public class BucketHelper
        {
            private readonly AmazonS3Client client;
            private readonly string bucketName;

            public BucketHelper(DigitalOceanBucketName bucketName, DigitalOceanBucketRegion region)
            {
                this.bucketName = bucketName.ToString();
                var config = new AmazonS3Config { ServiceURL = SecretsConnector.GetSecretValue($"DigitalOcean-{region}-ServiceUrl"), ForcePathStyle = true };
                client = new AmazonS3Client(SecretsConnector.GetSecretValue("DigitalOcean-Spaces-AccessKey"), SecretsConnector.GetSecretValue("DigitalOcean-Spaces-SecretKey"), config);
            }

            public async Task DeleteObject(string key)
            {
                await client.DeleteObjectAsync(bucketName, key);
            }
        }
    }
}
