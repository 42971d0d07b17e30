/*
 * Declares an image handler that holds no state and whose constructor does nothing.
 */
using CCUtilities.Helpers;

namespace ValsaTor.Images.Handlers
{
	public class ImageHandlerBc
	{
		public ImageHandlerBc()
		{
		}
	}
}
