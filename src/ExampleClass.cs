/*
 * Makes a 2D body hover over objects tagged Npc: each physics step casts a ray straight down and
 * pushes up with a spring force toward floatHeight above the hit point, damped by vertical speed.
 */
using UnityEngine;

public class ExampleClass : MonoBehaviour
{
    public float floatHeight;
    public float liftForce;
    public float damping;

    public Rigidbody2D rb2D;

    void Start()
    {
        rb2D = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, -Vector2.up);

        if (hit.collider!=null ){ 

            if(hit.collider.tag == "Npc"){ 
                
            

            float distance = Mathf.Abs(hit.point.y - transform.position.y);
            
            float heightError = floatHeight - distance;
            
            // Example: floatHeight 2, distance 1.5, liftForce 10, damping 1 and velocity y 0.5
            // give 10 * 0.5 - 0.5 = 4.5 upward.
            float force = liftForce * heightError - rb2D.velocity.y * damping;
    
            rb2D.AddForce(Vector3.up * force);

            Debug.Log("Esta en el Ray");


            }




        }


    
    }
}
