/*
 * Fires a straight beam from a given point. castRay places the object, aims it so that -up points
 * at _targetPoint, and plays the beam clip. Animation event 0 re-aims at the target's current
 * position, and event 1 raycasts 2000 units along -up on layer 9, damaging the first player or
 * Masamba runner it hits; the runner gets an ICE death.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MurdockHorizontalBeam : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private Transform _targetPoint;
    private PlayerRunner _player;

    private void Awake()
    {
        _animator.GetComponent<AnimationEventsController>().initialize(null, animationEvent);
    }

    public void initialize(PlayerRunner player)
    {
        _player = player;
    }

    public void finalize()
    {
        _animator.Play("New State");
    }

    public void castRay(Vector3 startPosition)
    {
        transform.position = startPosition;
        // Up points from the target to the beam origin, so a ray along -up heads toward the
        // target.
        transform.up = transform.position - _targetPoint.position;
        _animator.Play("MurdockBeam",0,0f);
    }

    private void animationEvent(string animName, int index)
    {
        if(index == 0)
        {
            transform.up = transform.position - _targetPoint.position;
        }
        else if(index == 1)
        {
            castDamageRaycast();
        }
    }

    private void castDamageRaycast()
    {
        LayerMask layerMask = 1 << 9;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, -transform.up, 2000, layerMask);
        if (hit.collider != null)
        {
            if (hit.collider.tag == "Player")
            {
                hit.collider.GetComponentInParent<PlayerRunner>().startDamage();
            }
            else if(hit.collider.tag == "Masamba")
            {
                hit.collider.GetComponentInParent<MasambaRunner>().startDamage(WordEntity.Element.ICE);
            }
        }
    }

    public Animator animator
    {
        get { return _animator; }
    }
}
