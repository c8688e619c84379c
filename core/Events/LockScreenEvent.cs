namespace MivaLia.Core.Events
{
    public class LockScreenEvent
    {
        public bool IsLock { get; set; }
    }
}
