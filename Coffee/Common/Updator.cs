/*
 * Keeps a local folder of update packages for this application and downloads the newest one from a
 * network update provider in a background worker. Without a known provider, a WorkOnce pass probes
 * the configured address one port at a time, cycling from 2801 to 2809. With a provider, it asks
 * for the latest update's information and fetches the file in chunks into a ".dl" file, renamed
 * when complete, so partial downloads resume. The provider, the progress counters and the download
 * events are static and shared with callers. Static helpers map versions to package paths by
 * platform extension, read the installed version from a file, and list or delete stored packages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shark.Common;
using System.Net;
using System.IO;
using Shark.Networking;
using Coffee.Data;
using System.Threading;
using System.Net.NetworkInformation;

namespace Coffee.Common
{
    /// <summary>
    /// Parameterless callback used by the three download events. Handlers read
    /// DownloadingInformation and DownloadedByteCount for details.
    /// </summary>
    public delegate void UpdatorEventHandler();

    public class Updator : SingleThreadedWorker, Shark.Components.IAutomation
    {

        /// <summary>
        /// Raised from WorkOnce when a download starts or resumes (OnDownloadStart), after each
        /// chunk is written and flushed (OnDownloadProgress), and after the finished file is
        /// renamed (OnDownloadCompleted).
        /// </summary>
        public static event UpdatorEventHandler OnDownloadStart = null;
        public static event UpdatorEventHandler OnDownloadCompleted = null;
        public static event UpdatorEventHandler OnDownloadProgress = null;

        /// <summary>
        /// Set by ManualStart and cleared by ManualStop. When true, WorkOnce does its work on
        /// platforms other than Android.
        /// </summary>
        private static bool ForceToWork
        {
            get;
            set;
        }

        /// <summary>
        /// The single instance, assigned by the constructor. Any second construction throws.
        /// </summary>
        private static Updator singleton = null;

        public static Platforms Platform
        {
            get;
            set;
        }

        public static String UpdateDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// The endpoint found by probing in WorkOnce. It is set back to null when a chunk request
        /// returns no data, so the next pass probes again.
        /// </summary>
        public static IPEndPoint UpdateProvider
        {
            get;
            private set;
        }

        /// <summary>
        /// Information on the package being downloaded, or null when no download is in progress.
        /// </summary>
        public static UpdateInformationData DownloadingInformation
        {
            get;
            private set;
        }

        /// <summary>
        /// Bytes of the current package already on disk, including any part resumed from an earlier
        /// pass. Reset to 0 once the download completes.
        /// </summary>
        public static long DownloadedByteCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Sent as the Limit of every GetBinaryRequest, so it caps the size of each chunk asked
        /// for.
        /// </summary>
        public static long MaxBinaryPackageSize
        {
            get;
            set;
        }

        /// <summary>
        /// First port tried for the update provider (ports up to 2809 are tried in turn); a setting.
        /// </summary>
        public static int UpdateProviderListeningPort
        {
            get;
            set;
        }

        /// <summary>
        /// Address of the update provider; a setting.
        /// </summary>
        public static IPAddress UpdateProviderListeningIP
        {
            get;
            set;
        }

        /// <summary>
        /// Both Windows NT and 9x families map to WindowsPC, and anything else maps to Unknown.
        /// Android is never detected here; it can only be set through the public Platform setter.
        /// </summary>
        static Updator()
        {
            ForceToWork = false;

            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32NT:
                    Updator.Platform = Platforms.WindowsPC;
                    break;
                case PlatformID.Win32Windows:
                    Updator.Platform = Platforms.WindowsPC;
                    break;
                default:
                    Updator.Platform = Platforms.Unknown;
                    break;
            }

            DownloadingInformation = null;
            DownloadedByteCount = 0;
            MaxBinaryPackageSize = 512 * 1024; // 512 KB
            UpdateProviderListeningIP = IPAddress.Parse("203.0.113.10");
            UpdateProviderListeningPort = 2801;
        }

        /// <summary>
        /// The installed version is stored as text in vr.udt under the data directory. A missing
        /// file, or content that does not parse as a version, gives 0.0.0.0. ThreadAbortException
        /// is rethrown so stopping the thread is not swallowed; every other failure falls back to
        /// 0.0.0.0.
        /// </summary>
        public static Version CurrentVersion
        {
            get
            {
                try
                {
                    return new Version(File.Exists(Path.Combine(GlobalSettings.DataDirectory, "vr.udt")) ? File.ReadAllText(Path.Combine(GlobalSettings.DataDirectory, "vr.udt")) : "0.0.0.0");
                }
                catch (Exception e)
                {
                    if (e is System.Threading.ThreadAbortException)
                        throw e;
                    return new Version(0, 0, 0, 0);
                }
            }
            // A null value is written as 0.0.0.0. Write failures are ignored, except for thread
            // abort.
            set
            {
                try
                {
                    if (value == null)
                        value = new Version(0, 0, 0, 0);
                    File.WriteAllText(Path.Combine(GlobalSettings.DataDirectory, "vr.udt"), value.ToString());
                    Log<Updator>.Information("Application version set to " + value);
                }
                catch (Exception e)
                {
                    if (e is System.Threading.ThreadAbortException)
                        throw e;
                }
            }
        }

        public static Version LastUpdateVersion
        {
            get
            {
                try
                {
                    if (!Directory.Exists(UpdateDirectory))
                        return null;

                    String filter;
                    // The file filter follows Platform: .apk for Android, .zip for WindowsPC, and
                    // .bin for anything else.
                    switch (Platform)
                    {
                        case Platforms.Android:
                            filter = "*.apk";
                            break;
                        case Platforms.WindowsPC:
                            filter = "*.zip";
                            break;
                        default:
                            filter = "*.bin";
                            break;
                    }

                    String[] files = Directory.GetFiles(UpdateDirectory, filter);
                    Version versionOut = new Version(0, 0, 0, 0);
                    for (int i = 0; i < files.Length; i++)
                    {
                        try
                        {
                            // A file whose name is not a valid version string throws here and is
                            // skipped.
                            Version v = new Version(Path.GetFileNameWithoutExtension(files[i]));
                            if (v > versionOut)
                                versionOut = v;
                        }
                        catch (Exception e)
                        {
                            if(e is System.Threading.ThreadAbortException)
                                throw e;
                        }
                    }

                    return versionOut == new Version(0, 0, 0, 0) ? null : versionOut;
                }
                catch (Exception e)
                {
                    if (e is System.Threading.ThreadAbortException)
                        throw e;
                    return null;
                }
            }
        }

        /// <summary>
        /// CurrentVersion is never null. When LastUpdateVersion is null (no stored packages), the
        /// comparison is false, so no update is reported.
        /// </summary>
        public static bool UpdateAvailable
        {
            get
            {
                return CurrentVersion < LastUpdateVersion;
            }
        }

        /// <summary>
        /// Lists every stored package version, in whatever order the directory listing returns.
        /// Gives an empty array if the folder is missing or cannot be read.
        /// </summary>
        public static Version[] Updates
        {
            get
            {
                try
                {
                    if (!Directory.Exists(UpdateDirectory))
                        return new Version[0];

                    String filter;
                    switch (Platform)
                    {
                        case Platforms.Android:
                            filter = "*.apk";
                            break;
                        case Platforms.WindowsPC:
                            filter = "*.zip";
                            break;
                        default:
                            filter = "*.bin";
                            break;
                    }

                    String[] files = Directory.GetFiles(UpdateDirectory, filter);
                    List<Version> output = new List<Version>();
                    for (int i = 0; i < files.Length; i++)
                    {
                        try
                        {
                            output.Add(new Version(Path.GetFileNameWithoutExtension(files[i])));
                        }
                        catch (Exception e)
                        {
                            if(e is System.Threading.ThreadAbortException)
                                throw e;
                        }
                    }

                    return output.ToArray();
                }
                catch (Exception e)
                {
                    if (e is System.Threading.ThreadAbortException)
                        throw e;
                    return new Version[0];
                }
            }
        }

        public static Boolean HasUpdate(Version version)
        {
            if (version == null)
                return false;
            else
                return HasUpdate(version.ToString());
        }

        /// <summary>
        /// Builds the same path as GetUpdatePath and checks that the file exists. A null or empty
        /// version gives false.
        /// </summary>
        public static Boolean HasUpdate(string version)
        {
            if (String.IsNullOrEmpty(version))
                return false;

            String path = Path.Combine(UpdateDirectory, version);
            switch (Platform)
            {
                case Platforms.WindowsPC:
                    path += ".zip";
                    break;
                case Platforms.Android:
                    path += ".apk";
                    break;
                default:
                    path += ".bin";
                    break;
            }

            return File.Exists(path);
        }

        public static String GetUpdatePath(Version version)
        {
            if (version == null)
                return null;
            else
                return GetUpdatePath(version.ToString());
        }

        public static String GetUpdatePath(String version)
        {
            if (String.IsNullOrEmpty(version))
                return null;
            else
            {
                String path = Path.Combine(UpdateDirectory, version);
                switch (Platform)
                {
                    case Platforms.WindowsPC:
                        return path + ".zip";
                    case Platforms.Android:
                        return path + ".apk";
                    default:
                        return path + ".bin";
                }
            }
        }

        /// <summary>
        /// Null entries are dropped before handing the rest to the string overload.
        /// </summary>
        public static void DeleteUpdate(params Version[] version)
        {
            List<String> versions = new List<string>();
            for (int i = 0; i < version.Length; i++)
            {
                if (version[i] == null)
                    continue;
                versions.Add(version[i].ToString());
            }

            DeleteUpdate(versions.ToArray());
        }

        /// <summary>
        /// Only versions whose package exists are deleted. A failed delete is ignored, so the
        /// remaining versions are still tried.
        /// </summary>
        public static void DeleteUpdate(params String[] version)
        {
            for (int i = 0; i < version.Length; i++)
            {
                if (HasUpdate(version[i]))
                {
                    try
                    {
                        File.Delete(GetUpdatePath(version[i]));
                    }
                    catch (Exception e)
                    {
                        if (e is System.Threading.ThreadAbortException)
                            throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Null when no package is stored, because GetUpdatePath returns null for a null version.
        /// </summary>
        public static String LastUpdatePath
        {
            get
            {
                return GetUpdatePath(LastUpdateVersion);
            }
        }

        /// <summary>
        /// One pass of the worker; it does nothing but sleep one second unless the platform is
        /// Android or ForceToWork is set. With a known provider, it makes sure the updates folder
        /// exists, fetches the latest update information, downloads the package unless it is
        /// already stored, and then waits a minute. Without a provider, it probes one port and
        /// waits a second.
        /// </summary>
        protected override void WorkOnce()
        {
            if (Platform == Platforms.Android || ForceToWork)
            {                        
                if (UpdateProvider != null)
                {
                    // UpdateDirectory is set to "<data directory>/updates" on every pass with a
                    // provider, overriding any value set from outside.
                    UpdateDirectory = Path.Combine(GlobalSettings.DataDirectory, "updates");

                    if (!Directory.Exists(UpdateDirectory))
                    {
                        Log<Updator>.Information("Creating folder to store update data");
                        try
                        {
                            Directory.CreateDirectory(UpdateDirectory);
                        }
                        catch (Exception e)
                        {
                            if (e is System.Threading.ThreadAbortException)
                                throw e;
                            Log<Updator>.Error("Could not create folder to store update data\n" + e);
                        }
                    }

                    if (Directory.Exists(UpdateDirectory))
                    {
                        // The platform is sent as the request argument. A null reply skips
                        // downloading for this pass.
                        UpdateInformationData info = Communicator.Request<UpdateInformationData>(
                            UpdateProvider, "Coffee.GetLastUpdate",
                            Platform, null);
                        if (info != null)
                        {
                            FileStream outputStream = null;
                            String outputFile = Path.Combine(UpdateDirectory, info.FileName);
                            try
                            {
                                // Downloads only a non-empty package whose resolved path stays
                                // inside the updates folder and that is not already stored. The
                                // file name comes from the provider's version string, hence the
                                // folder check.
                                if (info.Size > 0 && IsInsideDirectory(outputFile, UpdateDirectory) && !Updator.HasUpdate(info.Version))
                                {
                                    // Resumes from the size of an existing .dl file. For example,
                                    // 1,048,576 bytes already on disk means the first chunk is
                                    // requested at offset 1,048,576 and DownloadedByteCount starts
                                    // there.
                                    long offset = File.Exists(outputFile + ".dl") ? new FileInfo(outputFile + ".dl").Length : 0;
                                    if (offset < info.Size)
                                    {

                                        if (OnDownloadStart != null)
                                            OnDownloadStart();

                                        Log<Updator>.Information("" + (offset > 0 ? "Resuming download update " : "Starting download update ") + info.Version + " (" + info.Size + ")");
                                        DownloadingInformation = info;
                                        DownloadedByteCount = offset;
                                        // OpenWrite keeps the bytes already in the file, and the
                                        // seek places new data right after them.
                                        outputStream = File.Exists(outputFile + ".dl") ? File.OpenWrite(outputFile + ".dl") : File.Create(outputFile + ".dl");
                                        outputStream.Seek(offset, SeekOrigin.Begin);

                                        while (offset < info.Size)
                                        {
                                            // Each chunk is requested at the current offset with
                                            // at most MaxBinaryPackageSize bytes. The length of
                                            // the reply decides how far offset moves.
                                            byte[] data = Communicator.Request<Byte[]>(
                                                UpdateProvider, "Coffee.GetUpdateData",
                                                new GetBinaryRequest(info.Platform, info.Version, offset, MaxBinaryPackageSize), null);

                                            if (data != null && data.Length > 0)
                                            {
                                                outputStream.Write(data, 0, data.Length);
                                                offset += data.Length;
                                                DownloadedByteCount = offset;
                                                // Flushing after every chunk keeps the .dl length
                                                // equal to the bytes received, which the resume
                                                // offset relies on.
                                                outputStream.Flush();

                                                if (OnDownloadProgress != null)
                                                    OnDownloadProgress();
                                            }
                                            else
                                            {
                                                // A null or empty chunk drops the provider and ends
                                                // this download. The next pass probes again, and the
                                                // partial .dl file is resumed later.
                                                UpdateProvider = null;
                                                break;
                                            }
                                           
                                            Thread.Sleep(10);
                                        }
                                        outputStream.Close();
                                    }
                                    // Also reached when an earlier pass had already written the
                                    // whole .dl file, so the rename still happens then.
                                    if (offset == info.Size)
                                    {
                                        DownloadingInformation = null;
                                        DownloadedByteCount = 0;
                                        // Renaming only after the full size is written means a
                                        // stored package is never partial, and HasUpdate skips it
                                        // on later passes.
                                        File.Move(outputFile + ".dl", outputFile);
                                        Log<Updator>.Information("Update " + info.Version + " is downloaded");

                                        if (OnDownloadCompleted != null)
                                            OnDownloadCompleted();
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Closing the stream releases the .dl file. The bytes written so
                                // far stay on disk and are resumed on a later pass.
                                if (outputStream != null)
                                    outputStream.Close();

                                if (e is System.Threading.ThreadAbortException)
                                    throw e;
                                Log<Updator>.Error("Error while getting update from server\n" + e);
                            }
                        }
                    }

                    Thread.Sleep(1000 * 60);
                }
                else
                {
                    try
                    {
                        // Probes one port per pass. If it fails, the next pass tries the next
                        // port, wrapping from 2809 back to 2801.
                        IPEndPoint updateProvider = new IPEndPoint(UpdateProviderListeningIP, UpdateProviderListeningPort);
                        if (Communicator.CanCommunicateWith(updateProvider))
                        {
                            UpdateProvider = updateProvider;
                            Log<Updator>.Information("Update Provider address set to " + UpdateProvider);
                        }
                        else
                        {
                            UpdateProviderListeningPort++;
                            if (UpdateProviderListeningPort > 2809)
                                UpdateProviderListeningPort = 2801;
                        }
                    }
                    catch (Exception e)
                    {
                        if (e is System.Threading.ThreadAbortException)
                            throw e;
                        Log<Updator>.Information("Update Provider address could not be resolved");
                    }

                    Thread.Sleep(1000);
                }
            }
            else
                Thread.Sleep(1000);
        }

        /// <summary>
        /// Both paths are resolved in full, so ".." segments are handled, and the folder gets a
        /// trailing separator so a sibling such as "updates2" does not match "updates". The
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(String path, String directory)
        {
            String fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates the instance on first use. If another instance was already constructed, the
        /// InvalidOperationException is swallowed and the stored instance is returned.
        /// </summary>
        public static Updator Singleton
        {
            get
            {
                if (singleton == null)
                {
                    try
                    {
                        new Updator();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }

                return singleton;
            }
        }

        /// <summary>
        /// The first construction becomes the singleton, and any later one throws
        /// InvalidOperationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public Updator()
        {
            if (singleton == null)
            {
                singleton = this;
            }
            else
            {
                throw new InvalidOperationException("Only one instance of this class could be created.");
            }
        }

        /// <summary>
        /// Sets ForceToWork before starting, so WorkOnce also works on platforms other than
        /// Android.
        /// </summary>
        public static void ManualStart()
        {
            ForceToWork = true;
            ((Shark.Components.IAutomation)Updator.Singleton).Start();
        }

        /// <summary>
        /// Clears ForceToWork before stopping the worker.
        /// </summary>
        public static void ManualStop()
        {
            ForceToWork = false;
            ((Shark.Components.IAutomation)Updator.Singleton).Stop();
        }

        #region IAutomation Members

        /// <summary>
        /// These explicit IAutomation members forward to the Start, Stop and IsRunning of the
        /// SingleThreadedWorker base.
        /// </summary>
        void Shark.Components.IAutomation.Start()
        {
            this.Start();
        }

        void Shark.Components.IAutomation.Stop()
        {
            this.Stop();
        }

        bool Shark.Components.IAutomation.IsRunning
        {
            get { return this.IsRunning; }
        }

        #endregion
    }
}
