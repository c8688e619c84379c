namespace MivaLia.Core.Events
{
    public class MainViewSelectedPageChangeEvent
    {
        public MainViewSelectedPageChangeEvent(string pageLangName)
        {
            PageLangName = pageLangName;
        }

        public string PageLangName { get; }
    }
}
