/*
 * Resolves a configured directory, given as an absolute URI string, to a full local path and can
 * create it when it is missing. Every validation problem is raised as InvalidDirectoryException
 * and caught inside getResourceDirectory, which passes it to the handler supplied at construction
 * and returns null instead of letting it propagate.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using uarm.Cfg;
using uarm.Common.Tools;
using obveza.Logs;
using obveza.Tools;
using uarm.Transport;
using uarm.Common.UI;

namespace uarm.Gate
{
    public class DirectoryChecker
    {
        [Serializable]
        public sealed class InvalidDirectoryException : Exception
        {
            public InvalidDirectoryException(string message) : base(message) { }

            private InvalidDirectoryException(SerializationInfo info, StreamingContext context)
                : base(info, context)
            { }
        }

        /// <summary>
        /// Receives the validation error and the resource name to report: the configured string, or
        /// the full local path when the directory does not exist.
        /// </summary>
        public delegate void ExceptionHandler(InvalidDirectoryException exception, string wrong_resource_name);

        private readonly ExceptionHandler CheckingErrorHandler;
        public DirectoryChecker(ExceptionHandler exception_handler)
        {
            CheckingErrorHandler = exception_handler;
        }

        public string getResourceDirectory(string resource_uri, string resource_purpose, bool create = false)
        {
            string resource_name = resource_uri;
            // Only InvalidDirectoryException is caught here, so errors such as a failure inside
            // Directory.CreateDirectory still reach the caller.
            try
            {
                if (String.IsNullOrEmpty(resource_uri)) throw new InvalidDirectoryException(String.Format("Не указан каталог {0}", resource_purpose));
                Uri resource_address = getUri(resource_uri, resource_purpose);
                DirectoryInfo directory_info = new DirectoryInfo(resource_address.LocalPath);
                if (!directory_info.Exists)
                {
                    // With create set, a missing directory is created and its full path is
                    // returned as if it had existed.
                    if (create)
                        Directory.CreateDirectory(directory_info.FullName);
                    else
                    {
                        // The reported name switches from the raw URI to the resolved local path,
                        // so the handler sees which directory on disk is missing.
                        resource_name = directory_info.FullName;
                        throw new InvalidDirectoryException(String.Format("Каталог {0} ({1}) не существует.", resource_purpose, resource_name));
                    }
                }
                return directory_info.FullName;
            }
            catch (InvalidDirectoryException exception)
            {
                CheckingErrorHandler(exception, resource_name);
            }

            // Reached only after the handler has run, so null means validation failed.
            return null;
        }

        protected Uri getUri(string resource_uri, string resource_purpose)
        {
            try
            {
                return new Uri(resource_uri);
            }
            catch (UriFormatException)
            {
                throw new InvalidDirectoryException(String.Format("Каталог {0} имеет неверный формат", resource_purpose));
            }
        }

    }
}
