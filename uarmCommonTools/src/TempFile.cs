using System;
using System.Linq;
using System.IO;

namespace uarm.Common.Tools
{
    public class TempFileStream : FileStream
    { 
        // note because we are inheriting from FileStream we will
        // want to make certain we remember to clear up our temp files
        // in our destructor
        private string strFileName=null; 

        //overloaded constructor when instantiating these classes
        public TempFileStream(string fileName, FileMode mode, FileAccess access, FileShare share) : base(fileName,mode,access,share)
        {
            strFileName = fileName;
        }

        /// <summary>
        /// The stream is closed before deletion, because the open handle would block File.Delete.
        /// Errors are swallowed, since a finalizer must not throw.
        /// </summary>
        ~TempFileStream()
        {
            try
            {
                if (strFileName != null && File.Exists(strFileName))
                {
                    Close();
                    File.Delete(strFileName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the file on disk when the stream is closed, disposed or finalized.
        /// </summary>
        public void Detach()
        {
            strFileName = null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                if (strFileName != null && File.Exists(strFileName))
                    File.Delete(strFileName);
            }
            catch (Exception)
            {
            }
        }
    }

    public class TempFile : IDisposable
    {
        public string Filename { get; protected set; }

        public TempFile(string filename)
        {
            this.Filename = filename;
        }

        /// <summary>
        /// After Detach, Dispose leaves the file in place.
        /// </summary>
        public void Detach()
        {
            Filename = null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Deletion failures are ignored so that Dispose never throws.
            try
            {
                if (Filename != null && File.Exists(Filename))
                    File.Delete(Filename);
            }
            catch (Exception)
            {
            }
        }

        #endregion

      
    }
}
