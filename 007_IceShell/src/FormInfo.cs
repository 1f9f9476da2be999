namespace IceShell
{
    /// <summary>
    /// Immutable value; default(FormInfo) has a null Title and default(LormevexFormType).
    /// </summary>
    public struct FormInfo
    {
        readonly string title;
        readonly LormevexFormType formType;

        public FormInfo(string title, LormevexFormType formType)
        {
            this.title = title;
            this.formType = formType;
        }

        public string Title { get { return title; } }

        public LormevexFormType FormType { get { return formType; } }
    }
}
