// Stand-in for the LongPath package, which NuGet does not serve: the two calls the parts make,
// handed on to System.IO.Path.
namespace LongPath
{
    public static class Path
    {
        public static string Combine(string path1, string path2) => System.IO.Path.Combine(path1, path2);

        public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);
    }
}
