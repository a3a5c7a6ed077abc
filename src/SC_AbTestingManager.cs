/*
 * Assigns this player to an A/B test group and tints two materials for it. Awake loads the bundled
 * CSV text; a coroutine can replace it with a downloaded copy. SetUpAbTesting needs Awake to have
 * run and the save data loaded. It parses name,rate lines and picks the group whose running rate
 * total first exceeds the saved random value. It stores the group name and sets the colors of mats
 * 0 and 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Networking;

public class SC_AbTestingManager : MonoBehaviour
{
    static SC_AbTestingManager _instance;
    [SerializeField]
    TextAsset textAsset_Ab_testing;


    string s_ab_test;
    bool b_ab_downloaded = false;

    char rowSeparator = '\n';
    char columnSeparator = ',';

    public static string s_testing_value;

    public List<Cl_AbClass> Li_ab_classes;


    [Serializable]
    public class Cl_AbClass
    {
        public string s_name;
        public float f_rate;
  
        public Cl_AbClass(string _name,float _rate)
        {
            s_name = _name;
            f_rate = _rate;
        }
    }

    public Material[] mats;

    private void Awake()
    {
        _instance = this;
        s_ab_test = _instance.textAsset_Ab_testing.text;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

  
    /// <summary>
    /// On a network or HTTP error the bundled text stays. On success the downloaded text replaces
    /// it and b_ab_downloaded is set, which SetUpAbTesting only logs. The text affects only a later
    /// SetUpAbTesting call.
    /// </summary>
    IEnumerator GetRemoteAbTestCoroutine()
    {
        using UnityWebRequest www = UnityWebRequest.Get("http://203.0.113.10/cableswing/abtest/abtesting.csv");
        yield return www.SendWebRequest();

        // The address is split on '/' only to log its last segment as a label.
        string[] pages = "http://203.0.113.10/cableswing/abtest/abtesting.csv".Split('/');
        int page = pages.Length - 1;

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(pages[page] + ": Error: " + www.error);
        }
        else
        {
            Debug.Log(pages[page] + ":\nReceived: " + www.downloadHandler.text);
            s_ab_test = www.downloadHandler.text;
            b_ab_downloaded = true;
        }
    }

  

    private void UnpackData(string _s)
    {

        string[] rows = _s.Split(rowSeparator);
        Li_ab_classes = new List<Cl_AbClass>();
       
            for(int i=0;i< rows.Length;i++)
            {

            string[] row = rows[i].Split(columnSeparator);
            // Lines with fewer than two fields, such as a trailing empty line, are skipped and
            // extra fields are ignored. A rate that fails to parse throws, and SetUpAbTesting
            // catches it.
            if (row.Length < 2)
                continue;

            Cl_AbClass mAbClass = new Cl_AbClass(row[0], float.Parse(row[1],System.Globalization.CultureInfo.InvariantCulture));
            
            Li_ab_classes.Add(mAbClass);
           

        }
        
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Rates add up: with rows a,0.3 and b,0.5, a value of 0.2 gives a and 0.6 gives b. 0.9 is past
    /// the 0.8 total, so it gives "normal".
    /// </summary>
    string GetCurrentTesting(float _current_random)
    {
        float current_sum = 0;
        for (int i=0;i< Li_ab_classes.Count;i++)
        {
            current_sum = current_sum + Li_ab_classes[i].f_rate;
            if(_current_random < current_sum)
            {
                return Li_ab_classes[i].s_name;
            }
        }
        return "normal";
    }

    public static void SetUpAbTesting()
    {
        try
        {
            _instance.UnpackData(_instance.s_ab_test);

            Debug.Log(_instance.b_ab_downloaded);

            Debug.Log(SC_SaveManager.saveContainer.ab_testing_class.f_ab_testing_value);
            s_testing_value = _instance.GetCurrentTesting(SC_SaveManager.saveContainer.ab_testing_class.f_ab_testing_value);
            Debug.Log(s_testing_value);


            // A group name outside these four leaves the materials unchanged; in each case mats[1]
            // gets alpha 1 out of 255.
            switch (s_testing_value)
            {
                 case "normal":
                    _instance.mats[1].color = new Color32(161, 255, 35, 1);
                    _instance.mats[0].color = new Color32(161, 255, 35, 255); 
                    break;
                 case "greyBumper":
                    _instance.mats[0].color = new Color32(103, 103, 103, 255);
                    _instance.mats[1].color = new Color32(103, 103, 103, 1);
                    break;
                 case "coinsLess":
                    _instance.mats[0].color = new Color32(161, 255, 35, 255);
                    _instance.mats[1].color = new Color32(161, 255, 35, 1);
                    break;
                case "greyCoinsLess":
                    _instance.mats[0].color = new Color32(103, 103, 103, 255);
                    _instance.mats[1].color = new Color32(103, 103, 103, 1);
                    break;

            }



        }
        catch(Exception e)
        {
            // Debug.Break pauses play mode in the editor, and the exception is not rethrown.
            Debug.Log(e.Message);
            Debug.Break();
        }
       
    }

    
}
