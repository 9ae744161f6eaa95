using UnityEngine;

// Animation event receiver on a member; FightMember only holds it.
public class AnimationCallBack : MonoBehaviour
{
}
