/*
 * Plays Murdock's beam attacks and spawns the hazards they produce. One iceberg and one stalactite
 * are instantiated in Awake, kept hidden and reused. castRay plays the first animator and, half a
 * second later, the second one, whose animation event with trigger ID 1 brings in the iceberg.
 * castAscendentRay plays the first animator and brings in the stalactite after 2 s. Spawns happen
 * only between initialize and finalize.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MurdockVerticalBeam : MonoBehaviour
{
	[Header("Entity Settings")]

	[SerializeField]
	private LorriFen.Galdano.AutonomousEntity _icebergPrefab;

	[SerializeField]
	private Vector3 _icebergAppearPosition;

	[SerializeField]
	private LorriFen.Galdano.AutonomousEntity _stalactitePrefab;

	[SerializeField]
	private Vector3 _stalactiteAppearPosition;

	[Header("References")]

	[SerializeField]
	private Animator[] _animator;

	private MurdockRunnerLevelController _levelController;
	private AnimationEventsController _animationEventsController;
	private LorriFen.Galdano.AutonomousEntity  _iceberg;
	private LorriFen.Galdano.AutonomousEntity  _stalactite;
	private IcebergRunner _icebergMovement;
	private bool _initialized;
	/// <summary>
	/// Added to every cast start position, so the beam appears 550 units above it.
	/// </summary>
	private Vector3 _adjustPosBeam = new Vector3(0, 550 , 0);

	private void Awake()
	{
		_levelController = GetComponentInParent<MurdockRunnerLevelController>();
		_animationEventsController = _animator[1].GetComponent<AnimationEventsController>();
		_animationEventsController.initialize(null, animationTriggerHandler);

		_iceberg = Instantiate<LorriFen.Galdano.AutonomousEntity>(_icebergPrefab);
		_iceberg.gameObject.SetActive(false);

		// The stalactite prefab must be a FallingStalactiteRunner, otherwise the cast on the next
		// line yields null and the call throws.
		_stalactite = Instantiate<LorriFen.Galdano.AutonomousEntity>(_stalactitePrefab);
		(_stalactite as FallingStalactiteRunner).setLevelControllerReference(_levelController);
		_stalactite.gameObject.SetActive(false);

		_icebergMovement = _iceberg.gameObject.GetComponent<IcebergRunner>();
	}
		
	public void initialize()
	{
		_initialized = true;	
	}	

	/// <summary>
	/// Resets both animators to their idle state and cancels pending Invoke calls, so a cast
	/// started before finalize spawns nothing afterwards.
	/// </summary>
	public void finalize()
	{
		_animator[0].Play("New State"); 
		_animator[1].Play("New State");
		CancelInvoke();
		_iceberg.finalize();
		_stalactite.finalize();
        _initialized = false;
	}

	public void castRay(Vector3 startPosition)
	{
		startPosition += _adjustPosBeam;
		_animator[0].transform.position = startPosition;
		_animator[0].Play("MurdockBeam"); 

		Invoke("castDescendentRay", 0.5f);
	}

	public void castAscendentRay(Vector3 startPosition)
	{
		startPosition += _adjustPosBeam;
		_animator[0].transform.position = startPosition;
		_animator[0].Play("MurdockBeam"); 

		Invoke("invokeStalactite", 2.0f);
	}


	private void castDescendentRay()
	{
		_animator[1].Play("MurdockBeam");
	}

	private void animationTriggerHandler(string animName, int triggerID)
	{
        if (triggerID == 1)
        {
            invokeIceberg();
        }
    }

    private void invokeIceberg()
    {
        if(!_initialized)
        {
            return;
        }

        // The reused iceberg is rescaled to 150 on every axis and placed at the configured appear
        // position on each spawn.
        _iceberg.transform.localScale = Vector3.one * 150.0f;
        _iceberg.initialize(_icebergAppearPosition);

        _icebergMovement.initialize(0, _levelController.floorSpeed, _levelController);
    }

    private void invokeStalactite()
	{

		if (!_initialized)
		{
			return;
		}

		_stalactite.initialize(_stalactiteAppearPosition);
	}

	public Animator[] animators
	{
		get
		{
			return _animator;
		}
	}
		
}
