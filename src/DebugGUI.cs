using UnityEngine;

/// <summary>
/// Measures frames per second and shows them while on.
/// </summary>
public class DebugGUI : MonoBehaviour
{
    private bool showFps;
    private int frames;
    private float time;
    private float fps;

    public void ShowFps()
    {
        showFps = true;
    }

    public void HideFps()
    {
        showFps = false;
    }

    private void Update()
    {
        frames++;
        time += Time.deltaTime;
        // Averaged over half a second.
        if (time >= 0.5f)
        {
            fps = frames / time;
            frames = 0;
            time = 0;
        }
    }

    private void OnGUI()
    {
        if (showFps)
        {
            GUI.Label(new Rect(10, 10, 200, 30), "FPS: " + fps.ToString("F1"));
        }
    }
}
