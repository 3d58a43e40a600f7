namespace uarm.Cfg.Properties
{
    /// <summary>
    /// The strings of Resources.resx (manifest name uarm.Cfg.Properties.Resources.resources).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("uarm.Cfg.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string actionConfigDataWriting => ResourceManager.GetString("actionConfigDataWriting", Culture);
        internal static string actionConfigDataReading => ResourceManager.GetString("actionConfigDataReading", Culture);
        internal static string UarmCfg_Gate_Description => ResourceManager.GetString("UarmCfg_Gate_Description", Culture);
    }
}
