// Stand-in for FFImageLoading.Forms' CachedImage: the pages set only Image's own properties
// (Source, sizes, options), so it is a plain Xamarin.Forms Image.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
