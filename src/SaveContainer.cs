/*
 * Holds the saved progress, settings, A/B value, daily reward, missions and shop choices as public
 * fields with defaults, and reads or writes them as JSON. IncludeFields is needed because
 * everything is a field; without it the serializer would skip them all.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

[System.Serializable]
public class SaveContainer
{
    public int i_levels = 0;
    public int i_Coins;
    public int i_LongJump;
    public bool b_vibrationsOn = true;
    public bool b_soundsOn = true;
    public bool b_gdpr_accepted;
    public bool b_isFirstLaunch = true;
    public bool b_noads;
    public string s_date_double_coin;

    /// <summary>
    /// Nested groups start non-null, so a new save can be used at once.
    /// </summary>
    public CL_AbTesting ab_testing_class = new CL_AbTesting();
    public CL_DailyRewardProgression dailyRewardProgression = new CL_DailyRewardProgression();
    public CL_MissionsProgression missionsProgression = new CL_MissionsProgression();
    public CL_Shop shop = new CL_Shop();

    [System.Serializable]
    public class CL_AbTesting
    {
        // Drawn once for a new save and kept, so the player stays in the same A/B group.
        public float f_ab_testing_value = System.Random.Shared.NextSingle();
    }

    [System.Serializable]
    public class CL_DailyRewardProgression
    {
        // -1 means no daily reward taken yet.
        public int i_DayOfLastDailyReward = -1;
        // SC_DailyReward moves the step on before it pays that step's reward, so the first reward is step 0.
        public int i_current_reward_step = -1;
        public int i_current_reward_week;
    }

    [System.Serializable]
    public class CL_MissionsProgression
    {
        public int i_DayOfLastMissionStart;
        /// <summary>
        /// Always three mission slots; ClearMissions swaps in three fresh ones.
        /// </summary>
        public CL_Mission[] missionsArray = NewMissions();

        public void ClearMissions()
        {
            missionsArray = NewMissions();
        }

        static CL_Mission[] NewMissions()
        {
            return new CL_Mission[] { new CL_Mission(), new CL_Mission(), new CL_Mission() };
        }
    }

    [System.Serializable]
    public class CL_Mission
    {
        public int i_missionID;
        public int i_lastSavedProgression;
        public bool b_missionCompleted;
    }

    [System.Serializable]
    public class CL_Shop
    {
        /// <summary>
        /// These defaults equal the first entries of WorldScene's normalClothes, headAccessories,
        /// ropeSkins and dances arrays.
        /// </summary>
        public string s_normal_clothes = "Liam_Tshirt";
        public string s_head_accessory = "Liam_Hair";
        public string s_special_clothes;
        public string s_rope_accessories = "noir_defaut";
        public string s_dances = "Hip Hop Dancing (1)";
        public bool b_is_wearing_special_clothes;

        public List<string> li_normal_clothes = new List<string>();
        public List<string> li_head_accessory = new List<string>();
        public List<string> li_special_clothes = new List<string>();
        public List<string> li_rope_accessories = new List<string>();
        public List<string> li_dances = new List<string>();
    }

    static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static SaveContainer Load(string path)
    {
        // Fields missing from the file keep their initializer values, since the object is
        // constructed first and only fields present in the file are overwritten.
        return JsonSerializer.Deserialize<SaveContainer>(File.ReadAllText(path), options);
    }

    public void Save(string path)
    {
        File.WriteAllText(path, JsonSerializer.Serialize(this, options));
    }
}
