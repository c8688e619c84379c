namespace MivaLia.Core.Interfaces
{
    /// <summary>
    /// Marker of a main page; implementers carry a non-null public string Name.
    /// </summary>
    public interface IPage
    {
    }
}
