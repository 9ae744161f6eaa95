using UnityEngine;

// Ghost trail switch of a renderer (FightMember.SetGhostTrail).
public class AboutVFXGhostTrail : MonoBehaviour
{
    public bool openGhostTrail;
}
