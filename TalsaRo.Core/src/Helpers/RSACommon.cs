using System;
using System.IO;
using System.Security.Cryptography;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Builds RSA keys from Base64 DER: private keys in PKCS#1 RSAPrivateKey form, public keys in
    /// X.509 SubjectPublicKeyInfo form. All operations use PKCS#1 v1.5 padding.
    /// </summary>
    internal class RSACommon
    {
        private RSACommon()
        {
        }

        #region 使用私钥签名

        /// <summary>
        /// 使用私钥签名
        /// </summary>
        /// <param name="data">原始数据</param>
        /// <param name="privateKey">私钥</param>
        /// <param name="encoding">编码</param>
        /// <param name="hashAlgorithmName">Hash算法</param>
        /// <returns></returns>
        public static string Sign(string data, string privateKey, System.Text.Encoding encoding, HashAlgorithmName hashAlgorithmName)
        {
            // The verifier must use the same encoding and hash, or verification fails.
            var dataBytes = encoding.GetBytes(data);

            var rsa = CreateRsaProviderFromPrivateKey(privateKey);
            var signatureBytes = rsa.SignData(dataBytes, hashAlgorithmName, RSASignaturePadding.Pkcs1);

            return Convert.ToBase64String(signatureBytes);
        }

        #endregion 使用私钥签名

        #region 使用公钥验证签名

        /// <summary>
        /// 使用公钥验证签名
        /// </summary>
        /// <param name="data">原始数据</param>
        /// <param name="sign">签名</param>
        /// <param name="publicKey">公钥</param>
        /// <param name="encoding">编码</param>
        /// <param name="hashAlgorithmName">Hash算法</param>
        /// <returns></returns>
        public static bool Verify(string data, string sign, string publicKey, System.Text.Encoding encoding, HashAlgorithmName hashAlgorithmName)
        {
            var dataBytes = encoding.GetBytes(data);
            // Throws FormatException if the signature is not valid Base64.
            var signBytes = Convert.FromBase64String(sign);

            // A null return from CreateRsaProviderFromPublicKey for an unexpected key layout makes
            // the next call throw.
            var rsa = CreateRsaProviderFromPublicKey(publicKey);
            var verify = rsa.VerifyData(dataBytes, signBytes, hashAlgorithmName, RSASignaturePadding.Pkcs1);

            return verify;
        }

        #endregion 使用公钥验证签名

        #region 解密/加密

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="source"></param>
        /// <param name="privateKey"></param>
        /// <returns></returns>
        public static string Decrypt(string source, string privateKey)
        {
            RSA rsa = CreateRsaProviderFromPrivateKey(privateKey);
            return System.Text.Encoding.UTF8.GetString(
             rsa.Decrypt(Convert.FromBase64String(source), RSAEncryptionPadding.Pkcs1));
        }

        public static string Encrypt(string text, string publicKey)
        {
            var rsa = CreateRsaProviderFromPublicKey(publicKey);
            // PKCS#1 v1.5 limits the plaintext to the key size minus 11 bytes: 245 bytes of UTF-8
            // for a 2048-bit key.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
            var verify = rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);

            return Convert.ToBase64String(verify);
        }

        #endregion 解密/加密

        #region RSA私钥格式转换

        /// <summary>
        /// 创建RSA
        /// </summary>
        /// <param name="privateKey"></param>
        /// <returns></returns>
        private static RSA CreateRsaProviderFromPrivateKey(string privateKey)
        {
            var privateKeyBits = Convert.FromBase64String(privateKey);

            var rsa = RSA.Create();
            var rsaParameters = new RSAParameters();

            using (BinaryReader binr = new BinaryReader(new MemoryStream(privateKeyBits)))
            {
                byte bt = 0;
                ushort twobytes = 0;
                // Only the long-form sequence lengths 81 and 82 are accepted. A short-form length
                // throws.
                twobytes = binr.ReadUInt16();
                if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                    binr.ReadByte(); //advance 1 byte
                else if (twobytes == 0x8230)
                    binr.ReadInt16(); //advance 2 bytes
                else
                    throw new Exception("Unexpected value read binr.ReadUInt16()");

                twobytes = binr.ReadUInt16();
                // Bytes 02 01 are an INTEGER of length 1; the version byte that follows must be 0.
                if (twobytes != 0x0102) //version number
                    throw new Exception("Unexpected version");

                bt = binr.ReadByte();
                if (bt != 0x00)
                    throw new Exception("Unexpected value read binr.ReadByte()");

                // The fields are read in the fixed RSAPrivateKey order. Each length comes from
                // GetIntegerSize, which drops leading zero bytes.
                rsaParameters.Modulus = binr.ReadBytes(GetIntegerSize(binr));
                rsaParameters.Exponent = binr.ReadBytes(GetIntegerSize(binr));
                rsaParameters.D = binr.ReadBytes(GetIntegerSize(binr));
                rsaParameters.P = binr.ReadBytes(GetIntegerSize(binr));
                rsaParameters.Q = binr.ReadBytes(GetIntegerSize(binr));
                rsaParameters.DP = binr.ReadBytes(GetIntegerSize(binr));
                rsaParameters.DQ = binr.ReadBytes(GetIntegerSize(binr));
                rsaParameters.InverseQ = binr.ReadBytes(GetIntegerSize(binr));
            }

            rsa.ImportParameters(rsaParameters);
            return rsa;
        }

        #endregion RSA私钥格式转换

        #region RSA公钥格式转换

        /// <summary>
        /// 创建RSA
        /// </summary>
        /// <param name="publicKeyString"></param>
        /// <returns></returns>
        private static RSA CreateRsaProviderFromPublicKey(string publicKeyString)
        {
            //encoded OID sequence for  PKCS #1 rsaEncryption szOID_RSA_RSA = "1.2.840.113549.1.1.1"
            byte[] seqOid = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
            byte[] seq = new byte[15];

            var x509Key = Convert.FromBase64String(publicKeyString);

            // ---------  Set up stream to read the asn.1 encoded SubjectPublicKeyInfo blob  ------
            using (MemoryStream mem = new MemoryStream(x509Key))
            {
                using (BinaryReader binr = new BinaryReader(mem))  //wrap Memory Stream with BinaryReader for easy reading
                {
                    byte bt = 0;
                    ushort twobytes = 0;

                    twobytes = binr.ReadUInt16();
                    if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                        binr.ReadByte();    //advance 1 byte
                    else if (twobytes == 0x8230)
                        binr.ReadInt16();   //advance 2 bytes
                    else
                        return null;

                    // The 15-byte algorithm identifier must match exactly, so other key types
                    // return null.
                    seq = binr.ReadBytes(15);       //read the Sequence OID
                    if (!CompareBytearrays(seq, seqOid))    //make sure Sequence for OID is correct
                                                            //wrong OID
                        return null;

                    twobytes = binr.ReadUInt16();
                    if (twobytes == 0x8103) //data read as little endian order (actual data order for Bit String is 03 81)
                        binr.ReadByte();    //advance 1 byte
                    else if (twobytes == 0x8203)
                        binr.ReadInt16();   //advance 2 bytes
                    else
                        return null;


                    // The bit string's unused-bits count must be zero.
                    bt = binr.ReadByte();
                    if (bt != 0x00)     //expect null byte next
                        return null;

                    twobytes = binr.ReadUInt16();
                    if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                        binr.ReadByte();    //advance 1 byte
                    else if (twobytes == 0x8230)
                        binr.ReadInt16();   //advance 2 bytes
                    else
                        return null;

                    // Only long-form modulus lengths are handled; any other form returns null.
                    twobytes = binr.ReadUInt16();
                    byte lowbyte = 0x00;
                    byte highbyte = 0x00;

                    if (twobytes == 0x8102) //data read as little endian order (actual data order for Integer is 02 81)
                        lowbyte = binr.ReadByte();  // read next bytes which is bytes in modulus
                    else if (twobytes == 0x8202)
                    {
                        highbyte = binr.ReadByte(); //advance 2 bytes
                        lowbyte = binr.ReadByte();
                    }
                    else
                        return null;
                    // The length is big-endian. Bytes 82 01 01 give 0x0101 = 257.
                    byte[] modint = { lowbyte, highbyte, 0x00, 0x00 }; //reverse byte order since asn.1 key uses big endian order
                    int modsize = BitConverter.ToInt32(modint, 0);

                    // A leading zero sign byte is dropped from the modulus, so 257 becomes 256.
                    if (binr.PeekChar() == 0x00)
                    {   //if first byte (highest order) of modulus is zero, don't include it
                        _ = binr.ReadByte();    //skip this null byte
                        modsize -= 1;   //reduce modulus buffer size by 1
                    }

                    byte[] modulus = binr.ReadBytes(modsize);   //read the modulus bytes

                    if (binr.ReadByte() != 0x02)            //expect an Integer for the exponent data
                        return null;
                    // The exponent length is taken as a single short-form byte.
                    int expbytes = binr.ReadByte();        // should only need one byte for actual exponent data (for all useful values)
                    byte[] exponent = binr.ReadBytes(expbytes);

                    // ------- create RSA instance and initialize with public key -----
                    var rsa = RSA.Create();
                    RSAParameters rsaKeyInfo = new RSAParameters
                    {
                        Modulus = modulus,
                        Exponent = exponent
                    };
                    rsa.ImportParameters(rsaKeyInfo);

                    return rsa;
                }

            }
        }

        #endregion RSA公钥格式转换

        /// <summary>
        /// Reads an INTEGER header and returns its content length without leading zeros. It returns
        /// 0 if the tag is not 02, after consuming that byte. Example: 02 81 81 00 … gives 129,
        /// then 128.
        /// </summary>
        private static int GetIntegerSize(BinaryReader binr)
        {
            byte bt = 0;
            int count = 0;
            bt = binr.ReadByte();
            if (bt != 0x02)
                return 0;
            bt = binr.ReadByte();

            if (bt == 0x81)
                count = binr.ReadByte();    // data size in next byte
            else if (bt == 0x82)
            {
                byte highbyte = binr.ReadByte();    // data size in next 2 bytes
                byte lowbyte = binr.ReadByte();
                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };
                count = BitConverter.ToInt32(modint, 0);
            }
            else {
                count = bt;     // we already have the data size
            }



            while (binr.ReadByte() == 0x00)
            {   //remove high order zeros in data
                count -= 1;
            }
            // The loop consumes one non-zero byte, so the stream steps back one to leave it for
            // ReadBytes.
            binr.BaseStream.Seek(-1, SeekOrigin.Current);       //last ReadByte wasn't a removed zero, so back up a byte
            return count;
        }

        /// <summary>
        /// Byte-by-byte equality. Arrays of different length are never equal.
        /// </summary>
        private static bool CompareBytearrays(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;
            int i = 0;
            foreach (byte c in a)
            {
                if (c != b[i])
                    return false;
                i++;
            }
            return true;
        }
    }
}
