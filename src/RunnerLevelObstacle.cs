/*
 * Implements a collapsing obstacle that can injure the boss. Awake snapshots the base bodies and
 * every child ColliderEventsController, routing the controllers' triggers to attackTriggered.
 * initialize restores those transforms, freezes the bodies as kinematic with zero velocity and
 * hides the particles. applyDamage arms the collapse once: start particles play at once, the
 * bodies are released after 0.5 s, end particles play at 1.5 s and the attack colliders are
 * disabled at 5 s. While the colliders are enabled, any entering object tagged Boss receives
 * hitWithObstacle.
 */
using UnityEngine;
using LorriFen.Galdano;

public class RunnerLevelObstacle : MonoBehaviour {

    [SerializeField]
    private Rigidbody2D[] _baseBodies;

    private ColliderEventsController[] _attackColliders;

    private TransformBackup[] _attackBackup;

    private TransformBackup[] _baseBackup;

    private bool wasActivate;

    [SerializeField]
    private ParticleSystem[] _startParticles;

    [SerializeField]
    private ParticleSystem[] _endParticles;

    void Awake(){
        _baseBackup = new TransformBackup[_baseBodies.Length];

        for (int i = 0; i < _baseBackup.Length; i++) {
            _baseBackup[i] = new TransformBackup(_baseBodies[i].transform, false);
        }

        // Includes a controller on this object itself if it has one. Each object found needs a
        // BoxCollider2D and a Rigidbody2D for initialize and startFalling.
        _attackColliders = GetComponentsInChildren<ColliderEventsController>();

        _attackBackup = new TransformBackup[_attackColliders.Length];
        for (int i = 0; i < _attackBackup.Length; i++) {
            _attackColliders[i].triggerEventHandler = attackTriggered;

            _attackBackup[i] = new TransformBackup(_attackColliders[i].transform, false);
        }

        stopAllParticles();
    }

    public void initialize() {
        wasActivate = false;

        for (int i = 0; i < _baseBackup.Length; i++) {
            _baseBackup [i].pasteTransformData (_baseBodies [i].transform);
            
            // Kinematic bodies stay in place until startFalling releases them; velocities are
            // zeroed so a previous fall leaves no motion.
            _baseBodies[i].isKinematic = true;

            _baseBodies[i].velocity = Vector2.zero;

            _baseBodies[i].angularVelocity = 0;
        }

        for (int i = 0; i < _attackBackup.Length; i++) {
            _attackColliders[i].GetComponent<BoxCollider2D>().enabled = true;

            _attackColliders[i].GetComponent<Rigidbody2D>().isKinematic = true;

            _attackColliders[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            _attackColliders[i].GetComponent<Rigidbody2D>().angularVelocity = 0;

            _attackBackup[i].pasteTransformData(_attackColliders[i].transform);
        }

        stopAllParticles();
    }

    public void finalize() {
        // Drops the pending fall, particle and collider steps; wasActivate stays set until
        // initialize clears it.
        CancelInvoke ();
    }

    public void applyDamage() {
        Debug.Log("<color=red>applyDamage</color>");

        // wasActivate makes the collapse one-shot until initialize resets it.
        if (wasActivate) {
            return;
        }

        wasActivate = true;

        Invoke("startFalling", 0.5f);

        Invoke("disableAttackCollider", 5.0f);


        playStartParticles();

        Invoke("playEndParticles", 1.5f);
    }

    private void startFalling() {
        for (int i = 0; i < _baseBodies.Length; i++) {
            _baseBodies [i].isKinematic = false;
        }

        // Needs at least three base bodies; bodies 1 and 2 are pushed in opposite horizontal
        // directions.
        _baseBodies[1].AddForce(Vector3.right * -8000);
        _baseBodies[2].AddForce(Vector3.right * 15000);

        for (int i = 0; i < _attackColliders.Length; i++) {
            _attackColliders[i].GetComponent<Rigidbody2D>().isKinematic = false;
        }
    }


    private void attackTriggered(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        if (!onEnter) {
            return;
        }

        if (hitObject.tag == "Masamba") {
        } else if (hitObject.tag == "Boss") {
            // Expects the Boss-tagged collider to sit under a CooperSnakeForm.
            CooperSnakeForm boss = hitObject.GetComponentInParent<CooperSnakeForm>();
        
            boss.hitWithObstacle();
        }
    }

    private void disableAttackCollider() {
        for (int i = 0; i < _attackColliders.Length; i++) {
            _attackColliders[i].GetComponent<BoxCollider2D>().enabled = false;
        }
    }


    private void playStartParticles() {
        // A null array is skipped. Objects are reactivated before Play because stopAllParticles
        // deactivates them.
        if (_startParticles == null) {
            return;
        }

        for (int i = 0; i < _startParticles.Length; i++) {
            _startParticles[i].gameObject.SetActive(true);
            _startParticles[i].Play();
        }
    }

    private void playEndParticles() {
        if (_endParticles == null) {
            return;
        }

        for (int i = 0; i < _endParticles.Length; i++) {
            _endParticles[i].gameObject.SetActive(true);
            _endParticles[i].Play();
        }
    }

    private void stopAllParticles() {
        if (_startParticles != null) {
            for (int i = 0; i < _startParticles.Length; i++) {
                _startParticles[i].gameObject.SetActive(false);
                _startParticles[i].Stop();
            }
        }

        if (_endParticles != null) {
            for (int i = 0; i < _endParticles.Length; i++) {
                _endParticles[i].gameObject.SetActive(false);
                _endParticles[i].Stop();
            }
        }
    }
    
}
