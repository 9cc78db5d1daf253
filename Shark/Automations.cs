using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Shark.Common;
using Shark.Components;

using Shark.Extensions;

namespace Shark
{
    /// <summary>
    /// Handle automation instance management.
    /// Automation instance child of Shark.Components.IAutoamtion
    /// </summary>
    public sealed class Automations
    {
        private Automations() { }

        private static Dictionary<Type, IAutomation> RegisteredAutomation = new Dictionary<Type, IAutomation>();

        /// <summary>
        /// Returns a singleton of a automation instance if T is registered.
        /// </summary>
        /// <param name="T">Type of requested automation instance</param>
        public static T Get<T>() where T : IAutomation
        {
            Monitor.Enter(RegisteredAutomation);
            try
            {
                if (RegisteredAutomation.ContainsKey(typeof(T)))
                    return (T)RegisteredAutomation[typeof(T)];
            }
            finally
            {
                Monitor.Exit(RegisteredAutomation);
            }
            // An unregistered T returns default(T), which is null for reference types.
            return default(T);
        }

        /// <summary>
        /// Register new automation instance.
        /// </summary>
        /// <param name="T">Shark automation class. T:Shark.IAutomation is required to be interfaced</param>
        public static bool Register(Type T)
        {
            if (T == null)
            {
                Log<Automations>.Warning("Attempted to register null as an automation");
                return false;
            }

            // The interface is looked up by its short name and compared with the Shark type, so an
            // unrelated interface that happens to share the name does not pass.
            if (T.GetInterface("IAutomation", false) != typeof(IAutomation))
            {
                Log<Automations>.Warning("Type " + T.AssemblyQualifiedName + " is not implemented as Shark Automation");
                return false;
            }

            Monitor.Enter(RegisteredAutomation);
            try
            {
                // Registration is idempotent: a type that is already registered reports success
                // and keeps its first instance.
                if (RegisteredAutomation.ContainsKey(T))
                {
                    Log<Automations>.Information("Automation [" + T + "] is already registered");
                    return true;
                }

                try
                {
                    IAutomation instance = (IAutomation)T.GetConstructor(new Type[] { }).Invoke(new object[] { });
                    RegisteredAutomation.Add(T, instance);

                    Log<Automations>.Information("Automation [" + T.FriendlyName() + "] is registered");
                    return true;
                }
                catch (Exception e)
                {
                    Log<Automations>.Error("Fail to create instance of automation type [" + T + "] due to:\n" + e.ToString());
                    // Every other failure, including a missing parameterless constructor, is
                    // logged and reported as false.
                    if (e is System.Threading.ThreadAbortException)
                        throw e;
                    return false;
                }
            }
            finally
            {
                Monitor.Exit(RegisteredAutomation);
            }
        }

        /// <summary>
        /// Get any single instance of the specified automation type if it has ever been registered.
        /// </summary>
        /// <param name="T">Automation type require to be availabe.</param>
        public static IAutomation Get(Type T)
        {
            Monitor.Enter(RegisteredAutomation);
            try
            {
                if (RegisteredAutomation.ContainsKey(T))
                    return RegisteredAutomation[T];
            }
            finally
            {
                Monitor.Exit(RegisteredAutomation);
            }
            return null;
        }

        /// <summary>
        /// An array of all automation instance.
        /// </summary>
        public static IAutomation[] All
        {
            get
            {
                Monitor.Enter(RegisteredAutomation);
                try
                {
                    IAutomation[] automations = new IAutomation[RegisteredAutomation.Count];
                    RegisteredAutomation.Values.CopyTo(automations, 0);

                    return automations;
                }
                finally
                {
                    Monitor.Exit(RegisteredAutomation);
                }
            }
        }
    }
}
