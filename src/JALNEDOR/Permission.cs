namespace JALNEDOR
{
    /// <summary>
    /// The runtime permissions the game asks for: the external storage that FileExtensions writes to.
    /// </summary>
    public enum Permission
    {
        ReadExternalStorage,
        WriteExternalStorage,
    }
}
