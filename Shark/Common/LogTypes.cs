/*
 * Byte-backed log severity levels, and the callback signature invoked for each logged message.
 */
using System;
using System.Security;

namespace Shark.Common
{
    /// <summary>
    /// Logging types
    /// </summary>
    public enum LogTypes : byte
    {
        Unknown = 0,
        Error = 1,
        Warning = 2,
        Information = 3,
        /// <summary>
        /// Alias of Information, with the same value 3.
        /// </summary>
        Info = Information,
    }
    public delegate void OnLoggedHandler(Type creator, LogTypes type, string message);
}
