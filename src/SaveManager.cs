/*
 * Keeps the save record, the last checkpoint id, in memory and stores it in a file under
 * persistentDataPath as Base64-encoded JSON. Awake claims the static instance and loads the file.
 * SaveOnCheckpoint writes the file at once, and ResetSave deletes it and returns to defaults.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

[Serializable]
class SaveData
{
    public int checkpointID;
}

public class SaveManager : MonoBehaviour
{
    public static SaveManager instance { get; private set; }

    private string savePath;
    private SaveData data;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        savePath = Path.Combine(Application.persistentDataPath, "savecat.json");
        Load(); // Load when scene starts
    }

    public void Save()
    {
        string json = JsonUtility.ToJson(data);
        // The JSON is Base64-encoded from its UTF-8 bytes; Load undoes these steps in reverse
        // order.
        string encodedJson = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        File.WriteAllText(savePath, encodedJson);
        Debug.Log("Game Saved!");
    }

    public void Load()
    {
        if (File.Exists(savePath))
        {
            string encodedJson = File.ReadAllText(savePath);
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(encodedJson));
            data = JsonUtility.FromJson<SaveData>(json);
        }
        else
        {
            // Without a file the checkpoint id starts at 0.
            data = new SaveData(); // Default values
        }
    }

    public void ResetSave()
    {
        // Deletes the save file
        File.Delete(savePath);

        // Resets the save variable
        data = new SaveData();
    }   


    public void SaveOnCheckpoint(int id)
    {
        // Set values
        data.checkpointID = id;

        Save();
    }

    public int GetCheckpoint()
    {
        return data.checkpointID;
    }
}
