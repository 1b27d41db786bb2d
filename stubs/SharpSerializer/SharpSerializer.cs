// Stand-in for SharpSerializer (Polenter.Serialization), which no registry here serves.
// Writes and reads the dictionaries and lists of ints and strings that the app keeps, in a
// small binary form of its own: a type description, then the values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Polenter.Serialization
{
    public class SharpSerializer
    {
        /// <summary>
        /// The binary flag is ignored, so this stub always writes its own binary form, while
        /// SharpSerializer writes XML when given false and its binary format when given true.
        /// </summary>
        public SharpSerializer(bool binary)
        {
        }

        public void Serialize(object data, Stream stream)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            WriteType(writer, data.GetType());
            WriteValue(writer, data.GetType(), data);
            writer.Flush();
        }

        public object Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            Type type = ReadType(reader);
            return ReadValue(reader, type);
        }

        /// <summary>
        /// Only ints, strings, generic dictionaries and generic lists of these are handled, and any
        /// other type throws NotSupportedException, while SharpSerializer also serializes other
        /// objects through their public properties.
        /// </summary>
        private static void WriteType(BinaryWriter writer, Type type)
        {
            if (type == typeof(int))
            {
                writer.Write('i');
            }
            else if (type == typeof(string))
            {
                writer.Write('s');
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                writer.Write('d');
                WriteType(writer, type.GetGenericArguments()[0]);
                WriteType(writer, type.GetGenericArguments()[1]);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                writer.Write('l');
                WriteType(writer, type.GetGenericArguments()[0]);
            }
            else
            {
                throw new NotSupportedException(type.FullName);
            }
        }

        private static Type ReadType(BinaryReader reader)
        {
            switch (reader.ReadChar())
            {
                case 'i': return typeof(int);
                case 's': return typeof(string);
                case 'd': return typeof(Dictionary<,>).MakeGenericType(ReadType(reader), ReadType(reader));
                case 'l': return typeof(List<>).MakeGenericType(ReadType(reader));
                default: throw new InvalidDataException("Unknown type mark");
            }
        }

        private static void WriteValue(BinaryWriter writer, Type type, object value)
        {
            if (type == typeof(int))
            {
                writer.Write((int)value);
            }
            else if (type == typeof(string))
            {
                writer.Write(value != null);
                if (value != null)
                {
                    writer.Write((string)value);
                }
            }
            else if (value is IDictionary dictionary)
            {
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(writer, type.GetGenericArguments()[0], entry.Key);
                    WriteValue(writer, type.GetGenericArguments()[1], entry.Value);
                }
            }
            else
            {
                var list = (IList)value;
                writer.Write(list.Count);
                foreach (object item in list)
                {
                    WriteValue(writer, type.GetGenericArguments()[0], item);
                }
            }
        }

        private static object ReadValue(BinaryReader reader, Type type)
        {
            if (type == typeof(int))
            {
                return reader.ReadInt32();
            }

            if (type == typeof(string))
            {
                return reader.ReadBoolean() ? reader.ReadString() : null;
            }

            int count = reader.ReadInt32();
            Type[] arguments = type.GetGenericArguments();
            if (arguments.Length == 2)
            {
                var dictionary = (IDictionary)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    object key = ReadValue(reader, arguments[0]);
                    dictionary.Add(key, ReadValue(reader, arguments[1]));
                }

                return dictionary;
            }

            var list = (IList)Activator.CreateInstance(type);
            for (int i = 0; i < count; i++)
            {
                list.Add(ReadValue(reader, arguments[0]));
            }

            return list;
        }
    }
}
