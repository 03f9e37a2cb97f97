/*
 * Holds shared helpers: a deep copy made by an XML round trip, and the per-user folder where
 * firmware files are kept.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Linq.Expressions;
using ValvaVan.Common;
namespace ValvaVan
{
    class Utils
    {

        /// <summary>
        /// Only what XmlSerializer writes survives the copy, meaning public read/write properties
        /// and public fields. T needs a public parameterless constructor, and event subscribers are
        /// not carried over.
        /// </summary>
        public static T DeepCopy<T>(T obj)
        {
            using (var memoryStream = new MemoryStream())
            {
                TextWriter writer = new StreamWriter(memoryStream, Encoding.UTF8);
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, obj);

                // ToArray holds only the written bytes, not the buffer's spare capacity.
                using (var stream = new MemoryStream(memoryStream.ToArray()))
                {
                    var formatter = new XmlSerializer(typeof(T));
                    return (T)formatter.Deserialize(stream);
                }
            }
        }
        public static String FirmwareFileFolderPath
        {
            get
            {
                // get the nearest writeable folder & create subfolders defined by Common.ApplicationAttributes
                string ret = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationAttributes.CompanyName, ApplicationAttributes.ProductName);
                if (!Directory.Exists(ret))
                {
                    // CreateDirectory also creates any missing parent levels, so both subfolders
                    // appear on the first call.
                    Directory.CreateDirectory(ret);
                }
                return ret;
                
            }
        }
    }
}
