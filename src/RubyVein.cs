/*
 * Rock that can restore its saved transform; both fall methods only make its body kinematic, so it
 * stays where it is.
 */
using UnityEngine;

using LorriFen.Galdano;

public class RubyVein : MonoBehaviour
{
    Rigidbody2D _body;
    TransformBackup _rockTransformBackup;

    public void Awake()
    {
        _rockTransformBackup = new TransformBackup(transform, false);
        _body = GetComponent<Rigidbody2D>();
    }

    public void resetToInitialState()
    {
        _rockTransformBackup.pasteTransformData(transform);
    }

    public void fallOverPlayer()
    {
        _body.isKinematic = true;
    }

    public void fallOverCart()
    {
        _body.isKinematic = true;
    }
}
