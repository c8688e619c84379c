namespace MivaLia.Core.Events
{
    /// <summary>
    /// The header's CIM entry was clicked.
    /// </summary>
    public class CIMClickEvent
    {
    }
}
