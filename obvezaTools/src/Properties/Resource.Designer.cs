namespace obveza.Tools.Properties
{
    /// <summary>
    /// The strings of Resource.resx (manifest name obveza.Tools.Properties.Resource.resources).
    /// </summary>
    internal static class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("obveza.Tools.Properties.Resource", typeof(Resource).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string aboutSoftwareVersionARM => ResourceManager.GetString("aboutSoftwareVersionARM", Culture);
        internal static string aboutSoftwareVersionCLR => ResourceManager.GetString("aboutSoftwareVersionCLR", Culture);
        internal static string aboutCLRDirectory => ResourceManager.GetString("aboutCLRDirectory", Culture);
        internal static string aboutFrameworkDirsCaption => ResourceManager.GetString("aboutFrameworkDirsCaption", Culture);
        internal static string aboutSystemInfo => ResourceManager.GetString("aboutSystemInfo", Culture);
        internal static string commMoneyUnitsShortDenote => ResourceManager.GetString("commMoneyUnitsShortDenote", Culture);
        internal static string commMoneyPartsShortDenote => ResourceManager.GetString("commMoneyPartsShortDenote", Culture);
        internal static string obvezaMultipleLaunchException => ResourceManager.GetString("obvezaMultipleLaunchException", Culture);
        internal static string spfsPCInfo => ResourceManager.GetString("spfsPCInfo", Culture);
        internal static string spfsRamInfo => ResourceManager.GetString("spfsRamInfo", Culture);
        internal static string spfsHddInfo => ResourceManager.GetString("spfsHddInfo", Culture);
        internal static string spfsHardDiscInformation => ResourceManager.GetString("spfsHardDiscInformation", Culture);
        internal static string spfsUnableDetermineHardMemory => ResourceManager.GetString("spfsUnableDetermineHardMemory", Culture);
        internal static string spfsUnableDeterminePhysicalMemory => ResourceManager.GetString("spfsUnableDeterminePhysicalMemory", Culture);
        internal static string spfsUnableDetermineOsVersion => ResourceManager.GetString("spfsUnableDetermineOsVersion", Culture);
        internal static string userRoleAdmin => ResourceManager.GetString("userRoleAdmin", Culture);
        internal static string userRoleAib => ResourceManager.GetString("userRoleAib", Culture);
        internal static string userRoleController => ResourceManager.GetString("userRoleController", Culture);
        internal static string userRoleOperator => ResourceManager.GetString("userRoleOperator", Culture);
        internal static string userRoleUndefined => ResourceManager.GetString("userRoleUndefined", Culture);
    }
}
