/*
 * Persists which CGs are unlocked across all save games, in the binary file data.gdat under the
 * persistent data path. Start copies the stored flags by index into CE_Database's cg_list.
 * globalSave merges the in-memory flags into the stored ones and writes the result back. The file
 * holds an Int32 count followed by one Boolean per CG.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
internal class GlobalData
{
    public List<bool> cgList { get; set; }
}

public class CE_GlobalDataLoader : MonoBehaviour
{

    public static CE_GlobalDataLoader core;


    void Awake()
    {
        if (core == null)
            core = this;
    }

    void Start()
    {
        string fileName = Application.persistentDataPath + "/data.gdat";

        if (File.Exists(fileName))
        {
            FileStream file = File.OpenRead(fileName);
            GlobalData gd = readGlobalData(file);
            file.Close();

            // Copies flags by position. Stored entries beyond the current cg_list are ignored, and
            // CGs past the end of the stored list keep their in-memory value.
            int i = 0;
            foreach (bool newCG in gd.cgList)
            {
                if (i >= CE_Database.core.cg_list.Count)
                    break;
                CE_Database.core.cg_list[i].unlocked = newCG;
                i++;
            }
        }
    }

    public void globalSave()
    {
        // Built before the file is opened for writing, because storeCG reads the same file.
        List<bool> newCGList = storeCG();

        string fileName = Application.persistentDataPath + "/data.gdat";
        FileStream file;

        if (File.Exists(fileName))
        {
            file = File.OpenWrite(fileName);
        }
        else
        {
            file = File.Create(fileName);
        }

        GlobalData gd = new GlobalData();
        gd.cgList = newCGList;

        writeGlobalData(file, gd);
        file.Close();
    }

    List<bool> storeCG()
    {
        List<bool> cgBools = new List<bool>();


        string fileName = Application.persistentDataPath + "/data.gdat";

        if (File.Exists(fileName))
        {
            FileStream file = File.Open(fileName, FileMode.Open);
            GlobalData gd = readGlobalData(file);
            file.Close();

            // Starts from the stored flags and only merges true values in, so a CG once saved as
            // unlocked stays set even if its in-memory flag is now false.
            cgBools = gd.cgList;

            // Checking for changes made to CG_List (addition of new unlockable CGs)

            int i = 0;
            foreach (cg newCG in CE_Database.core.cg_list)
            {
                if (newCG.unlocked)
                {
                    // An index past the stored list means cg_list has grown since the file was
                    // written; the merge stops here and later unlocks are not recorded.
                    if (cgBools.Count <= i)
                    {
                        Debug.Log("Oops, it seems like you've updated your CG_List! Please head to " + Application.persistentDataPath + " and delete the data.gdat file before proceeding.");
                        break;
                    }
                    else
                        cgBools[i] = true;
                }

                i++;
            }
        }
        else
        {
            // With no file yet, the in-memory flags are taken as they are, one per CG.
            foreach (cg newCG in CE_Database.core.cg_list)
            {
                cgBools.Add(newCG.unlocked);
            }
        }

        return cgBools;
    }

    static GlobalData readGlobalData(Stream stream)
    {
        GlobalData gd = new GlobalData();
        gd.cgList = new List<bool>();

        BinaryReader reader = new BinaryReader(stream);
        // A stream shorter than 4 bytes has no count and yields an empty list. The position check
        // stops reading at end of stream, so a truncated file gives a shorter list instead of an
        // exception.
        if (stream.Length >= 4)
        {
            int count = reader.ReadInt32();
            for (int n = 0; n < count && stream.Position < stream.Length; n++)
                gd.cgList.Add(reader.ReadBoolean());
        }

        return gd;
    }

    static void writeGlobalData(Stream stream, GlobalData gd)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        // Example: the flags [true, false] are written as Int32 2 followed by the bytes 1 and 0,
        // six bytes in all.
        writer.Write(gd.cgList.Count);
        foreach (bool unlocked in gd.cgList)
            writer.Write(unlocked);
        writer.Flush();
    }

}
