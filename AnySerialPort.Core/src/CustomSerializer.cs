/*
 * Saves any object graph to a file and reads it back. The object is written with BinaryFormatter,
 * compressed with GZip and then encrypted with DES. SaveToFile and LoadFromFile each build a DES
 * provider with the same key and IV and hand it to the private stream pipeline, so a file is
 * readable only with matching settings. The streams nest as file, crypto, gzip, so writing
 * compresses before encrypting and reading decrypts before decompressing.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Text;

namespace AnySerialPort
{
    public class CustomSerializer
    {
        /// <summary>
        /// FileMode.Open throws if the file does not exist. The cast to T throws
        /// InvalidCastException when the stored graph is of another type.
        /// </summary>
        static T DecryptAndDeserialize<T>(string fileName, SymmetricAlgorithm key)
        {
            T obj;
            using (FileStream fileStream = File.Open(fileName,
                FileMode.Open))
            {
                using (CryptoStream cryptStream = new CryptoStream(
                  fileStream, key.CreateDecryptor(),
                  CryptoStreamMode.Read))
                {
                    using (GZipStream gzipStream = new GZipStream(
                        cryptStream, CompressionMode.Decompress,
                        false))
                    {
                        // Deserialize the file into an object
                        BinaryFormatter formatter = new BinaryFormatter();
                        // The nested usings close the gzip, crypto and file streams in reverse
                        // order once the graph has been read.
                        obj = (T)formatter.Deserialize(gzipStream);
                    }
                }
            }
            return obj;
        }
        public static T LoadFromFile<T>(string fileName)
        {
            // Deserialization finishes before the return, so disposing the provider at the end of
            // the block is safe for the loaded object.
            using (DESCryptoServiceProvider key = new DESCryptoServiceProvider())
            {
                key.Key = Encoding.ASCII.GetBytes("ABCDEFGH");
                key.IV = Encoding.ASCII.GetBytes("ABCDEFGH");
                return DecryptAndDeserialize<T>(fileName, key);
            }
        }

        static void EncryptAndSerialize<T>(T obj, string fileName,
            SymmetricAlgorithm key)
        {
            // FileMode.Create truncates an existing file. Disposing gzip first flushes its last
            // compressed block into the crypto stream, whose own disposal writes the final padded
            // cipher block before the file closes.
            using (FileStream fileStream = File.Open(fileName,
                FileMode.Create))
            {
                using (CryptoStream cryptStream = new CryptoStream(
                   fileStream, key.CreateEncryptor(),
                   CryptoStreamMode.Write))
                {
                    using (GZipStream gzipStream = new GZipStream(
                        cryptStream, CompressionMode.Compress,
                        false))
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(gzipStream, obj);
                    }
                }
            }
        }
        public static void SaveToFile<T>(T obj, string fileName)
        {
            SymmetricAlgorithm key = new DESCryptoServiceProvider();

            key.Key = Encoding.ASCII.GetBytes("ABCDEFGH");
            key.IV = Encoding.ASCII.GetBytes("ABCDEFGH");
            // GetTempFileName creates an empty file on disk, which EncryptAndSerialize then
            // overwrites.
            string tempFile = Path.GetTempFileName();

            try
            {
                // First write to a temporary file, so a failing save leaves the target as it was
                EncryptAndSerialize(obj, tempFile, key);

                // The target is overwritten only after the temporary file's streams have been
                // fully closed, so it never receives a half-written file.
                File.Copy(tempFile, fileName, true);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Clear out the key we just used
                key.Clear();
                // The temporary file is removed whether the save succeeded or threw.
                File.Delete(tempFile);
            }
        }
    }
}
