/*
 * A plain component that stores a set of public float attribute values and has no logic.
 */
using UnityEngine;

public class AttributeModifiers : MonoBehaviour
{
	public float Patk;
	public float Def;
	public float Stun;
	public float Aspd;
	public float Crit;
	public float Cd;
	public float Matk;
	public float Mp;
	public float MpRegen;
    public float Hp;
    public float HpRegen;
    public float Ele;
}
