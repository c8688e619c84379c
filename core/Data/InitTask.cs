using MivaLia.Core.Base;

namespace MivaLia.Core.Data
{
    /// <summary>
    /// One module's start-up step, run by the splash screen.
    /// </summary>
    public class InitTask
    {
        public InitTask(MwModule module)
        {
            DataContext = module;
        }

        public MwModule DataContext { get; }

        public bool DoTask()
        {
            return DataContext.DoInit();
        }

        public void UnDoTask()
        {
            DataContext.UnDoInit();
        }
    }
}
