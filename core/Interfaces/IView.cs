namespace MivaLia.Core.Interfaces
{
    /// <summary>
    /// Marker of a view model fetched by key (control bars, tool boxes, pushed views).
    /// </summary>
    public interface IView
    {
    }
}
