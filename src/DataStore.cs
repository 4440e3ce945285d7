/*
 * Persists game and editor data as BinaryFormatter files in a Data folder under Unity's persistent
 * data path, and writes table, group and list exports into the project's Resources folder, with
 * byte-array loaders for those exports. Most loaders return null when a file is absent, and most
 * writers serialize a whole object, so single-entry edits load a dictionary or meta object, change
 * it and write all of it back. Table content lives either in one Data.bin dictionary, used by the
 * methods ending in 2, or in numbered Data{n}.bin files, fifteen indexes per file. MinHeap is a
 * list-backed min-heap of ints.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using GamepalyData;
using Newtonsoft.Json;

public class DataStore {

    private static readonly string pathData = Application.dataPath;

    /// <summary>
    /// Maps a table index to the number of its Data{n}.bin chunk file, fifteen indexes per file and
    /// counting from 1: indexes 0 to 14 give 1, 15 to 29 give 2, and index 31 gives 3.
    /// </summary>
    private static int GetFileId(int index)
    {
        return index / 15 + 1;
    }

    public DataStore()
    {

    }

    /// <summary>
    /// Root of every .bin path here; it is Unity's per-user writable folder, unlike
    /// Application.dataPath, which the Resources exports below write into.
    /// </summary>
    public static string DataPath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    // Meta Group

    public static string MetaGroupPath
    {
        get
        {
            return string.Format("{0}/Data/EditorGroupMeta.bin", DataPath);
        }
    }

    public static bool IsMetaGroupExist
    {
        get
        {
            return File.Exists(MetaGroupPath);
        }
    }

    /// <summary>
    /// Returns null when EditorGroupMeta.bin is missing or holds something other than a MetaGroup,
    /// because the result is cast with as.
    /// </summary>
    public static GamepalyData.MetaGroup LoadMetaGroup()
    {
        GamepalyData.MetaGroup meta = null;
        if (File.Exists(MetaGroupPath))
        {
            using (FileStream stream = File.OpenRead(MetaGroupPath))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                meta = formatter.Deserialize(stream) as GamepalyData.MetaGroup;
            }
        }

        return meta;
    }

    // Meta Table

    public static string MetaTablePath
    {
        get
        {
            return string.Format("{0}/Data/EditorTablesMeta.bin", DataPath);
        }
    }

    public static bool IsMetaTableExist
    {
        get
        {
            return File.Exists(MetaTablePath);
        }
    }

    /// <summary>
    /// Null when EditorTablesMeta.bin is missing or is not a MetaTable; DeleteTableFromMetaTable
    /// relies on this loader for its edit.
    /// </summary>
    public static GamepalyData.MetaTable LoadMetaTable()
    {
        GamepalyData.MetaTable meta = null;
        if (File.Exists(MetaTablePath))
        {
            using (FileStream stream = File.OpenRead(MetaTablePath))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                meta = formatter.Deserialize(stream) as GamepalyData.MetaTable;
            }
        }

        return meta;
    }

    /// <summary>
    /// Writes from the start of the existing file, or creates it since File.OpenWrite also creates;
    /// returns true whenever serialization does not throw.
    /// </summary>
    public static bool SaveMetaTable(GamepalyData.MetaTable meta)
    {
        using (FileStream stream = File.OpenWrite(MetaTablePath))
        {
            stream.Seek(0, SeekOrigin.Begin);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, meta);
        }

        return true;
    }

    /// <summary>
    /// Deletes any existing table meta and writes meta into a fresh file, so nothing of the
    /// previous content survives; the same instance is returned.
    /// </summary>
    public static GamepalyData.MetaTable CreateMetaTable(GamepalyData.MetaTable meta)
    {
        if (File.Exists(MetaTablePath))
        {
            File.Delete(MetaTablePath);
        }

        using (FileStream stream = File.Create(MetaTablePath))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, meta);
        }

        return meta;
    }

    /// <summary>
    /// Same replacement as the overload above but with a default-constructed MetaTable, which is
    /// returned so the caller can keep editing it and later pass it to SaveMetaTable.
    /// </summary>
    public static GamepalyData.MetaTable CreateMetaTable()
    {
        if (File.Exists(MetaTablePath))
            File.Delete(MetaTablePath);
        
        GamepalyData.MetaTable meta = null;
        using(FileStream stream = File.Create(MetaTablePath))
        {
            meta = new MetaTable();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, meta);
        }
        return meta;
    }

    /// <summary>
    /// Records tableId through AddRemovedTable and writes the meta back; Data.bin is not touched
    /// here. Does nothing when the meta file is absent.
    /// </summary>
    public static void DeleteTableFromMetaTable(int tableId)
    {
        if (File.Exists(MetaTablePath))
        {
            GamepalyData.MetaTable meta = LoadMetaTable();
            meta.AddRemovedTable(tableId);
            SaveMetaTable(meta);
        }
    }

    /// <summary>
    /// Upserts one table into Data.bin by loading the whole dictionary, changing it and serializing
    /// all of it back. Returns false without writing when Data.bin is missing or not readable as
    /// that dictionary, so CreateTableDictionary2 must run first. A new index stores the given
    /// object itself; an existing index keeps its stored object and copies only questionData,
    /// optionButton and categoryId onto it, so its other fields stay as they were.
    /// </summary>
    public static bool SaveSpacificTable2(GamepalyData.TableData data, int index)
    {
        bool success = false;
        Dictionary<int, GamepalyData.TableData> tableDic = LoadTableDictionary2();
        if (tableDic != null)
        {
            if (!tableDic.ContainsKey(index))
                tableDic.Add(index, data);
            else
            {
                TableData prev = null;
                tableDic.TryGetValue(index, out prev);
                prev.questionData = data.questionData;
                prev.optionButton = data.optionButton;
                prev.categoryId = data.categoryId;
            }

            string path = string.Format("{0}/Data/Data.bin", DataPath);
            using (FileStream stream = File.OpenWrite(path))
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, tableDic);
                success = true;
            }
        }
        return success;
    }

    /// <summary>
    /// Reads the free and new pack arrays from the PackWizard asset named packWizardData in a
    /// Resources folder; the asset must exist, since the loaded object is dereferenced without a
    /// check.
    /// </summary>
    public static int[] GetFreePack(out int[] newPack)
    {
		
		  PackWizard packWizard = Resources.Load<PackWizard>("packWizardData");
		  newPack = packWizard.newPack;
		  return packWizard.freePack;
    }

    /// <summary>
    /// Replaces Data.bin with tablesData, deleting any old file first; unlike SaveTableDictionary
    /// it leaves a Data.bin.meta file in place.
    /// </summary>
    public static void CreateTableDictionary2(Dictionary<int, GamepalyData.TableData> tablesData)
    {
       
        string path = string.Format("{0}/Data/Data.bin", DataPath);
        if (File.Exists(path))
            File.Delete(path);
        
        using (FileStream stream = File.Create(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, tablesData);
        }
    }

    /// <summary>
    /// Returns null when Data.bin is missing, is not the dictionary, or has no entry for index.
    /// Each call deserializes the whole file, so loading many tables this way repeats that cost.
    /// </summary>
    public static GamepalyData.TableData LoadSpacificTable(int index)
    {
        GamepalyData.TableData data = null;
        Dictionary<int, GamepalyData.TableData> tableDic = LoadTableDictionary2();
        if (tableDic != null)
            tableDic.TryGetValue(index, out data);

        return data;
    }

    /// <summary>
    /// Reads the single Data.bin dictionary used by the methods ending in 2; null means no file or
    /// another stored type, which the save and delete methods report as false.
    /// </summary>
    public static Dictionary<int, GamepalyData.TableData> LoadTableDictionary2()
    {
        Dictionary<int, GamepalyData.TableData> tableDic = null;
        string path = string.Format("{0}/Data/Data.bin", DataPath);
        if (File.Exists(path))
        {
            using (FileStream stream = File.OpenRead(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                tableDic = formatter.Deserialize(stream) as Dictionary<int, TableData>;
                stream.Close();
            }
        }
        return tableDic;
    }

    /// <summary>
    /// Loads the chunk file that GetFileId picks for index, so index 20 reads Data2.bin; null when
    /// that file is absent. The returned dictionary holds whatever keys that file stores, so
    /// callers still look index up in it.
    /// </summary>
    public static Dictionary<int, GamepalyData.TableData> LoadTableDictionary(int index)
    {
        Dictionary<int, GamepalyData.TableData> tableDic = null;

        int id = GetFileId(index);
        string path = string.Format("{0}/Data/Data{1}.bin", DataPath, id);
        if (File.Exists(path))
        {
            using (FileStream stream = File.OpenRead(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                tableDic = formatter.Deserialize(stream) as Dictionary<int, TableData>;
                stream.Close();
            }
        }
        return tableDic;
    }

    // Load Table Dictionary
    public static object[] LoadAllTableData()
    {
        // Walks Data1.bin, Data2.bin and so on until the first missing number, so a gap ends the
        // scan. Passing count * 15 makes GetFileId return count + 1, the very file whose existence
        // was just checked. Each element is a Dictionary<int, TableData>, or null when a file
        // decodes to another type; an empty array means Data1.bin is missing.
        int count = 0;
        string path = string.Format("{0}/Data/Data{1}.bin", DataPath, count + 1);

        ArrayList tableDicList = new ArrayList(20);
        while (File.Exists(path))
        {
            tableDicList.Add(LoadTableDictionary(count * 15));
            count++;
            path = string.Format("{0}/Data/Data{1}.bin", DataPath, count + 1);
        }

        return tableDicList.ToArray();
    }

    /// <summary>
    /// Replaces Data.bin with tableDic; when an old file exists its Data.bin.meta companion is
    /// deleted as well, which is a no-op if that companion is absent.
    /// </summary>
    public static void SaveTableDictionary(Dictionary<int, GamepalyData.TableData> tableDic)
    {
        string path = string.Format("{0}/Data/Data.bin", DataPath);
        if (File.Exists(path))
        {
            File.Delete(path);
            File.Delete(path + ".meta");
        }
        using (FileStream stream = File.Create(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, tableDic);
        }
    }

    /// <summary>
    /// Removes index and rewrites Data.bin. Returns true even when index was not present, because
    /// Dictionary.Remove only reports false in that case; false comes only from a missing or
    /// unreadable Data.bin.
    /// </summary>
    public static bool DeleteSpacificTable2(int index)
    {
        bool success = false;
        Dictionary<int, GamepalyData.TableData> tablesDictionary = LoadTableDictionary2();
        if (tablesDictionary != null)
        {
            tablesDictionary.Remove(index);

            string path = string.Format("{0}/Data/Data.bin", DataPath);
            using (FileStream stream = File.OpenWrite(path))
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, tablesDictionary);
                success = true;
                stream.Close();
            }
        }
        return success;
    }
      
    /// <summary>
    /// Batch form of DeleteSpacificTable2: removes every index in list, skipping absent ones, then
    /// writes the file once. An empty list still rewrites the file and returns true.
    /// </summary>
    public static bool DeleteMultiTable(int[] list)
    {
        bool success = false;
        Dictionary<int, GamepalyData.TableData> tablesDictionary = LoadTableDictionary2();
        if (tablesDictionary != null)
        {
            for(int i = 0; i < list.Length; i++)
                tablesDictionary.Remove(list[i]);
          
            
            string path = string.Format("{0}/Data/Data.bin", DataPath);
            using (FileStream stream = File.OpenWrite(path))
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, tablesDictionary);
                success = true;
                stream.Close();
            }
        }
        return success;
     }




    /// <summary>
    /// Exports the table asset map to tables.txt in the project's Resources folder so Unity can
    /// load it as a TextAsset; the contents are BinaryFormatter bytes, read back by
    /// LoadTableFromDic. The old file and its .meta companion are deleted first.
    /// </summary>
    public static void SaveTableToDic(Dictionary<int, TableAssetData> data, string key)
    {
        string path = string.Format("{0}/Resources/tables.txt", Application.dataPath);
        if (File.Exists(path))
        {
            File.Delete(path);
            File.Delete(path + ".meta");
        }
        using (FileStream stream = File.Create(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, data);
        }
    }

    /// <summary>
    /// Decodes bytes written by SaveTableToDic, such as a TextAsset's bytes; returns null when the
    /// payload is another type, and tableByte must not be null.
    /// </summary>
    public static Dictionary<int, GamepalyData.TableAssetData> LoadTableFromDic(byte[] tableByte, string key)
    {
        Dictionary<int, GamepalyData.TableAssetData> tableDic = null;
        // read bytes
        using (MemoryStream stream = new MemoryStream(tableByte))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            tableDic = formatter.Deserialize(stream) as Dictionary<int, TableAssetData>;
        }

        return tableDic;
    }

    /// <summary>
    /// Splits data into consecutive slices of limitedCount and writes slice i to tables{i}.txt.
    /// With 35 tables and a limit of 15, divideCount is 2 and remainder 5, giving tables0 with
    /// items 0 to 14, tables1 with 15 to 29 and tables2 with 30 to 34. When the length divides
    /// evenly, the last call still writes tables{divideCount}.txt holding an empty array.
    /// limitedCount must be positive.
    /// </summary>
    public static void SaveTableToText(GamepalyData.TableData[] data, int limitedCount)
    {
        Debug.Log(data.Length + " data count");
        // calculate divide
        int divideCount = data.Length / limitedCount;
        int i = 0;
        for (i = 0; i < divideCount; i++)
        {
            SaveTableToTextProcess(i, data, limitedCount, limitedCount);
        }

        // remainder
        int remainder = data.Length % limitedCount;
        // After the loop i equals divideCount, so the remainder goes to the next file number.
        SaveTableToTextProcess(i, data, limitedCount, remainder);
    }

    /// <summary>
    /// Copies saveCount items starting at index * sliceAmount; sliceAmount stays the full limit
    /// even for the remainder call, so that offset lands right after the last full slice.
    /// </summary>
    private static void SaveTableToTextProcess(int index, TableData[] data, int sliceAmount, int saveCount)
    {
        string path = string.Format("{0}/Resources/tables{1}.txt", Application.dataPath, index);
        if (File.Exists(path))
        {
            File.Delete(path);
            File.Delete(path + ".meta");
        }
        using (FileStream stream = File.Create(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            TableData[] datatableData = new TableData[saveCount];
            Array.Copy(data, index * sliceAmount, datatableData, 0, saveCount);

            formatter.Serialize(stream, datatableData);
        }
    }

    public static string PackDataPath
    {
        get
        {
            return string.Format("{0}/Data/PackData.bin", DataPath);
        }
    }

    /// <summary>
    /// Replaces PackData.bin with data; a null array returns false and leaves any existing file
    /// alone.
    /// </summary>
    public static bool CreatePackData(PackData[] data)
    {
        bool success = false;
        if (data != null)
        {
            string path = PackDataPath;
            if (File.Exists(path))
                File.Delete(path);
            
            using (FileStream stream = File.Create(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, data);
                success = true;
            }
        }
        return success;
    }

    /// <summary>
    /// Null when PackData.bin is missing or is not a PackData array.
    /// </summary>
    public static PackData[] LoadPackData()
    {
        PackData[] data = null;
        string path = PackDataPath;
        if (File.Exists(path))
        {
            using (FileStream stream = File.OpenRead(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                data = formatter.Deserialize(stream) as PackData[];
            }
        }
        return data;
    }

    /// <summary>
    /// Writes over an existing PackData.bin only; when the file is absent it returns false without
    /// creating it, so CreatePackData must come first.
    /// </summary>
    public static bool SaveNewPackData(PackData[] data)
    {
        bool result = false;
        string path = PackDataPath;
        if (File.Exists(path))
        {
            using (FileStream stream = File.OpenWrite(path))
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, data);
                result = true;
            }
        }
        return result;       
    }

    public static bool IsPackDataExist
    {
        get
        {
            return File.Exists(PackDataPath);
        }
    }

    /// <summary>
    /// fileName is given without extension; this check, DeleteFile, Create, SaveData and LoadData
    /// all look in the Data folder with .bin appended.
    /// </summary>
    public static bool IsDataExist(string fileName)
    {
        string path = string.Format("{0}/Data/{1}.bin", DataPath, fileName);
        return File.Exists(path);
    }

    /// <summary>
    /// Returns false when there was nothing to delete.
    /// </summary>
    public static bool DeleteFile(string fileName)
    {
        bool result = false;
        string path = string.Format("{0}/Data/{1}.bin", DataPath, fileName);
        if (File.Exists(path))
        {
            File.Delete(path);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Writes saveData to Data/{fileName}.bin only when that file does not exist yet and returns
    /// false otherwise, so it never overwrites; SaveData handles later writes. It is the only
    /// method here that creates the Data folder, which the other writers assume already exists.
    /// </summary>
    public static bool Create<T>(T saveData, string fileName)
    {
        bool success = false;
        if (!Directory.Exists(string.Format("{0}/Data", DataPath)))
        {
            Directory.CreateDirectory(string.Format("{0}/Data", DataPath));
        }

        string path = string.Format("{0}/Data/{1}.bin", DataPath, fileName);

        if (!File.Exists(path))
        {
            using (FileStream stream = File.OpenWrite(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, saveData);
                success = true;
            }
        }
        return success;
    }

    // Saves wait for one another: the game's background saves of one file can start together
    private static readonly object saveLock = new object();

    // SaveData
    public static bool SaveData<T>(T data, string fileName)
    {
        // Overwrites Data/{fileName}.bin only when it already exists and decodes to a non-null
        // value, returning false otherwise, so Create must run first. The loaded value serves only
        // as that check and is replaced by data before serializing. The lock is one object shared
        // by every SaveData call, whatever the file name.
        bool success = false;

        lock (saveLock)
        {
            T saveData = LoadData<T>(fileName);
            if (saveData != null)
            {
                string path = string.Format("{0}/Data/{1}.bin", DataPath, fileName);
                using (FileStream stream = File.OpenWrite(path))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    saveData = data;
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, saveData);
                    success = true;
                }
            }
        }
        return success;
    }

    // LoadData
    public static T LoadData<T>(string fileName)
    {
        // Returns the deserialized object cast to T, or null for a reference type when the file is
        // missing. The cast is direct rather than as, so a stored object of another type throws
        // InvalidCastException, and for a value type T a missing file makes unboxing null throw
        // NullReferenceException.
        object data = null;
        string path = string.Format("{0}/Data/{1}.bin", DataPath, fileName);
        if (File.Exists(path))
        {
            using (FileStream stream = File.OpenRead(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                data = formatter.Deserialize(stream);
            }
        }
        return (T)data;
    }

    /// <summary>
    /// Writes metaPlay to MetaPalyState.bin, File.Create truncating any existing file, and returns
    /// true unless serialization throws.
    /// </summary>
    public static bool CreateMetaPlay(MetaPlayState metaPlay)
    {
        bool sucess = false;
        string path = string.Format("{0}/Data/MetaPalyState.bin", DataPath);

        using (FileStream stream = File.Create(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, metaPlay);
            sucess = true;
        }
        return sucess;
    }

    // save MetaPlay
    private static bool SaveMetaPlay(GamepalyData.PlayState playState, int appId)
    {
        // Loads the stored MetaPlayState, creating one for appId when none exists, records
        // playState through SetTableState and writes the whole state back. appId is used only for
        // a new state, so an existing file keeps its stored app id, which LoadPlayStateList later
        // compares with MainData.GetAppId().
        bool sucess = false;
        string path = string.Format("{0}/Data/MetaPalyState.bin", DataPath);

        MetaPlayState metaPlayState = LoadMetaPlay();
        if (metaPlayState == null)
        {
            metaPlayState = new MetaPlayState(appId);
        }
        metaPlayState.SetTableState(playState);

        if (metaPlayState != null)
        {
            using (FileStream stream = File.OpenWrite(path))
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, metaPlayState);
            }
        }
        else
        {
            using (FileStream stream = File.Create(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, metaPlayState);
            }
        }
        return sucess;
    }

    // LoadMetaPlayState
    public static MetaPlayState LoadMetaPlay()
    {
        // Null when MetaPalyState.bin is missing or holds another type; SaveMetaPlay,
        // GetTablePlayState and LoadPlayStateList all branch on that null.
        MetaPlayState metaState = null;
        string path = string.Format("{0}/Data/MetaPalyState.bin", DataPath);
        if (File.Exists(path))
        {
            using (FileStream stream = File.OpenRead(path))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                metaState = formatter.Deserialize(stream) as MetaPlayState;
            }
        }
        return metaState;
    }

    // get SpacificTablePlayState
    public static PlayState GetTablePlayState(int tableId)
    {
        // Without a saved state a fresh PlayState(tableId) is returned but not written; otherwise
        // the result comes from GetTableState.
        MetaPlayState metaState = LoadMetaPlay();

        PlayState playState;
        if (metaState != null)
        {
            playState = metaState.GetTableState(tableId);
        }
        else
        {
            playState = new PlayState(tableId);
        }
        return playState;
    }

    /// <summary>
    /// Each call reads and rewrites the whole play-state file to change one table's state.
    /// </summary>
    public static void SetTablePlayState(GamepalyData.PlayState playState, int appId)
    {
        SaveMetaPlay(playState, appId);
    }

    /// <summary>
    /// Returns the stored states only when their app id matches MainData.GetAppId(). A file with
    /// another app id is deleted, discarding that progress, and the result is then an empty array;
    /// a missing file also yields an empty array, never null.
    /// </summary>
    public static PlayState[] LoadPlayStateList()
    {
        MetaPlayState metaState = LoadMetaPlay();

        PlayState[] playStates = null;
        if (metaState != null && metaState.appId == MainData.GetAppId())
        {
            playStates = metaState.ToArray();
        }
        else
        {
            if (metaState != null && metaState.appId != MainData.GetAppId())
                DeleteMetaPlay();

            playStates = new PlayState[0];
        }
        Debug.Log(playStates.Length);

        return playStates;
    }

    /// <summary>
    /// No-op when the file is absent.
    /// </summary>
    public static void DeleteMetaPlay()
    {
        string path = string.Format("{0}/Data/MetaPalyState.bin", DataPath);
        if (File.Exists(path))
            File.Delete(path);
    }

    // load pack asset from single file
    public static PackData[] LoadPackAsset()
    {
        // Reads pack definitions from the PackAsset named pack in a Resources folder; a missing
        // asset makes obj null and the field access throw.
        PackAsset obj = Resources.Load<PackAsset>("pack");
        return obj.packData;
    }

    /// <summary>
    /// Decodes a string-to-int-array map, the shape SaveMetaGroupToDic writes; null when the
    /// payload is another type.
    /// </summary>
    public static Dictionary<string, int[]> LoadAllCategoryTableAsset(byte[] tableByte)
    {
        Dictionary<string, int[]> categoryDic = null;

        using (MemoryStream stream = new MemoryStream(tableByte))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            categoryDic = formatter.Deserialize(stream) as Dictionary<string, int[]>;
        }

        return categoryDic;
    }

    /// <summary>
    /// Decodes a TableData array, such as a tables{i}.txt slice from SaveTableToText, and picks one
    /// table by id. Ids start at 1 and each file holds eachFileCount tables, so the position is
    /// (tableId - 1) % eachFileCount: with 15 per file, id 1 is element 0 and id 17 is element 1 of
    /// the second file. The caller must pass the bytes of the file that holds tableId.
    /// </summary>
    public static TableData LoadTableDataAsset(byte[] tableByte, int tableId, int eachFileCount)
    {
        TableData[] tableData = null;

        using (MemoryStream stream = new MemoryStream(tableByte))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            tableData = formatter.Deserialize(stream) as TableData[];
        }

        return tableData[(tableId - 1) % eachFileCount];
    }

    // object byte array
    public static byte[] ObjectToByteArray<T>(T obj)
    {
        // Null input returns null; otherwise the BinaryFormatter bytes of obj, which the
        // byte-array loaders here can decode when obj has their expected type.
        if (obj == null)
            return null;
        var bf = new BinaryFormatter();
        var ms = new MemoryStream();
        bf.Serialize(ms, obj);
        return ms.ToArray();
    }

    /// <summary>
    /// Exports the group map to Resources/MetaGroup.txt, deleting the old file and its .meta
    /// companion first; LoadMetaGroupFromDic reads these bytes back.
    /// </summary>
    public static void SaveMetaGroupToDic(Dictionary<string, int[]> data)
    {
        string path = string.Format("{0}/Resources/MetaGroup.txt", Application.dataPath);
        if (File.Exists(path))
        {
            File.Delete(path);
            File.Delete(path + ".meta");
        }
        using (FileStream stream = File.Create(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, data);
        }
    }

    public static Dictionary<string, int[]> LoadMetaGroupFromDic(byte[] tableByte)
    {
        Dictionary<string, int[]> tableDic = null;
        // read bytes
        using (MemoryStream stream = new MemoryStream(tableByte))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            tableDic = formatter.Deserialize(stream) as Dictionary<string, int[]>;
        }

        return tableDic;
    }

  

    // Meta Group 2
    public static string MetaGroupPath2
    {
        get
        {
            return string.Format("{0}/Data/EditorGroupMeta2.bin", DataPath);
        }
    }

    /// <summary>
    /// Writes over an existing EditorGroupMeta2.bin or creates it; success is set unconditionally,
    /// so the result is true whenever serialization does not throw.
    /// </summary>
    public static bool SaveMetaGroup2(GamepalyData.MetaGroup2 metaGroup2)
    {
        bool success = false;

        // write meta
        if (File.Exists(MetaGroupPath2))
        {
            using (FileStream stream = File.OpenWrite(MetaGroupPath2))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, metaGroup2);
            }
        }
        else
        {
            using (FileStream stream = File.Create(MetaGroupPath2))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, metaGroup2);
            }
        }
        success = true;

        return success;
    }

    /// <summary>
    /// Null when EditorGroupMeta2.bin is missing or is not a MetaGroup2.
    /// </summary>
    public static GamepalyData.MetaGroup2 LoadMetaGroup2()
    {
        GamepalyData.MetaGroup2 meta = null;
        if (File.Exists(MetaGroupPath2))
        {
            using (FileStream stream = File.OpenRead(MetaGroupPath2))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                meta = formatter.Deserialize(stream) as GamepalyData.MetaGroup2;
            }
        }
        return meta;
    }

    // delete group from meta group 2
    public static void DeleteGroupCategory(string packName)
    {
        // Reads, edits and rewrites the group meta through one ReadWrite stream; nothing happens
        // when the file is absent.
        GamepalyData.MetaGroup2 meta = null;
        if (File.Exists(MetaGroupPath2))
        {
            using (FileStream stream = File.Open(MetaGroupPath2, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                meta = formatter.Deserialize(stream) as GamepalyData.MetaGroup2;
                meta.RemoveGroup(packName);
                // Rewinding and setting the length to zero drops all old bytes, so a shorter new
                // payload leaves no tail of the previous one in the file.
                stream.Seek(0, SeekOrigin.Begin);
                stream.SetLength(0);
                formatter.Serialize(stream, meta);
            }
        }
        
    }

    /// <summary>
    /// True only when RemoveGroupMember reports a removal and the save succeeds; the file is saved
    /// either way. Returns false when EditorGroupMeta2.bin is missing.
    /// </summary>
    public static bool DeleteMetaGroupMember2(string catName, int tableId)
    {
        bool result = false;
        // read meta
        if (IsMetaGroup2Exist)
        {
            GamepalyData.MetaGroup2 meta = LoadMetaGroup2();
            result = meta.RemoveGroupMember(catName, tableId);
            result &= SaveMetaGroup2(meta);
        }
        return result;
    }

    public static bool IsMetaGroup2Exist
    {
        get
        {
            return File.Exists(MetaGroupPath2);
        }
    }

    /// <summary>
    /// Writes one id per line to Resources/tableTextList.txt; File.CreateText truncates an existing
    /// file, so the new list fully replaces the old one.
    /// </summary>
    public static void SaveTableToText(int[] list)
    {
        string path = string.Format("{0}/Resources/tableTextList.txt", Application.dataPath);

        using (TextWriter wr = File.CreateText(path))
        {
            for (int i = 0; i < list.Length; i++)
            {
                wr.WriteLine(list[i]);
            }
            
        }
        Debug.Log("Text list done");
    }

    /// <summary>
    /// Same one-entry-per-line format, for strings, in priceTableTextList.txt.
    /// </summary>
    public static void SavePriceTableToText(string[] list)
    {
        string path = string.Format("{0}/Resources/priceTableTextList.txt", Application.dataPath);

        using (TextWriter wr = File.CreateText(path))
        {
            for (int i = 0; i < list.Length; i++)
            {
                wr.WriteLine(list[i]);
            }

        }
        Debug.Log("Price Text list done");
    }
}

/// <summary>
/// Facade for Min Heap structure
/// </summary>
[Serializable]
public sealed class MinHeap
{
    /// <summary>
    /// Array-backed binary heap: the parent of position i is (i - 1) / 2 and its children are 2i +
    /// 1 and 2i + 2, and no parent is greater than its children, so list[0] is the minimum.
    /// </summary>
    private List<int> list;

    // size of the heap
    public MinHeap(int size)
    {
        // size is only the initial capacity; the heap grows past it.
        list = new List<int>(size);
    }

    public int Count
    {
        get { return list.Count; }
    }

    // add item to the heap
    public void Push(int newItem)
    {
        // Sift-up: the new slot starts at the end and each greater parent moves down into it until
        // a parent is not greater, then newItem fills the hole. With [2, 5, 3] and Push(1), 5
        // moves to position 3, 2 moves to position 1 and 1 lands at 0, giving [1, 2, 3, 5]. Equal
        // values stop the climb, so duplicates are kept.
        int index = Count;

        // add item to the list
        list.Add(newItem);

        // sort heap
        for (; index > 0 && list[(index - 1) / 2] > newItem; index = (index - 1) / 2)
        {
            list[index] = list[(index - 1) / 2];
        }
        list[index] = newItem;
    }

    public int Pop()
    {
        // Returns and removes the minimum, or int.MinValue when empty; since int.MinValue can also
        // be stored, check Count to tell the cases apart.
        int result = int.MinValue;
        if (list.Count > 0)
        {
            // get the minimum value
            result = list[0];

            // get last element
            int lastElement = list[list.Count - 1];

            list.RemoveAt(list.Count - 1);
            if (list.Count > 0)
            {
                // Sift-down of the former last element from the root. The loop runs while index <
                // Count / 2, the positions with at least one child; childIndex < Count - 1 checks
                // that a right child exists, and the smaller child moves up until it is not less
                // than lastElement. Popping [1, 2, 3, 5] takes 5, moves 2 up to 0 and puts 5 at 1,
                // leaving [2, 5, 3].
                int index, childIndex;
                for (index = 0; index < list.Count / 2; index = childIndex)
                {
                    childIndex = 2 * index + 1;
                    if (childIndex < list.Count - 1 && list[childIndex] > list[childIndex + 1])
                    {
                        childIndex++;
                    }
                    if (list[childIndex] >= lastElement)
                        break;
                    list[index] = list[childIndex];
                }
                list[index] = lastElement;
            }
        }
        return result;
    }

    /// <summary>
    /// Linear search for the first occurrence, so with duplicates one copy is removed. The last
    /// element fills the freed slot and is sifted down and then up from there; at most one of the
    /// two moves it. Returns false for an empty heap or an absent item.
    /// </summary>
    public bool Remove(int item)
    {
        if (Count > 0)
        {
            int itemIndex = FindItemIndex(item);
            if (itemIndex < 0)
                return false;
            list[itemIndex] = list[Count - 1];
            list.RemoveAt(Count - 1);
            // When the removed item sat in the last position, the slot no longer exists and
            // nothing needs reordering.
            if (list.Count > 0 && itemIndex < list.Count)
            {
                SortChildrent(itemIndex);
                SortParents(itemIndex);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Minimum without removal; int.MinValue when empty, as in Pop.
    /// </summary>
    public int Peak()
    {
        int result = int.MinValue;
        if (list.Count > 0)
            result = list[0];
        return result;
    }

    /// <summary>
    /// Heap order, not sorted: only element 0 is sure to be the minimum.
    /// </summary>
    public int[] ToArray()
    {
        return list.ToArray();
    }

    /// <summary>
    /// The lambda's parameter is an element value, not a position; the result is -1 when item is
    /// absent.
    /// </summary>
    private int FindItemIndex(int item)
    {
        return list.FindIndex((int index) =>
        {
            return (item == index);
        });
    }

    /// <summary>
    /// Sift-up from index, the same loop as in Push, with the value already at index as the item
    /// being placed.
    /// </summary>
    private void SortParents(int index)
    {
        int lastInsert = list[index];
        for (; index > 0 && list[(index - 1) / 2] > lastInsert; index = (index - 1) / 2)
        {
            list[index] = list[(index - 1) / 2];
        }
        list[index] = lastInsert;
    }

    // index is children index
    private void SortChildrent(int index)
    {
        // Sift-down from index, the same loop as in Pop, with the value already at index as the
        // item being placed.
        int lastInsert = list[index];

        int childIndex;
        for (; index < list.Count / 2; index = childIndex)
        {
            childIndex = index * 2 + 1;
            if (childIndex < list.Count - 1 && list[childIndex] > list[childIndex + 1])
            {
                childIndex++;
            }
            if (list[childIndex] >= lastInsert)
                break;
            list[index] = list[childIndex];
        }
        list[index] = lastInsert;
    }

    public void Clear()
    {
        list.Clear();
    }
}
