using FairyGUI;
using UnityEngine;

// Renders the ball with its own camera into a texture of the graph's size, shown in the graph, in front of
// the given images' textures.
public class RenderBowlingImage
{
    private readonly GameObject _root;
    private readonly RenderTexture _renderTexture;

    public RenderBowlingImage(GGraph holder)
    {
        RenderTexture renderTexture = _renderTexture = new RenderTexture((int)holder.width, (int)holder.height, 24);
        // The stage sits far below the table so that rays and sweeps on the table never meet it.
        _root = new GameObject("RenderBowlingImage");
        _root.transform.position = new Vector3(0, -1000, 0);
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        camera.transform.SetParent(_root.transform, false);
        camera.targetTexture = renderTexture;
        GameObject ball = new GameObject("Ball");
        ball.AddComponent<MeshRenderer>();
        ball.transform.SetParent(_root.transform, false);
        ball.transform.localPosition = new Vector3(0, 0, 2);
        holder.texture = new NTexture(renderTexture);
    }

    // Each image that is a loader with a texture becomes a backdrop behind the ball, the second in front of the first.
    public void SetBackground(GObject image1, GObject image2)
    {
        float depth = 10;
        foreach (GObject image in new[] { image1, image2 })
        {
            NTexture texture = image?.asLoader?.texture;
            if (texture == null)
            {
                continue;
            }
            GameObject quad = new GameObject("Background_" + image.name);
            quad.transform.SetParent(_root.transform, false);
            quad.transform.localPosition = new Vector3(0, 0, depth--);
            quad.AddComponent<MeshRenderer>().material.mainTexture = texture.nativeTexture;
        }
    }

    // Destroys the stage (camera, ball and backdrops) and its render texture.
    public void Release()
    {
        Object.Destroy(_root);
        Object.Destroy(_renderTexture);
    }
}
