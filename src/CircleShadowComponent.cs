using UnityEngine;

public class CircleShadowComponent : MonoBehaviour
{
    public float fShadowCasterHeight;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Offset is diagonal down and right; at height 5 the shadow sits about 0.73 units right
        // and 0.73 down of the parent.
        Vector3 vOffsetDirection = new Vector3(.72727f, -.72727f, 0);
        transform.position = 
            transform.parent.transform.position +
            (vOffsetDirection * (fShadowCasterHeight / 5.0f));// 5 = height of debug shadow casting planes in Phase XVI
    }
}
