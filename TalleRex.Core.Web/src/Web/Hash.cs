/*
 * Computes MD5 digests of XML documents, XML-serialized objects, streams, byte arrays and strings.
 * The XDocument and object overloads stream their XML into a new XmlHashWriter through Hasher,
 * then read its Hash, HashString or HashData member. The other overloads hash their input directly
 * with MD5, and their ComputeString variants return the 16-byte digest as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TalleRex.Core.Web
{
    public static class Hash
    {
        private const string NullHash = "null";

        /// <summary>
        /// A null document writes nothing, so the caller gets whatever an untouched XmlHashWriter
        /// reports.
        /// </summary>
        public static XmlHashWriter Hasher(XDocument doc)
        {
            XmlHashWriter hw = new XmlHashWriter();
            if (doc != null) doc.WriteTo(hw);

            return hw;
        }

        public static XmlHashWriter Hasher(object doc)
        {
            XmlHashWriter hw = new XmlHashWriter();

            if (doc != null)
            {
                // The serializer is built for the runtime type, so a derived instance is hashed
                // with its own members rather than those of the declared type.
                XmlSerializer xs = new XmlSerializer(doc.GetType());
                xs.Serialize(hw, doc);
            }

            return hw;
        }

        public static string ComputeString(XDocument doc)
        {
            return Hasher(doc).HashString;
        }

        public static string ComputeString(object obj)
        {
            return Hasher(obj).HashString;
        }

        /// <summary>
        /// The stream is read from its current position to its end, and it is left positioned at
        /// the end.
        /// </summary>
        public static string ComputeString(Stream s)
        {
            return (Convert.ToBase64String(MD5.Create().ComputeHash(s)));
        }

        public static string ComputeString(byte[] buf)
        {
            return (Convert.ToBase64String(MD5.Create().ComputeHash(buf)));
        }

        public static string ComputeString(string str)
        {
            // Strings are encoded as UTF-16 little-endian, so "ab" hashes the four bytes 61 00 62
            // 00; a null string throws from GetBytes.
            return (Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(str))));
        }

        public static MemoryStream Data(XDocument doc)
        {
            return Hasher(doc).HashData;
        }

        public static MemoryStream Data(object obj)
        {
            return Hasher(obj).HashData;
        }

        public static byte[] Compute(XDocument doc)
        {
            return Hasher(doc).Hash;
        }

        public static byte[] Compute(object obj)
        {
            return Hasher(obj).Hash;
        }

        public static byte[] Compute(Stream s)
        {
            return (MD5.Create().ComputeHash(s));
        }

        public static byte[] Compute(byte[] buf)
        {
            return (MD5.Create().ComputeHash(buf));
        }

        public static byte[] Compute(string str)
        {
            return (MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(str)));
        }
    }
}
