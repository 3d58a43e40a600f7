/*
 * Exercises obveza.Sign against a certificate store written to a temp file, covering key lookup
 * and description, detached signing and checking, encoding to a recipient, and hashing. Each
 * signing test first calls Start. Start writes the store, points SPKI_STUB_STORE at it and only
 * then calls ObvezaSign.Init, so the store exists before ObvezaSign.Sign is used. The hash test
 * calls only HashProxy and needs no store.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using obveza.Sign;
using Xunit;

namespace galvafen.Tests
{
    /// <summary>
    /// obveza.Sign on the spki1 stand-in, whose certificates come from the store file named by
    /// SPKI_STUB_STORE: the operator's own key and the central bank's encryption certificate.
    /// </summary>
    public class SignTests
    {
        /// <summary>
        /// SignOid appears in both certificates' eku, while BankOid appears only in the second; the
        /// findCert counts below rely on this.
        /// </summary>
        private const string SignOid = "1.2.643.3.61.502710.1.6.3.1";
        private const string BankOid = "1.2.643.3.61.502710.1.6.3.2";

        private static void Start()
        {
            string store = Path.Combine(Path.GetTempPath(), "galvafen-spki-store.txt");
            // Two certificates are written: the first, private=1, is the operator's own key with
            // eku, policy and two expiry times; the second, private=0, is the central bank's. Eku
            // values are separated by ';'.
            File.WriteAllText(store,
                "[cert]\nprivate=1\nsubject=CN=Иванов Иван,ST=Москва,OU=4525000000\nserial=0A1B\nkeyid=KEY-OPER-1\n" +
                "org=АО Банк\neku=" + SignOid + ";1.3.6.1.5.5.7.3.4\npolicy=1.3.6.1.4.1.3670.4.20.6\n" +
                "notafter=2000000000\nnotafterprivate=1900000000\n" +
                "[cert]\nprivate=0\nsubject=CN=Банк России\nserial=FF01\nkeyid=KEY-CBR\neku=" + BankOid + ";" + SignOid + "\n" +
                "notafter=2000000000\n");
            Environment.SetEnvironmentVariable("SPKI_STUB_STORE", store);
            ObvezaSign.Init(true);
        }

        [Fact]
        public void OperatorKeyIsFoundInTheStoreAndDescribed()
        {
            Start();
            var sign = ObvezaSign.Sign;

            // KeyUsage lists the eku values in store order, split at ';', and ReglamentKeyUsage
            // comes from policy.
            Assert.Equal(new[] { SignOid, "1.3.6.1.5.5.7.3.4" }, sign.UserCertInfo.KeyUsage);
            Assert.Equal("1.3.6.1.4.1.3670.4.20.6", sign.UserCertInfo.ReglamentKeyUsage);
            // TimeCert follows notafter and TimeKey follows notafterprivate, each read as seconds
            // since the Unix epoch in UTC.
            Assert.Equal(new DateTime(2033, 5, 18, 3, 33, 20, DateTimeKind.Utc), sign.TimeCert);
            Assert.Equal(new DateTime(2030, 3, 17, 17, 46, 40, DateTimeKind.Utc), sign.TimeKey);
            string description = string.Join("\n", sign.Description);
            foreach (string part in new[] { "Иванов Иван", "4525000000", "KEY-OPER-1", "0A1B", "АО Банк" })
                Assert.Contains(part, description);

            // findCert counts the certificates whose eku holds the OID: 2 for SignOid (both
            // certificates), 1 for BankOid and 0 for an unknown OID.
            Assert.Equal(2, sign.findCert(SignOid));
            Assert.Equal(1, sign.findCert(BankOid));
            Assert.Equal(0, sign.findCert("1.2.3.4"));
        }

        [Fact]
        public void DetachedSignatureIsAcceptedAndAChangedByteIsRejected()
        {
            Start();
            byte[] data = Encoding.UTF8.GetBytes("<ED101 Sum=\"100\"/>");
            ObvezaSign.Sign.Sign(data, out byte[] signature);

            ObvezaSign.Sign.Check(data, signature, out CertInfo signer);
            Assert.Equal("KEY-OPER-1", signer.KeySignNum);

            // Flipping the low bit of one signed byte must fail the check, yet signer is still
            // filled in from the signature.
            data[5] ^= 1;
            var ex = Assert.Throws<SignatureProxyException>(() => ObvezaSign.Sign.Check(data, signature, out signer));
            Assert.Contains("E0700042 - Подпись неверна", ex.Message);
            Assert.Equal("Иванов Иван", signer.Name);
        }

        [Fact]
        public void DataEncodedToARecipientDecodesBackAndAnUnknownRecipientIsRefused()
        {
            Start();
            byte[] data = Encoding.UTF8.GetBytes("packed ED packet");

            byte[] encoded = ObvezaSign.Sign.Encode(data, BankOid);
            // The encoded bytes must not end with the plain data, so the data is not carried in
            // clear at the tail.
            Assert.NotEqual(data, encoded.Skip(encoded.Length - data.Length));
            Assert.Equal(data, ObvezaSign.Sign.Decode(encoded));

            // A recipient OID that matches no certificate is refused.
            Assert.Throws<SignatureProxyException>(() => ObvezaSign.Sign.Encode(data, "1.2.3.4"));
        }

        [Fact]
        public void HashTellsEqualInputFromDifferentInput()
        {
            byte[] a = Encoding.ASCII.GetBytes("uarm.cfg contents");
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, a);

            // HashMem gives a 32-byte digest. Equal content compares equal even in a copied array,
            // a one-character change compares unequal, and HashFile of the same bytes on disk
            // matches HashMem.
            Assert.Equal(32, HashProxy.HashMem(a).Length);
            Assert.True(HashProxy.CompareHash(HashProxy.HashMem(a), HashProxy.HashMem((byte[])a.Clone())));
            Assert.False(HashProxy.CompareHash(HashProxy.HashMem(a), HashProxy.HashMem(Encoding.ASCII.GetBytes("uarm.cfg contentz"))));
            Assert.Equal(HashProxy.HashMem(a), HashProxy.HashFile(file));
            File.Delete(file);
        }
    }
}
