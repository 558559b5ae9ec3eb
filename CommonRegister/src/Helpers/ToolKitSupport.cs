namespace CommonRegister.Helpers
{
    /// <summary>
    /// Set by the host when it runs inside the toolkit shell.
    /// </summary>
    public static class ToolKitSupport
    {
        public static bool IsToolkitSubProgram { get; set; }
    }
}
