using System;
using System.Reflection;

namespace Shark.Components
{
    /// <summary>
    /// Abstract attribute base to work as the initialized of the shark components before framework initialize its component
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public abstract class SharkComponentAttribute : Attribute
    {
        private static bool Initialised = false;
        private static object Locker = new object();

        /// <summary>
        /// Start the listener to listen every time any assembly is loaded to find the attribute and then initialize it
        /// </summary>
        protected SharkComponentAttribute()
        {
            // The constructor of the first attribute instance hooks the load event and scans
            // loaded assemblies, and this happens only once per process.
            lock (Locker)
            {
                if (!Initialised)
                {
                    Initialised = true;

                    // register event to initializing all loaded assemblies
                    AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;

                    // scan all current initialized assemblies for initialization
                    // initialization is design to ensure there is no callframe without loaded assemblies
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        // Reading the attributes builds their instances, and those constructors
                        // perform the registrations.
                        a.GetCustomAttributes(typeof(SharkComponentAttribute), false);
                    }

                }
            }
        }

        private static void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            if (!Framework.AutoLoadComponents)
                return;

            // The returned array is not used; the call is made so that the attribute constructors
            // run for each new assembly.
            args.LoadedAssembly.GetCustomAttributes(typeof(SharkComponentAttribute), false);
        }

    }


    /// <summary>
    /// Attribute to specified that assembly contain shark service
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class SharkServiceAttribute : SharkComponentAttribute
    {
        int serviceRegisteredID;
        protected int ServiceRegisteredID
        {
            get { return serviceRegisteredID; }
        }

        public SharkServiceAttribute(string name, Type handler)
        {
            // The ID is 0 when registration fails.
            serviceRegisteredID = Services.Register(name, handler);
        }
    }

}
