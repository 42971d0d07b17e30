/*
 * Declares an empty internal controller with only a parameterless constructor.
 */
namespace ValsaTor.Masterdata.ShoppingFeed
{
	internal class ShoppingFeedMasterdataController
	{

		public ShoppingFeedMasterdataController()
		{	
		}
	}
}
