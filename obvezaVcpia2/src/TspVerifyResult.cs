/*
 * Holds the signing certificate and time taken from a native time-stamp verification result, both
 * read-only. The parameterless constructor gives an empty result: time DateTime.MinValue and a
 * null certificate.
 */
using System;
using System.Runtime.InteropServices;
using obveza.Vcpia2.Interop;

namespace obveza.Vcpia2
{
  public class TspVerifyResult
  {
      private DateTime _time;
      private Certificate _cert;

      public TspVerifyResult()
      {
          _time = DateTime.MinValue;
          _cert = null;
      }

      /// <summary>
      /// Reads the certificate_t that verify_result_t.cert points to into a managed structure
      /// before wrapping it, so the pointer must be valid here.
      /// </summary>
      internal TspVerifyResult(VcertInterop.tsp_verify_result_t verify_result_t)
      {
          // Marshal the pointer to the cert, to get a Certificate object.
          _cert = new Certificate((VcertInterop.certificate_t)Marshal.PtrToStructure(verify_result_t.cert, typeof(VcertInterop.certificate_t)));

          _time = VcertInterop.Time_T2DateTime(verify_result_t.time);
      }

      public DateTime time
      {
          get { return _time; }
      }

      public Certificate cert
      {
          get { return _cert; }
      }
  }
}
