using StyletIoC;

namespace MivaLia
{
    /// <summary>
    /// Static access to the built container; Bootstrapper.Configure sets Container.
    /// </summary>
    public static class IoC
    {
        public static IContainer Container { get; set; }

        public static T Get<T>(string key = null)
        {
            return Container.Get<T>(key);
        }
    }
}
