/*
 * Saves a PNG of the main camera's view, without the UI canvas, when F12 is pressed. Start creates
 * a Gallery folder under the persistent data path if it is missing. The coroutine hides the
 * canvas and waits for the end of the frame. It then renders the camera into an offscreen texture
 * of the configured size, reads it back, writes a time-stamped file and re-enables the canvas.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;

public class ScreenshotHandler : MonoBehaviour
{
    public Canvas uiCanvas;
    public int screenshotWidth = 1920;
    public int screenshotHeight = 1080;

    /// <summary>
    /// Stays set for the whole coroutine, so F12 presses during a capture do not start another one.
    /// </summary>
    private bool isTakingScreenshot = false;
    private string galleryPath;

    void Start()
    {
        galleryPath = Path.Combine(Application.persistentDataPath, "Gallery"); 
        if (!Directory.Exists(galleryPath))
        {
            Directory.CreateDirectory(galleryPath);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12) && !isTakingScreenshot)
        {
            StartCoroutine(TakeScreenshot());
        }
    }

    private IEnumerator TakeScreenshot()
    {
        isTakingScreenshot = true;

        uiCanvas.enabled = false;
        yield return new WaitForEndOfFrame();

        var cam = Camera.main;
        var renderTexture = new RenderTexture(screenshotWidth, screenshotHeight, 24);
        cam.targetTexture = renderTexture;

        Texture2D screenshot = new Texture2D(screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
        cam.Render();
        RenderTexture.active = renderTexture;
        screenshot.ReadPixels(new Rect(0, 0, screenshotWidth, screenshotHeight), 0, 0);

        cam.targetTexture = null;
        RenderTexture.active = null;

        Destroy(renderTexture);
        byte[] bytes = screenshot.EncodeToPNG();
        Destroy(screenshot);
        // Names have one-second resolution, so two captures within the same second write to the
        // same file.
        string filename = "screenshot_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
        string fullPath = Path.Combine(galleryPath, filename);
        try
        {
            File.WriteAllBytes(fullPath, bytes);
            Debug.Log("Screenshot taken: " + fullPath);
        }
        finally
        {
            uiCanvas.enabled = true;
            isTakingScreenshot = false;
        }
    }
}
