/*
 * Caches the first child in Awake, then at Start places it 10 units along local forward and resets
 * this object to the origin, turned 200 degrees about Y.
 */
using UnityEngine;

public class ReplaySatellite : MonoBehaviour
{
    private GameObject _child;
    // Use this for initialization
    void Awake()
    {
        _child = transform.GetChild(0).gameObject;
    }
    void Start()
    {
        InitSatellite();
    }

    public void InitSatellite()
    {
        _child.transform.localPosition = Vector3.forward * 10;
        this.transform.localRotation = Quaternion.Euler(0, 200, 0);
        this.transform.localPosition = Vector3.zero;
    }
    
}
