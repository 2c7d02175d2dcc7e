namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.IO;
    using System.Security;
    using De.Lantavo.Exceptions;

    /// <summary>
    /// Runs a call on the .NET file system and translates its exceptions into the library's ones.
    /// </summary>
    internal static class LantavoFileSystemCall
    {
        #region Methods

        /// <summary>
        /// Runs the call. An <see cref="ArgumentNullException"/> passes unchanged; access errors become
        /// <see cref="LantavoAccessException"/>, malformed or too long paths <see cref="LantavoPathException"/>
        /// and other I/O errors, such as a missing folder, <see cref="LantavoIOException"/>.
        /// </summary>
        /// <typeparam name="T">The result type.</typeparam>
        /// <param name="path">The path the call works on, for the message.</param>
        /// <param name="call">The call.</param>
        /// <returns>The call's result.</returns>
        public static T Run<T>(string path, Func<T> call)
        {
            try
            {
                return call();
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is SecurityException)
            {
                throw new LantavoAccessException(LantavoNewToolsPortable.ExceptionFormat("Access to '{0}' denied.", path), ex);
            }
            catch (PathTooLongException ex)
            {
                throw new LantavoPathException(LantavoNewToolsPortable.ExceptionFormat("The path '{0}' is too long.", path), ex);
            }
            catch (ArgumentException ex)
            {
                throw new LantavoPathException(LantavoNewToolsPortable.ExceptionFormat("The path '{0}' is malformed.", path), ex);
            }
            catch (NotSupportedException ex)
            {
                throw new LantavoPathException(LantavoNewToolsPortable.ExceptionFormat("The path '{0}' is not supported.", path), ex);
            }
            catch (IOException ex)
            {
                throw new LantavoIOException(LantavoNewToolsPortable.ExceptionFormat("The path '{0}' can't be read.", path), ex);
            }
        }

        #endregion // Methods
    }
}
