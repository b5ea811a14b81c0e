/*
 * Drops a chain-held bridge when a projectile hits one of its child colliders, and puts it back on
 * level reset. Awake hooks every child ColliderEventsController and snapshots the joint and bridge
 * transforms plus the separation joint's original connected body. initialize pastes those
 * snapshots back, zeroes velocities, re-enables the blockers and makes the bridge kinematic again.
 * startChainDesconection frees the joint, lets the bridge fall, plays sound 0 and hides the
 * blockers three seconds later; finalize cancels that pending call.
 */
using UnityEngine;
using LorriFen.Galdano;

public class BreakableChain : MonoBehaviour
{
    [SerializeField]
    private Transform[] _joints;
    [SerializeField]
    private HingeJoint2D _separationJoint;
    [SerializeField]
    private Rigidbody2D _bridgeBody;
    [SerializeField]
    private GameObject _blockers;
    
    private Rigidbody2D _initialConnection;
    private TransformBackup[] _jointBackup;
    private TransformBackup _bridgeBodyBackup;
    private GenericAudioController _audio;
    
    private void Awake()
    {
        ColliderEventsController[] headControllers=GetComponentsInChildren<ColliderEventsController>();
        for (int i = 0; i < headControllers.Length; i++)
        {
            headControllers[i].triggerEventHandler=triggerEventsHandler;
        }
        // Saved so initialize can reconnect the joint after startChainDesconection has set it to
        // null.
        _initialConnection=_separationJoint.connectedBody;

        _jointBackup=new TransformBackup[_joints.Length];
        for (int i = 0; i < _joints.Length; i++)
        {
            _jointBackup[i]=new TransformBackup(_joints[i], true);
        }
         _bridgeBodyBackup=new TransformBackup(_bridgeBody.transform, true);
        _audio = GetComponent<GenericAudioController>();
    }
    public void initialize()
    {
        
        for (int i = 0; i < _joints.Length; i++)
        {
            _jointBackup[i].pasteTransformData(_joints[i]);
            _joints[i].GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            _joints[i].GetComponent<Rigidbody2D>().angularVelocity = 0;
        }
        _bridgeBodyBackup.pasteTransformData(_bridgeBody.transform);
        _bridgeBody.velocity = Vector2.zero;
        _bridgeBody.angularVelocity = 0;
        _blockers.gameObject.SetActive(true);
        _separationJoint.connectedBody=_initialConnection;
        // Kinematic holds the bridge in place until a break switches it to Dynamic.
        _bridgeBody.bodyType=RigidbodyType2D.Kinematic;
    }

    public void finalize()
    {
        CancelInvoke();
    }
    private void triggerEventsHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if(!onEnter)
        {
            return;
        }
        Debug.Log("hitObject: "+hitObject.tag);
        // Only enter events from objects tagged Projectile break the chain; exit events and other
        // tags are ignored.
        if(hitObject.tag=="Projectile")
        {
            startChainDesconection();
        }
    }

    public void startChainDesconection()
    {
        _separationJoint.connectedBody=null;
        _bridgeBody.bodyType=RigidbodyType2D.Dynamic;
        // The blockers stay active for 3 seconds while the bridge falls. Invoke looks the method
        // up by name, so disableBlockers must keep its name.
        Invoke("disableBlockers",3f);
        _audio.playSound(0);
    }
    private void disableBlockers()
    {
        _blockers.gameObject.SetActive(false);
    }
}
