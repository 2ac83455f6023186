/*
 * Moves this object with WASD at 5 units per scaled second, and keys 1 to 4 set Time.timeScale to
 * 0.5, 1, 3 or 0.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.W))
        {
            transform.position += Vector3.up * 5 * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.S))
        {
            transform.position -= Vector3.up * 5 * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.D))
        {
            transform.position += Vector3.right * 5 * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.A))
        {
            transform.position -= Vector3.right * 5 * Time.deltaTime;
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Time.timeScale = 0.5f;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Time.timeScale = 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Time.timeScale = 3;
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            // A scale of zero also stops the WASD movement here, since it is multiplied by
            // Time.deltaTime.
            Time.timeScale = 0;
        }
    }
}
