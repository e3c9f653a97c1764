/*
 * Each frame, turns this object to match the main camera's world rotation as its local rotation,
 * optionally keeping its own X or Z angle.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public bool IsNotX;
    public bool IsNotZ;

    private void Update()
    {
        Transform tr = transform;
        Vector3 v = tr.localRotation.eulerAngles;
        // Needs a camera tagged MainCamera, or this line throws every frame.
        Vector3 camera = Camera.main.transform.rotation.eulerAngles;

        if (IsNotX)
        {
            camera.x = v.x;
        }

        if (IsNotZ)
        {
            camera.z = v.z;
        }

        tr.localRotation = Quaternion.Euler(camera);
    }
}
