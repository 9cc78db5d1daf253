using System;

namespace Coffee.Synchronization
{
    /// <summary>
    /// The minimum unit that can be transfered via the synchronization method
    /// </summary>
    /// <remarks>
    /// Synchronization works by transferinf Sync Instructions from Agent to Master
    /// and then from Master to other Agents. Creating, updating or deleting records
    /// must be done by issueing a Sync Info to ensure integrity between all agents.
    /// Sync Instructions must be created using this class or a derived class
    /// </remarks>
    public abstract class SyncInstruction
    {
        /// <summary>
        /// Looked up on every access from the runtime type. It gives 0 when that type has no
        /// contract registered.
        /// </summary>
        public Int32 InstructionCode
        {
            get
            {
                return SyncInstructionContract.Get(this.GetType());
            }
        }

        protected SyncInstruction()
        {
        }
    }
}
