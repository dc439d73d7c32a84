/*
 * Records a skin's world yaw on Awake and restores it on request.
 */
using UnityEngine;

public class Skin : MonoBehaviour {

    private Vector3 startRotation;

    void Awake()
    {
        startRotation = transform.eulerAngles;
    }

    public void SkinStartLocalRotation()
    {
        transform.eulerAngles = startRotation;
    }
}
