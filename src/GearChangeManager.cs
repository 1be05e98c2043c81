using System;
using UnityEngine;

/// <summary>
/// Registry of each hero's costumes (found by costume id) and weapon models (found by the
/// equipment id of the weapon); GearChanger reads it to dress the hero.
/// </summary>
public class GearChangeManager : MonoBehaviour {

	public static GearChangeManager instance;

	public CostumeData[] alasterCostume;
	public CostumeData[] ednaCostume;
	public CostumeData[] louisaCostume;
	public CostumeData[] soulCostume;

	public WeaponData[] alasterWeapon;
	public WeaponData[] ednaWeapon;
	public WeaponData[] louisaWeapon;
	// Louisa's weapon is a mesh on the hero, so her aura prefabs are listed apart.
	public WeaponData[] louisaAura;
	public WeaponData[] soulWeapon;

	void Awake()
	{
		instance = this;
	}

	public CostumeData GetCostumeAlaster(int id)
	{
		return Array.Find(alasterCostume, x => x.id == id);
	}

	public CostumeData GetCostumeEdna(int id)
	{
		return Array.Find(ednaCostume, x => x.id == id);
	}

	public CostumeData GetCostumeLouisa(int id)
	{
		return Array.Find(louisaCostume, x => x.id == id);
	}

	public CostumeData GetCostumeSoul(int id)
	{
		return Array.Find(soulCostume, x => x.id == id);
	}

	public WeaponData GetAlasterWeapon(string id)
	{
		return Array.Find(alasterWeapon, x => x.id == id);
	}

	public WeaponData GetEdnaWeapon(string id)
	{
		return Array.Find(ednaWeapon, x => x.id == id);
	}

	public WeaponData GetLouisaWeapon(string id)
	{
		return Array.Find(louisaWeapon, x => x.id == id);
	}

	public WeaponData GetLouisaAura(string id)
	{
		return Array.Find(louisaAura, x => x.id == id);
	}

	public WeaponData GetSoulWeapon(string id)
	{
		return Array.Find(soulWeapon, x => x.id == id);
	}
}
