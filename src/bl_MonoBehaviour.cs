using UnityEngine;

/// <summary>
/// This replace default MonoBehavior from Unity
/// to work with bl_UpdateManager and improve
/// performance if you use any default functions.
/// </summary>
public class bl_MonoBehaviour : bl_PhotonHelper
{
    /// <summary>
    /// Guards against registering twice: Awake and OnEnable both run when the object first becomes
    /// active, and both try to add it.
    /// </summary>
    private bool isRegister = false;

    protected virtual void Awake()
    {
        if(isRegister == false)
        {
            bl_UpdateManager.AddItem(this); //add slot in update manager.
            isRegister = true;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Unregistering here means a disabled object gets no OnUpdate calls, and OnDestroy then
        // finds nothing left to remove.
        if (isRegister == true)
        {
            bl_UpdateManager.RemoveSpecificItem(this); //Remove slot when disable the object
            isRegister = false;
        }
    }

    protected virtual void OnDestroy()
    {
        if (isRegister == true)
        {
            bl_UpdateManager.RemoveSpecificItem(this); //Remove slot when destroy the object
            isRegister = false;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (isRegister == false)
        {
            bl_UpdateManager.AddItem(this); //Add slot when enable the object
            isRegister = true;
        }
    }

    /// <summary>
    /// Override these instead of Unity's Update, FixedUpdate and LateUpdate; the base versions do
    /// nothing.
    /// </summary>
    public virtual void OnUpdate()
    {
    }

    public virtual void OnFixedUpdate()
    {
    }

    public virtual void OnLateUpdate()
    {
    }

}
