namespace MivaLia.Core.Events
{
    public class LanguageChangeEvent
    {
        /// <summary>
        /// Language file name without ".xaml", e.g. "en-US".
        /// </summary>
        public string Language { get; set; }
    }
}
