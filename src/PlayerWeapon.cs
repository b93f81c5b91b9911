/*
 * Serializable weapon data: fixed stats plus the runtime ammo, fire deadline, reload deadline and
 * fire mode that PlayerShoot reads and changes.
 */
using UnityEngine;

[System.Serializable]
public class PlayerWeapon
{
	public string Name = "AK";
	public int Degat = 5;
	public float Range = 100f;
    public float fireRate = 0.25f;
    public int TailleChargeur = 30;
    public int NbBalleRestante = 30;
    public float VitesseRechargement = 3f;
    /// <summary>
    /// Not serialized because they are internal; both hold Time.time deadlines set by PlayerShoot.
    /// </summary>
    internal float nextFire;
    internal float TimeRecharge;

    public bool IsWeaponAuto;
    /// <summary>
    /// 1 is automatic and 2 is manual, as PlayerShoot and its OnGUI read it; the constructor picks
    /// 1 for automatic weapons and 2 otherwise.
    /// </summary>
    public int ModeSelectedd = 1;
    public ShootMode ModeTirManuel;
    public ShootMode ModeTirAuto;
    /// <summary>
    /// PlayerShoot compares ModeTirAuto with Auto and ModeTirManuel with Manuel before choosing how
    /// the attack key is read.
    /// </summary>
    public enum ShootMode
    {
        Manuel = 0,
        Auto = 1,
    }

    public PlayerWeapon(string name, int degat, float range, float FireRate, int tailleChargeur, int nbBalleRestante, float vitesseRechargement, bool isWeaponAuto)
    {
        Name = name;
        Degat = degat;
        Range = range;
        fireRate = FireRate;
        TailleChargeur = tailleChargeur;
        NbBalleRestante = nbBalleRestante;
        VitesseRechargement = vitesseRechargement;
        IsWeaponAuto = isWeaponAuto;

        if (IsWeaponAuto)
        {
            ModeSelectedd = 1;
        }
        else
        {
            ModeSelectedd = 2;
        }
    }
}
