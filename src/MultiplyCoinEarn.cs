/*
 * Picks a weighted random coin multiplier, shows it on two Text fields, and applies it on click.
 * RandomMultiplier goes through the static instance set in Awake, so an instance must have awoken
 * first. Multiplier is static and stays 0 until the first pick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplyCoinEarn : MonoBehaviour
{
    public static MultiplyCoinEarn instance { get; private set; }
    public static int Multiplier { get;  private set; }

    [SerializeField]
    private Text TxtMultiplyLetter;
    [SerializeField]
    private Text TxtMultiplyNumber;
    void Awake()
    {
        instance = this;
        // Weights 0.7, 0.2 and 0.1 sum to 1 and are read cumulatively in UpdateButton, so the list
        // order works together with the weights.
        Li_Multiplicateur.Add(
            new Multiplicateur() { MultiplyLetter = "双倍奖励", MultiplyNumber = 2, Luck = 0.7f }
        );
        Li_Multiplicateur.Add(
            new Multiplicateur() { MultiplyLetter = "三倍奖励", MultiplyNumber = 3, Luck = 0.2f }
        );
        Li_Multiplicateur.Add(
            new Multiplicateur() { MultiplyLetter = "五倍奖励", MultiplyNumber = 5, Luck = 0.1f }
        );
    }
    private List<Multiplicateur> Li_Multiplicateur= new List<Multiplicateur>();
    /// <summary>
    /// executé par le bouton reward
    /// </summary>
    public static void RandomMultiplier()
    {
        instance.UpdateButton();
        
    }


    void UpdateButton()
    {
        // Cumulative weight pick: with pick 0.85, sum reaches 0.7 (no match) then 0.9, so 3 is
        // chosen. If no entry matches, the previous Multiplier and texts stay.
        float pick = Random.value;
        float sum = 0;
        for(int i = 0; i < Li_Multiplicateur.Count; i++)
        {
            sum += Li_Multiplicateur[i].Luck;
            if (pick < sum)
            {
                Multiplier = Li_Multiplicateur[i].MultiplyNumber;
                TxtMultiplyLetter.text = Li_Multiplicateur[i].MultiplyLetter;
                TxtMultiplyNumber.text = "X" + Multiplier;

                break;
            }
        }
        
    }
    /// <summary>
    /// Accorde le multiplier
    /// </summary>
    public void OnClickMultiply()
    {
        // Applies whatever Multiplier currently holds, then triggers the collect action.
        GameManager.Instance.MultiplyCollectedCoins(Multiplier);
        UIManager.Instance.ClickCollect();
    }
}
