/*
 * Caps the number of live decals by a count chosen from the "DecalAmount" player preference, and
 * destroys the oldest decal when a new one pushes the list over the cap.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecalManager : MonoBehaviour {

    private int mMaxDecals;
    List<GameObject> mActiveDecals = new List<GameObject>();

    void Start ()
    {
        // A missing or unknown setting falls back to 100, the same as "Maximum Performance".
        switch (PlayerPrefs.GetString("DecalAmount"))
        {
            case "Maximum Decals":
                mMaxDecals = int.MaxValue;
                break;
            case "Arbitrary Middle Ground":
                mMaxDecals = 1123;
                break;
            case "Maximum Performance":
                mMaxDecals = 100;
                break;
            default:
                mMaxDecals = 100;
                break;
        }
    }
	
    public void AddDecal(GameObject decal)
    {
        mActiveDecals.Add(decal);
        // The list keeps the order decals were added, so index 0 is the oldest; with a cap of 100,
        // the 101st add destroys the first.
        if(mActiveDecals.Count > mMaxDecals)
        {
            GameObject oldDecal = mActiveDecals[0];
            mActiveDecals.Remove(oldDecal);
            Destroy(oldDecal);
        }
    }

    public void RemoveDecal(GameObject decal)
    {
        // A decal removed here is no longer counted and is never destroyed by AddDecal.
        mActiveDecals.Remove(decal);
    }

}
