using UnityEngine;

public class Billboard : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
        // Aligns the object with the main camera's rotation, so it faces the same way as the
        // camera rather than toward its position.
        transform.LookAt(transform.position + Camera.main.transform.rotation * -Vector3.back, Camera.main.transform.rotation * Vector3.up);
    }
}
