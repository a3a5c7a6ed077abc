/*
 * Abstract base for components that are notified when SDK initialization and login succeed or
 * fail.
 */
using UnityEngine;

public abstract class LoginListener : MonoBehaviour
{
    public abstract void InitSDKSuccessful();
    public abstract void InitSDKFail();
    public abstract void LoginSuccess();
    public abstract void LoginFail();
}
