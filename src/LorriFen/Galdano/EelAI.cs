using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// A MobAI that adds no behaviour of its own.
    /// </summary>
    public class EelAI : MobAI
    {
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
