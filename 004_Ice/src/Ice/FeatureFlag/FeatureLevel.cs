namespace Ice.FeatureFlag
{
    /// <summary>
    /// Specifies the level at which a feature is set.
    /// </summary>
    public enum FeatureLevel
    {
        /// <summary>
        /// Levels run from broadest, System, to narrowest, User.
        /// </summary>
        System = 0,
        Tenant = 1,
        Company = 2,
        Group = 3,
        User = 4
    }
}
