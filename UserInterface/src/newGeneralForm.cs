namespace UserInterface
{
    /// <summary>
    /// The general settings, which own the language of the windows: 11 English, 12 Traditional
    /// Chinese, any other value Simplified Chinese. Form1 picks it.
    /// </summary>
    public class newGeneralForm
    {
        public static int LanguageInd = 11;
    }
}
