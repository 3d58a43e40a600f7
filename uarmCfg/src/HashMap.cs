/*
 * Binds the shared hash-map base to the "uarm.hash" file and to a single static
 * SignaturaHashCalculator.
 */
using obveza.Tools;
namespace uarm.Cfg
{
	public class HashMap : obveza.Tools.HashMap
	{
		private static readonly AHashCalculator HashCalculator = new SignaturaHashCalculator();

        public const string Bin = "Bin";
        public const string Xsd = "Xsd";

        private const string strHashFile = @"uarm.hash";

        /// <summary>
        /// The caller chooses the data file, while the hash file name and the calculator are fixed.
        /// </summary>
        public HashMap(string strFileName) : base(strFileName, strHashFile, HashCalculator)
		{
		}
	}
}
