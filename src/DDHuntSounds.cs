/*
 * Plays named sounds by enabling child objects. On Start each child is indexed by its name, and
 * PlaySound switches the matching child on, then turns it off again one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDHuntSounds : MonoBehaviour
{
    private Dictionary<string, GameObject> mSoundObjects = new Dictionary<string, GameObject>();

    public void Start()
    {
        for(int i = 0, count = transform.GetChildCount(); i < count; i++)
        {
            var child = transform.GetChild(i);
            // Dictionary.Add throws if two children share a name.
            mSoundObjects.Add(child.name, child.gameObject);
        }
    }

    public void PlaySound(string name)
    {
        if(mSoundObjects.ContainsKey(name))
        {
            mSoundObjects[name].active = true;
            StartCoroutine(StopSound(name));
        }
    }

    private IEnumerator StopSound(string name)
    {
        yield return new WaitForSeconds(1f);
        if(mSoundObjects.ContainsKey(name))
        {
            mSoundObjects[name].active = false;
        }
    }
}
