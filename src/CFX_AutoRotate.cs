/*
 * Spins the transform every frame by rotation degrees per second, about either its own axes or
 * world axes as space selects.
 */
using UnityEngine;


public class CFX_AutoRotate : MonoBehaviour
{
    public Vector3 rotation;

    void Update()
    {
        this.transform.Rotate(rotation * Time.deltaTime, space);
    }

    public Space space = Space.Self;
}
