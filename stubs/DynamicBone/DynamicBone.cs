// Stand-in for the Dynamic Bone asset: a component the game only switches on and off.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}
