/*
 * Thin wrappers over Unity's platform check and SceneManager loading, by build index or by scene
 * name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class bl_UtilityHelper
{
    public static bool isMobile => Application.isMobilePlatform;

    public static void LoadLevel(int scene)
    {
        SceneManager.LoadScene(scene);
    }

    public static void LoadLevel(string scene)
    {
        SceneManager.LoadScene(scene);
    }
}
