/*
 * Steps the object through nine fixed poses, one every frameTime seconds, to give a stepped spin.
 * Each pose turns it 40 degrees further about z and offsets it slightly from the position captured
 * at Start.
 */
using UnityEngine;

public class LoadingSpinner : MonoBehaviour
{
    

    /// <summary>
    /// Reset to zero rather than reduced by frameTime, so leftover time is dropped. A 0.2 second
    /// frame with frameTime 0.075 still advances only one pose.
    /// </summary>
    private float rotateTimer;
    /// <summary>
    /// A float used as a pose index from 0 to 8. The equality tests below hold because it only ever
    /// changes by whole steps.
    /// </summary>
    private float rotatePosition;
    private Vector3 pos;
    public float frameTime = 0.075f;

    void Start()
    {
        // Every pose is placed relative to this stored point, so moving the object afterwards is
        // overwritten on the next frame.
        pos = transform.position;
    }

    void Update()
    {
        rotateTimer += Time.deltaTime;

        if (rotateTimer >= frameTime)
        {
            rotateTimer = 0;
            rotatePosition++;
        }

        // After pose 8 at 320 degrees, the index wraps to 0, which closes the circle at 360.
        if (rotatePosition == 9)
        {
            rotatePosition = 0;
        }
        
        if (rotatePosition == 0)
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
            transform.position = new Vector3(pos.x + 0.012f, pos.y, pos.z);
        }
        if (rotatePosition == 1)
        {
            transform.rotation = Quaternion.Euler(0, 0, 40);
            transform.position = new Vector3(pos.x + 0.011f, pos.y, pos.z);
        }
        if (rotatePosition == 2)
        {
            transform.rotation = Quaternion.Euler(0, 0, 80);
            transform.position = new Vector3(pos.x + 0.012f, pos.y, pos.z);
        }
        if (rotatePosition == 3)
        {
            transform.rotation = Quaternion.Euler(0, 0, 120);
            transform.position = new Vector3(pos.x + 0.010f, pos.y, pos.z);
        }
        if (rotatePosition == 4)
        {
            transform.rotation = Quaternion.Euler(0, 0, 160);
            transform.position = new Vector3(pos.x + 0.008f, pos.y, pos.z);
        }
        if (rotatePosition == 5)
        {
            transform.rotation = Quaternion.Euler(0, 0, 200);
            transform.position = new Vector3(pos.x + 0.004f, pos.y, pos.z);
        }
        if (rotatePosition == 6)
        {
            transform.rotation = Quaternion.Euler(0, 0, 240);
            // Poses 6 to 8 also drop by 0.005 on y.
            transform.position = new Vector3(pos.x + 0.005f, pos.y - 0.005f, pos.z);
        }
        if (rotatePosition == 7)
        {
            transform.rotation = Quaternion.Euler(0, 0, 280);
            transform.position = new Vector3(pos.x + 0.008f, pos.y - 0.005f, pos.z);
        }
        if (rotatePosition == 8)
        {
            transform.rotation = Quaternion.Euler(0, 0, 320);
            transform.position = new Vector3(pos.x + 0.011f, pos.y - 0.005f, pos.z);
        }
    }
}
