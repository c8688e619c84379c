namespace MivaLia.GlobalConfig
{
    /// <summary>
    /// ViewEvent.Type values; 0 is the login view's.
    /// </summary>
    public enum ViewType
    {
        BeginDevicesUpdate = 1
    }
}
