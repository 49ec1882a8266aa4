/*
 * Saves the key-value set of a BinaryStorageBase as one .bytes file in the project's
 * Resources/Binary folder. It reads the set back either from that file or from the Resources asset
 * of the same name. Save serializes the dictionaries, runs the bytes through PackData and writes
 * the file. Loading reverses this with UnpackData followed by LoadFromBytes.
 */
using System;
using System.IO;
using UnityEngine;

public class BinaryStorage : BinaryStorageBase
{
    private const string BinaryResourcesSavePath = "Binary";

    private string _saveFileName = "save";

    public BinaryStorage()
    {
        // In the editor, Application.dataPath is the Assets folder. With the default name the file
        // is Assets/Game/Resources/Binary/save.bytes, which is the same asset Resources.Load finds
        // as Binary/save.
        FolderPath = Application.dataPath + "/Game/Resources/" + BinaryResourcesSavePath;
    }

    public BinaryStorage(string saveFileName):
        this()
    {
        _saveFileName = saveFileName;
    }

    public override bool Load()
    {
        // The parameterless Load always reads the bundled Resources asset, never the file at
        // FilePath. Load(false) is the route that reads the file.
        return base.Load() && Load(true);
    }

    public bool Load(bool isLoadResource)
    {
        if (!isLoadResource && !IsAvaliable)
        {
            return false;
        }

        try
        {

            byte[] bytes = LoadBytesFromFile(isLoadResource);

            LoadFromBytes(bytes);

        }
        catch (Exception e)
        {
            Assert.Log("Load binary storage error: " + e.Message);
            Clear();
        }

        // A failed read is logged and the storage is cleared, but true is still returned. Only a
        // missing file on the file route returns false.
        return true;
    }

    public override bool Save()
    {
        if (!base.Save())
        {
            return false;
        }

        var bytes = GetAsByteArray();

        try
        {
            bytes = PackData(bytes);
        }
        catch (Exception exception)
        {
            Debug.LogError("Error while encrypt data! Exception:\n" + exception);
            return false;
        }

        return SaveBytesToFile(bytes);
    }

    private bool SaveBytesToFile(byte[] data)
    {
        Log("SaveBytesToFile", "FilePath: " + FilePath);
        bool isSuccess = false;
        try
        {
            using (var fileStream = File.Create(FilePath))
            {
                fileStream.Write(data, 0, data.Length);
            }

            isSuccess = true;

        }
        catch (Exception exception)
        {
            Debug.LogError("Error while saving progress! " + exception);
        }

        return isSuccess;
    }

    private byte[] LoadBytesFromFile(bool isLoadResource = false)
    {
        return LoadBytesFromFile(FilePath, _saveFileName, isLoadResource);
    }

    private byte[] LoadBytesFromFile(string filePath, string saveFileName, bool isLoadResource = false)
    {
        Log("LoadBytesFromFile", "filePath: " + filePath + " saveFileName: " + saveFileName + " isLoadResource: " + isLoadResource);
        byte[] bytes;

        if (isLoadResource)
        {
            // If the asset is missing, asset is null, so the next line throws and the catch in
            // Load clears the storage.
            TextAsset asset = Resources.Load(BinaryResourcesSavePath + "/"   + saveFileName) as TextAsset;

            bytes = asset.bytes;

            Resources.UnloadAsset(asset);
        }
        else
        {
            bytes = File.OpenRead(filePath).ReadBytes();
        }
        
        bytes = UnpackData(bytes);

        return bytes;
    }

    public override bool IsAvaliable
    {
        get
        {
            return File.Exists(FilePath);
        }
    }

    public string FilePath
    {
        get { return FolderPath + "/" + _saveFileName + ".bytes"; }
    }

    public string FolderPath { get; set; }
}
