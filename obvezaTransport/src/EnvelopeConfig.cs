/*
 * Holds envelope settings as a configuration section whose subsections carry the "env-" prefix.
 * Encryption and packing default to on, every other flag to off, and the sequence seed to zero.
 */
using obveza.Tools;

namespace obveza.Transport
{
	public class EnvelopeConfig : ConfigSection
	{
		private const string subSectionPrefix = "env-";
		public string To { get; set; }
		public string From { get; set; }
		public bool UseCrypt { get; set; } = true;
		public bool UsePack { get; set; } = true;
		public string MessageType { get; set; }
		public string Priority { get; set; }
		public bool PriorityFixed { get; set; }
		public bool UseMsgID { get; set; }
		public bool UseAppMsgID { get; set; }
		public bool UseLegacyName { get; set; }
		public bool UseAckRequest { get; set; }
		public bool UseSequence { get; set; }
		public long SeqNumberSeed { get; set; }
		protected override string getSubSectionPrefix()
		{
			return subSectionPrefix;
		}
	}
}
