namespace ValsaTor.BC.Models.Responses
{
    /// <summary>
    /// The picture of an item of the ERP's standard items API.
    /// </summary>
    public class BCItemPicture
    {
        public string id { get; set; }
        public int width { get; set; }
        public int height { get; set; }
    }
}
