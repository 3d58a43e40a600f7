/*
 * Signs, verifies, encrypts, decrypts, counts certificates and hashes by sending commands to a
 * remote signing server over one TCP connection. Every exchange follows the same dialogue. The
 * server sends the prompt "command" and the client names the command. For each argument the server
 * then sends a named prompt and the client sends the value. The server answers "ok" followed by
 * the result, or "error" followed by a message. Exchanges use NetworkClientStream frames and run
 * inside tryOperation, which serializes them and repeats the whole exchange on a new connection
 * after network failures. open() is called from Init and HashMem, and Init(bool) also reads the
 * server's certificate into userCertInfo.
 */
using System;
using System.Net.Sockets;

using obveza.Vcpia2;

namespace obveza.Sign
{
    /// <summary>Класс работы с удаленным сервером подписания</summary>
    public class CryptoServerProxy : ASignProxy, IHashProxy
    {
        /// <summary>
        /// Taken from the shared HashProxy constant, not asked of the server.
        /// </summary>
        public override int HashLength { get { return HashProxy.HASHLEN; } }

        /// <summary>
        /// Starts as an unconnected client. open() replaces it when it is null or not connected,
        /// and close() sets it to null. Operations other than Init and HashMem do not call open().
        /// If the connection is down, creating the stream fails on the first attempt, and
        /// tryOperation reconnects before the next one.
        /// </summary>
        private TcpClient Connection = new TcpClient();
        /// <summary>
        /// Guards replacing Connection in open() and close(). tryOperation takes _socketLock first
        /// and then calls these, and open() and close() never take _socketLock, so the two locks
        /// are never taken in the opposite order.
        /// </summary>
        private readonly object _connectionLock = new object();
        /// <summary>
        /// Held for a whole exchange, so the prompts and replies of concurrent calls on the shared
        /// socket do not interleave.
        /// </summary>
        private readonly object _socketLock = new object();
        private readonly string _cryptoServerAddress;
        private readonly int _cryptoServerPortNumber;

        public CryptoServerProxy()
        {
            // Host and port come from the CRYPTO_SERVER_ADDRESS and CRYPTO_SERVER_PORT environment
            // variables, and nothing connects until open(). A missing or non-numeric port leaves
            // the port at 0, because int.TryParse sets its output to 0 on failure.
            _cryptoServerAddress = System.Environment.GetEnvironmentVariable("CRYPTO_SERVER_ADDRESS");
            _cryptoServerPortNumber = 0;
            int.TryParse(System.Environment.GetEnvironmentVariable("CRYPTO_SERVER_PORT"), out _cryptoServerPortNumber);
        }

        /// <summary>
        /// Stores the endpoint only; open() makes the connection later.
        /// </summary>
        public CryptoServerProxy(string host, int port)
        {
            _cryptoServerAddress = host;
            _cryptoServerPortNumber = port;
        }

        /// <summary>
        /// Connects, then asks for "certificate" and builds userCertInfo from the certificate block
        /// that follows "ok". _inited is set only after that block is fully read, so a failed
        /// exchange leaves it unchanged.
        /// </summary>
        public override void Init(bool pkcs7)
        {
                   open();
                    tryOperation(delegate()
                    {
                        NetworkClientStream stream = new NetworkClientStream(Connection);

                        // The server speaks first. A prompt other than "command" throws
                        // SignatureProxyException, which tryOperation does not retry.
                        getControlString(stream, "command");
                        stream.sendString("certificate");

                        string error_code = stream.receiveString();
                        if (error_code != "ok")
                        {
                            // processNonSuccessfullResult throws in every case, so the code after
                            // this block runs only on "ok".
                            processNonSuccessfullResult(stream, error_code);
                        }

                        userCertInfo = new CertInfo(readCertificate(stream));

                        _inited = true;

                    });
        }

        /// <summary>
        /// Only opens the connection and reports whether it is connected. No certificate is
        /// requested, so userCertInfo is left as it was.
        /// </summary>
        public override void Init(string profile, bool pkcs7)
        {
            open();
            _inited = Connection != null && Connection.Connected;
        }

        /// <summary>
        /// Connects only when there is no live connection, so repeated calls reuse the socket.
        /// TcpClient.Connected reflects the last socket operation, so a peer that has gone away may
        /// still look connected until a read or write fails. The one-second timeouts make a silent
        /// server raise an IOException, which tryOperation treats as a network failure.
        /// </summary>
        public void open()
        {
            lock (_connectionLock)
            {
                if (Connection == null || !Connection.Connected)
                {
                    Connection = new TcpClient();
                    Connection.Connect(_cryptoServerAddress, _cryptoServerPortNumber);
                    Connection.SendTimeout = 1000;
                    Connection.ReceiveTimeout = 1000;
                }
            }
        }
        /// <summary>
        /// Clears the reference even when the client was already disconnected, so the next open()
        /// builds a fresh TcpClient.
        /// </summary>
        public void close()
        {
            lock (_connectionLock)
            {
                if (Connection != null && Connection.Connected)
                {
                    Connection.Close();
                }

                Connection = null;
            }
        }

