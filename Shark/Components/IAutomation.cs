using Shark;

namespace Shark.Components
{
    /// <summary>
    /// Implemenation interface for an automation class
    /// </summary>
    public interface IAutomation
    {
        /// <summary>
        /// Is the automation runnning
        /// </summary>
        bool IsRunning { get; }
        /// <summary>
        /// Start the automation
        /// </summary>
        void Start();
        /// <summary>
        /// Stop the automation
        /// </summary>
        void Stop();
    }
}
