/*
 * Turns logging on or off from DialogGoldFingerController.allowGoldFinger in Awake, then starts
 * loading GameScene asynchronously in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenController : MonoBehaviour
{
    private void Awake()
    {
        Debug.logger.logEnabled = DialogGoldFingerController.allowGoldFinger;
    }

    // Use this for initialization
    void Start()
    {
        SceneManager.LoadSceneAsync("GameScene");
    }
}
