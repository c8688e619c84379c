namespace MivaLia.Core.Data
{
    public enum StatusType
    {
        OK = 0,
        Error
    }
}
