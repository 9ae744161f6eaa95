// Stand-in for UnityEngine (not the engine): Camera with a perspective projection over the screen (or its target texture); draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        // Pixel size of the target: the render texture when set, else the screen.
        float W => targetTexture ? targetTexture.width : Screen.width;
        float H => targetTexture ? targetTexture.height : Screen.height;
        public float aspect => W / H;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        float TanHalf => System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        // Screen position to camera-space direction with depth 1 (x right, y up, z forward).
        Vector3 Dir(Vector3 s) => new Vector3((s.x / W * 2 - 1) * TanHalf * aspect, (s.y / H * 2 - 1) * TanHalf, 1);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * aspect) + 1) / 2 * W, (l.y / (l.z * TanHalf) + 1) / 2 * H, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * (Dir(position) * position.z);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 d = transform.rotation * Dir(pos);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
    }
}
