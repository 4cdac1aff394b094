using UnityEngine;
using UnityEngine.UI;
public class RotatingCircle : MonoBehaviour
{
    public RectTransform cachedTransform;

    public float rotatingSpeed;

    // Update is called once per frame
    void Update()
    {
        // Speed is in degrees per second, so 360 makes one turn per second.
        cachedTransform.Rotate(0, 0, rotatingSpeed * Time.deltaTime);
    }
}
