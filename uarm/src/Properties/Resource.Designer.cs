namespace uarm.Properties
{
    /// <summary>
    /// The strings of Resource.resx (manifest name uarm.Properties.Resource.resources), read by
    /// UarmCore.printMyInfo.
    /// </summary>
    internal static class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("uarm.Properties.Resource", typeof(Resource).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string galvafenCoreActionLaunchApp => ResourceManager.GetString("galvafenCoreActionLaunchApp", Culture);
        internal static string galvafenCoreActionInfoStringExecutionFile => ResourceManager.GetString("galvafenCoreActionInfoStringExecutionFile", Culture);
        internal static string galvafenCoreActionInfoStringVersion => ResourceManager.GetString("galvafenCoreActionInfoStringVersion", Culture);
    }
}
