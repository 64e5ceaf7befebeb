/*
 * Converts objects to and from XML with XmlSerializer, either as a plain string or as base64 of
 * UTF-8 bytes. The base64 pair is the form in which settings and print batches are passed to the
 * controls. The plain string form is used for device settings nested inside
 * PerifernaNaprava.Nastavitve.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model
{
    /// <summary>
    /// Pretvorbe objektov v XML in base64 (UTF-8 XML), kot jih izmenjujemo s stranjo.
    /// </summary>
    public static class SerializerHelper
    {
        public static string Serialize(object aObjekt)
        {
            // The runtime type of the object is used, so a null argument throws here.
            XmlSerializer lSerializer = new XmlSerializer(aObjekt.GetType());
            using (StringWriter lWriter = new StringWriter())
            {
                lSerializer.Serialize(lWriter, aObjekt);
                return lWriter.ToString();
            }
        }

        /// <summary>
        /// A null object gives null rather than an exception. The UTF-8 encoder writes no
        /// byte-order mark, so the encoded bytes begin directly with the XML.
        /// </summary>
        public static string SerializeBase64(object aObjekt)
        {
            if (aObjekt == null)
                return null;

            XmlSerializer lSerializer = new XmlSerializer(aObjekt.GetType());
            using (MemoryStream lStream = new MemoryStream())
            using (StreamWriter lWriter = new StreamWriter(lStream, new UTF8Encoding(false)))
            {
                lSerializer.Serialize(lWriter, aObjekt);
                lWriter.Flush();
                return Convert.ToBase64String(lStream.ToArray());
            }
        }

        /// <summary>
        /// Invalid base64 throws FormatException, and XML that does not match T makes Deserialize
        /// throw.
        /// </summary>
        public static T DeserializeBase64<T>(string aBase64)
        {
            XmlSerializer lSerializer = new XmlSerializer(typeof(T));
            using (StringReader lReader = new StringReader(Encoding.UTF8.GetString(Convert.FromBase64String(aBase64))))
            {
                return (T)lSerializer.Deserialize(lReader);
            }
        }
    }
}
