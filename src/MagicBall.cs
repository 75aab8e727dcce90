/*
 * A projectile that moves every frame along the direction given by ThrowRightSide. It records its
 * owner as either a player name or a pet database id. Owner checks treat any ball without a player
 * name as pet-owned.
 */
using UnityEngine;

public class MagicBall : MonoBehaviour
{
    private bool isRightDirection;
    private float magicBallSpeed = 10f;

    public string OwnerPlayername;
    public int OwnerPetDBId;

    private Vector2 direction;

    void Start()
    {

    }

    void Update()
    {
        Vector2 position = transform.position;
        // The direction is not normalized, so speed is 10 times its length per second: (1,0) moves
        // 10 units/s and (2,0) moves 20. Before ThrowRightSide it is zero and the ball stays
        // still.
        position.x += direction.x * magicBallSpeed * Time.deltaTime;
        position.y += direction.y * magicBallSpeed * Time.deltaTime;

        transform.position = position;
    }

    void FixedUpdate()
    {
       
    }

    internal void ThrowRightSide(bool isRightSide, Vector2 pos, Vector2 direction)
    {
        this.direction = direction;
        this.isRightDirection = isRightSide;
        transform.position = pos;
    }

    internal void Disappears()
    {
        // Destroy takes effect at the end of the frame, so the collider is disabled first to stop
        // further contacts in the meantime.
        GetComponent<CircleCollider2D>().enabled = false;
        Destroy(this.gameObject);
    }

    public void SetOwner(string playername)
    {
        OwnerPlayername = playername;
    }

    internal void SetPetOwner(int dBId)
    {
        OwnerPetDBId = dBId;
    }

    public bool IsPetOwner()
    {
        if (!IsPlayerOwner()) { return true; }
        return false;
    }

    public bool IsPlayerOwner()
    {
        if (OwnerPlayername != null && OwnerPlayername != "") { return true; }
        return false;
    }
}
