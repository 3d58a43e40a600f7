/*
 * Wraps a ZipFile in a disposable object. The constructor deletes any existing file at the path
 * before creating the archive, AddFile adds entries, and Close or Dispose closes the archive.
 */
using System;
using System.IO;
using RZN.PACKAGE.ZipUnzip;

namespace obveza.Tools
{
    public sealed class Zip : IDisposable
    {
        private ZipFile _zip;

        public Zip(string name)
        {
            CheckExistFile(name);
           
            _zip = new ZipFile(name);
        }

        private void CheckExistFile(string name)
        {
            if (File.Exists(name))
            {
                File.Delete(name);
            }
        }

        public void AddFile(string fileForSave)
        {
            _zip.AddFile(fileForSave);
        }

        public void Close()
        {
            // Clearing the field makes a repeated Close or Dispose do nothing.
            _zip?.Close();
            _zip = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
