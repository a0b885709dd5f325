/*
 * Saves and loads objects as XML with DataContractSerializer. Load returns null for a missing file
 * or any read or parse error, logging the message, so callers keep their defaults. Save creates or
 * overwrites the file, and its errors reach the caller.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

public class SceneDataWriter
{
    public static T Load<T>(string filename) where T : class
    {
        if (!File.Exists(filename))
            return null;
        try
        {
            using (Stream openFileStream = File.OpenRead(filename))
            {
                var deserializer = new DataContractSerializer(typeof(T));
                // Using as makes a file holding a different type come back as null instead of
                // throwing.
                return deserializer.ReadObject(openFileStream) as T;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }

    // Executes the Save Command
    public static void Save<T>(string filename, T data) where T : class
    {
        using (Stream openFileStream = File.Create(filename))
        {
            var serializer = new DataContractSerializer(typeof(T));
            serializer.WriteObject(openFileStream, data);
        }
    }
}
