using System;
using System.Collections.Generic;
using Shark.Common;
using Shark.Components;
using Shark.Extensions;

namespace Coffee.Synchronization
{
    /// <summary>
    /// Specifies a contract between Sync Instructions and their integer codes
    /// </summary>
    /// <para>This contract is used to transfer Sync Instructions as raw
    /// binary byte arrays instead of objects. in this case the receiving end
    /// uses this contract to find the target type code for the Sync Instruction and
    /// deserialize it into a full object.
    /// </para>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class SyncInstructionContract : SharkComponentAttribute
    {
        /// <summary>
        /// Gets the code that corresponds to the given Sync Instruction type
        /// </summary>
        /// <param name="type">Type of the Sync Instruction</param>
        /// <returns>Instruction type code if found, zero otherwise</returns>
        public static Int32 Get(Type type)
        {
            // Both maps are guarded by the same lock object, so lookups and registration never
            // interleave.
            lock (SyncInstructionContract.InstructionTypeCode)
            {
                if (SyncInstructionContract.InstructionTypeCode.ContainsKey(type))
                    return SyncInstructionContract.InstructionTypeCode[type];
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets the Sync Instruction type that corresponds to the given code
        /// </summary>
        /// <param name="code">Sync Instruction type code</param>
        /// <returns>The corresponding Sync Instruction type if found, null otherwise</returns>
        public static Type Get(Int32 code)
        {
            lock (SyncInstructionContract.InstructionTypeCode)
            {
                if (SyncInstructionContract.InstructionCodeType.ContainsKey(code))
                    return SyncInstructionContract.InstructionCodeType[code];
                else
                    return null;
            }
        }

        /// <summary>
        /// Applied as assembly attributes. Each instance registers a code to type pair in static
        /// maps when it is constructed.
        /// </summary>
        public SyncInstructionContract(Int32 code, Type type)
        {
            lock (SyncInstructionContract.InstructionTypeCode)
            {
                // Re-registering the same code for the same type is allowed. Giving a code to a
                // second type throws, naming the type that already holds it.
                if (InstructionTypeCode.ContainsValue(code))
                {
                    if (type != InstructionCodeType[code])
                        throw new SyncInstructionContractException("Code " + code + " is already used by " + InstructionCodeType[code].AssemblyQualifiedName);
                }

                // Mapping one type to a new code overwrites its entry but leaves the old code
                // still pointing at the type.
                InstructionTypeCode[type] = code;
                InstructionCodeType[code] = type;

                Log<SyncInstruction>.Information("Code [" + code + "] is registered for SyncInstruction of type [" + type.FriendlyName() + "]");
            }
        }

        private static Dictionary<Type, Int32> InstructionTypeCode = new Dictionary<Type, Int32>();
        private static Dictionary<Int32, Type> InstructionCodeType = new Dictionary<Int32, Type>();
    }
}
