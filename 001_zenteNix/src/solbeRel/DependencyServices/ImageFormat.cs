/*
 * Image encodings a platform service can be asked for; only Jpeg exists.
 */
namespace solbeRel.DependencyServices
{
    public enum ImageFormat
    {
        Jpeg
    }
}
