/*
 * Holds skill and passive numbers that are set in the Unity inspector: four Skill tiers, four
 * Passive entries and an experience table; the class computes nothing itself.
 */
using UnityEngine;

public class SkillDatabase : MonoBehaviour
{
    /// <summary>
    /// Damage modifier, cooldown and custom attribute each come as a base, delta and final value,
    /// alongside a mana cost.
    /// </summary>
    [System.Serializable]
    public struct Skill
    {
        public string name;
        public float baseDamageModifier;
        public float deltaDamagModifier;
        public float finalDamageModifier;
        public float baseCooldown;
        public float deltaCooldown;
        public float finalCooldown;
        public float baseCustomAttribute;
        public float deltaCustomAttribute;
        public float finalCustomAttribute;
        public float mpUsage;
    }

    [System.Serializable]
    public struct Passive
    {
        public string name;
        public float baseAttributeA;
        public float deltaAttributeA;
        public float finalAttributeA;
        public float baseAttributeB;
        public float deltaAttributeB;
        public float finalAttributeB;
    }

    public Skill tier1;
    public Skill tier2;
    public Skill tier3;
    public Skill tier4;
    public int[] nextExp;
    public Passive p1;
    public Passive p2;
    public Passive p3;
    public Passive p4;
}
