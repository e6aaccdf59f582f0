using System;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Xml.Serialization;
using System.Globalization;
namespace Allemex.Utilities {
    /// <summary>
    /// Serializes and deserializes a class from XML
    /// </summary>
    public sealed class XmlSerialize {
        /// <summary>
        /// Private, so the type is used only through its static members.
        /// </summary>
        private XmlSerialize() {
            // This class cannot be inherited or constructed.
        }

        /// <summary>
        /// Serialize an object's public properties to file.
        /// </summary>
        /// <param name="filename">Filename to serialize.</param>
        /// <param name="dataGraph">Object to serialize.</param>
        public static void Serialize(string filename, object dataGraph) {
            Serialize(filename, dataGraph, null);
        }

        /// <summary>
        /// Serialize an object's public properties to file.
        /// </summary>
        /// <param name="filename">Filename to serialize.</param>
        /// <param name="dataGraph">Object to serialize.</param>
        /// <param name="types">Array of types to serialize.</param>
        [FileIOPermission(System.Security.Permissions.SecurityAction.Demand)]
        public static void Serialize(string filename, object dataGraph, Type[] types) {
            if(dataGraph == null) {
                throw new ArgumentNullException("dataGraph");
            }

            FileStream fs = null;
            StreamWriter sw = null;

            try {
                XmlSerializer serializer;

                // Without extra types, only the runtime type of the root is known, and other
                // derived types in the graph cannot be written.
                if(types == null) {
                    serializer = new XmlSerializer(dataGraph.GetType());
                }
                else {
                    serializer = new XmlSerializer(dataGraph.GetType(), types);
                }

                // FileMode.Create truncates an existing file before anything is written.
                fs = File.Open(filename, FileMode.Create, FileAccess.Write);
                sw = new StreamWriter(fs);

                serializer.Serialize(sw, dataGraph);
            }
            catch(Exception) {
                // As in Deserialize, failures reach the caller after they are written to the
                // console.
                System.Console.WriteLine("Unable to serialize data");
                throw;
            }
            finally {
                if(sw != null) {
                    // Closed before the file stream so that buffered text is flushed. Closing the
                    // writer also closes the stream, and the second Close does nothing.
                    sw.Close();
                }

                if(fs != null) {
                    fs.Close();
                }
            }
        }


        /// <summary>
        /// Deserialize an object's public properties from a file.
        /// </summary>
        /// <param name="filename">Filename to deserialize.</param>
        /// <param name="type">Type of object to deserilize.</param>
        /// <returns>Deserialized object graph.</returns>
        public static object Deserialize(string filename, Type type) {
            return Deserialize(filename, type, null);
        }

        /// <summary>
        /// Deserialize an object's public properties from a file.
        /// </summary>
        /// <param name="filename">Filename to deserialize.</param>
        /// <param name="type">Type of object to deserilize.</param>
        /// <param name="types">Array of types to use when deserializing.</param>
        /// <returns>Deserialized object graph.</returns>
        [FileIOPermission(System.Security.Permissions.SecurityAction.Demand)]
        public static object Deserialize(string filename, Type type, Type[] types) {
            object dataGraph = null;
            FileStream fs = null;
            StreamReader sr = null;

            try {
                // FileMode.Open throws when the file does not exist. That exception is logged and
                // rethrown below.
                fs = File.Open(filename, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);

                XmlSerializer serializer;

                if(types == null) {
                    serializer = new XmlSerializer(type);
                }
                else {
                    serializer = new XmlSerializer(type, types);
                }

                dataGraph = serializer.Deserialize(sr);
            }
            catch(Exception ex) {
                System.Console.WriteLine(ex);
                // Failures here reach the caller after logging.
                throw;
            }
            finally {
                if(sr != null) {
                    sr.Close();
                }

                if(fs != null) {
                    fs.Close();
                }
            }

            return dataGraph;
        }

        /// <summary>
        /// Serialize an object's public properties to a string.
        /// </summary>
        /// <param name="dataGraph">Object to serialize.</param>
        /// <returns>Serialized object graph.</returns>
        public static string Serialize(object dataGraph) {
            return Serialize(dataGraph, null);
        }

        /// <summary>
        /// Serialize an object's public properties to a string.
        /// </summary>
        /// <param name="dataGraph">Object to serialize.</param>
        /// <param name="types">Array of types to serialize.</param>
        /// <returns>Serialized object graph.</returns>
        public static string Serialize(object dataGraph, Type[] types) {
            return Serialize(dataGraph, types, false);
        }

        /// <summary>
        /// Serialize an object's public properties to a string.
        /// </summary>
        /// <param name="dataGraph">Object to serialize.</param>
        /// <param name="types">Array of types to serialize.</param>
        /// <param name="suppressDefaultNamespaces">True to suppress the default XML/XSI name namespaces.</param>
        /// <returns>Serialized object graph.</returns>
        public static string Serialize(object dataGraph, Type[] types, bool suppressDefaultNamespaces) {
            if(dataGraph == null) {
                throw new ArgumentNullException("dataGraph");
            }

            StringWriter sw = null;
            StringBuilder output = new StringBuilder();

            try {
                XmlSerializer serializer;

                if(types == null) {
                    serializer = new XmlSerializer(dataGraph.GetType());
                }
                else {
                    serializer = new XmlSerializer(dataGraph.GetType(), types);
                }

                // StringWriter reports UTF-16 encoding, so the XML declaration reads utf-16
                // whatever encoding the text is later saved in.
                sw = new StringWriter(output, CultureInfo.CurrentUICulture);
                if(suppressDefaultNamespaces) {
                    XmlSerializerNamespaces serializerNamespaces = new XmlSerializerNamespaces();
                    // An empty prefix mapped to an empty namespace stops the xsi and xsd namespace
                    // declarations from being written on the root element.
                    serializerNamespaces.Add(string.Empty, string.Empty);
                    serializer.Serialize(sw, dataGraph, serializerNamespaces);
                }
                else {
                    serializer.Serialize(sw, dataGraph);
                }
            }
            finally {
                if(sw != null) {
                    sw.Close();
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// Deserialize an object's public properties from a string.
        /// </summary>
        /// <param name="message">Object to deserialize.</param>
        /// <param name="type">Object type.</param>
        /// <returns>Deserialized object graph.</returns>
        public static object DeserializeString(string message, Type type) {
            return DeserializeString(message, type, null);
        }

        /// <summary>
        /// Deserialize an object's public properties from a string.
        /// </summary>
        /// <param name="message">Object to deserialize.</param>
        /// <param name="type">Object type.</param>
        /// <param name="types">Array of extra Types to Xml Serialize.</param>
        /// <returns>Deserialized object graph.</returns>
        public static object DeserializeString(string message, Type type, Type[] types) {
            object dataGraph = null;
            StringReader sr = null;

            try {
                // A null message throws here, before any serializer is built.
                sr = new StringReader(message);
                XmlSerializer serializer;

                if(types == null) {
                    serializer = new XmlSerializer(type);
                }
                else {
                    serializer = new XmlSerializer(type, types);
                }

                dataGraph = serializer.Deserialize(sr);
            }
            finally {
                if(sr != null) {
                    sr.Close();
                }
            }

            return dataGraph;
        }
    }
}
