// Part of the server stand-in (the real ZalmeRo server can't be had): the record store.
// Each record is one XML file (XmlSerializer) at {data folder}/{kind}/{safe file name of key}.xml,
// so records last between runs and a test can write records before it starts the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ZalmeRoServer
{
    public class Store
    {
        public const string Customers = "customers";
        public const string Providers = "providers";
        public const string Surveyors = "surveyors";
        public const string Properties = "properties";
        public const string Jobs = "jobs";
        public const string Cards = "cards";
        public const string Payments = "payments";
        public const string Questions = "questions";
        public const string Referrals = "referrals";
        public const string Firebase = "firebase";
        public const string Passcodes = "passcodes";
        public const string Safety = "safety";
        public const string ProviderLists = "provider_lists";

        public string Folder { get; }

        public Store(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// The file name (without .xml) for a key: letters, digits and @ . _ + - stay as they are,
        /// every other byte of its UTF-8 form becomes %XX; a very long name is shortened with a hash.
        /// </summary>
        public static string FileName(string key)
        {
            var name = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(key ?? ""))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "@._+-".IndexOf(c) >= 0)
                    name.Append(c);
                else
                    name.Append('%').Append(b.ToString("X2"));
            }
            if (name.Length > 150)
            {
                string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(key))).Substring(0, 16);
                return name.ToString(0, 100) + "~" + hash;
            }
            return name.ToString();
        }

        public string PathOf(string kind, string key)
        {
            return Path.Combine(Folder, kind, FileName(key) + ".xml");
        }

        public T Load<T>(string kind, string key) where T : class
        {
            if (string.IsNullOrEmpty(key)) return null;
            string path = PathOf(kind, key);
            return File.Exists(path) ? Read<T>(path) : null;
        }

        public void Save<T>(string kind, string key, T record)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("A record needs a key.", nameof(key));
            Write(PathOf(kind, key), record);
        }

        public bool Delete(string kind, string key)
        {
            if (string.IsNullOrEmpty(key)) return false;
            string path = PathOf(kind, key);
            if (!File.Exists(path)) return false;
            File.Delete(path);
            return true;
        }

        /// <summary>
        /// Every record of a kind, in file name order.
        /// </summary>
        public List<T> All<T>(string kind) where T : class
        {
            var list = new List<T>();
            string dir = Path.Combine(Folder, kind);
            if (!Directory.Exists(dir)) return list;
            var files = Directory.GetFiles(dir, "*.xml");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
                list.Add(Read<T>(file));
            return list;
        }

        /// <summary>
        /// Reads the file as text first, so a file is read whatever encoding its XML head names.
        /// </summary>
        public static T Read<T>(string path)
        {
            return FromXml<T>(File.ReadAllText(path));
        }

        public static void Write<T>(string path, T record)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(temp, settings))
                new XmlSerializer(typeof(T)).Serialize(writer, record);
            File.Move(temp, path, true);
        }

        public static string ToXml(object value, Type type)
        {
            using (var writer = new Utf8StringWriter())
            {
                new XmlSerializer(type).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T FromXml<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>
        /// A deep copy made through XML, so a copy never shares lists or values with its source.
        /// </summary>
        public static T Clone<T>(T value)
        {
            return value == null ? value : FromXml<T>(ToXml(value, typeof(T)));
        }

        /// <summary>
        /// Text whose XML head says utf-8, as the reply is sent in UTF-8.
        /// </summary>
        class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding { get { return new UTF8Encoding(false); } }
        }
    }
}
