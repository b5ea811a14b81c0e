/*
 * A beam spell that passes the level's second word line and its entities to BeamAI when invoked,
 * then starts the beam after _effectDelay.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public sealed class MurdockBeam : TargetSpell
    {
        private BeamAI _aiBeam;

        public MurdockBeam()
            : base()
        {

        }

        protected override void Awake()
        {
            _aiBeam = GetComponent<BeamAI>();
        }

        public override void invoke()
        {
            _aiBeam.init( _level.wordlines[ 1 ].words , _level.entities );
            // Invoke calls by name and so reaches the invokeDelayed override below after
            // _effectDelay seconds.
            Invoke( "invokeDelayed" , _effectDelay );
        }

        protected override void invokeDelayed()
        {
            _aiBeam.startBeam();
        }

    }
}