                /// <summary>Прочитать информацию об используемом сертификате с сервера подписания</summary>
        /// <param name="stream">Поток обмена с сервером</param>
        private Certificate readCertificate(NetworkClientStream stream)
        {
            // The block must be read in the server's order. That order is: subject, count and OIDs
            // of extended key usages, private-key expiry ticks, certificate expiry ticks, count
            // and OIDs of policies, key identifier, serial number, organization name, then the end
            // marker. Reading a field out of order shifts every later field and ends in a
            // SignatureProxyException.
            getControlString(stream, "certificate_start");

            Certificate cert = new Certificate();

            cert.Subject = stream.receiveString();

            cert.ExtendedKeyUsage = new ExtendedKeyUsageCollection();
            int num_keyusage = 0;
            string num_keyusage_string = stream.receiveString();
            // A non-numeric count throws. A count of zero or less reads no OIDs.
            if (!int.TryParse(num_keyusage_string, out num_keyusage))
            {
                throw new SignatureProxyException("Ошибка обмена с CryptoServerProxy. Ожидалось количество KeyUsage, получено '" +
                    num_keyusage_string + "'");
            }

            for (int i = 0; i < num_keyusage; i++)
            {
                cert.ExtendedKeyUsage.Add(new ExtendedKeyUsage(stream.receiveString()));
            }

            long ticks_value = 0;

            string ticks = stream.receiveString();
            if (!long.TryParse(ticks, out ticks_value))
            {
                throw new SignatureProxyException("Ошибка обмена с CryptoServerProxy. Ожидалось количество тиков, получено '" + ticks + "'");
            }
            // The value is in DateTime ticks, 100-nanosecond intervals counted from
            // DateTime.MinValue, with unspecified kind; for example, 0 gives DateTime.MinValue. A
            // value outside the DateTime range throws ArgumentOutOfRangeException, which
            // tryOperation treats like a network failure.
            cert.NotAfterPrivate = new System.DateTime(ticks_value);

            ticks = stream.receiveString();
            if (!long.TryParse(ticks, out ticks_value))
            {
                throw new SignatureProxyException("Ошибка обмена с CryptoServerProxy. Ожидалось количество тиков, получено '" + ticks + "'");
            }

            cert.NotAfter = new System.DateTime(ticks_value);

            int num_policies = 0;
            string num_policies_string = stream.receiveString();
            if (!int.TryParse(num_policies_string, out num_policies))
            {
                throw new SignatureProxyException("Ошибка обмена с CryptoServerProxy. Ожидалось количество Policy, получено '" +
                    num_policies_string + "'");
            }

            for (int i = 0; i < num_policies; i++)
            {
                Policy policy = new Policy();
                policy.Oid = stream.receiveString();
                cert.Policies.Add(policy);
            }

            cert.KeyIdentifier = stream.receiveString();
            cert.SerialNumber = stream.receiveString();

            // The alternative name created here always carries the received string, so CertInfo
            // takes the organization name whenever that string is not empty.
            cert.SubjectAlternativeName = new AlternativeName();
            cert.SubjectAlternativeName.OrganizationName = stream.receiveString();

            // The end marker confirms that the stream is aligned for the next exchange.
            getControlString(stream, "certificate_end");

            return cert;
        }
 /// <summary>Закрыть сессию обмена с сервером</summary>
        public override void Done()
        {
            // Sends "close" only over a live connection and then closes the client. The reference
            // is kept, so a later open() sees it as disconnected and connects anew.
            if (Connection != null && Connection.Connected)
            {
                tryOperation(delegate()
                {
                    NetworkClientStream stream = new NetworkClientStream(Connection);

                    getControlString(stream, "command");
                    stream.sendString("close");

                    Connection.Close();

                });
            }
        }
                /// <summary>Поиск сертификата с указанным OID ExtendedKeyUsage</summary>
        /// <param name="oid">искомый OID</param>
        public override int findCert(string oid)
        {
            // Dialogue: "find_cert", then the "oid" prompt and the OID, then the status and the
            // count as a decimal string.
            int count = 0;

            tryOperation(delegate()
            {
                NetworkClientStream stream = new NetworkClientStream(Connection);

                getControlString(stream, "command");
                stream.sendString("find_cert");

                getControlString(stream, "oid");
                stream.sendString(oid);

                string error_code = stream.receiveString();
                if (error_code != "ok")
                {
                    processNonSuccessfullResult(stream, error_code);
                }

                string count_string = stream.receiveString();
                if (!int.TryParse(count_string, out count))
                {
                    throw new SignatureProxyException("Ошибка обмена с CryptoServerProxy. Ожидалось количество Oid, получено '" +
                        count_string + "'");
                }

            });

            return count;
        }

