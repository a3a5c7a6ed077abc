/*
 * Loads id;text rows from a text asset into a dictionary in Awake. GetText reads them through the
 * static instance, so it works only after Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class SC_LanguageManager : MonoBehaviour
{
    static SC_LanguageManager _instance;

    // Data/Texts.txt: one "id;text" row a line; lines starting with '#' are comments.
    [SerializeField]
    TextAsset textAsset_texts;

    Dictionary<int, string> dic_texts = new Dictionary<int, string>();

    void Awake()
    {
        _instance = this;

        foreach (string _row in textAsset_texts.text.Split('\n'))
        {
            string _line = _row.TrimEnd('\r');
            int _i_separator = _line.IndexOf(';');
            if (_line.StartsWith("#") || _i_separator < 0)
                continue;

            // Later duplicate ids replace earlier ones, and text after the first ';' is kept
            // whole. A non-numeric id makes int.Parse throw.
            dic_texts[int.Parse(_line.Substring(0, _i_separator))] = _line.Substring(_i_separator + 1);
        }
    }

    public static string GetText(int _id)
    {
        return _instance.dic_texts[_id];
    }
}
