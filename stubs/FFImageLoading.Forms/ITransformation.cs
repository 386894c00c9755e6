// Stand-in for FFImageLoading (not served): what CachedImage.Transformations holds.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
