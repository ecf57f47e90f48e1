/*
 * A world-space slot that holds one skin instance and one weapon model, with an animator whose
 * Selected flag marks the slot picked in the skins menu.
 */
using UnityEngine;

public class SkinSlot : MonoBehaviour
{
    [SerializeField]
    private Animator anim;

    [SerializeField]
    public Transform skinCont;

    [SerializeField]
    public Transform weaponCont;

    public Eater skinDef;
    public Eater skinInstance;

    public void SetSelected(bool selected)
    {
        anim.SetBool("Selected", selected);
    }

    /// <summary>
    /// Destroys every existing weapon child first, so the old model is removed before the new one
    /// is added; a def with no prefab leaves the container empty.
    /// </summary>
    public void SetWeapon(WeaponDef w)
    {
        foreach (Transform child in weaponCont)
        {
            Destroy(child.gameObject);
        }

        if (w.objectPrefab != null)
        {
            var weapon = Instantiate(w.objectPrefab, weaponCont);
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
            weapon.gameObject.SetActive(true);
        }
    }
}
