/*
 * Copies fields of a certificate object into read-only properties: the subject, the OIDs of its
 * extended key usages, both expiry dates, the OID of its first policy, the key identifier, the
 * serial number and the organization name from its alternative name. After the subject is stored,
 * it is split into comma-separated key=value pairs, and the CN, ST and OU values fill Name, Region
 * and Uis. The constructor is internal, so instances come from this assembly: from a certificate
 * found by the local SDK, or from one read from the signing server.
 */
using System;
using obveza.Vcpia2;

namespace obveza.Sign
{
    /// <summary>информации о сертификате, которым подписаны данные</summary>
    public class CertInfo
    {
        /// <summary>Имя субъекта сертификата</summary>
        public string Subject { get; private set; }
        /// <summary>Фамилия, имя, отчество</summary>
        public string Name { get; private set; }
        /// <summary>Регион</summary>
        public string Region { get; private set; }
        /// <summary>УИС</summary>
        public String Uis { get; private set; }
        /// <summary>Сфера действия ключа</summary>
        public String[] KeyUsage { get; private set; }
        /// <summary>Срок действия закрытого ключа</summary>
        public DateTime TimeKey { get; private set; }
        /// <summary>Срок действия открытого ключа</summary>
        public DateTime TimeCert { get; private set; }
        /// <summary>Номер ключа подписи</summary>
        public String KeySignNum { get; private set; }
        /// <summary>Серийный номер ключа шифрования</summary>
        public String KeySerialNum { get; private set; }
        /// <summary>Реестровый номер регламента ключа</summary>
        public String ReglamentKeyUsage { get; private set; }
        /// <summary>Название организации-владельца ключа</summary>
        public String OwnerOrganizationName { get; private set; }

        /// <summary>
        /// Fields missing from the certificate stay null: ReglamentKeyUsage when there are no
        /// policies, and Name, Region and Uis when the subject lacks those keys.
        /// </summary>
        internal CertInfo(Certificate cert)
        {
            Subject = cert.Subject;

            // A certificate with zero extended key usages gives an empty array, not null.
            KeyUsage = new string[cert.ExtendedKeyUsage.Count];
            for (int i = 0; i < cert.ExtendedKeyUsage.Count; i++)
            {
                KeyUsage[i] = cert.ExtendedKeyUsage[i].Oid;
            }

            TimeKey = cert.NotAfterPrivate;
            TimeCert = cert.NotAfter;

            // Only the first policy is kept.
            if (cert.Policies.Count > 0)
            {
                ReglamentKeyUsage = cert.Policies[0].Oid;
            }

            // Must run after Subject is set above, because parseSubject reads the property.
            parseSubject();

            KeySignNum = cert.KeyIdentifier;

            KeySerialNum = cert.SerialNumber;

            // Defaults to an empty string, so callers get "" rather than null when there is no
            // alternative name or its organization name is empty.
            OwnerOrganizationName = string.Empty;
            if (cert.SubjectAlternativeName != null && !String.IsNullOrEmpty(cert.SubjectAlternativeName.OrganizationName))
            {
                OwnerOrganizationName = cert.SubjectAlternativeName.OrganizationName;
            }
        }

        private void parseSubject()
        {
            if (!string.IsNullOrEmpty(Subject))
            {
                foreach (string part in Subject.Split(','))
                {
                    string[] values = part.Split('=');
                    // Only the value is trimmed, so the key must match exactly. For "CN=Test
                    // User,ST=77,OU=5" this gives Name "Test User", Region "77" and Uis "5". A
                    // part with no '=' or with more than one is skipped.
                    if (values.Length == 2)
                    {
                        // Other keys are ignored, and when a key appears more than once the last
                        // one wins.
                        switch (values[0])
                        {
                            case "CN":
                                Name = values[1].Trim();
                                break;
                            case "ST":
                                Region = values[1].Trim();
                                break;
                            case "OU":
                                Uis = values[1].Trim();
                                break;
                        }
                    }
                }
            }
        }
    }
}
