/*
 * Drives a rock that holds still until told to fall, then reacts to what it hits. Awake saves the
 * transform and parent. initialize must run before each fall: it puts the body back into a still,
 * kinematic, collider-less pose and stores the AI that is told about the landing. Either fall
 * method then hands the body to physics. OnCollisionEnter2D turns the first floor contact into a
 * camera quake plus an AI call, and passes detector contacts on to a cart.
 */
using UnityEngine;
using LorriFen.Galdano;

public class FallingRubyVein : MonoBehaviour
{
    Rigidbody2D _body;
    TransformBackup _rockTransformBackup;
    Collider2D _collider;
    bool _earthquakeStarted;
    MineralVeinAI _mineralVeinAI;
    Transform _initialParent;






    public void Awake()
    {
        _rockTransformBackup = new TransformBackup(transform, true);
        _collider = GetComponent<Collider2D>();
        _body = GetComponent<Rigidbody2D>();
        _initialParent = transform.parent;
    }

    public void initialize(MineralVeinAI ai)
    {
        // Velocities are zeroed before the transform is restored, so a rock reused after a fall
        // does not carry its old motion into the next fall.
        _body.velocity = Vector2.zero;
        _body.angularVelocity = 0;
        _body.isKinematic = true;
        _body.simulated = true;
        transform.parent = _initialParent;

        _rockTransformBackup.pasteTransformData(transform);

        _collider.enabled = false;
        // Cleared here so the floor impact triggers the quake again, once per initialize call.
        _earthquakeStarted = false;
        _mineralVeinAI = ai;
    }

    public void fallOverPlayer(Vector2 force)
    {
        Debug.Log("<color=red>fallOverPlayer</color>");
        _body.isKinematic = false;
        _body.AddForce(force);
        _body.angularVelocity = 100;
        _collider.enabled = true;
        gameObject.layer = 11;
    }

    public void fallOverCart(Vector3 force)
    {
        Debug.Log("<color=red>fallOverCart</color>");
        _body.isKinematic = false;
        _body.AddForce(force);
        _collider.enabled = true;
        gameObject.layer = 14;
    }






    void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("<color=orange>FallingRubyVein: OnCollisionEnter2D: </color>" + collision.collider.tag);
        // The flag limits the quake and startPlayerCover to the first floor hit; later bounces
        // only log.
        if (collision.collider.tag == "Floor" && !_earthquakeStarted)
        {
            Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(0, 10, 1, 0.1f);
            _mineralVeinAI.startPlayerCover();
            _earthquakeStarted = true;
            Debug.Log("<color=orange> START EARTHQUAKE </color>");
        }
        if (collision.collider.tag == "Detector")
        {
            // The cart is found through the parents of the detector collider, and a contact with
            // no cart above it is ignored.
            MinecartLvl1AI cart = collision.collider.GetComponentInParent<MinecartLvl1AI>();
            if (cart)
            {
                cart.showCartMovingShort();
            }
        }
    }
}
