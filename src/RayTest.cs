/*
 * Casts a 500-unit 2D ray from this object to the right or left, depending on flip, against the
 * "PlayerLimit" layer. When it hits an object tagged "Npc", it locks the parent Player's movement
 * toward that side if the hit is closer than 70 units.
 */
using UnityEngine;

using LorriFen.Galdano;

public class RayTest : MonoBehaviour {

    float raydistance;
    int count;
    // Use this for initialization
    public Player player;
    void Start () {
        player = transform.parent.GetComponent<Player>();
    }
    
	void FixedUpdate () {
       
	}

    void rayRigth(int flip)
    {
        Vector2 position = new Vector2(transform.position.x, transform.position.y);

        // NameToLayer returns a layer index, which is shifted into a one-bit mask for the raycast.
        int layerMask = LayerMask.NameToLayer("PlayerLimit");

        RaycastHit2D hit = Physics2D.Raycast(position, Vector2.right * flip, 500, 1 << layerMask);
        if (hit != false && hit.collider != null)
        {
            if (hit.collider.tag == "Npc")
            {
                Debug.Log("hit: " + hit.collider);
                float dis = hit.distance;
                Vector3 pos = new Vector2(0, 1);
                if (dis < 70 && pos.y == 1)
                {
                    pos = new Vector2(hit.point.x, pos.y);
                }
                // flip 1 means the ray points right. For example, a hit at distance 50 sets
                // lockRight to true and lockLeft to false; a hit at 80 clears both.
                if (flip == 1)
                {
                    player.lockLeft = false;
                    player.lockRight = (dis < 70) ? true : false;
                }
                else
                {
                    player.lockRight = false;
                    player.lockLeft = (dis < 70) ? true : false;
                }
            }
        }
    }
}
