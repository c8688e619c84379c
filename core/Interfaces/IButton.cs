namespace MivaLia.Core.Interfaces
{
    public interface IButton
    {
        void TriggerMouseUp(string content);

        void TriggerMouseDown(string content);
    }
}
