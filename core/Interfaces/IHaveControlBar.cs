namespace MivaLia.Core.Interfaces
{
    public interface IHaveControlBar
    {
        IView ControlBar { get; }
    }
}
