/*
 * Manages a marker file whose text holds a language value. The file lives in Cfg/Installation
 * under the parent of the given binary directory. Exists checks the disk on first use and
 * afterwards returns the cached answer, which only CreateFile updates. CreateFile replaces any
 * existing file.
 */
using System;
using System.IO;

namespace obveza.Tools
{
    public class NeedInstallFile
    {
        internal static readonly string _needPrimaryConfigurationFilename = ".needPrimaryConfiguration";

        private bool? _fileExists;

        public string Filename
        {
            get;
        }
        
        public bool Exists
        {
            get 
            {
                if (_fileExists == null)
                {
                    _fileExists = File.Exists(Filename);
                }
                
                return _fileExists.Value;
            }
        }

        public NeedInstallFile(string binaryDir)
        {
            // Example: binaryDir "/opt/app/bin" gives
            // "/opt/app/Cfg/Installation/.needPrimaryConfiguration".
            Filename = Path.Combine(Directory.GetParent(binaryDir).FullName, "Cfg", "Installation", _needPrimaryConfigurationFilename);
        }

        public void CreateFile(string language)
        {
            if (Exists)
            {
                File.Delete(Filename);
            }

            File.WriteAllText(Filename, language);

            _fileExists = true;
        }

        public string ReadLanguage()
        {
            // Trailing newlines and spaces are removed; when the file is absent the result is an
            // empty string.
            return Exists ? File.ReadAllText(Filename).TrimEnd('\n', '\r', ' ') : String.Empty;
        }

        public void DeleteNeedInstallFile()
        {
            if(Exists)
            {
                File.Delete(Filename);
            }
        }
    }
}
