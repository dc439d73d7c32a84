using UnityEngine;

public class CameraZoomer : MonoBehaviour {

    private Transform player;
    private Vector3 startPos;
    private float playerOffset;
    private bool follow;

    void Start()
    {
        player = FindObjectOfType<Player>().transform;
        startPos = transform.position;
        playerOffset = startPos.y - player.position.y;
    }

    /// <summary>
    /// While following, keeps the camera at its start height above the player, so it drops with
    /// the fall and GameManager keeps building below it.
    /// </summary>
    void Update()
    {
        if (follow)
        {
            transform.position = new Vector3(transform.position.x, player.position.y + playerOffset, transform.position.z);
        }
    }

    public void restartCam()
    {
        transform.position = startPos;
    }

    public void setFollow(bool follow)
    {
        this.follow = follow;
    }
}
