/*
 * Declares five named build modes, from Debug through DevDebug, as a plain enum.
 */
namespace Ice.Norvetra.TranslationTool
{
    public enum BuildMode
    {
        Debug,
        Production,
        Standard,
        AnalyzeRulesFile,
        DevDebug
    }
}
