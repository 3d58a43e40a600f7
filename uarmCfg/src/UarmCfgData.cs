/*
 * Configuration data read from "arm.cfg", hashed with SignaturaHashCalculator, with a choice of
 * folder and logging.
 */
using System.Collections;
using obveza.Tools;

namespace uarm.Cfg
{
	public class UarmCfgData : CfgData
	{
		private static SignaturaHashCalculator GalvafenHashCalculator = new SignaturaHashCalculator();

		internal UarmCfgData() : this( UarmCfg.Directories.Common.Cfg )
		{
		}
		/// <summary>
		/// When logging is on, the config's messages go to UarmCfg.PrintToLog.
		/// </summary>
		internal UarmCfgData( bool logging ) : this()
		{
			if( logging )
				PrintToLog = new DataObject.PrintMessageToLogMethod( UarmCfg.PrintToLog );
		}
		internal UarmCfgData( string strCfgPath) : base( strCfgPath, "arm.cfg", GalvafenHashCalculator)
		{
		}

		internal ICollection Sections
		{
			get{ return sectionDictionary.Keys; }
		}

	} // UarmCfgData
}
