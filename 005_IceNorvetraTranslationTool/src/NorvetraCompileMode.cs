namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// Compile modes compared by number with BuildMode; Validate is numbered after the BuildMode
    /// values and checks member use against the rules.
    /// </summary>
    public enum NorvetraCompileMode
    {
        Validate = 5
    }
}
