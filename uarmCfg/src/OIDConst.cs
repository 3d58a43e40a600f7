/*
 * Exposes two fixed OID strings, both as named constants and as a combined array.
 */
using System;

namespace uarm.Cfg
{
	public static class OidConst
	{
		public const string REGLAMENT_OID_1 = "1.3.6.1.4.1.3670.4.20.6";
		public const string REGLAMENT_OID_2 = "1.3.6.1.4.1.3670.4.20.30";
		private static String[] reglamentOID = {REGLAMENT_OID_1, REGLAMENT_OID_2};
		public static string[] ReglamentOID { get { return reglamentOID; } }
	}
}
