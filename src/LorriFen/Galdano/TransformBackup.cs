/*
 * Snapshots a Transform's position, rotation and scale into plain fields and later writes them
 * back. World or local space is chosen at copy time. Rotation is kept as Euler angles.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TransformBackup
    {
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;
        public bool localTransform;

        public TransformBackup() { }
        /// <summary>
        /// By default the copy is taken in world space.
        /// </summary>
        public TransformBackup(Transform trans, bool useLocalTransform = false) { copyTransformData(trans, useLocalTransform); }

        public void copyTransformData(Transform trans, bool useLocalTransform = false)
        {
            // Remembered so that pasteTransformData writes back in the same space it read from.
            localTransform = useLocalTransform;

            if(localTransform)
            {
                position = trans.localPosition;
                rotation = trans.localEulerAngles;
            }else
            {
                position = trans.position;
                rotation = trans.eulerAngles;
            }

            // Scale is always local, because Unity's world scale (lossyScale) can't be set.
            scale = trans.localScale;
        }

        public void pasteTransformData(Transform trans)
        {
            if(localTransform)
            {
                trans.localPosition = position;
                trans.localEulerAngles = rotation;
            }else
            {
                trans.position = position;
                trans.eulerAngles = rotation;
            }

            trans.localScale = scale;
        }
    }
}
