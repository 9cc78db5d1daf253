/*
 * Boots the plugin host and tracks which assemblies it has loaded. The first Start records every
 * assembly already in the AppDomain, loads dlls from the base and module directories through
 * RegisterModule, hooks AssemblyResolve to answer from that record, and then creates a
 * SharkComponentInitializer so that reading assembly attributes registers services and
 * automations. Every Start then starts the registered automations; Stop stops them and clears all
 * services. Running state is not stored but derived from automations and services. When
 * AutoLoadComponents is false, modules loaded later wait in CustomRegisteredAssemblies until
 * LoadRegisteredModules reads their attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using System.IO;
using System.Threading;
using Shark.Common;
using Shark.Components;

namespace Shark
{
    /// <summary>
    /// Handle framework core functionalities.
    /// </summary>
    public sealed class Framework
    {
        /// <summary>
        /// All members are static, so the class is never instantiated.
        /// </summary>
        private Framework() { }

        /// <summary>
        /// Serialises Start and Stop so that two callers cannot run the start-up or shut-down
        /// sequence at the same time.
        /// </summary>
        private static object Locker = new object();

        /// <summary>
        /// Keyed by assembly full name. It is shared by Start, RegisterModule,
        /// LoadRegisteredModules and AssemblyResolve, and each of them locks it before use.
        /// </summary>
        private static Dictionary<string, Assembly> Assemblies = new Dictionary<string, Assembly>();
        /// <summary>
        /// Holds modules loaded while AutoLoadComponents was false, so that their attributes are
        /// read later by LoadRegisteredModules.
        /// </summary>
        private static List<Assembly> CustomRegisteredAssemblies = new List<Assembly>();

        /// <summary>
        /// Set once by the first Start and never reset, so the assembly scan and component
        /// initialisation run at most once.
        /// </summary>
        private static bool Initialised = false;

        private static bool autoLoadComponents = true;

        /// <summary>
        /// Answers the runtime's resolve requests only with an assembly whose full name matches
        /// exactly. Returning null leaves resolution to the runtime's other handlers.
        /// </summary>
        static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Monitor.Enter(Assemblies);
            try
            {
                if (Assemblies.ContainsKey(args.Name))
                    return Assemblies[args.Name];
            }
            finally
            {
                Monitor.Exit(Assemblies);
            }

            return null;
        }


        /// <summary>
        /// Start the framework by initialize framework components. 
        /// Shark framework starting is considered to be completed when there is at lease one component registered and running.
        /// </summary>
        public static void Start()
        {
            // Scan for all current registered assemblies
            // Scan for absolute base directory assemblies
            // Scan for absolute module directory assemblies 
            lock (Locker)
            {
                // After Stop, Initialised is still true while IsRunning is false, so a later Start
                // skips the one-time block and only starts the automations again.
                if (IsRunning && Initialised)
                    return;

                Log<Framework>.Information("Starting Shark");

                // first initialization, register all current assemblies
                // thus, assemblies wont be duplicated
                if (!Initialised)
                {

                    Initialised = true;

                    Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

                    for (int i = 0; i < loadedAssemblies.Length; i++)
                    {
                        // Logs only the simple name by cutting the full name at its first comma,
                        // so "Shark, Version=..." is logged as "Shark".
                        Log<Framework>.Information("Register loaded dll [" + loadedAssemblies[i].FullName.Substring(0, loadedAssemblies[i].FullName.IndexOf(",")) + "]");
                        Monitor.Enter(Assemblies);
                        try
                        {

                            Assemblies.Add(loadedAssemblies[i].FullName, loadedAssemblies[i]);
                        }
                        finally
                        {
                            Monitor.Exit(Assemblies);
                        }
                    }



                    // lets load from the library directory
                    string[] dlls = new string[0];
                    List<string> pendingDLLsToLoad = new List<string>();

                    // Base directory dlls are always queued. Module directory dlls are queued only
                    // when AutoLoadComponents is true.
                    if (Directory.Exists(GlobalSettings.BaseDirectory))
                        pendingDLLsToLoad.AddRange(Directory.GetFiles(Path.GetFullPath(GlobalSettings.BaseDirectory), "*.dll"));

                    if (Directory.Exists(GlobalSettings.ModuleDirectory))
                    {
                        if (AutoLoadComponents)
                        {
                            // Skips the module directory when it resolves to the same full path as
                            // the base directory, so the same files are not queued twice.
                            if (!Directory.Exists(GlobalSettings.BaseDirectory) || Path.GetFullPath(GlobalSettings.BaseDirectory) != Path.GetFullPath(GlobalSettings.ModuleDirectory))
                                pendingDLLsToLoad.AddRange(Directory.GetFiles(Path.GetFullPath(GlobalSettings.ModuleDirectory), "*.dll"));
                        }
                    }
                    else
                    {
                        Log<Framework>.Information("Module directory not found");
                    }

                    dlls = pendingDLLsToLoad.ToArray();
                    pendingDLLsToLoad.Clear();


                    if (dlls.Length > 0)
                    {
                        // The lock is held for the whole loop. RegisterModule takes the same lock
                        // again, which works because Monitor locks are re-entrant on one thread.
                        Monitor.Enter(Assemblies);
                        try
                        {
                            Log<Framework>.Information("Start loading modules");
                            for (int i = 0; i < dlls.Length; i++)
                            {
                                RegisterModule(dlls[i]);
                            }
                            // The initializer created below scans every assembly in the domain,
                            // these modules included, so their entries in the queue are no longer
                            // needed.
                            CustomRegisteredAssemblies.Clear();
                        }
                        finally
                        {
                            Monitor.Exit(Assemblies);
                        }
                        Log<Framework>.Information("All modules are loaded");
                    }

                    // Registered after the modules are loaded, because it resolves only assemblies
                    // that are recorded in Assemblies.
                    AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;


                    Log<Framework>.Information("Starting Shark Components Initialization");

                    // The instance itself is discarded. Only the base SharkComponentAttribute
                    // constructor matters: it scans the attributes of all loaded assemblies and
                    // subscribes to later assembly loads.
                    new SharkComponentInitializer();


                    Log<Framework>.Information("Shark Components Initialization completed");

                }

                // start framework automation components
                Components.IAutomation[] tAutomations = Automations.All;
                for (int i = 0; i < tAutomations.Length; i++)
                {
                    Log<Framework>.Information("Starting automation component [" + tAutomations[i] + "]");
                    // Automations are started one at a time in the order Automations.All returns
                    // them. A failure to start shows up only in the log line below.
                    tAutomations[i].Start();
                    Log<Framework>.Information("Automation component [" + tAutomations[i] + "] is " + (tAutomations[i].IsRunning ? "started" : "not started"));
                }



                Log<Framework>.Information((IsRunning ? "Shark is started" : "Shark is not started"));
            }

        }


        /// <summary>
        /// Shut down framework.
        /// </summary>
        public static void Stop()
        {
            lock (Locker)
            {
                // There is nothing to stop when no automation is running and no service is
                // registered.
                if (!IsRunning)
                    return;

                Log<Framework>.Information("Stopping Shark");

                // stop framework automation components
                Components.IAutomation[] tAutomations = Automations.All;
                for (int i = 0; i < tAutomations.Length; i++)
                {
                    Log<Framework>.Information("Stopping automation component [" + tAutomations[i] + "]");
                    tAutomations[i].Stop();
                    Log<Framework>.Information("Automation component [" + tAutomations[i] + "] is " + (tAutomations[i].IsRunning ? "not stopped" : "stopped"));
                }

                Log<Framework>.Information("Cleanup registered services");
                // Clearing the services is needed for IsRunning to become false, since any
                // registered service keeps it true.
                Services.UnregisterAll();

                

                Log<Framework>.Information((IsRunning ? "Shark is not stopped" : "Shark is stopped"));
            }
        }

        /// <summary>
        /// Check whether Shark is current running.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                // True as soon as one automation reports running. Otherwise it is true only if any
                // service is registered, so no automations and one service still gives true.
                Components.IAutomation[] automations = Automations.All;
                for (int i = 0; i < automations.Length; i++)
                    if (automations[i].IsRunning)
                        return true;

                return Services.All.Length > 0;
            }
        }




        /// <summary>
        /// Register Shark component from module directory (eg:"module" folder)
        /// </summary>
        /// <param name="path">Absolute path of dll to be registered</param>
        /// <returns>True if dll is registered, false otherwise</returns>
        public static bool RegisterModule(string path)
        {
            // Only works after the first Start has set Initialised. Before that, it logs and
            // returns false even for an existing file.
            if (!File.Exists(path) || !Initialised)
            {
                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] not found or Shark System is not initialised");
                return false;
            }

            // The path is made absolute so that the Location comparison and the module directory
            // test below compare full paths.
            path = Path.GetFullPath(path);

            try
            {
                lock (Assemblies)
                {
                    try
                    {
                        // AssemblyName.GetAssemblyName reads the file's identity without loading
                        // it, so a duplicate is rejected before it is loaded.
                        if (Assemblies.ContainsKey(AssemblyName.GetAssemblyName(path).FullName))
                        {
                            Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] is already loaded");
                            return false;
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        // If the name could not be read, this falls back to comparing the file
                        // path with the Location of each recorded assembly.
                        foreach (KeyValuePair<string, Assembly> p in Assemblies)
                        {
                            if (p.Value.Location == path)
                            {
                                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] is already loaded");
                                return false;
                            }
                        }
                    }


                    Assembly asm;
                    // Dlls outside the module directory are loaded by path, with loading from
                    // bytes as the fallback. Dlls inside it are always loaded from bytes.
                    if (Path.GetDirectoryName(path) != Path.GetFullPath(GlobalSettings.ModuleDirectory))
                    {
                        Log<Framework>.Information("Loading dll [" + (new FileInfo(path)).Name + "] using mixed mode");
                        try
                        {
                            asm = Assembly.LoadFile(path);
                        }
                        catch (FileNotFoundException)
                        {
                            asm = Assembly.Load(File.ReadAllBytes(path));
                        }


                    }
                    else
                    {
                        Log<Framework>.Information("Loading dll [" + (new FileInfo(path)).Name + "] using module mode");
                        asm = Assembly.Load(File.ReadAllBytes(path));
                    }

                    // Dictionary.Add throws ArgumentException on a duplicate full name. That
                    // exception is caught below, logged as "already loaded", and the method
                    // returns false.
                    Assemblies.Add(asm.FullName, asm);
                    // With auto-loading off, the module's attributes are not read when it loads,
                    // so it is queued for LoadRegisteredModules.
                    if (!AutoLoadComponents)
                        CustomRegisteredAssemblies.Add(asm);
                }

                return true;

            }
            catch (FileNotFoundException)
            {
                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] not found");
            }
            catch (FileLoadException)
            {
                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] could not be loaded");
            }
            catch (BadImageFormatException)
            {
                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] is damaged");
            }
            catch (SecurityException)
            {
                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] could not be loaded due to security issues");
            }
            catch (ArgumentException)
            {
                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] is already loaded");
            }
            catch (NotSupportedException)
            {
                Log<Framework>.Information("Dll [" + (new FileInfo(path)).Name + "] could not be loaded due to compatibility issues");
            }


            // Reached after any of the listed load failures. Other exception types propagate to
            // the caller.
            return false;
        }

        /// <summary>
        /// Initialize the components of registered modules that were not loaded automatically.
        /// </summary>
        public static bool LoadRegisteredModules()
        {
            // Returns false before the first Start and also when nothing is queued.
            if (!Initialised)
                return false;

            lock (Assemblies)
            {
                if (CustomRegisteredAssemblies.Count == 0)
                    return false;

                // Captured before the attributes are read, because registering services during the
                // scan can make IsRunning true.
                bool wasRunning = IsRunning;

                for (int i = 0; i < CustomRegisteredAssemblies.Count; i++)
                {
                    // Reading the attributes constructs them. For SharkServiceAttribute, the
                    // constructor calls Services.Register.
                    CustomRegisteredAssemblies[i].GetCustomAttributes(typeof(SharkComponentAttribute), false);
                }
                CustomRegisteredAssemblies.Clear();

                // Automations added by these modules are started only if the framework was already
                // running, and automations that are already running are left untouched.
                if (wasRunning)
                {

                    // start framework automation components
                    Components.IAutomation[] tAutomations = Automations.All;
                    for (int i = 0; i < tAutomations.Length; i++)
                    {
                        if (!tAutomations[i].IsRunning)
                        {
                            Log<Framework>.Information("Starting automation component [" + tAutomations[i] + "]");
                            tAutomations[i].Start();
                            Log<Framework>.Information("Automation component [" + tAutomations[i] + "] is " + (tAutomations[i].IsRunning ? "started" : "not started"));
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// True if modules in module directory is automatically loaded during Shark initialization, false otherwise.
        /// </summary>
        public static bool AutoLoadComponents
        {
            // Also read by SharkComponentAttribute whenever an assembly is loaded, so changing it
            // affects both Start and later assembly loads.
            get
            {
                return autoLoadComponents;
            }
            set
            {
                autoLoadComponents = value;
            }
        }


        /// <summary>
        /// Has no members of its own. It exists so Start can create an instance and run the
        /// SharkComponentAttribute constructor.
        /// </summary>
        class SharkComponentInitializer : SharkComponentAttribute
        {

        }



    }
}
