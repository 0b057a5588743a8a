/*
 * Toggles the scene's crosshair object through an instance looked up on first use.
 */
using UnityEngine;

public class bl_UCrosshair : MonoBehaviour
{
    public GameObject Crosshair;

    private static bl_UCrosshair _instance;

    public static bl_UCrosshair Instance
    {
        get
        {
            if (_instance == null)
            {
                // Searched again while none is cached; stays null without one.
                _instance = FindObjectOfType<bl_UCrosshair>();
            }
            return _instance;
        }
    }

    public void Show(bool show)
    {
        Crosshair.SetActive(show);
    }
}
