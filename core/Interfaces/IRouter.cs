namespace MivaLia.Core.Interfaces
{
    public interface IRouter
    {
        void Push(string name, params object[] args);
    }
}
