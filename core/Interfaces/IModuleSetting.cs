namespace MivaLia.Core.Interfaces
{
    /// <summary>
    /// Settings page of a module with configuration T; every implementation is a Screen.
    /// </summary>
    public interface IModuleSetting<T>
    {
        void LoadConfig();

        void ApplyConfig();
    }
}
