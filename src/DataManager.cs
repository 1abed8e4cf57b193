using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

public static class DataManager
{
    /// <summary>
    /// Writes UTF-8 without a byte-order mark and overwrites any existing file. Only IO errors are
    /// caught and logged.
    /// </summary>
    public static void SaveXMLData<T>(string path, T objectToSerialize)
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            UTF8Encoding encoding = new UTF8Encoding(false);
            StreamWriter writer = new StreamWriter(new FileStream(path, FileMode.Create), encoding);

            serializer.Serialize(writer, objectToSerialize);
            writer.Close();
        }
        catch(IOException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }
    /// <summary>
    /// Result stays default(T) when the file is missing or an IO error occurs.
    /// </summary>
    public static void LoadXMLData<T>(string path, out T result)
    {
        result = default(T);

        if (File.Exists(path) == false)
        {
            return;
        }

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            FileStream fileStream = new FileStream(path, FileMode.Open);

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With no resolver, external entities and DTDs referenced by the file are not fetched.
            readerSettings.XmlResolver = null;
            XmlReader reader = XmlReader.Create(fileStream, readerSettings);

            result = (T)serializer.Deserialize(reader);
            reader.Close();
            fileStream.Close();
        }
        catch (IOException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    public static void SaveBinaryData<T>(string path, T objectToSerialize)
    {
        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Create(path);
            formatter.Serialize(file, objectToSerialize);
            file.Close();
        }
        catch (IOException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }
    /// <summary>
    /// Returns false only when the file is missing. Otherwise it returns true, and result may still
    /// be default.
    /// </summary>
    public static bool LoadBinaryData<T>(string path, out T result)
    {
        result = default(T);

        if (File.Exists(path) == false)
        {
            return false;
        }

        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(path, FileMode.Open);
            result = (T)formatter.Deserialize(file);
            file.Close();
        }
        catch (IOException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }

        return true;
    }
}
