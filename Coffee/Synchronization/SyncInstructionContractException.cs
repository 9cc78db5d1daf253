/*
 * Exception thrown by SyncInstructionContract when a code is already registered for a different
 * instruction type.
 */
using System;

namespace Coffee.Synchronization
{
    public class SyncInstructionContractException : Exception
    {
        public SyncInstructionContractException()
        {
        }

        public SyncInstructionContractException(string message)
            : base(message)
        {
        }
    }
}
