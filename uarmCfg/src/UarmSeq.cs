/*
 * Produces sequence numbers for each identifier from a counter file, dated by day, in the common
 * configuration folder.
 */
using System;
using System.IO;
using obveza.Tools;

namespace uarm.Cfg
{
	public static class UarmSeq
	{
		private const string MESSAGE_POSTFIX = ".seqMsg";

		public static long GetNextNo(string pUic)
		{
			long no = Sequence.get(makeFNameSeq(pUic));
			// A zero is taken as an unset counter, so it is set to 1 and read again.
			if (no == 0)
			{
				Sequence.init(makeFNameSeq(pUic), 1);
				no = Sequence.get(makeFNameSeq(pUic));
			}
			// Past maxSq, the counter wraps to minSq.
			if (no > UarmCfg.maxSq())
			{
				Sequence.set(makeFNameSeq(pUic), UarmCfg.minSq());
				no = Sequence.get(makeFNameSeq(pUic));
			}
			if (no == 0)
				throw new ObvezaException("GetNextEDNo: Ошибочен счётчик порядковых номеров ЭC (равен 0)");
			return no;
		}

		private static string makeFNameSeq(string uic)
		{
			// For example, uic "a/b" gives "<Cfg>/yyMMdd_a!b.seqMsg". Because the date is in the
			// name, each day starts a new file and a new count.
			string strPrefix = Path.Combine(UarmCfg.Directories.Common.Cfg, DateTime.Now.ToString("yyMMdd")) + "_";
			string strName = uic;
			foreach (char c in Path.GetInvalidFileNameChars())
				strName = strName.Replace(c, '!');
			strName += MESSAGE_POSTFIX;
			return strPrefix + strName;
		}
	}
}
