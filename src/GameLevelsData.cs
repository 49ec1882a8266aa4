/*
 * Stores level blocks as XML, one file per block and one description file per game type that lists
 * the block paths. Release data goes under the Resources editor folder and is read back through
 * resource loading, while test data is written to and read from Application.persistentDataPath.
 * Loading reads the description first and then every block it lists. Saving writes the blocks
 * first and then a description that leaves out blocks with no panels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class LevelsBlocksDataDescription
{
    /// <summary>
    /// A new description starts at Version 1.
    /// </summary>
    public LevelsBlocksDataDescription()
    {
        Version = 1f;
    }

    [XmlArray("LevelsBlocksPathes")]
    [XmlArrayItem("Path")]
    private List<string> _levelBlocksFilesPathes;

    /// <summary>
    /// Paths of the block files, in load order. Release entries are
    /// "&lt;GameType&gt;/&lt;Name&gt;", and test entries are bare block names.
    /// </summary>
    public List<string> LevelBlocksFilesPathes
    {
        get { return _levelBlocksFilesPathes; }
        set { _levelBlocksFilesPathes = value; }
    }

    [XmlAttribute("Version")]
    public float Version { get; set; }
}

public static class LevelBlocksDataHelper
{
    public enum DataGametype
    {
        InfinitGame,
        TimeGame,
    }

    public const string ResourceFolderPath = "/GameLevelsEditor/Resources";

    private const string secretKey = "";

    private const string InfinitGameDescriptionFileName = "infinit_game_description";
    private const string TimeGameDescriptionFileName = "time_game_description";

    private const string InfinitGameTestDescriptionFileName = "infinit_game_descriptionTest";
    private const string TimeGameTestDescriptionFileName = "time_game_descriptionTest";

    /// <summary>
    /// For release data, the resource path is the game type name plus the file name, for example
    /// "TimeGame/time_game_description". A missing description gives an empty list. Every listed
    /// path is loaded from the same source as the description.
    /// </summary>
    public static List<LevelBlock> LoadBlocksData(DataGametype dataGameType, bool isTestData = false)
    {
        var levelsBlocksDescription = isTestData
            ? CzUnityUtils.LoadDataFromXMLFile<LevelsBlocksDataDescription>(Application.persistentDataPath,
                GetTestDescriptionFileNameByGameType(dataGameType))
            : CzUnityUtils.LoadDataFromResoursXMLFile<LevelsBlocksDataDescription>(dataGameType + "/" +
                                                                               GetDescriptionFileNameByGameType(
                                                                                   dataGameType));

        if (levelsBlocksDescription == null)
        {
            return new List<LevelBlock>();
        }

        var result = from path in levelsBlocksDescription.LevelBlocksFilesPathes
            select LoadLevelBlockData(path, string.Empty, isTestData);

        return result.ToList();
    }

    public static void SaveBlockData(DataGametype dataGameType, LevelBlock levelBlock)
    {
        CzUnityUtils.SaveDataToResoursXMLFile(levelBlock,
            ResourceFolderPath + "/" + dataGameType + "/" + levelBlock.Name);
    }

    /// <summary>
    /// Renames the caller's block in place before saving. For TimeGame, "block1" becomes
    /// "TimeGame_block1_tested", and a name already containing "_tested" is kept, so a second save
    /// does not add the prefix again.
    /// </summary>
    public static void SaveTestBlockData(DataGametype dataGameType, LevelBlock levelBlock)
    {
        if (!levelBlock.Name.Contains("_tested"))
        {
            levelBlock.Name = dataGameType + "_" + levelBlock.Name + "_tested";
        }

        CzUnityUtils.SaveDataToXMLFile(levelBlock, Application.persistentDataPath, levelBlock.Name);
    }

    public static void SaveLevelBlocksData(DataGametype dataGameType, List<LevelBlock> levelBloksList,
        bool isTestData = false)
    {
        // Blocks are saved before the description, so the test description records the names that
        // SaveTestBlockData has just changed. A file is written for every block, but the
        // description lists only blocks that have panels.
        if (isTestData)
        {
            levelBloksList.ForEach(levelBlock => SaveTestBlockData(dataGameType, levelBlock));
            SaveTestDescriptionFile(dataGameType, levelBloksList);
        }
        else
        {
            levelBloksList.ForEach(levelBlock => SaveBlockData(dataGameType, levelBlock));
            SaveDescriptionFile(dataGameType, levelBloksList);
        }
    }

    public static void SaveDescriptionFile(DataGametype dataGameType, IEnumerable<LevelBlock> levelBloksList)
    {
        List<LevelBlock> filteredBlocksList = FilterBlocks(levelBloksList);

        // The "<GameType>/<Name>" form matches the resource-relative paths that LoadLevelBlockData
        // reads for release data.
        var blockPathes = from levelBlock in filteredBlocksList
            select dataGameType + "/" + levelBlock.Name;

        var levelBlocksDescription = new LevelsBlocksDataDescription()
        {
            LevelBlocksFilesPathes = blockPathes.ToList()
        };

        CzUnityUtils.SaveDataToResoursXMLFile(levelBlocksDescription,
            ResourceFolderPath + "/" + dataGameType + "/" + GetDescriptionFileNameByGameType(dataGameType));
    }

    public static void SaveTestDescriptionFile(DataGametype dataGameType, IEnumerable<LevelBlock> levelBloksList)
    {
        List<LevelBlock> filteredBlocksList = FilterBlocks(levelBloksList);

        var blockPathes = from levelBlock in filteredBlocksList
            select levelBlock.Name;

        var levelBlocksDescription = new LevelsBlocksDataDescription()
        {
            LevelBlocksFilesPathes = blockPathes.ToList()
        };

        CzUnityUtils.SaveDataToXMLFile(levelBlocksDescription, Application.persistentDataPath,
            GetTestDescriptionFileNameByGameType(dataGameType));
    }

    /// <summary>
    /// Keeps blocks with at least one panel and logs every block it drops. The input order is kept.
    /// </summary>
    private static List<LevelBlock> FilterBlocks(IEnumerable<LevelBlock> levelBloksList)
    {
        var filteredBlocksList = new List<LevelBlock>();

        foreach (var levelBlock in levelBloksList)
        {
            if (levelBlock.PanelsInfosList.Count != 0)
            {
                filteredBlocksList.Add(levelBlock);
            }
            else
            {
                Assert.Log(string.Format("Block with name {0} havn't been saved! It hasn't instantiated panels!",
                    levelBlock.Name));
            }
        }

        return filteredBlocksList;
    }

    private static LevelBlock LoadLevelBlockData(string fileName, string secretKey, bool isTestData = false)
    {
        return isTestData
            ? CzUnityUtils.LoadDataFromXMLFile<LevelBlock>(Application.persistentDataPath, fileName)
            : CzUnityUtils.LoadDataFromResoursXMLFile<LevelBlock>(fileName);
    }

    /// <summary>
    /// Looks for "&lt;persistentDataPath&gt;/&lt;test description name&gt;.xml".
    /// </summary>
    public static bool IsTestFileExist(DataGametype dataGameType)
    {
        return File.Exists(Application.persistentDataPath + "/" + GetTestDescriptionFileNameByGameType(dataGameType) +
                           ".xml");
    }

    /// <summary>
    /// An enum value without a case is logged and gives null.
    /// </summary>
    private static string GetDescriptionFileNameByGameType(DataGametype gameType)
    {
        switch (gameType)
        {
            case DataGametype.InfinitGame:
                return InfinitGameDescriptionFileName;
            case DataGametype.TimeGame:
                return TimeGameDescriptionFileName;
                default:
                Assert.Log("Undefined editor type: " + gameType);
                return null;
        }
    }

    private static string GetTestDescriptionFileNameByGameType(DataGametype gameType)
    {
        switch (gameType)
        {
            case DataGametype.InfinitGame:
                return InfinitGameTestDescriptionFileName;
            case DataGametype.TimeGame:
                return TimeGameTestDescriptionFileName;
            default:
                Assert.Log("Undefined editor type: " + gameType);
                return null;
        }
    }
}
