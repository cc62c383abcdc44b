using System;

namespace C1.Reflection
{
    /// <summary>
    /// The exception that is thrown when there is an error loading an assembly.
    /// </summary>
    public sealed class AssemblyLoadingException : Exception
    {
        /// <summary>
        /// Assembly is the loader's full name, which is null if the load itself failed.
        /// </summary>
        internal AssemblyLoadingException(
            string msg,
            AssemblyLoader assembly)
          : base(msg)
        {
            this.Assembly = assembly.AssemblyName;
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException, so the cause of the load or creation
        /// error is not lost.
        /// </summary>
        internal AssemblyLoadingException(
            string msg,
            AssemblyLoader assembly,
            Exception exception)
          : base(msg, exception)
        {
            this.Assembly = assembly.AssemblyName;
        }

        /// <summary>
        /// Gets the assembly full name.
        /// </summary>
        public string Assembly { get; private set; }
    }
}
