/*
 * Animates a loading ring by enlarging one ball at a time, moving to the next every timeStep
 * seconds and wrapping from the last ball back to the first.
 */
using UnityEngine;

public class LoadRing : MonoBehaviour
{
    public GameObject[] balls;
    private float timer = 0;
    public float timeStep;
    private int imageIndex = 0;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;

        if (timer >= timeStep)
        {
            balls[imageIndex].transform.localScale = Vector3.one;

            if (imageIndex < balls.Length - 1)
            {
                imageIndex++;
            }
            else
            {
                imageIndex = 0;
            }

            balls[imageIndex].transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);

            // Zeroing discards any overshoot, so a long frame advances only one ball.
            timer = 0;
        }
    }
}
