using UnityEngine;

// Visibility event receiver on a member; FightMember only holds it.
public class VisbleEvent : MonoBehaviour
{
}
