/*
 * Gives a camera a slow idle drift. Every changeDirectionTime seconds it picks a target rotation
 * within a small random offset of the current angles, clamped to fixed bounds, and a new random
 * field of view. Each frame it eases the transform and the camera toward those targets.
 */
using UnityEngine;

public class CameraAnimation : MonoBehaviour 
{
    public Camera cam;
    private float FOV;
    public float changeDirectionTime = 6.0f;
    private float time;

    public float rotateSpeed = 0.25f;
    private Quaternion rotation;

    public float fovSpeed = 0.25f;
    /// <summary>
    /// Field-of-view targets are drawn between 25 and 33 degrees.
    /// </summary>
    private float minFOV=25;
    private float maxFOV=33;

    /// <summary>
    /// min and max are absolute Euler bounds for any target. smooth is how far one step may move
    /// from the current angle on each axis.
    /// </summary>
    private Vector3 min = new Vector3(10,220,-2.0f);
    private Vector3 max = new Vector3(30,280, 2.0f);
    private Vector3 smooth= new Vector3(5,15,0.5f);

	void Start () 
	{
         // The random extra of up to half a second spreads out the moments when instances with
         // equal settings change direction.
         changeDirectionTime += Random.Range(0, 0.5f);
	     Vector3 minAngles = new Vector3(transform.rotation.eulerAngles.x - smooth.x,transform.rotation.eulerAngles.y - smooth.y,transform.rotation.eulerAngles.z - smooth.z); 
         Vector3 maxAngles = new Vector3(transform.rotation.eulerAngles.x + smooth.x,transform.rotation.eulerAngles.y + smooth.y,transform.rotation.eulerAngles.z + smooth.z);
         // Example: a current y of 250 with smooth 15 draws from 235 to 265, then clamps into 220
         // to 280. eulerAngles reports 0 to 360, so a z slightly below zero reads near 360 and
         // clamps to the upper bound of 2.
         Vector3 newAngles = new Vector3(Mathf.Clamp(Random.Range(minAngles.x, maxAngles.x), min.x, max.x), Mathf.Clamp(Random.Range(minAngles.y, maxAngles.y), min.y, max.y), Mathf.Clamp(Random.Range(minAngles.z, maxAngles.z), min.z, max.z));
         rotation = Quaternion.Euler(newAngles);
         FOV = Random.Range(minFOV,maxFOV);
	}

	void Update () 
	{
        time += Time.deltaTime;
        if(time >= changeDirectionTime)
        {
            time = 0;
            Vector3 minAngles = new Vector3(transform.rotation.eulerAngles.x - smooth.x,transform.rotation.eulerAngles.y - smooth.y,transform.rotation.eulerAngles.z - smooth.z); 
            Vector3 maxAngles = new Vector3(transform.rotation.eulerAngles.x + smooth.x,transform.rotation.eulerAngles.y + smooth.y,transform.rotation.eulerAngles.z + smooth.z);
            Vector3 newAngles = new Vector3(Mathf.Clamp(Random.Range(minAngles.x, maxAngles.x), min.x, max.x), Mathf.Clamp(Random.Range(minAngles.y, maxAngles.y), min.y, max.y), Mathf.Clamp(Random.Range(minAngles.z, maxAngles.z), min.z, max.z));
            rotation = Quaternion.Euler(newAngles);
            FOV = Random.Range(minFOV,maxFOV);
        }

        // Lerp by deltaTime times speed covers a fraction of the remaining gap each frame, so the
        // motion slows as it nears the target.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, rotation, Time.deltaTime * rotateSpeed);
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, FOV, Time.deltaTime * fovSpeed);
	}
}
