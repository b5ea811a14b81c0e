using UnityEngine;
using System.Collections.Generic;


// Namespace imports
namespace LorriFen.Galdano
{
    public class TowerArcherAI : MonoBehaviour
    {

        // player component
        PlayerBase _playerComponent;
        Transform _playerTransform;
        // Index of arrow khow the correct engine for "universal behavior"
        protected int _tempIndexSpot;

        // Projectile reference
        public Projectile _projectilePrefab;

        // The point where the archer will throw the arrow
        public List<Transform> _arrowSpot;

        void Update()
        {
        }
                


        // To throw the arrow torward a position
        void trowArrow( int index )
        {
            _tempIndexSpot = index;
            // we calculate the normalized direction of the arrow
            Vector3 tempDirection = Vector3.Normalize(_playerTransform.position - _arrowSpot[_tempIndexSpot].position);

            // we calculate the destination of arrow
            Vector3 destination = Vector3.zero;
            float tempX = 0;

            // Spot 0 aims 100 units left, spot 2 aims 100 right, and any other spot aims straight.
            if (index == 0)
            {
                tempX -= 100;
            }
            else if (index == 2)
            {
                tempX += 100;
            }

            // The z of the destination takes the player's y.
            destination = new Vector3(_playerTransform.position.x + tempX, _playerTransform.position.y + 250, _playerTransform.position.y);
            // Pushed 5000 units along the direction so the arrow flies past the player.
            destination += tempDirection * 5000;

            // we instance the ball
            GameObject Arrow;
            Arrow = Instantiate(_projectilePrefab.gameObject);

            // we put the ball in the right position
            Arrow.transform.position = _arrowSpot[_tempIndexSpot].position;
            Arrow.transform.eulerAngles = new Vector3(180, 0, 0);

            // we give the layer "EntityAttack" to ball in order to hurt the player
            Arrow.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("EntityAttack");
            Arrow.GetComponent<Rigidbody>().useGravity = false;
            // Each assignment replaces the previous one, so only rotation on Z stays frozen.
            Arrow.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX;
            Arrow.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY;
            Arrow.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationZ;

            // The arrow is instantiated
            iTween.MoveTo(Arrow, iTween.Hash(
                "position", destination,
                "time", 2f,
                "easetype", iTween.EaseType.linear
                )
            );
        }

        /*
        * We initialize the component
        */
        public void init(PlayerBase tempPlayer)
        {
            Debug.Log("<color=yellow>se inicializa la torre de arqueros</color>");
            // We get the component of player
            _playerComponent = tempPlayer;
            // trowArrow reads _playerTransform, so init must run before any arrow is thrown.
            _playerTransform = _playerComponent.transform;
        }
        public void startShoot()
        {
            Debug.Log("<color=yellow>comenzara el ataque al jugador</color>");
        }

        public void endShoot()
        {
            Debug.Log("<color=yellow>dejara de atacar al jugador</color>");
        }
    }
}
