/*
 * Declares four translation modes as a plain enum: Form, Launch, NonForm and NonUI.
 */
namespace Ice.Norvetra.TranslationTool
{
    public enum TranslationMode
    {
        Form,
        Launch,
        NonForm,
        NonUI
    }
}