        /// <summary>Подписание данных</summary>
        /// <param name="data">подписываемые данные</param>
        /// <param name="sign">подпись, вычисленная для переданных данных</param>
        public override void Sign(byte[] data, out byte[] sign)
        {
            // Out parameters cannot be used inside an anonymous method, so the result goes through
            // signData and is copied out after tryOperation returns.
            sign = null;

            byte[] signData = null;

            tryOperation(delegate()
            {
                NetworkClientStream stream = new NetworkClientStream(Connection);

                getControlString(stream, "command");
                stream.sendString("sign");

                getControlString(stream, "data");
                stream.send(data);

                string error_code = stream.receiveString();
                if (error_code != "ok")
                {
                    processNonSuccessfullResult(stream, error_code);
                }

                // receive() returns an empty array rather than null for a zero-length frame.
                signData = stream.receive();

            });

            sign = signData;
        }

        /// <summary>Подписание данных</summary>
        /// <param name="data_filename">путь к файлу с подписываемыми данными</param>
        /// <param name="sign_filename">путь к файлу с подписью данных</param>
        public override void Sign(string data_filename, string sign_filename)
        {
            byte[] sign;
            // Reads the whole file into memory. File errors are not wrapped in
            // SignatureProxyException.
            Sign(System.IO.File.ReadAllBytes(data_filename), out sign);
            System.IO.File.WriteAllBytes(sign_filename, sign);
        }

        /// <summary>Проверка подписи</summary>
        /// <param name="data">подписанные данные</param>
        /// <param name="sign">подпись данных</param>
        /// <param name="info">информация о сертификате, которым подписаны данные</param>
        public override void Check(byte[] data, byte[] sign, out CertInfo info)
        {
            // The server expects the signature before the data. On "ok" it sends the signer's
            // certificate block. Any other status throws, and info then stays null.
            info = null;
            CertInfo infoBlock = null;
            tryOperation(delegate ()
            {
                NetworkClientStream stream = new NetworkClientStream(Connection);

                getControlString(stream, "command");
                stream.sendString("check");

                getControlString(stream, "sign");
                stream.send(sign);

                getControlString(stream, "data");
                stream.send(data);

                string error_code = stream.receiveString();
                if (error_code != "ok")
                {
                    processNonSuccessfullResult(stream, error_code);
                }

                infoBlock = new CertInfo(readCertificate(stream));
            });

            info = infoBlock;
        }

        /// <summary>Проверка подписи</summary>
        /// <param name="data_filename">путь к файлу с подписанными данными</param>
        /// <param name="sign_filename">путь к файлу с подписью данных</param>
        /// <param name="info">информация о сертификате, которым подписаны данные</param>
        public override void Check(string data_filename, string sign_filename, out CertInfo info)
        {
            Check(System.IO.File.ReadAllBytes(data_filename), System.IO.File.ReadAllBytes(sign_filename), out info);
        }

        /// <summary>
        /// Создать конверт
        /// </summary>
        /// <param name="data">данные, которые помещаются в конверт</param>
        public override byte[] Encode(byte[] data)
        {
            // Uses the inherited Oid as the recipient's extended key usage OID.
            return Encode(data, Oid);
        }

        /// <summary>
        /// Создать конверт
        /// </summary>
        /// <param name="data">данные, которые помещаются в конверт</param>
        /// <param name="oid">OID ExtendedKeyUsage получателя</param>
        public override byte[] Encode(byte[] data, string oid)
        {
            byte[] resultData = null;

            tryOperation(delegate()
            {
                NetworkClientStream stream = new NetworkClientStream(Connection);

                // Here the data are sent before the OID, so the prompts arrive as "data" and then
                // "oid", the reverse of findCert's single "oid" prompt.
                getControlString(stream, "command");
                stream.sendString("encode");

                getControlString(stream, "data");
                stream.send(data);

                getControlString(stream, "oid");
                stream.sendString(oid);

                string error_code = stream.receiveString();
                if (error_code != "ok")
                {
                    processNonSuccessfullResult(stream, error_code);
                }

                resultData = stream.receive();

            });

            return resultData;
        }

        /// <summary>
        /// Создать конверт
        /// </summary>
        /// <param name="data_filename">путь к файлу с данными, которые помещаются в конверт</param>
        /// <param name="encoded_filename">путь к файлу с данными в конверте</param>
        public override void Encode(string data_filename, string encoded_filename)
        {
            Encode(data_filename, encoded_filename, Oid);
        }

