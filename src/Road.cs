/*
 * Clones the coin prefab as a child at the segment's own position.
 */
using UnityEngine;

public class Road : MonoBehaviour {

    public Object coin;

    public void MakeCoin()
    {
        GameObject c = (GameObject)Instantiate(coin);
        c.transform.parent = transform;
        c.transform.position = transform.position;
    }
}
