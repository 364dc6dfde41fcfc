namespace Intuit.Tax.Installers.Setup.RegistryFix
{
    /// <summary>
    /// Gives the users group back full control of an HKLM key, so that a key left with broken
    /// permissions can be written again.
    /// </summary>
    internal static class RegistryFixTool
    {
        public static void FixRegistry(string subKey)
        {
            ApplicationUtils.changeRegistryPermission(subKey);
        }
    }
}
