/*
 * Exports and imports the choice_options or dialogue_prefs list of ChoiceEngineCore as XML, using
 * XmlSerializer. The path is saveLoadPath, a backslash, the list kind, an underscore,
 * fileName_prefix and .xml. Errors are caught and logged rather than thrown, so a failed load
 * leaves the list unchanged.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

public class CE_ListOut : MonoBehaviour
{
    public string saveLoadPath; //where is the file saved?
    public string fileName_prefix;
    public void write(bool writeMain) //writing files in xml.
    {
        // Both lists come from the ChoiceEngineCore on this GameObject; the flag decides which is
        // written, false for choices and true for dialogue.
        List<choice> choice_main = gameObject.GetComponent<ChoiceEngineCore>().choice_options;
        List<dialogue> dialogue_main = gameObject.GetComponent<ChoiceEngineCore>().dialogue_prefs;
        try
        {
            if (writeMain == false)
            {
                string name = "choices";
                // Example: the prefix ch1 gives choices_ch1.xml inside saveLoadPath.
                WriteToXmlFile<List<choice>>(saveLoadPath + "\\" + name + "_" + fileName_prefix + ".xml", choice_main, false);
            }
            else
            {
                string name = "dialogue";
                WriteToXmlFile<List<dialogue>>(saveLoadPath + "\\" + name + "_" + fileName_prefix + ".xml", dialogue_main, false);
            }
            Debug.Log("File created in : " + saveLoadPath);
        }
        catch (System.Exception e)
        {
            Debug.Log("Oops, it seems that something went wrong. Error : " + e);
        }
    }


    public void load(bool importMain) //loads files in xml.
    {
        try
        {
            if (importMain == false)
            {
                string name = "choices";
                // The deserialized list replaces the whole existing list rather than being merged
                // into it.
                gameObject.GetComponent<ChoiceEngineCore>().choice_options = ReadFromXmlFile<List<choice>>(saveLoadPath + "\\" + name + "_" + fileName_prefix + ".xml");
            }
            else
            {
                string name = "dialogue";
                gameObject.GetComponent<ChoiceEngineCore>().dialogue_prefs = ReadFromXmlFile<List<dialogue>>(saveLoadPath + "\\" + name + "_" + fileName_prefix + ".xml");
            }
            Debug.Log("File loaded from : " + saveLoadPath);
        }
        catch (System.Exception e)
        {
            Debug.Log("Oops, it seems that something went wrong. Error : " + e);
        }
    }

    public static void WriteToXmlFile<T>(string filePath, T objectToWrite, bool append = false) where T : new()
    {
        TextWriter writer = null;
        try
        {
            var serializer = new XmlSerializer(typeof(T));
            // With append false an existing file is overwritten; true would add a second XML
            // document after the first.
            writer = new StreamWriter(filePath, append);
            serializer.Serialize(writer, objectToWrite);
        }
        finally
        {
            // The writer is closed even when serialization throws, which leaves a partial file
            // behind.
            if (writer != null)
                writer.Close();
        }
    }
    public static T ReadFromXmlFile<T>(string filePath) where T : new()
    {
        TextReader reader = null;
        try
        {
            var serializer = new XmlSerializer(typeof(T));
            reader = new StreamReader(filePath);
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are ignored and no resolver is set, so the reader loads no external entities or
            // documents.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                return (T)serializer.Deserialize(xmlReader);
            }
        }
        finally
        {
            // Closes the StreamReader on every path, including a failed deserialize.
            if (reader != null)
                reader.Close();
        }
    }
}
