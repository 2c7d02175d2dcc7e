namespace De.Lantavo.Common {
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using De.Lantavo.Exceptions;

    /// <summary>
    /// Helpers for configuration values, paths, files and session tokens.
    /// </summary>
    public static class LantavoNewTools
    {
        #region Methods

        /// <summary>
        /// Reads an application setting that is not an enum and converts it to <typeparamref name="T"/>
        /// (including <see cref="Guid"/>).
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="reader">The application settings reader.</param>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The value for a missing or unreadable key.</param>
        /// <returns>The value, or <paramref name="defaultValue"/>.</returns>
        public static T ReadNonEnumValue<T>(AppSettingsReader reader, string key, T defaultValue)
        {
            return ReadValue(reader, key, defaultValue);
        }

        /// <summary>
        /// Reads an application setting holding the name (or number) of an enum value.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="reader">The application settings reader.</param>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The value for a missing or unreadable key.</param>
        /// <returns>The value, or <paramref name="defaultValue"/>.</returns>
        public static T ReadEnumValue<T>(AppSettingsReader reader, string key, T defaultValue) where T : struct
        {
            return ReadValue(reader, key, defaultValue);
        }

        /// <summary>
        /// Makes a path rooted: a relative path is placed below <paramref name="basePath"/>, or below the
        /// special folder when no base path is given.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="basePath">The base path for a relative path, or null.</param>
        /// <param name="folder">The special folder used when no base path is given.</param>
        /// <param name="option">The special folder option.</param>
        /// <returns>The rooted path.</returns>
        public static string GetRootedPath(string path, string basePath, Environment.SpecialFolder folder, Environment.SpecialFolderOption option)
        {
            if (path == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => path));
            }

            if (Path.IsPathRooted(path))
            {
                return Path.GetFullPath(path);
            }

            return Path.GetFullPath(Path.Combine(basePath ?? Environment.GetFolderPath(folder, option), path));
        }

        /// <summary>
        /// Creates the session token of a secret for a salt (HMAC-SHA256 keyed with the salt).
        /// </summary>
        /// <param name="salt">The salt.</param>
        /// <param name="secret">The secret.</param>
        /// <returns>The token.</returns>
        public static byte[] CreateToken(byte[] salt, byte[] secret)
        {
            using (var hmac = new HMACSHA256(salt))
            {
                return hmac.ComputeHash(secret);
            }
        }

        /// <summary>
        /// Gets the temporary folder, created when missing, without a trailing separator.
        /// </summary>
        /// <returns>The temporary folder.</returns>
        public static string GetTempPath()
        {
            var tempPath = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        /// <summary>
        /// Deletes a file; a secure deletion overwrites its content first. A missing file is no error.
        /// </summary>
        /// <param name="filePath">The file.</param>
        /// <param name="secureDelete">true to overwrite the content before deleting.</param>
        /// <exception cref="LantavoOperationFailedException">The file could not be deleted.</exception>
        public static void SecureOrNormalDeleteFile(string filePath, bool secureDelete)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return;
                }

                if (secureDelete)
                {
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Write))
                    {
                        var zeros = new byte[4096];
                        for (long left = stream.Length; left > 0; left -= zeros.Length)
                        {
                            stream.Write(zeros, 0, (int)Math.Min(zeros.Length, left));
                        }
                    }
                }

                File.Delete(filePath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                throw new LantavoOperationFailedException(LantavoNewToolsPortable.ExceptionFormat("The file '{0}' could not be deleted.", filePath), ex);
            }
        }

        private static T ReadValue<T>(AppSettingsReader reader, string key, T defaultValue)
        {
            string text;
            try
            {
                text = (string)reader.GetValue(key, typeof(string));
            }
            catch (InvalidOperationException)
            {
                return defaultValue;
            }

            if (text == null)
            {
                return defaultValue;
            }

            try
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type == typeof(string))
                {
                    return (T)(object)text;
                }

                if (type == typeof(Guid))
                {
                    return (T)(object)Guid.Parse(text);
                }

                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, text.Trim(), true);
                }

                return (T)Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
            {
                LantavoTracer.TraceWarning("The value '{0}' of the setting '{1}' is not a {2}; the default '{3}' is used.", text, key, typeof(T).Name, defaultValue);
                return defaultValue;
            }
        }

        #endregion // Methods
    }
}
