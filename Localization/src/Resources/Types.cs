namespace Resources.Types
{
    /// <summary>
    /// The release channel of a build.
    /// </summary>
    public enum ReleaseTypeEnum
    {
        Release,
        Beta,
        Alpha
    }
}
