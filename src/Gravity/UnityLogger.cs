/*
 * Each level method formats its message and passes it to one of three UnityEngine.Debug calls.
 * Trace, Info and Debug go to Log, Warn goes to LogWarning, and Error and Fatal go to LogError, so
 * the Unity console shows only three levels. The prefix is built once in the constructor and added
 * to every line.
 */
using System;

namespace Gravity
{
    /// <summary>
    /// ILogger that writes through UnityEngine.Debug, each line prefixed with the owner's type name.
    /// </summary>
    public class UnityLogger : ILogger
    {
        private readonly string prefix;

        public UnityLogger(Type type)
        {
            // A null type gives the prefix "[?] ", and a type named Farm gives "[Farm] ".
            prefix = string.Format("[{0}] ", type != null ? type.Name : "?");
        }

        public void Trace(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public void Info(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public void Debug(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public void Warn(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        public void Fatal(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        public void Error(Exception ex)
        {
            // The exception's ToString, with its stack trace, follows the prefix and skips
            // string.Format, so braces in its message cannot break formatting.
            UnityEngine.Debug.LogError(prefix + ex);
        }

        public void Fatal(Exception ex)
        {
            UnityEngine.Debug.LogError(prefix + ex);
        }

        /// <summary>
        /// Callers pass a null argument list for a plain message, e.g. Warn("Value is negative", null).
        /// </summary>
        private string Format(string format, object[] args)
        {
            // Without arguments string.Format is skipped, so a plain message containing braces,
            // such as "{x}", does not throw a FormatException.
            if (args == null || args.Length == 0)
            {
                return prefix + format;
            }
            return prefix + string.Format(format, args);
        }
    }
}
