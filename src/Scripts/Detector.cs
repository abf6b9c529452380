/*
 * Ensures a manager object and a UI object exist: for each tag with no matching object, the
 * corresponding prefab is loaded from Resources and instantiated, so existing ones are not
 * duplicated.
 */
using UnityEngine;

public class Detector : MonoBehaviour
{
    void Awake()
    {
        if (GameObject.FindGameObjectWithTag("Manager") == null)
        {
            var managerPrefab = Resources.Load<GameObject>("Prefab/Manager/DDDManager");
            Instantiate(managerPrefab);
        }

        if (GameObject.FindGameObjectWithTag("UI") == null)
        {
            var uiPrefab = Resources.Load<GameObject>("Prefab/UI/DDDUI");
            Instantiate(uiPrefab);
        }
    }
}
