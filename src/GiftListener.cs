/*
 * Base for components that receive redeem results with a prop number, type and message.
 */
using UnityEngine;

public abstract class GiftListener : MonoBehaviour
{
    public abstract void onRedeemResult(int propNumber, string propType, string msg);
}
