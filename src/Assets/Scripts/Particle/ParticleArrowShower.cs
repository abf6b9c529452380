/*
 * Scatters count copies of origin around this object, one at a time, each at a random local
 * position within plus or minus rangeVector on every axis. Each wait lasts at least a frame, so
 * 200 copies take at least 200 frames, about 3.3 seconds at 60 fps.
 */
using UnityEngine;
using System.Collections;

public class ParticleArrowShower : MonoBehaviour
{
    public GameObject origin;
    public Vector3 rangeVector;
    public int count = 200;

	void Start ()
    {
        if( origin != null )
        {
            StartCoroutine( SpawnArrowShower() );
        }
	}
	
    IEnumerator SpawnArrowShower()
    {
        int i = 0;
        while (i < count)
        {
            GameObject arrowObject = Instantiate(origin);
            // The copy is off while it is reparented and placed, so any enable-time logic on it
            // runs again once it is at its final position.
            arrowObject.SetActive(false);

            arrowObject.transform.SetParent(transform);
            arrowObject.transform.localPosition = new Vector3(Random.Range(-rangeVector.x, rangeVector.x),
                Random.Range(-rangeVector.y, rangeVector.y), Random.Range(-rangeVector.z, rangeVector.z));

            arrowObject.SetActive(true);
            yield return new WaitForSeconds(0.01f);
            i++;
        }
    }
}
