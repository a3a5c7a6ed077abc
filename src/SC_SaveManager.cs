/*
 * At Awake, loads the static SaveContainer from Save.s under the persistent data path, or creates
 * a new one if the file is absent. The object persists across scene loads. Save writes the
 * container back to that path, so it needs Awake to have run.
 */
using System.IO;
using UnityEngine;

public class SC_SaveManager : MonoBehaviour
{
    static string s_Filename = "Save.s";

    public static SaveContainer saveContainer;

    void Awake()
    {

        DontDestroyOnLoad(this);
        if (File.Exists(Path.Combine(new string[] { Application.persistentDataPath, s_Filename })))
        {
            saveContainer = SaveContainer.Load(Path.Combine(new string[] { Application.persistentDataPath, s_Filename }));
        }
        else
        {
            NewContainer();
        }
    }

    void NewContainer()
    {
        saveContainer = new SaveContainer();
    }

    public static void Save()
    {
        saveContainer.Save(Path.Combine(new string[] { Application.persistentDataPath, s_Filename }));
    }
}
