/*
 * Keeps reusable projectile copies under this GameObject. For each projectile type it creates one
 * parent holding 10 inactive instances, in the order of the given array. shootProjectilePool
 * activates and returns the first inactive copy of the requested type. A copy becomes available
 * again once it is deactivated. createPoolProjectiles must run before shootProjectilePool, because
 * the parent list is only created there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class PoolForArrows : MonoBehaviour
    {

        private GameObject _parentPoolsProjectile;
        private List<GameObject> _listParentsProjectiles;
        private List<Projectile> _listProjectiles;

        public void createPoolProjectiles( Projectile[] listProjectiles )
        {
            string _name = string.Empty;
            _parentPoolsProjectile = this.gameObject;
            _listParentsProjectiles = new List<GameObject>();

            GameObject _auxProjectil;

            for ( int i = 0 ; i < listProjectiles.Length ; i++ )
            {
                //Creamos el ParentProyectil con nombre ParentProjectil_Tipo de proyectil
                _name = "ParentProjectil_" + listProjectiles[ i ].name;
                // The parent's position in the list equals the type's index in the array, which is
                // the index shootProjectilePool expects.
                _listParentsProjectiles.Add( new GameObject( _name ) );
                _listParentsProjectiles[ i ].transform.parent = _parentPoolsProjectile.transform;

                // The pool size is fixed at 10, so at most 10 projectiles of one type can be
                // active at once.
                for ( int j = 0 ; j < 10 ; j++ )
                {
                    _name = "Projectile_" + listProjectiles[ i ].name;
                    _auxProjectil = Object.Instantiate<GameObject>( listProjectiles[ i ].gameObject );
                    _auxProjectil.name = _name;
                    _auxProjectil.transform.parent = _listParentsProjectiles[ i ].transform;
                    _auxProjectil.GetComponent<Projectile>().isInPool = true;
                    // Sets the layer of the first child only, so each projectile prefab needs at
                    // least one child or GetChild throws.
                    _auxProjectil.transform.GetChild( 0 ).gameObject.layer = LayerMask.NameToLayer( "PlayerAttack" );
                    _auxProjectil.SetActive( false );
                }

            }

        }

        public GameObject shootProjectilePool( int indexTypeProjectile )
        {
            // The loop stops only at the matching index. An index outside the list, or a type with
            // no inactive copy, returns null.
            for ( int indexProj = 0 ; indexProj < _listParentsProjectiles.Count ; indexProj++ )
            {
                if ( indexProj == indexTypeProjectile )
                {
                    foreach ( Transform proj in _listParentsProjectiles[ indexProj ].transform )
                    {
                        // The parents stay active, so activeInHierarchy here reflects whether the
                        // copy itself is in use.
                        if ( !proj.gameObject.activeInHierarchy )
                        {
                            proj.gameObject.SetActive( true );
                            return proj.gameObject;
                        }
                    }
                }

            }
            return null;
        }

    }
}
