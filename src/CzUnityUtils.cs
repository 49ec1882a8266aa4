/*
 * Unity helpers for resource files and objects. They turn asset paths into Resources.Load paths,
 * read XML data from Resources or from disk, and write XML to disk through CzUtils serialization.
 * They also copy a RenderTexture into a Texture2D, scale a sprite to a target size, and
 * instantiate prefabs by path or by reference, with the clone suffix removed and optional
 * persistence across scene loads.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class CzUnityUtils
{
    public enum ScalingType
    {
        ByXAxis,
        ByYAxis,
        Full
    }

    public static void ConvertImageAssetPathToRecourcePath(ref string assetPath)
    {
        // Replace removes every occurrence: "Assets/Game/Resources/UI/icon.png" becomes "UI/icon",
        // the extensionless path relative to a Resources folder that Resources.Load takes.
        assetPath = assetPath.Replace(".png", string.Empty);
        assetPath = assetPath.Replace("Assets/Game/Resources/", string.Empty);
    }

    public static void ConvertPrefabAssetPathToRecourcePath(ref string assetPath)
    {
        assetPath = assetPath.Replace(".prefab", string.Empty);
        assetPath = assetPath.Replace("Assets/Game/Resources/", string.Empty);
    }

    public static T LoadDataFromResoursXMLFile<T>(string fileName) 
        where T : class
    {
        // The as cast gives null both for a missing file and for an asset that is not a TextAsset,
        // and both cases log a warning and return null.
        var binData = Resources.Load(fileName) as TextAsset;

        if (binData == null)
        {
            Debug.LogWarning(string.Format("File {0} havn't been found!", fileName));
            return null;
        }

        return CzUtils.DeserializeFromXML<T>(binData.text);
    }

    public static void SaveDataToResoursXMLFile<T> (T data, string resourceFileName)
    {
        // Application.dataPath is the project's Assets folder in the editor; ".xml" is appended to
        // the name in SaveDataToXMLFile.
        SaveDataToXMLFile(data, Application.dataPath, resourceFileName);
    }

    public static void SaveDataToXMLFile<T>(T data, string filePath, string fileName)
    {
        string xml = CzUtils.SerializeToXML(data);

        // File.CreateText overwrites any existing file.
        using (StreamWriter outfile = File.CreateText(filePath + "/" + fileName + ".xml"))
        {
            outfile.Write(xml);
        }
    }

    public static T LoadDataFromXMLFile<T>(string filePath, string fileName)
    {
        string xml;

        // A missing file throws here instead of returning null, unlike the Resources loader above.
        using (StreamReader infile = new StreamReader(filePath + "/" + fileName + ".xml"))
        {
            xml = infile.ReadToEnd();
        }

        return CzUtils.DeserializeFromXML<T>(xml);
    }

    public static Texture2D ConvertRenderTextureTo2d(RenderTexture rt)
    {
        var tex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render texture, so rt is made active first and the
        // active slot is cleared afterwards; the RGB24 format drops alpha.
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex.Apply();

        RenderTexture.active = null;

        return tex;
    }

    // public method for all project
    public static void ScaleSpriteRenderToSize(SpriteRenderer renderer, Vector2 size, ScalingType type = ScalingType.Full)
    {
        // A sprite 2 by 1 units and a size of (4,4) give (2,4): Full applies that, ByXAxis scales
        // uniformly by 2, and ByYAxis by 4. The Vector2 becomes a localScale with z set to 0.
        Vector2 scaleCoef = CalcSpriteScaleCoefByScreenSize(renderer.sprite, size);

        switch (type)
        {
            case ScalingType.Full:
                renderer.transform.localScale = scaleCoef;
                break;
            case ScalingType.ByXAxis:
                renderer.transform.localScale = new Vector2(scaleCoef.x, scaleCoef.x);
                break;
            case ScalingType.ByYAxis :
                renderer.transform.localScale = new Vector2(scaleCoef.y, scaleCoef.y);
                break;
            default:
                Debug.LogError("undefinde scaling type!");
                break;
        }
    }

    // public method for all project
    public static Vector2 CalcSpriteScaleCoefByScreenSize (Sprite sprite, Vector2 screenSize)
    {
        var worldWidth = sprite.bounds.size.x;
        var worldHeight = sprite.bounds.size.y;

        return new Vector2(screenSize.x / worldWidth, screenSize.y / worldHeight);
    }

    public static T InstantiateObjectByPrefabPath<T>(string prefabPath, bool isDontDestroyOnLoad = false)
        where T : Component
    {
        // GetComponent returns null when the instance has no T.
        return InstantiateObjectByPrefabPath(prefabPath, isDontDestroyOnLoad).GetComponent<T>();
    }

    public static GameObject InstantiateObjectByPrefabPath(string prefabPath, bool isDontDestroyOnLoad = false)
    {
        GameObject gameObjectPrefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
        // The check only logs, and only in the editor; it does not stop the call, so a null prefab
        // is still passed on.
        Assert.Test(gameObjectPrefab != null, "Can't find prefab by path : " + prefabPath);

        return InstantiateObjectByPrefab(gameObjectPrefab, isDontDestroyOnLoad);
    }

    public static T InstantiateObjectByPrefab<T>(GameObject gameObjectPrefab, bool isDontDestroyOnLoad = false)
        where T : Component
    {
        return InstantiateObjectByPrefab(gameObjectPrefab, isDontDestroyOnLoad).GetComponent<T>();
    }

    public static GameObject InstantiateObjectByPrefab(GameObject gameObjectPrefab, bool isDontDestroyOnLoad = false)
    {
        GameObject instObject = (GameObject)UnityEngine.Object.Instantiate(gameObjectPrefab, Vector3.zero, Quaternion.identity);
        // Removes the "(Clone)" suffix that Unity adds, so the instance has the prefab's name.
        instObject.name = instObject.name.Replace("(Clone)", string.Empty);

        if (isDontDestroyOnLoad)
        {
            // DontDestory marks the object in its own Awake.
            instObject.AddComponent<DontDestory>();
        }

        return instObject;
    }
}
