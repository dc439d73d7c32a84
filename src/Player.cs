using UnityEngine;

public class Player : MonoBehaviour {

    private Vector3 startPos;
    private GameObject skin;

    void Awake()
    {
        startPos = transform.position;
    }

    public void setActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Replaces the worn skin with a copy of the given one, as a child at the player's position.
    /// </summary>
    public void setSkin(GameObject go)
    {
        unSetSkin();
        skin = (GameObject)Instantiate(go);
        skin.transform.parent = transform;
        skin.transform.position = transform.position;
    }

    public void unSetSkin()
    {
        Destroy(skin);
    }

    public void GetToStartPos()
    {
        transform.position = startPos;
    }
}
