/*
 * Keeps one game's state in a binary file under Application.persistentDataPath through a lazily
 * created singleton. GameDataBase bundles the operation stack, the card grid and the
 * BasicGameData. Each Change method updates one part of the shared dataBase and rewrites the whole
 * file at once. Each Get method reads the file again, replaces dataBase with what it read, and
 * returns null when no file exists; Clear drops the in-memory copy and deletes the file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class GameDataBase
{
    public Stack<Operation> stack;
    /// <summary>
    /// Indexed by container, then column, with each column holding a list of cards.
    /// </summary>
    public List<CardModel>[][] cards;
    public BasicGameData gameData;
    public GameDataBase()
    {
        stack = new Stack<Operation>();
    }

    public void UpdateData(Stack<Operation> op, List<CardModel>[][] card)
    {
        stack = op;
        cards = card;
    }
    public void UpdateData(BasicGameData data)
    {
        gameData = data;
    }
    
    public void ClearOP()
    {
        stack.Clear();
    }
}

public  class CardHistorySaver 
{
    private static CardHistorySaver mInstance;
    GameDataBase dataBase;
    GameDataBase curData;

    string path = "";
    public string PLATFORMPATH = string.Empty;
    public string FILEPATH = "/Gamedata";
    public string FILENAME = "/gamaplus.gd";

    public CardHistorySaver() { }

    #region Instance
    public static CardHistorySaver Instance
    {
        get
        {
            // Init runs only here, so PLATFORMPATH is set for instances reached through Instance;
            // one built with the public constructor keeps an empty PLATFORMPATH.
            if (mInstance == null)
            {
                mInstance = new CardHistorySaver();
                mInstance.Init();
            }
            return mInstance;
        }
    }
    #endregion

    void Init()
    {
        dataBase = new GameDataBase();
        PLATFORMPATH = Application.persistentDataPath;
    }

    #region Funtion
    public void ChangeData(Stack<Operation> op, List<CardModel>[][] card)
    {
        if(dataBase==null)
            dataBase = new GameDataBase();
        // Only the stack and cards are replaced; gameData keeps whatever dataBase already held and
        // is written again unchanged.
        dataBase.UpdateData(op,card);
        curData = dataBase;
        Save();
    }

    public void ChangeGamaData(BasicGameData data)
    {
        if (dataBase == null)
            dataBase = new GameDataBase();
        dataBase.UpdateData(data);
        curData = dataBase;
        Save();
    }

    public void Clear()
    {
        // After this, the next Change call starts from a new GameDataBase: ChangeData then saves
        // gameData as null, and ChangeGamaData saves an empty stack and null cards.
        dataBase = null;
        DeleteData();
    }


    public GameDataBase GetData()
    {
        dataBase = Load();
        if (dataBase != null)
            return dataBase;
        return null;
    }
    public Stack<Operation>  GetOperations()
    {
        dataBase = Load();
        if (dataBase != null)
            return dataBase.stack;
        return null;
    }
    public List<CardModel>[][] GetCards()
    {
        dataBase = Load();
        if (dataBase != null)
            return dataBase.cards;
        return null;
    }

    public BasicGameData GetGameData()
    {
        dataBase = Load();
        if (dataBase != null)
            return dataBase.gameData;
        return null;
    }

    #endregion
    #region  Save
    void Save()
    {
        path = PLATFORMPATH + FILEPATH + FILENAME;
        BinaryFormatter binFormatter = new BinaryFormatter();
        FileStream fileStream = File.Open(path, FileMode.OpenOrCreate);
        binFormatter.Serialize(fileStream, curData);
        fileStream.Close();
    }

    GameDataBase Load()
    {
        path = PLATFORMPATH + FILEPATH + FILENAME;
        // Load creates the save folder when it is missing.
        if (!Directory.Exists(PLATFORMPATH + FILEPATH))
        {
            Directory.CreateDirectory(PLATFORMPATH + FILEPATH);
        }
        if (File.Exists(path))
        {
            BinaryFormatter binFormatter = new BinaryFormatter();
            using FileStream fileStream = File.Open(path, FileMode.Open);
            // Deserializing needs every type in the graph, including Operation payloads and
            // BasicGameData, to be marked serializable.
            curData = (GameDataBase)binFormatter.Deserialize(fileStream);
            Debug.Log("data:" + curData);
            fileStream.Close();
            return curData;
        }
        return null;
    }
    void DeleteData()
    {
        Debug.Log(">>>DELETE!");
        path = PLATFORMPATH + FILEPATH + FILENAME;
        if (File.Exists(path))
            File.Delete(path);
    }
    #endregion
}
