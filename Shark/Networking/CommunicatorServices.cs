/*
 * Produces the answers to two built-in communicator queries, alongside two integer constants named
 * after them. GetSharkServiceListHandler walks the registered services, keeps only
 * INetworkCompatible ones and maps each name to its ID. A name met more than once maps to 0, and a
 * warning about it is logged once per process, tracked through a shared list.
 * IsSharkCommunicatorHandler returns an MD5 digest of the Communicator type's assembly-qualified
 * name.
 */
using System;
using System.Collections.Generic;
using Shark.Common;
using Shark.Components;

namespace Shark.Networking
{
    /// <summary>Used to hold communicator's internal services.</summary>
    internal static class CommunicatorServices
    {
        #region Constants
        /// <summary>Returns true if the node is a Shark Communicator</summary>
        public const int IsSharkCommunicator = 0x0001;

        /// <summary>Returns a list of Shared Services</summary>
        public const int GetSharkServiceList = 0x0002;
        #endregion

        /// <summary>
        /// Names already warned about; it is shared across calls, and every access is under a lock
        /// so concurrent callers neither double-warn nor corrupt the list.
        /// </summary>
        private static List<string> DuplicatedNames = new List<string>();

        public static Dictionary<string, int> GetSharkServiceListHandler()
        {
            var result = new Dictionary<string, int>();
            var services = Services.All;
            for (int s = 0; s < services.Length; s++)
            {
                // Services not marked INetworkCompatible are never exposed in the list.
                if (!services[s].Is<INetworkCompatible>()) continue;
                else
                {
                    if (!result.ContainsKey(services[s].Name))
                    {
                        result[services[s].Name] = services[s].ID;
                    }
                    else
                    {
                        lock (DuplicatedNames)
                        {
                            if (!DuplicatedNames.Contains(services[s].Name))
                            {
                                Log<Services>.Warning("Name sharing is not allowed for Shark Network Services. All Shark Network Services sharing the same name will be removed from communication list (" + services[s].Name + ")");
                                DuplicatedNames.Add(services[s].Name);
                            }
                        }

                        // Example: services named A with IDs 5 and 7 end as A→0, and a third A
                        // stays 0, so 0 marks a name no caller can rely on.
                        result[services[s].Name] = 0;
                    }
                }
            }

            return result;
        }

        public static string IsSharkCommunicatorHandler()
        {
            // The assembly-qualified name includes assembly name, version, culture and public key
            // token, so two nodes give equal strings only when they load the same Communicator
            // assembly identity.
            return Cryptor.ToMD5(typeof(Communicator).AssemblyQualifiedName);
        }
    }
}
