using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class DataManager
{
    /// <summary>
    /// Writes UTF-8 without a byte-order mark and overwrites any existing file. IO and
    /// serialization errors are caught and logged.
    /// </summary>
    public static void SaveXMLData<T>(string path, T objectToSerialize)
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            UTF8Encoding encoding = new UTF8Encoding(false);
            using (StreamWriter writer = new StreamWriter(new FileStream(path, FileMode.Create), encoding))
            {
                serializer.Serialize(writer, objectToSerialize);
            }
        }
        catch(Exception e) when (e is IOException || e is InvalidOperationException)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }
    /// <summary>
    /// Result stays default(T) when the file is missing, an IO error occurs or the file is not
    /// valid.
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
            using (FileStream fileStream = new FileStream(path, FileMode.Open))
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // With no resolver, external entities and DTDs referenced by the file are not fetched.
                readerSettings.XmlResolver = null;
                XmlReader reader = XmlReader.Create(fileStream, readerSettings);

                result = (T)serializer.Deserialize(reader);
                reader.Close();
            }
        }
        catch (Exception e) when (e is IOException || e is InvalidOperationException)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    public static void SaveBinaryData<T>(string path, T objectToSerialize)
    {
        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (FileStream file = File.Create(path))
            {
                formatter.Serialize(file, objectToSerialize);
            }
        }
        catch (Exception e) when (e is IOException || e is SerializationException)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }
    /// <summary>
    /// Returns false only when the file is missing. Otherwise it returns true, and result may still
    /// be default. Only the game's own types are read from the file.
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
            formatter.Binder = new GameTypesBinder();
            using (FileStream file = File.Open(path, FileMode.Open))
            {
                result = (T)formatter.Deserialize(file);
            }
        }
        catch (Exception e) when (e is IOException || e is SerializationException)
        {
            UnityEngine.Debug.LogError(e.Message);
        }

        return true;
    }

    /// <summary>
    /// Binds only the game's own types, so a binary file can make no other objects.
    /// </summary>
    private class GameTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly game = typeof(DataManager).Assembly;
            Type type = new AssemblyName(assemblyName).Name == game.GetName().Name ? game.GetType(typeName) : null;
            if (type == null)
            {
                throw new SerializationException("Not a type of the game: " + typeName);
            }
            return type;
        }
    }
}
