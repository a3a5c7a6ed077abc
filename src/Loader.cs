/*
 * Bootstrap that persists across scene loads and, once, sets up A/B testing, caps the frame rate
 * at 60 and builds the game from scenes 1 to 4.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{

    void Awake()
    {
        // Passing the component still keeps its whole GameObject alive, so the single-mode load of
        // scene 1 does not destroy it.
        DontDestroyOnLoad(this);
    }
    // Use this for initialization
    void Start()
    {
        LoadGameScene();
    }


    private static int _i_cross_promo_rate = 3;
    private static int i_cross_promo_count = 3;

    private static bool b_squareFetched = false;



    #region LOAD_GAME

    bool b_gameLoaded = false;
    void LoadGameScene()
    {
        // The flag makes repeated calls on this instance do nothing.
        if (!b_gameLoaded)
        {
            b_gameLoaded = true;

            if (SC_SaveManager.saveContainer.b_gdpr_accepted)
            {

            }

            SC_AbTestingManager.SetUpAbTesting();

            Application.targetFrameRate = 60;

            // Scene 1 replaces all loaded scenes; scenes 2, 3 and 4 are then added alongside it,
            // all by build index.
            SceneManager.LoadScene(1);

            SceneManager.LoadScene(2, LoadSceneMode.Additive);
            SceneManager.LoadScene(3, LoadSceneMode.Additive);
            SceneManager.LoadScene(4, LoadSceneMode.Additive);
        }
    }


    #endregion

    #region CROSS_PROMO

    public static void ShowCrossPromoSquare(Vector2 _position)
    {
    }

    private static void MyOnCommandCenterUpdateFunction()
    {

    }

    #endregion CROSS_PROMO

}
