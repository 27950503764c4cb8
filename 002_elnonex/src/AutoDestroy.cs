/*
 * Fades the object's first material to transparent over m_destroyTime seconds, then destroys the
 * whole GameObject.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour 
{
    private Material m_material;
    private float    m_destroyTime = 0.5f;

    private void Start()
    {
        m_material = GetComponent<MeshRenderer>().materials[ 0 ];
        Invoke( "Destroy", m_destroyTime );
    }

    void Update()
    {
        // Alpha falls linearly: with 0.5 s it drops by 2 per second, so it reaches zero about when
        // the Invoke fires.
        m_material.color -= new Color( 0f, 0f, 0f, ( 1.0f / m_destroyTime ) * Time.deltaTime );
    }

    void Destroy()
    {
        Object.Destroy( this.gameObject );
    }
}
