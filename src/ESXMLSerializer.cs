/*
 * Saves and loads objects as XML text through ES2 storage, using the paths and settings from
 * LocalSaveConfig. Serialize writes XML with no namespace declarations and stores it as a single
 * string. Deserialize checks that the file exists, loads the string and parses it back.
 * DeserializeString parses XML that is already in memory. Failures are logged rather than thrown,
 * so the load methods return default(T), which is null for reference types.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class ESXMLSerializer {

    public static void Serialize<T>(string fileName, T instance)
    {
        Debug.Log("## Save XML " + LocalSaveConfig.GetSavePath(fileName));
        try
        {
            // Mapping the empty prefix to an empty namespace stops the serializer from adding
            // xmlns:xsi and xmlns:xsd attributes to the root element.
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            XmlSerializer xmlSerial = new XmlSerializer(typeof(T));

            using (StringWriter writer = new StringWriter())
            {
                xmlSerial.Serialize(writer, instance, namespaces);

                // The whole XML document is saved as one string value, so loading must read it
                // back with ES2.Load<string>.
                ES2.Save(writer.ToString(), LocalSaveConfig.GetSavePath(fileName), LocalSaveConfig.ES2Config); 
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public static T Deserialize<T>(string fileName)
    {
        Debug.Log("## Load XML " + LocalSaveConfig.GetSavePath(fileName));

        // A missing file is treated as a normal case: it logs a warning rather than an error and
        // returns default(T).
        if (!ES2.Exists(LocalSaveConfig.GetSavePath(fileName), LocalSaveConfig.ES2Config))
        {
            Debug.LogWarning("Deserialize - Do not have the file: " + LocalSaveConfig.GetSavePath(fileName));
            return default(T);
        }

        try
        {
            var fdata = ES2.Load<string>(LocalSaveConfig.GetSavePath(fileName), LocalSaveConfig.ES2Config);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringReader reader = new StringReader(fdata))
			{
				T inst = (T)serializer.Deserialize(reader);
				if (inst != null)
                {
					return inst;
                }
				else
				{
					Debug.LogError("Cannot Deserialize");
					return default(T);
				}
			}

        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
            return default(T);
        }
    }

    /// <summary>
    /// Takes XML text directly instead of a save path, with the same error handling as Deserialize.
    /// </summary>
    public static T DeserializeString<T>(string data)
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(data))
            {
                T inst = (T)serializer.Deserialize(reader);
                if (inst != null)
                {
                    return inst;
                }
                else
                {
                    Debug.LogError("Cannot Deserialize");
                    return default(T);
                }
                
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            return default(T);
        }
    }
}
