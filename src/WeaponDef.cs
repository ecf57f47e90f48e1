/*
 * Tongue skin asset holding normal and fire color gradients, a material, an object prefab, a price
 * and a thumbnail. GetPurchaseCost returns purchaseCost unchanged. The TEST menu item sets this
 * asset as Tongue's static forced visual.
 */
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;

[CreateAssetMenu(fileName = "TongueVisualDef", menuName = "Glouton/New TongueVisualDef")]
public class WeaponDef : ScriptableObject
{
	public Gradient colorGradiant;
	public Gradient fireColorGradiant;
    public float fireColorSpeed;
	public Color dieColor;

	[Space]
	public Material refMat;
	public TongueObject objectPrefab;
    public float tongueObjectFireScale = 1;

    [Space]
    public long purchaseCost;

    [Space]
    public Sprite thumbnail;

    [Space]
    public bool debugOnly;

    public long GetPurchaseCost() { return purchaseCost; }

    [ContextMenu("TEST")]
    void TEST() {
        Tongue.forceVisualDef = this;
    }
}
