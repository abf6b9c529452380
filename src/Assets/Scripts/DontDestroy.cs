/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    public DontDestroy()
    {

    }
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
