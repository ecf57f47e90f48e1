/*
 * Keeps a group's live eatables and finds connected runs of them along a rail. AddObject registers
 * an eatable and subscribes to its OnCatched and OnDestroy events, so a caught or destroyed
 * eatable leaves content on its own. Subclasses can override both hooks. GetSubGroupOf starts from
 * one eatable and recursively collects others whose rail index differs by at most one, wrapping
 * around when elemMax is positive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EatableGroup : MonoBehaviour
{
	[System.NonSerialized, HideInInspector] public List<Eatable> content = new List<Eatable>();

    [SerializeField] public int elemMax = -1;

	protected virtual void AddObject(Eatable eatable)
	{
		content.Add(eatable);
		eatable.OnCatched.AddListener(() => Remove(eatable));
		eatable.OnDestroy.AddListener(() => Remove(eatable));
		eatable.group = this;
	}

	protected virtual void Remove(Eatable eatable)
	{
		content.Remove(eatable);
	}

	public List<Eatable> GetSubGroupOf(Eatable elem)
    {
		// Working on a copy lets the search shrink its candidate list without changing content.
		List<Eatable> allElements = new List<Eatable>(content);
        List<Eatable> ret = new List<Eatable>();
        ret.Add(elem);
        allElements.Remove(elem);

        if (elem.railElem == null)
            return ret;

        AddAdjacentsOf(elem, ret, allElements);
		return ret;
    }

    void AddAdjacentsOf(Eatable elem, List<Eatable> result, List<Eatable> all)
    {
        var adjacents = new List<Eatable>();

        for (int i = 0; i < all.Count; i++)
        {
            var other = all[i];
            if (other.railElem != null && other != elem)
            {
                int indexDiff = Mathf.Abs(other.railElem.railIndex - elem.railElem.railIndex);

                // With elemMax set the rail wraps: for elemMax 8, indices 0 and 7 are neighbours.
                if (elemMax > 0)
                    indexDiff = Mathf.Min(indexDiff, elemMax - indexDiff);

                if (indexDiff <= 1)
                {
                    adjacents.Add(other);
                    result.Add(other);
                }
            }
		}

        // Found neighbours are removed before recursing, so a deeper call does not walk back to
        // them or to their siblings.
        all = all.Except(adjacents).ToList();

        foreach(var adj in adjacents)
        {
            AddAdjacentsOf(adj, result, all);
        }
    }

}
