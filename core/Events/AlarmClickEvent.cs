namespace MivaLia.Core.Events
{
    /// <summary>
    /// The header's alarm entry was clicked.
    /// </summary>
    public class AlarmClickEvent
    {
    }
}
