/*
 * Hash calculator that hands the data to HashProxy.HashMem.
 */
using obveza.Tools;
using obveza.Sign;
namespace uarm.Cfg
{
	public class SignaturaHashCalculator : AHashCalculator
	{
		public SignaturaHashCalculator()
		{
		}

		override public byte[] calculateHash( byte[] data)
		{
			return HashProxy.HashMem(data);
		}
	}
}
