// Stand-in for CCUtilities.Models.Helpers.BucketHelper (company helper library): the names of the
// file storage buckets and regions that CCUtilities.Helpers.Photo.BucketHelper is opened with.
namespace CCUtilities.Models.Helpers
{
    public class BucketHelper
    {
        public enum DigitalOceanBucketName
        {
            CcBcFilesDev,
        }

        public enum DigitalOceanBucketRegion
        {
            AMS3,
        }
    }
}
