/*
 * Base for rails, which are eatable groups that move their content along a path. Subclasses supply
 * a reference speed, and Setup multiplies it by speedMult into speed, which subclasses use every
 * step. speed stays zero until Setup runs. AddObject tags the eatable with a RailElem holding its
 * index, adding that component only once.
 */
using UnityEngine;
public abstract class Rail: EatableGroup
{
    [SerializeField] public EatableType type;
    [SerializeField] public float refDuration;
    [SerializeField] public CircularRailDef spawnDef;
    [SerializeField] public int ambianceIndex = 0;

    protected abstract float GetRefSpeed();
    protected float speed;

    //----------------------------------------------------------------------------------------------------------------
    public void AddObject(Eatable eatable, int index)
    {
        if(null == eatable.railElem)
        {
            eatable.railElem = eatable.gameObject.AddComponent<RailElem>();
        }
        eatable.railElem.railIndex = index;
        AddObject(eatable);
    }

    //----------------------------------------------------------------------------------------------------------------
    public void Setup(float speedMult)
    {
        speed = GetRefSpeed() * speedMult;
    }

    //----------------------------------------------------------------------------------------------------------------
    public virtual void Apply() {}
}