        public override void Encode(string data_filename, string encoded_filename, string oid)
        {
            System.IO.File.WriteAllBytes(encoded_filename, Encode(System.IO.File.ReadAllBytes(data_filename), oid));
        }

        /// <summary>
        /// Раскрыть конверт
        /// </summary>
        /// <param name="data">данные в конверте</param>
        public override byte[] Decode(byte[] data)
        {
            byte[] resultData = null;

            // Dialogue: "decode", the "data" prompt and the envelope, then the status and the
            // decrypted bytes.
            tryOperation(delegate()
            {
                NetworkClientStream stream = new NetworkClientStream(Connection);

                getControlString(stream, "command");
                stream.sendString("decode");

                getControlString(stream, "data");
                stream.send(data);

                string error_code = stream.receiveString();
                if (error_code != "ok")
                {
                    processNonSuccessfullResult(stream, error_code);
                }

                resultData = stream.receive();

            });

            return resultData;
        }

        /// <summary>
        /// Раскрыть конверт
        /// </summary>
        /// <param name="encoded_filename">путь к файлу с данными в конверте</param>
        /// <param name="data_filename">путь к файлу с данными, которые помещаются в конверт</param>
        public override void Decode(string encoded_filename, string data_filename)
        {
            System.IO.File.WriteAllBytes(data_filename, Decode(System.IO.File.ReadAllBytes(encoded_filename)));
        }

        /// <summary>
        /// The status must be exactly "error"; any other value throws a mismatch exception instead.
        /// On "error", the next string is the server's message and becomes the exception text.
        /// </summary>
        private void processNonSuccessfullResult(NetworkClientStream stream, string result)
        {
            checkReceivedString(result, "error");

            throw new SignatureProxyException(stream.receiveString());
        }

        // Выполнить чтение строки-маркера с сервера (несовпадление приводит к исключению SignatureProxyException)
        private void getControlString(NetworkClientStream stream, string control_string)
        {
            checkReceivedString(stream.receiveString(), control_string);
        }

        // Сравнить принятую строку-маркер с ожидаемой (несовпадение приводит к исключению SignatureProxyException)
        private void checkReceivedString(string received_string, string control_string)
        {
            // The comparison is ordinal and case-sensitive, and a null received string counts as a
            // mismatch.
            if (received_string != control_string)
            {
                throw new SignatureProxyException("Ошибка обмена с CryptoServerProxy. Ожидалась строка '" + control_string + "', получено '" +
                    received_string + "'");
            }
        }

        public byte[] HashMem(byte[] data)
        {
            // Unlike the other operations, this method opens the connection itself and marks the
            // proxy inited when connected. Hashing therefore works without Init and without
            // reading a certificate.
            open();

            if (!_inited)
            {
                _inited = Connection != null && Connection.Connected;
            }

            byte[] resultData = null;

            tryOperation(delegate ()
            {
                NetworkClientStream stream = new NetworkClientStream(Connection);

                getControlString(stream, "command");
                stream.sendString("hash");

                getControlString(stream, "data");
                stream.send(data);

                string error_code = stream.receiveString();
                if (error_code != "ok")
                {
                    processNonSuccessfullResult(stream, error_code);
                }

                resultData = stream.receive();

            });

            return resultData;

        }

        public byte[] HashFile(string filename)
        {
            return HashMem(System.IO.File.ReadAllBytes(filename));
        }

        public byte[] HashStream(System.IO.Stream hashed_stream)
        {
            System.IO.BinaryReader br = new System.IO.BinaryReader(hashed_stream);

            // Reads at most Length bytes from the current position, so a stream that is not at its
            // start contributes only its remaining bytes. The stream must support Length.
            return HashMem(br.ReadBytes((int)hashed_stream.Length));

        }

              /// <summary>
        /// Функция, выполняющая несколько раз одну и ту же операцию с сетью, при появлении исключения
        /// </summary>
        ///<param name="action">операция с сетью, которую следует выполнить</param>
        private void tryOperation(System.Action action)
        {
            // The lock is held across all attempts, so other calls wait until the whole retry
            // sequence ends. Each retry reruns the exchange from the "command" prompt on a new
            // connection.
            lock (_socketLock)
            {
                // Up to 3 attempts, reconnecting before each new attempt. SignatureProxyException
                // from an "error" reply or a protocol mismatch is rethrown at once, so a command
                // the server rejected is not sent again.
                for (int n = 0; n < 3/* количество попыток */; n++)
                {
                    try
                    {
                        action();
                        break;
                    }
                    catch (SignatureProxyException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        if (n + 1 == 3/* количество попыток */)
                        {
                            // On the third failure the original exception propagates.
                            throw;
                        }
                        // If open() itself fails here, that exception leaves the loop at once and
                        // no further attempt is made.
                        close();
                        open();
                    }
                }
            }
        }
    }
}
