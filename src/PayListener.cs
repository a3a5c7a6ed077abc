/*
 * An abstract MonoBehaviour base whose subclasses receive a payment result as a code, a product id
 * and an order id.
 */
using UnityEngine;

public abstract class PayListener : MonoBehaviour
{
    public abstract void PayResult(int code, string productId, string orderId);
}
