/*
 * Stores byte arrays under string paths and persists them through a serializer that takes a hash
 * calculator. HashMap keeps each value as Base64 text in a HashMapData tree. Save and Load pass
 * the file path chosen at construction to a DataSerializer built with the same AHashCalculator.
 * HashCalculator is the stock calculator and delegates to HashProxy.HashMem.
 */
using System;
using System.IO;
using System.Reflection;
using obveza.Sign;

namespace obveza.Tools
{
    public abstract class AHashCalculator
    {
        public abstract byte[] calculateHash(byte[] data);
    }

    public class HashCalculator : AHashCalculator
    {
        public override byte[] calculateHash(byte[] data)
        {
            return HashProxy.HashMem(data);
        }
    }

    public class HashMap
    {
        private readonly HashMapData Data;
        private readonly string HashFileName;

        /// <summary>
        /// A null or empty strFileName puts strHashFile in the entry assembly's directory;
        /// otherwise strFileName is used and strHashFile is ignored.
        /// </summary>
        public HashMap(string strFileName, string strHashFile, AHashCalculator hash_calculator)
        {
            Data = new HashMapData(hash_calculator);
            if (strFileName == null || strFileName == "")
            {
                HashFileName = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), strHashFile);
                return;
            }
            HashFileName = strFileName;
        }

        /// <summary>
        /// Values are stored as Base64 strings; a null value passes through as null in both
        /// directions.
        /// </summary>
        public byte[] this[string path]
        {
            get
            {
                string str = Data[path];
                return (str != null) ? Convert.FromBase64String(str) : null;
            }
            set
            {
                string str = (value == null) ? null : Convert.ToBase64String(value);
                Data[path] = str;
            }
        }

        public bool Empty
        {
            get { return Data.Empty; }
        }

        public string[] GetNames(string path)
        {
            return Data.GetNames(path);
        }

        public void Save()
        {
            Data.Save(HashFileName);
        }

        public void Load()
        {
            Data.Load(HashFileName);
        }
    }

    class HashMapData : DataTreeObject
    {

        private readonly AHashCalculator HashCalculator;
        internal HashMapData(AHashCalculator hash_calculator)
            : base("HashMap")
        {
            this.HashCalculator = hash_calculator;
        }

        internal void Save(string filename)
        {
            DataSerializer ds = new DataSerializer(this.HashCalculator);
            ds.Save(filename, this);
        }

        internal void Load(string filename)
        {
            DataSerializer ds = new DataSerializer(this.HashCalculator);
            ds.Load(filename, this);
        }
    }
}
