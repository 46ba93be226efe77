/*
 * Converts objects to and from XML text with XmlSerializer. CreateXml lets serializer errors reach
 * the caller. ParseXml never throws: it returns a new default T both for empty input and for any
 * parse failure, so callers cannot tell the two cases apart.
 */
using System.Xml;
using System.Xml.Serialization;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class XmlConverter
    {
        public static string CreateXml<T>(T objectToSerialize)
        {
            var serializer = new XmlSerializer(typeof(T));
            // Because a StringWriter reports UTF-16, the XML declaration written into the result
            // names utf-16.
            using var stringWriter = new StringWriter();
            serializer.Serialize(stringWriter, objectToSerialize);
            return stringWriter.ToString();
        }

        public static T ParseXml<T>(string xmlString) where T : new()
        {
            try
            {
                if (string.IsNullOrEmpty(xmlString))
                {
                    return System.Activator.CreateInstance<T>();
                }

                var serializer = new XmlSerializer(typeof(T));
                using var stringReader = new StringReader(xmlString);
                // With no resolver, external DTDs and entities referenced by the input are not
                // fetched.
                using var xmlTextReader = new XmlTextReader(stringReader) { XmlResolver = null };
                return (T)serializer.Deserialize(xmlTextReader);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return System.Activator.CreateInstance<T>();
            }
        }
    }
}
